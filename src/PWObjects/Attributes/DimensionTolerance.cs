/*
 * Stores a lower and an upper bound of any type, and each concrete class decides in IsProper
 * whether the pair is a usable tolerance; DimensionTolerance does this for single double values.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Base class for all tolerances
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public abstract class DimensionToleranceBase<T>
    {
        /// <summary>
        /// Being private, it cannot be called by derived classes, so they must supply bounds or
        /// another tolerance.
        /// </summary>
        private DimensionToleranceBase()
        {
            
        }
        
        public DimensionToleranceBase(T lower, T upper)
        {
            Lower = lower;
            Upper = upper;
        }

        /// <summary>
        /// Assigns the bounds directly; when T is a reference type, both tolerances then refer to
        /// the same bound objects.
        /// </summary>
        public DimensionToleranceBase(DimensionToleranceBase<T> tol)
        {
            Lower = tol.Lower;
            Upper = tol.Upper;
        }
        
        public T Lower { get; set; }
        public T Upper { get; set; }

        public abstract bool IsProper();

        #region Debugger

        string DebuggerDisplay
        {
            get { return string.Format(CultureInfo.InvariantCulture, "L={0}; U={1}", Lower, Upper); }
        }

        #endregion
    }

    /// <summary>
    /// Class used to represent 1D tolerances - holds upper and lower tolerance of one dimension.
    /// </summary>
    [Serializable]
    public class DimensionTolerance : DimensionToleranceBase<double>
    {
        public DimensionTolerance(double lower, double upper)
            : base(lower, upper)
        {
        }

        public DimensionTolerance(DimensionTolerance tol) : base(tol)
        {
            
        }

        /// <summary>
        /// Both bounds must be set, neither may sit at the double extremes, and they must differ:
        /// (-0.5, 0.5) is proper, but (0, 0) and (MaxValue, 0.5) are not.
        /// </summary>
        public override bool IsProper()
        {
            return !Lower.Equals(Double.MaxValue)
                   && !Upper.Equals(Double.MaxValue)
                   && !Lower.Equals(Double.MinValue)
                   && !Upper.Equals(Double.MinValue)
                   && !Lower.Equals(Upper);
        }
    }
}
