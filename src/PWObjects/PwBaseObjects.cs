/*
 * Two abstract feature layers: the first gives derived features a required nominal-and-measured
 * XYZ position and a measured, read-only 3D distance. The second replaces delete-and-recreate
 * updating with in-place updates. Subclasses supply UpdatePrimitiveInternal, and for each
 * primitive state the update either changes an existing primitive or creates a missing one.
 */
using System;
using System.Linq;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.Tools.ObjectCompare;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public abstract class PwDistance3dFeature : PwFeature, IDistance3dObject
    {
        protected Dim m_Distance3D;

        protected PwDistance3dFeature()
        {
            m_Position = new Dim3D(EName.X, EName.Y, EName.Z, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);

            m_Distance3D = new Dim(EName.DIST_3D, this, DimFlag.MEASURED | DimFlag.READONLY);
        }
        
        public IDimension<double> Distance3D { get { return m_Distance3D; } }
    }

    [Serializable]
    public abstract class ReallyUpdateableFeature : PwDistance3dFeature
    {
        protected abstract MsclEngine.Command UpdatePrimitiveInternal(PrimitiveState primitiveState);

        protected override MsclEngine.Command UpdateInPwInternal()
        {
            // Refreshes HasNominal and HasMeasured from PW first, because the branches below
            // choose between updating and creating based on them.
            CheckNominalAndMeasuredComponents();

            var result = new MsclEngine.Command();
            
            if (HasNominal)
            {
                result.Append(UpdatePrimitiveInternal(PrimitiveState.Nominal));
                // Orientation is adjusted with true after an in-place update and with false after
                // a fresh creation.
                result.Append(AdjustInSpaceOrientation(true));
            }
            else if (CanBeCreated(PrimitiveState.Nominal))
            {
                result.Append(CreatePrimitiveInternal(PrimitiveState.Nominal));
                result.Append(AdjustInSpaceOrientation(false));
            }

            // The measured primitive is handled only when the measured X is not negative infinity,
            // a creation command is set and the feature has no sub-objects; otherwise only the
            // nominal side changes.
            if (!double.IsNegativeInfinity(this.Position.Measured.x) && CreationCommand != null && SubObjects.Count == 0)
            {
                if (HasMeasured)
                {
                    result.Append(UpdatePrimitiveInternal(PrimitiveState.Measured));
                }
                else if (CanBeCreated(PrimitiveState.Measured))
                {
                    result.Append(CreatePrimitiveInternal(PrimitiveState.Measured));
                }
            }

            return result;
        }
    }
}
