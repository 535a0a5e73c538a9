/*
 * Models an angle feature between a feature and a reference feature, and exposes three planar
 * angles and one spatial angle as read-only dimensions. Creation appends an angle-create call to
 * the base command. An update rewrites only the two feature links through tree-view property
 * commands, reference first and then feature. Both feature names are read back by getter commands
 * keyed by this object's Name.
 */
using System;
using SYBETRO.PW.PWObjects.Attributes;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwAngle : PwLinkableObject, IAngle
    {
        private Dim m_Angle3D;

        public PwAngle()
        {
            this.XyAngle = new Dim(EName.X_Y_Angle, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY | DimFlag.NOMINAL_READ_COULD_FAIL);
            this.YzAngle = new Dim(EName.Y_Z_Angle, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY | DimFlag.NOMINAL_READ_COULD_FAIL);
            this.ZxAngle = new Dim(EName.Z_X_Angle, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY | DimFlag.NOMINAL_READ_COULD_FAIL);

            // Unlike the three planar angles, the spatial angle has no NOMINAL_READ_COULD_FAIL
            // flag, and it is held in a field exposed only through Angle3D.
            m_Angle3D = new Dim(EName.ANGLE_3D_1, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY);
        }

        public override bool HasNominal { get; protected set; }

        public override bool HasMeasured { get; protected set; }

        public override EObject.TYPE GetPwType() { return EObject.TYPE.ANGLE; }

        protected override Command CreateInPwInternal()
        {
            // The base command comes first, so the angle creation is appended after whatever it
            // already holds.
            var cmd = base.CreateInPwInternal();

            cmd.Append(Command.FeatureAngleCreate(FeatureName, ReferenceFeatureName, Name));

            return cmd;
        }

        protected override Command UpdateInPwInternal()
        {
            var cmd = new Command();

			cmd.Append(Command.TreeviewFeatureAnglePropertiesSource_FeatureReference_Feature(ReferenceFeatureName, Name));
            cmd.Append(Command.TreeviewFeatureAnglePropertiesSource_FeatureFeature(FeatureName, Name));

            return cmd;
        }

		protected override Command GetFeatureCommand(out MString feature)
	    {
			return Command.TreeviewFeatureAnglePropertiesSource_FeatureFeatureGet(out feature, this.Name);
		}

		protected override Command GetReferenceFeatureCommand(out MString refFeature)
	    {
			return Command.TreeviewFeatureAnglePropertiesSource_FeatureReference_FeatureGet(out refFeature, this.Name);
		}

        public override Command GetMiddlePointCommand()
        {
            // An angle produces no middle point command, so callers receive null.
            return null;
        }

        #region IAngle

        public IDimension<double> Angle3D => m_Angle3D;

        public IDimension<double> XyAngle { get; }
        public IDimension<double> YzAngle { get; }
        public IDimension<double> ZxAngle { get; }

        #endregion
    }
}
