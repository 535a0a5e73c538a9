/*
 * Models a line feature whose attributes are dimension objects tied to this feature, and turns its
 * geometry into engine commands. The constructor builds the midpoint, origin, orientation, length
 * and 3D-angle attributes; the origin is read through GetOriginCmd, which queries the nominal or
 * measured primitive. After parsing, comparison-point sub-objects get referenced feature points.
 * CreatePrimitiveInternal then builds the line either from the first two sub-objects or from
 * origin, orientation and length.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwLine : PwFeature, ILine
    {
        public Vec3DProperty Origin { get; }
        public IDimension3D MidPoint { get; }
        public override IDimension3D Position => MidPoint;
        public IDimension3D Orientation { get; }
        public IDimension<double> Length { get; }
        public IDimension<double> Angle3D { get; }

        public PwLine()
        {
            // The midpoint is read-only and is what Position returns, so the feature's position is
            // the midpoint, not the origin.
            MidPoint = new Dim3D(EName.MIDPOINT_X, EName.MIDPOINT_Y, EName.MIDPOINT_Z, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY);
            Origin = new Vec3DProperty(this, "Origin", GetOriginCmd);
            // Orientation is flagged REQUIRED, unlike Length, which takes default flags.
            Orientation = new Dim3D(EName.I, EName.J, EName.K, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            Length = new Dim(EName.LENGTH, this, DimFlag.DEFAULT);
            Angle3D = new Dim(EName.ANGLE_3D, this, DimFlag.MEASURED|DimFlag.READONLY);
        }

        public override void AfterAllObjectsParsed(IStorage storage, IList<IPwObject> addedSubObjects)
        {
            base.AfterAllObjectsParsed(storage, addedSubObjects);
            // Only sub-objects whose object is an IComparisonPoint get a referenced feature point;
            // other sub-objects stay as the base left them.
            foreach (var subObject in SubObjects)
            {
                if (subObject.Object is IComparisonPoint)
                {
                    CreateReferencedFeaturePoint(subObject, storage, addedSubObjects);
                }
            }
        }

        private MsclEngine.Command GetOriginCmd(bool nominal, out MsclEngine.MDbl x, out MsclEngine.MDbl y, out MsclEngine.MDbl z)
        {
            // The nominal flag selects which primitive name is queried, so one property reads
            // either the nominal or the measured origin.
            return MsclEngine.Command.TreeviewPrimitiveLinePropertiesOriginGet(out x, out y, out z, GetPrimitiveName(nominal));
        }


        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.LINE;
        }

        protected override MsclEngine.Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            MsclEngine.Command command = new MsclEngine.Command();
            // With two or more sub-objects the line is built from the centers of the first two.
            if (SubObjects.Count > 1)
            {
                command.Append(MsclEngine.Command.TreeviewObjectSelectNone());
                // Only the first two sub-objects are selected and any further ones are ignored;
                // this branch never reads primitiveState, so nominal and measured requests produce
                // the same command.
                command.Append(MsclEngine.Command.TreeviewObjectSelect(new List<string> { SubObjects[0].Name, SubObjects[1].Name }));
                command.Append(MsclEngine.Command.FeaturePrimitiveLineFrom_Center_Points(Name));
                return command;
            }

            // With fewer sub-objects the line is built from origin, orientation and length for the
            // requested state.
            command.Append(MsclEngine.Command.FeaturePrimitiveLineCreateFrom_Origin_And_Orientation(
                Origin.GetPrimitive(primitiveState).x,
                Origin.GetPrimitive(primitiveState).y,
                Origin.GetPrimitive(primitiveState).z,
                Orientation.GetPrimitive(primitiveState).i,
                Orientation.GetPrimitive(primitiveState).j,
                Orientation.GetPrimitive(primitiveState).k,
                Length.GetPrimitive(primitiveState),
                primitiveState.ToPwString(),
                Name));
            return command;
        }

        public override MsclEngine.Command GetMiddlePointCommand()
        {
            // The midpoint is made by selecting this line and building a point from lines under
            // MidPointName.
            return TreeviewObjectSelectThisCommand().Append(MsclEngine.Command.FeaturePrimitivePointFrom_Lines(MidPointName));
        }

        /// <summary>
        /// Normal is the same object as Orientation, so setting one changes the other.
        /// </summary>
        public IAttribute<Vec3D> Normal => Orientation;
    }
}
