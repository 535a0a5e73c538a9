/*
 * Comparers plug into the object comparison by type match: IsMatch checks a property's declared
 * type, and Compare records differences in an ObjectComparerResult under a nested PropertyPath.
 * Most of them treat two nulls as equal and a single null as one difference at the parent path.
 * They then delegate to inner comparers built with the same deviation: DimComparer uses
 * DoubleComparer and ToleranceComparer, and Dim3DComparer uses DimComparer per axis.
 * CustomPropertiesComparer stands apart and compares custom property strings leniently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using SYBETRO.PW.CustomProperties;
using SYBETRO.Tools.LoggingSystem;
using SYBETRO.Tools.ObjectCompare;

namespace SYBETRO.PW.PWObjects.Attributes.Compare
{
    /// <summary>
    /// Walks only the custom properties of x and looks each key up on y; keys present only on y are
    /// not visited.
    /// </summary>
    public class CustomPropertiesComparer
    {
        private static readonly SYBETRO.Tools.LoggingSystem.DLog.Logger Log = SYBETRO.Tools.LoggingSystem.DLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Properties with these names are never reported as different.
        /// </summary>
        private static List<string> Ignored { get; set; } = new List<string>()
        {
            ObjectCustomProperties.LastUpdateSYBETROVersion.Name,
            ObjectCustomProperties.HistoryDateTime.Name,
            ObjectCustomProperties.Filename.Name,
        };

        public static void Compare(IPwObject x, IPwObject y, ObjectComparerResult result, PropertyPath propertyPath)
        {
            // When y is a PwObjectBase it is asked to read its values for the keys of x before
            // comparing; other IPwObject types are compared as they are.
            PwObjectBase ly = y as PwObjectBase;
            ly?.ReadCpValues(x.CustomProperties.Keys);

            PropertyPath nested = propertyPath.GetNested("CustomProperties");

            foreach (var cp in x.CustomProperties)
            {
                try
                {
                    if (Ignored.Contains(cp.Key.Name))
                    {
                        continue;
                    }

                    string a = cp.Value.Value;
                    string b = y.GetCPVal(cp.Key);

                    if (!StringEquals(a, b))
                    {
                        result.AddDifference(nested, cp.Key.Name, a, b);
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one property becomes a difference holding "UnexpectedException"
                    // and the message, and the loop goes on with the next property.
                    result.AddDifference(nested, cp.Key.Name, "UnexpectedException", ex.Message);
                    Log.Error(ex, nameof(Compare));
                }
            }
        }

        /// <summary>
        /// Example: null and "" are equal, "Abc" equals "aBC", and "a b c" equals "ABC" once all
        /// whitespace is removed; null against "x" is unequal.
        /// </summary>
        private static bool StringEquals(string a, string b)
        {
            if (string.IsNullOrEmpty(a) && string.IsNullOrEmpty(b))
            {
                return true;
            }

            if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Reached only when at most one side is empty, so a null here means the other side has
            // text.
            if (a == null || b == null)
            {
                return false;
            }

            string aa = Regex.Replace(a, @"\s", "");
            string bb = Regex.Replace(b, @"\s", "");
            return string.Equals(aa, bb, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Compares sub-objects by name only.
    /// </summary>
    public class SubObjectComparer : IComparer
    {
        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            SubObject lx = x as SubObject;
            SubObject ly = y as SubObject;

            if (lx == null && ly == null)
            {
                return;
            }

            // A missing left-hand sub-object records nothing; only a missing right-hand one is
            // reported, at the parent path.
            if (lx == null)
            {
                return;
            }

            if (ly == null)
            {
                result.AddDifference(propertyPath, propertyName, lx?.Name, ly?.Name);
                return;
            }

            PropertyPath nested = propertyPath.GetNested(propertyName);

            if (lx.Name != ly.Name)
            {
                // Example: "P1" against "P1_PT" counts as the same sub-object; any other name
                // mismatch is a difference under "Name".
                if(ly.Name != null && ly.Name.EndsWith("_PT") && ly.Name == lx.Name + "_PT")
                {
                    return;
                }
                result.AddDifference(nested, "Name", lx.Name, ly.Name);
            }
        }

        public bool IsMatch(PropertyInfo pi) 
        {
            return pi.PropertyType == typeof(SubObject);
        }
    }

    /// <summary>
    /// Compares only the Nominal vector of a property named Normal, always with the ijk comparer
    /// and the given deviation.
    /// </summary>
    public class Vec3DNormalComparer : IComparer
    {
        private readonly IComparer _ijkComparer;
        
        public Vec3DNormalComparer(double deviation = 1E-05)
        {
            _ijkComparer = new Vec3DComparer(Vec3DComparer.Usage.IjkProperties, deviation);
        }

        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            IAttribute<SYBETRO.Tools.Math.Vec3D> lx = x as IAttribute<SYBETRO.Tools.Math.Vec3D>;
            IAttribute<SYBETRO.Tools.Math.Vec3D> ly = y as IAttribute<SYBETRO.Tools.Math.Vec3D>;

            if (lx == null && ly == null)
            {
                return;
            }

            if (lx == null || ly == null)
            {
                result.AddDifference(propertyPath, propertyName, lx, ly);
                return;
            }

            PropertyPath nested = propertyPath.GetNested(propertyName);

            _ijkComparer.Compare(lx.Nominal, ly.Nominal, result, nested, "Nominal");
        }

        public bool IsMatch(PropertyInfo pi) 
        {
            // Needs both the exact declared type and the name "Normal"; other Vec3D attribute
            // properties don't match here.
            return pi.PropertyType == typeof(IAttribute<SYBETRO.Tools.Math.Vec3D>) && pi.Name == "Normal";
        }
    }

    /// <summary>
    /// Compares only Nominal, choosing the xyz or ijk comparer from the property name.
    /// </summary>
    public class Vec3DPropertyComparer : IComparer
    {
        private readonly IComparer _xyzComparer;
        private readonly IComparer _ijkComparer;

        public Vec3DPropertyComparer(double deviation = 1E-05)
        {
            _xyzComparer = new Vec3DComparer(Vec3DComparer.Usage.XyzProperties, deviation);
            _ijkComparer = new Vec3DComparer(Vec3DComparer.Usage.IjkProperties, deviation);
        }

        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            Vec3DProperty lx = x as Vec3DProperty;
            Vec3DProperty ly = y as Vec3DProperty;

            if (lx == null && ly == null)
            {
                return;
            }

            if (lx == null || ly == null)
            {
                result.AddDifference(propertyPath, propertyName, lx, ly);
                return;
            }

            PropertyPath nested = propertyPath.GetNested(propertyName);

            IComparer comp = _xyzComparer;
            if (Vec3DComparer.IsIjkProperty(propertyName))
            {
                comp = _ijkComparer;
            }

            comp.Compare(lx.Nominal, ly.Nominal, result, nested, "Nominal");
        }

        public bool IsMatch(PropertyInfo pi)
        {
            return pi.PropertyType == typeof(Vec3DProperty);
        }
    }


    /// <summary>
    /// Compares each axis of a 3D dimension with DimComparer, labelling the axes with names from
    /// GetDimensionNames.
    /// </summary>
    public class Dim3DComparer : IComparer
    {
        private readonly IComparer _dimComparer;

        public Dim3DComparer(double deviation = 1E-05)
        {
            _dimComparer = new DimComparer(deviation);
        }

        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            IDimension3D lx = x as IDimension3D;
            IDimension3D ly = y as IDimension3D;

            if (lx == null && ly == null)
            {
                return;
            }

            if (lx == null || ly == null)
            {
                result.AddDifference(propertyPath, propertyName, lx, ly);
                return;
            }

            // Must yield at least three names, one per axis, or the indexing below throws.
            string[] names = Vec3DComparer.GetDimensionNames(propertyName, propertyPath);
            PropertyPath nested = propertyPath.GetNested(propertyName);

            _dimComparer.Compare(lx.X, ly.X, result, nested, names[0]);
            _dimComparer.Compare(lx.Y, ly.Y, result, nested, names[1]);
            _dimComparer.Compare(lx.Z, ly.Z, result, nested, names[2]);
        }

        public bool IsMatch(PropertyInfo pi)
        {
            return pi.PropertyType == typeof(IDimension3D);
        }
    }

    public class ToleranceComparer : IComparer
    {
        private IComparer _doubleComparer;

        public ToleranceComparer(double deviation = 1E-05)
        {
            _doubleComparer = new DoubleComparer(deviation);
        }

        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            DimensionTolerance lx = x as DimensionTolerance;
            DimensionTolerance ly = y as DimensionTolerance;

            if (lx == null && ly == null)
            {
                return;
            }

            if (lx == null || ly == null)
            {
                result.AddDifference(propertyPath, propertyName, lx, ly);
                return;
            }

            // Two tolerances that are both not proper count as equal; if only one is proper, Lower
            // and Upper are still compared.
            if(!lx.IsProper() && !ly.IsProper())
            {
                return;
            }

            PropertyPath nested = propertyPath.GetNested(propertyName);

            _doubleComparer.Compare(lx.Lower, ly.Lower, result, nested, "Lower");
            _doubleComparer.Compare(lx.Upper, ly.Upper, result, nested, "Upper");
        }

        public bool IsMatch(PropertyInfo pi)
        {
            return pi.PropertyType == typeof(DimensionTolerance);
        }
    }

    /// <summary>
    /// Compares Nominal and then Tolerance under the nested path, both with one shared deviation.
    /// </summary>
    public class DimComparer : IComparer
    {
        private IComparer _doubleComparer;
        private IComparer _toleranceComparer;

        public DimComparer(double deviation = 1E-05)
        {
            _doubleComparer = new DoubleComparer(deviation);
            _toleranceComparer = new ToleranceComparer(deviation);
        }

        public void Compare(object x, object y, ObjectComparerResult result, PropertyPath propertyPath, string propertyName)
        {
            IDimension<double> lx = x as IDimension<double>;
            IDimension<double> ly = y as IDimension<double>;

            if (lx == null && ly == null)
            {
                return;
            }

            if (lx == null || ly == null)
            {
                result.AddDifference(propertyPath, propertyName, lx, ly);
                return;
            }

            PropertyPath nested = propertyPath.GetNested(propertyName);

            _doubleComparer.Compare(lx.Nominal, ly.Nominal, result, nested, "Nominal");
            _toleranceComparer.Compare(lx.Tolerance, ly.Tolerance, result, nested, "Tolerance");
        }

        public bool IsMatch(PropertyInfo pi)
        {
            // Checks the declared type exactly, so a property typed as a class implementing
            // IDimension<double> does not match.
            return pi.PropertyType == typeof(IDimension<double>);
        }
    }    
}
