// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Globalization;

namespace SYBETRO.Tools.Math
{
    /// <summary>A mutable 3D vector; x, y, z and i, j, k name the same components. double.MaxValue marks "no value".</summary>
    [Serializable]
    public class Vec3D : IEquatable<Vec3D>
    {
        public double x, y, z;

        public Vec3D() { }
        public Vec3D(double all) : this(all, all, all) { }
        public Vec3D(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public Vec3D(Vec3D other) : this(other.x, other.y, other.z) { }

        public double i { get => x; set => x = value; }
        public double j { get => y; set => y = value; }
        public double k { get => z; set => z = value; }

        public double this[int index]
        {
            get => index == 0 ? x : index == 1 ? y : index == 2 ? z : throw new IndexOutOfRangeException();
            set
            {
                if (index == 0) x = value;
                else if (index == 1) y = value;
                else if (index == 2) z = value;
                else throw new IndexOutOfRangeException();
            }
        }

        /// <summary>A new vector with every component set to the "no value" marker.</summary>
        public static Vec3D UNDEFINED => new Vec3D(double.MaxValue);
        public static Vec3D X_ONE => new Vec3D(1, 0, 0);
        public static Vec3D Y_ONE => new Vec3D(0, 1, 0);
        public static Vec3D Z_ONE => new Vec3D(0, 0, 1);

        public double Length => System.Math.Sqrt(x * x + y * y + z * z);

        public bool IsProper() => x.IsProper() && y.IsProper() && z.IsProper();
        public static bool IsNullOrNotProper(Vec3D v) => v == null || !v.IsProper();

        public bool IsZero() => System.Math.Abs(x) <= 1E-12 && System.Math.Abs(y) <= 1E-12 && System.Math.Abs(z) <= 1E-12;

        /// <summary>Each component of other lies within tolerance of this one's.</summary>
        public bool IsInTolerance(Vec3D other, double tolerance) =>
            other != null && SYBETROMath.IsInTolerance(x, other.x, tolerance)
                          && SYBETROMath.IsInTolerance(y, other.y, tolerance)
                          && SYBETROMath.IsInTolerance(z, other.z, tolerance);

        /// <summary>Mirrors in place across the ZX plane (negates y).</summary>
        public void MirrorByZXPlane() => y = -y;

        public static Vec3D Cross(Vec3D a, Vec3D b) =>
            new Vec3D(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vec3D Abs(Vec3D v) => new Vec3D(System.Math.Abs(v.x), System.Math.Abs(v.y), System.Math.Abs(v.z));

        public static Vec3D operator +(Vec3D a, Vec3D b) => new Vec3D(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vec3D operator -(Vec3D a, Vec3D b) => new Vec3D(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vec3D operator *(Vec3D v, double f) => new Vec3D(v.x * f, v.y * f, v.z * f);
        public static Vec3D operator *(double f, Vec3D v) => v * f;
        public static explicit operator Vec3D(double all) => new Vec3D(all);

        /// <summary>Components formatted in the invariant culture and joined by separator; "not set" components print as "-".</summary>
        public string ToSafeStr(string format, string separator) =>
            string.Join(separator, Str(x, format), Str(y, format), Str(z, format));

        private static string Str(double d, string format) => d.IsProper() ? d.ToString(format, CultureInfo.InvariantCulture) : "-";

        public bool Equals(Vec3D v) => v is object && v.x.Equals(x) && v.y.Equals(y) && v.z.Equals(z);
        public override bool Equals(object obj) => Equals(obj as Vec3D);
        public override int GetHashCode() => (x.GetHashCode() * 397 ^ y.GetHashCode()) * 397 ^ z.GetHashCode();
        public override string ToString() => ToSafeStr("G", "; ");
    }
}

namespace SYBETRO.Tools
{
    public static class SYBETROMath
    {
        public static bool IsInTolerance(double a, double b, double tolerance) =>
            a.Equals(b) || System.Math.Abs(a - b) <= tolerance;
    }
}
