namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;
    using SYBETRO.Tools;
    using SYBETRO.Tools.Math;

    /// <summary>
    /// Tolerance for 3D dimensions
    /// </summary>
    [Serializable]
    public partial class Dimension3dTolerance: DimensionToleranceBase<Vec3D>
    {
        public Dimension3dTolerance(Vec3D lower, Vec3D upper)
            : base(lower, upper)
        {
        }

        /// <summary>
        /// Shares the bound vectors of tol, because the base copies the references.
        /// </summary>
        public Dimension3dTolerance(DimensionToleranceBase<Vec3D> tol) : base(tol)
        {
            
        }

        /// <summary>
        /// As for one dimension: both bounds set and not equal.
        /// </summary>
        public override bool IsProper()
        {
            return Lower.IsProper() && Upper.IsProper() && !Lower.Equals(Upper);
        }
    }
}
