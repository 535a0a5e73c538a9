// Replacement of the macro-command library, written from this project's calls: the out values (MString, MDbl, MInt, MStringList).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MsclEngine
{
    public delegate void ValueChangedEventHandler<T>(ValueChangedEventArgs<T> e);

    [Serializable]
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T newValue) { NewValue = newValue; }
        public T NewValue { get; }
    }

    /// <summary>A value the host fills in answer to a query; written into the macro text by its variable name.</summary>
    [Serializable]
    public abstract class MValue
    {
        protected MValue(string name = null) { Name = name; }

        public string Name { get; set; }

        public abstract bool IsValueProper();

        /// <summary>Takes the host's answer (string, double or list of strings), converted to this value's type.</summary>
        internal abstract void Fill(object hostValue);

        protected static string AsString(object v)
        {
            switch (v)
            {
                case string s: return s;
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case IList<string> l: return string.Join(",", l);
                default: return null;
            }
        }

        protected static double? AsDouble(object v)
        {
            if (v is double d) return d;
            if (v is IList<string> l && l.Count == 1) v = l[0];
            return v is string s && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : (double?)null;
        }
    }

    [Serializable]
    public sealed class MString : MValue
    {
        public MString() { }
        public MString(string name, string value) : base(name) { Value = value; }

        public string Value { get; set; }

        [field: NonSerialized]
        public event ValueChangedEventHandler<string> EventValueChanged;

        public override bool IsValueProper() => Value != null;

        internal override void Fill(object hostValue)
        {
            var v = hostValue is IList<string> l && l.Count == 1 ? l[0] : AsString(hostValue);
            if (v == null) return;
            Value = v;
            EventValueChanged?.Invoke(new ValueChangedEventArgs<string>(v));
        }

        public static explicit operator string(MString s) => s?.Value;
        public override string ToString() => Value;
    }

    [Serializable]
    public sealed class MDbl : MValue
    {
        public MDbl() { }
        public MDbl(string name, double? value = null) : base(name) { Value = value; }

        public double? Value { get; set; }

        [field: NonSerialized]
        public event ValueChangedEventHandler<double> EventValueChanged;

        public override bool IsValueProper() => Value.HasValue && !double.IsNaN(Value.Value);

        internal override void Fill(object hostValue)
        {
            var v = AsDouble(hostValue);
            if (v == null) return;
            Value = v;
            EventValueChanged?.Invoke(new ValueChangedEventArgs<double>(v.Value));
        }

        public static explicit operator double(MDbl d) => d.Value.Value;
        // Comparisons with a number; an unset value compares false.
        public static bool operator >(MDbl a, double b) => a?.Value > b;
        public static bool operator <(MDbl a, double b) => a?.Value < b;
        public static bool operator >=(MDbl a, double b) => a?.Value >= b;
        public static bool operator <=(MDbl a, double b) => a?.Value <= b;
        public override string ToString() => Value?.ToString("R", CultureInfo.InvariantCulture);
    }

    [Serializable]
    public sealed class MInt : MValue
    {
        public MInt() { }
        public MInt(string name, int? value = null) : base(name) { Value = value; }

        public int? Value { get; set; }

        [field: NonSerialized]
        public event ValueChangedEventHandler<int> EventValueChanged;

        public override bool IsValueProper() => Value.HasValue;

        internal override void Fill(object hostValue)
        {
            var d = AsDouble(hostValue);
            if (d == null || double.IsNaN(d.Value) || double.IsInfinity(d.Value)) return;
            var v = (int)Math.Round(d.Value);
            Value = v;
            EventValueChanged?.Invoke(new ValueChangedEventArgs<int>(v));
        }

        public static explicit operator int(MInt i) => i.Value.Value;
        // Comparisons with a number; an unset value compares false.
        public static bool operator >(MInt a, int b) => a?.Value > b;
        public static bool operator <(MInt a, int b) => a?.Value < b;
        public static bool operator >=(MInt a, int b) => a?.Value >= b;
        public static bool operator <=(MInt a, int b) => a?.Value <= b;
        public override string ToString() => Value?.ToString(CultureInfo.InvariantCulture);
    }

    [Serializable]
    public sealed class MStringList : MValue
    {
        public MStringList() { }
        public MStringList(string name, List<string> value = null) : base(name) { Value = value; }

        public List<string> Value { get; set; }

        [field: NonSerialized]
        public event ValueChangedEventHandler<List<string>> EventValueChanged;

        public override bool IsValueProper() => Value != null;

        internal override void Fill(object hostValue)
        {
            var v = hostValue is IList<string> l ? l.ToList() : AsString(hostValue) is string s ? new List<string> { s } : null;
            if (v == null) return;
            Value = v;
            EventValueChanged?.Invoke(new ValueChangedEventArgs<List<string>>(v));
        }

        public override string ToString() => Value == null ? null : string.Join(",", Value);
    }
}
