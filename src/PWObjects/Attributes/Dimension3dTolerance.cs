namespace SYBETRO.PW.PWObjects.Attributes
{
    using System;
    using SYBETRO.Tools.Math;

    /// <summary>
    /// Tolerance for 3D dimensions
    /// </summary>
    [Serializable]
    public partial class Dimension3dTolerance: DimensionToleranceBase<Vec3D>
    {
        /// <summary>
        /// IsProper is not overridden here and must be provided by another part of this partial
        /// class.
        /// </summary>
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
    }
}
