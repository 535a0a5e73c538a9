// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Diagnostics;
using System.Windows.Forms;
using SYBETRO.Tools.LoggingSystem.DLog;
using SYBETRO.Tools.Math;

namespace SYBETRO.Tools
{
    public static class SYBETROTools
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>Logs a failed assertion (message formatted with args if any) and goes on.</summary>
        public static void Assert(bool condition, string message = null, params object[] args)
        {
            if (condition) return;
            string text = message == null ? "" : args != null && args.Length > 0 ? message.TryFormat(args) : message;
            var caller = new StackFrame(1, false).GetMethod();
            new Logger(caller?.DeclaringType?.FullName ?? "?").Error("Assertion failed: " + text, caller?.Name);
        }

        /// <summary>Shows an information message box (and logs the message).</summary>
        public static void ShowInfoMsg(string message)
        {
            Log.Info(message, nameof(ShowInfoMsg));
            MessageBox.Show(message, "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>A developer message: always logged, shown in a message box only while a debugger is attached.</summary>
        public static void ShowDbgMsg(string message)
        {
            Log.Debug(message, nameof(ShowDbgMsg));
            if (Debugger.IsAttached)
                MessageBox.Show(message, "Debug", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The two focus points of an ellipse: on the major axis through the centre, each at
        /// sqrt(a² - b²) from it (a, b the semi-axes). Undefined vectors when an input is not proper.
        /// </summary>
        public static void GetFocusPoint(out Vec3D focus1, out Vec3D focus2, Vec3D center, Vec3D majorAxisDirection,
            double majorDiameter, double minorDiameter)
        {
            focus1 = Vec3D.UNDEFINED;
            focus2 = Vec3D.UNDEFINED;
            if (Vec3D.IsNullOrNotProper(center) || Vec3D.IsNullOrNotProper(majorAxisDirection)
                || !majorDiameter.IsProper() || !minorDiameter.IsProper())
                return;
            double len = majorAxisDirection.Length;
            if (len == 0) return;
            double a = System.Math.Abs(majorDiameter) / 2, b = System.Math.Abs(minorDiameter) / 2;
            double c = System.Math.Sqrt(System.Math.Max(a * a - b * b, 0));
            Vec3D offset = majorAxisDirection * (c / len);
            focus1 = center + offset;
            focus2 = center - offset;
        }
    }

    public static class Extensions
    {
        /// <summary>False for NaN, infinities and the ±double.MaxValue "no value" markers.</summary>
        public static bool IsProper(this double value) =>
            !double.IsNaN(value) && !double.IsInfinity(value) && System.Math.Abs(value) != double.MaxValue;

        public static bool IsNewer(this Version version, Version other) => other == null || (version != null && version > other);
        public static bool IsOlder(this Version version, Version other) => other != null && (version == null || version < other);

        public static void AddNotNull<T>(this System.Collections.Generic.ICollection<T> list, T item)
        {
            if (item != null) list.Add(item);
        }

        public static void AddNotNull<T>(this System.Collections.Generic.ICollection<T> list, System.Collections.Generic.IEnumerable<T> items)
        {
            if (items == null) return;
            foreach (T item in items)
                if (item != null) list.Add(item);
        }

        /// <summary>The text parsed in the invariant culture; 0 when it is not a number.</summary>
        public static double AsDouble(this string text) =>
            double.TryParse(text, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0.0;

        /// <summary>An independent copy of the string; null stays null.</summary>
        public static string MakeCopySafe(this string s) => s == null ? null : new string(s.ToCharArray());

        /// <summary>string.Format in the current culture; on a bad format the text and the arguments are returned unformatted.</summary>
        public static string TryFormat(this string format, params object[] args)
        {
            if (format == null) return null;
            try { return string.Format(format, args ?? new object[0]); }
            catch (FormatException) { return format + " [" + string.Join(", ", args ?? new object[0]) + "]"; }
        }
    }

    /// <summary>A lazily created value that can be dropped so the next read creates it again.</summary>
    public class ResettableLazy<T>
    {
        private readonly Func<T> _factory;
        private readonly object _lock = new object();
        private Lazy<T> _lazy;

        public ResettableLazy(Func<T> factory)
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
            Reset();
        }

        public T Value { get { lock (_lock) return _lazy.Value; } }

        public void Reset()
        {
            lock (_lock) _lazy = new Lazy<T>(_factory);
        }
    }

    public static class ParseEnum
    {
        /// <summary>Parses an enum member by its name or by its [NameAttribute] text (e.g. "CNC Probe").</summary>
        public static bool TryParse<TEnum>(string value, bool ignoreCase, out TEnum result) where TEnum : struct
        {
            result = default(TEnum);
            if (string.IsNullOrWhiteSpace(value)) return false;
            value = value.Trim();
            var cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var field in typeof(TEnum).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                var name = (NameAttribute)Attribute.GetCustomAttribute(field, typeof(NameAttribute));
                if (string.Equals(field.Name, value, cmp) || (name != null && string.Equals(name.Name, value, cmp)))
                {
                    result = (TEnum)field.GetValue(null);
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>The display/host name of an enum member.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NameAttribute : Attribute
    {
        public NameAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>A description given by its resource key; Description is the key itself (the callers name no resource source).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string resourceKey) : base(resourceKey) { }
    }

    public interface IVersionGetter
    {
        Version GetSYBETROVersion();
        Version GetPolyWorksVersion();
    }

    /// <summary>Handed in by the add-in; src declares a field of it but calls no member.</summary>
    public interface IPathGetter { }
}
