// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using SYBETRO.Tools.Math;

namespace SYBETRO.Tools.ObjectCompare
{
    /// <summary>Compares one property's values itself; the first comparer whose IsMatch accepts a property gets it.</summary>
    public interface IComparer
    {
        void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName);
        bool IsMatch(PropertyInfo pi);
    }

    /// <summary>An object that compares itself to another one instead of the generic property walk.</summary>
    public interface ICustomObjectCompare
    {
        ObjectComparerResult Compare(object to, ObjectCompareOptions options);
    }

    /// <summary>The property is left out of the generic comparison.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class ObjectCompareIgnoredAttribute : Attribute { }

    public class ObjectCompareOptions
    {
        public List<IComparer> SpezialComparers { get; } = new List<IComparer>();
        public List<string> IgnoredProperties { get; } = new List<string>();
    }

    /// <summary>The path of property names from the compared root down to a nested value.</summary>
    [Serializable]
    public class PropertyPath
    {
        private readonly string[] _names;

        public PropertyPath() : this(new string[0]) { }
        private PropertyPath(string[] names) { _names = names; }

        public PropertyPath GetNested(string propertyName) => new PropertyPath(_names.Concat(new[] { propertyName }).ToArray());

        internal IReadOnlyList<string> Names => _names;

        public override string ToString() => string.Join(".", _names);
    }

    [Serializable]
    public class ObjectCompareDifference
    {
        public ObjectCompareDifference(PropertyPath path, string propertyName, object value1, object value2)
        {
            PropertyPath = path ?? new PropertyPath();
            PropertyName = propertyName;
            Value1 = value1;
            Value2 = value2;
        }

        public PropertyPath PropertyPath { get; }
        public string PropertyName { get; }
        public object Value1 { get; }
        public object Value2 { get; }

        /// <summary>Path and property name joined with dots, e.g. "Position.Nominal.X".</summary>
        public string FullName => PropertyPath.Names.Count == 0 ? PropertyName : PropertyPath + "." + PropertyName;

        public override string ToString() => $"{FullName}: '{Value1 ?? "null"}' <> '{Value2 ?? "null"}'";
    }

    public class ObjectComparerResult
    {
        public bool AreEqual { get; set; } = true;
        public IList<ObjectCompareDifference> Differences { get; } = new List<ObjectCompareDifference>();

        public void AddDifference(PropertyPath path, string propertyName, object value1, object value2)
        {
            Differences.Add(new ObjectCompareDifference(path, propertyName, value1, value2));
            AreEqual = false;
        }

        public override string ToString() => AreEqual ? "Equal" : string.Join(Environment.NewLine, Differences);
    }

    public static class ObjectComparer
    {
        private const int MaxDepth = 32;

        /// <summary>
        /// Compares the public instance properties of both objects (of self's runtime type): ignored
        /// names and [ObjectCompareIgnored] properties are skipped, a property accepted by one of the
        /// special comparers goes to it, the rest are compared by value, recursing into nested
        /// objects and enumerables (a pair already being compared is not entered again).
        /// </summary>
        public static ObjectComparerResult PublicInstancePropertiesEqual<T>(T self, T to, ObjectCompareOptions options = null)
        {
            var result = new ObjectComparerResult();
            var walk = new Walk(options ?? new ObjectCompareOptions(), result);
            if (self == null || to == null)
            {
                if (self != null || to != null) result.AddDifference(new PropertyPath(), "", self, to);
                return result;
            }
            walk.CompareProperties(self, to, new PropertyPath(), 0);
            return result;
        }

        public static bool IsIndexer(PropertyInfo pi) => pi.GetIndexParameters().Length > 0;

        private sealed class Walk
        {
            private readonly ObjectCompareOptions _options;
            private readonly ObjectComparerResult _result;
            private readonly HashSet<Tuple<object, object>> _active = new HashSet<Tuple<object, object>>(new PairComparer());

            public Walk(ObjectCompareOptions options, ObjectComparerResult result)
            {
                _options = options;
                _result = result;
            }

            public void CompareProperties(object a, object b, PropertyPath path, int depth)
            {
                var pair = Tuple.Create(a, b);
                if (depth > MaxDepth || !_active.Add(pair)) return;
                try
                {
                    Type typeB = b.GetType();
                    foreach (PropertyInfo pi in a.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (IsIndexer(pi) || !pi.CanRead || _options.IgnoredProperties.Contains(pi.Name)
                            || Attribute.IsDefined(pi, typeof(ObjectCompareIgnoredAttribute), true))
                            continue;

                        PropertyInfo piB = typeB == a.GetType() ? pi : FindProperty(typeB, pi.Name);
                        if (piB == null)
                        {
                            _result.AddDifference(path, pi.Name, Read(pi, a, out _), "<missing property>");
                            continue;
                        }

                        object va = Read(pi, a, out Exception exA);
                        object vb = Read(piB, b, out Exception exB);
                        if (exA != null || exB != null)
                        {
                            if (exA == null || exB == null || exA.GetType() != exB.GetType())
                                _result.AddDifference(path, pi.Name, exA?.Message ?? va, exB?.Message ?? vb);
                            continue;
                        }

                        IComparer special = _options.SpezialComparers.FirstOrDefault(c => c.IsMatch(pi));
                        if (special != null)
                            special.Compare(va, vb, _result, path, pi.Name);
                        else
                            CompareValues(va, vb, path, pi.Name, depth);
                    }
                }
                finally
                {
                    _active.Remove(pair);
                }
            }

            private void CompareValues(object va, object vb, PropertyPath path, string name, int depth)
            {
                if (ReferenceEquals(va, vb)) return;
                if (va == null || vb == null)
                {
                    _result.AddDifference(path, name, va, vb);
                    return;
                }

                Type type = va.GetType();
                if (type != vb.GetType() && (IsValue(type) || IsValue(vb.GetType())))
                {
                    _result.AddDifference(path, name, va, vb);
                    return;
                }

                if (IsValue(type))
                {
                    if (!va.Equals(vb)) _result.AddDifference(path, name, va, vb);
                    return;
                }

                if (va is IEnumerable ea && vb is IEnumerable eb)
                {
                    var la = ea.Cast<object>().ToList();
                    var lb = eb.Cast<object>().ToList();
                    PropertyPath nested = path.GetNested(name);
                    if (la.Count != lb.Count)
                        _result.AddDifference(nested, "Count", la.Count, lb.Count);
                    for (int i = 0; i < System.Math.Min(la.Count, lb.Count); i++)
                        CompareValues(la[i], lb[i], nested, "[" + i + "]", depth + 1);
                    return;
                }

                CompareProperties(va, vb, path.GetNested(name), depth + 1);
            }

            private static PropertyInfo FindProperty(Type type, string name) =>
                type.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && !IsIndexer(p));

            private static object Read(PropertyInfo pi, object owner, out Exception error)
            {
                error = null;
                try { return pi.GetValue(owner, null); }
                catch (TargetInvocationException e) { error = e.InnerException ?? e; }
                catch (Exception e) { error = e; }
                return null;
            }

            /// <summary>Compared with Equals: primitives, enums, strings and other types that define their own Equals.</summary>
            private static bool IsValue(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
                Type declaring = t.GetMethod("Equals", new[] { typeof(object) })?.DeclaringType;
                return declaring != null && declaring != typeof(object) && declaring != typeof(ValueType);
            }
        }

        private sealed class PairComparer : IEqualityComparer<Tuple<object, object>>
        {
            public bool Equals(Tuple<object, object> p, Tuple<object, object> q) =>
                ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2);

            public int GetHashCode(Tuple<object, object> p) =>
                RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }
    }

    /// <summary>Compares two doubles within an allowed deviation; two "not set" values count as equal.</summary>
    public class DoubleComparer : IComparer
    {
        private readonly double _deviation;

        public DoubleComparer(double deviation = 1E-05) { _deviation = deviation; }

        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            if (x == null && y == null) return;
            if (x == null || y == null)
            {
                result.AddDifference(propertyPath, propertyName, x, y);
                return;
            }
            double a = Convert.ToDouble(x), b = Convert.ToDouble(y);
            if (!Equal(a, b, _deviation)) result.AddDifference(propertyPath, propertyName, a, b);
        }

        public bool IsMatch(PropertyInfo pi) => pi.PropertyType == typeof(double) || pi.PropertyType == typeof(double?);

        internal static bool Equal(double a, double b, double deviation) =>
            (!a.IsProper() && !b.IsProper()) || SYBETROMath.IsInTolerance(a, b, deviation);
    }

    /// <summary>
    /// Compares two Vec3D component by component within an allowed deviation and reports each
    /// differing component under its own name (X/Y/Z, or I/J/K for direction-like properties).
    /// </summary>
    public class Vec3DComparer : IComparer
    {
        public enum Usage
        {
            /// <summary>Every Vec3D property; component names follow the property name.</summary>
            Xyz,
            /// <summary>Position-like Vec3D properties; components X, Y, Z.</summary>
            XyzProperties,
            /// <summary>Direction-like Vec3D properties (normals, directions, orientations); components I, J, K.</summary>
            IjkProperties,
        }

        private static readonly string[] XyzNames = { "X", "Y", "Z" };
        private static readonly string[] IjkNames = { "I", "J", "K" };

        private readonly Usage _usage;
        private readonly double _deviation;

        public Vec3DComparer(Usage usage, double deviation = 1E-05)
        {
            _usage = usage;
            _deviation = deviation;
        }

        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            Vec3D a = x as Vec3D, b = y as Vec3D;
            if (a == null && b == null) return;
            if (a == null || b == null)
            {
                result.AddDifference(propertyPath, propertyName, a, b);
                return;
            }

            string[] names = _usage == Usage.IjkProperties ? IjkNames
                : _usage == Usage.XyzProperties ? XyzNames
                : GetDimensionNames(propertyName, propertyPath);
            PropertyPath nested = propertyPath.GetNested(propertyName);
            for (int c = 0; c < 3; c++)
                if (!DoubleComparer.Equal(a[c], b[c], _deviation))
                    result.AddDifference(nested, names[c], a[c], b[c]);
        }

        public bool IsMatch(PropertyInfo pi)
        {
            if (pi.PropertyType != typeof(Vec3D)) return false;
            switch (_usage)
            {
                case Usage.XyzProperties: return !IsIjkProperty(pi.Name);
                case Usage.IjkProperties: return IsIjkProperty(pi.Name);
                default: return true;
            }
        }

        private static readonly string[] IjkWords = { "Dir", "Normal", "Orientation", "Axis", "Vector" };

        /// <summary>A direction-like property name: contains Dir(ection), Normal, Orientation, Axis or Vector.</summary>
        public static bool IsIjkProperty(string propertyName) =>
            propertyName != null && IjkWords.Any(w => propertyName.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);

        /// <summary>
        /// The three component names for a vector property: I/J/K for a direction-like property,
        /// else X/Y/Z. For a "Nominal"/"Measured" part the owning property (last path name) decides.
        /// </summary>
        public static string[] GetDimensionNames(string propertyName, PropertyPath propertyPath)
        {
            string name = propertyName;
            if ((name == "Nominal" || name == "Measured") && propertyPath != null && propertyPath.Names.Count > 0)
                name = propertyPath.Names[propertyPath.Names.Count - 1];
            return (string[])(IsIjkProperty(name) ? IjkNames : XyzNames).Clone();
        }
    }
}
