/*
 * Circle feature built on the in-place updating base. It adds a required diameter, a required
 * normal vector and a string-backed in-space orientation, and turns them into PW create and
 * property-update commands for each primitive state. Init wires up the attributes. Creation sends
 * one circle command with centre, normal and radius, while update sends each property as its own
 * command.
 */
using System;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    #region PwCircle

    [Serializable]
    public class PwCircle : ReallyUpdateableFeature, ICircle
    {
        private Dim m_Diameter;
        private Dim3D m_Normal;
        private StringProperty m_InSpaceOrient;

        public PwCircle()
        {
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.CIRCLE;
        }

        protected override void Init()
        {
            base.Init();

            // The diameter is stored as is, but PW takes a radius, so both create and update halve
            // it.
            m_Diameter = new Dim(EName.DIAMETER, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Diameter.EventDimensionChanged += OnDiameterChanged;

            // The orientation string is read back from PW through GetIsoCommand, which picks the
            // nominal or measured primitive by its flag.
            m_InSpaceOrient = new StringProperty(this, "InSpaceOrientation", GetIsoCommand);

            m_Normal = new Dim3D(EName.I, EName.J, EName.K, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Normal.EventDimensionChanged += OnNormalChanged;

            // New circles default to inner orientation; this has to run after m_InSpaceOrient
            // exists, because the IsInner setter writes into it.
            IsInner = true;
        }

        public override Command GetMiddlePointCommand()
        {
            // Selects this circle in the tree view before creating a point from it, named by
            // MidPointName.
            return TreeviewObjectSelectThisCommand().Append(
                Command.FeaturePrimitivePointFrom_Circles(MidPointName));
        }

        private void OnNormalChanged(DimensionChangedEventArgs<Vec3D> e)
        {

        }

        public void OnDiameterChanged(DimensionChangedEventArgs<double> e)
        {

        }

        public Command GetIsoCommand(bool nominal, out MString val)
        {
            return Command.TreeviewPrimitiveCirclePropertiesIn_Space_OrientationGet(
                out val,
                GetPrimitiveName(nominal));
        }

        protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            var cmd = new Command();

            var position = m_Position.GetPrimitive(primitiveState);
            var normal = m_Normal.GetPrimitive(primitiveState);
            // Example: a diameter of 10 for this state gives a radius of 5 in the create command.
            var radius = m_Diameter.GetPrimitive(primitiveState) / 2;

            cmd.Append(Command.FeaturePrimitiveCircleCreate(
                position.x, position.y, position.z,
                normal.i, normal.j, normal.k,
                radius,
                primitiveState.ToPwString(),
                Name));

            return cmd;
        }
        
        protected override Command UpdatePrimitiveInternal(PrimitiveState primitiveState)
        {
            var cmd = new Command();

            var position = m_Position.GetPrimitive(primitiveState);
            var normal = m_Normal.GetPrimitive(primitiveState);
            var radius = m_Diameter.GetPrimitive(primitiveState) / 2;

            // Resolves the PW primitive name, cached or queried, so the property commands target
            // the existing primitive for this state.
            var primitiveName = GetPrimitiveName(primitiveState);

            // Each property is sent only when its value IsProper, so an incomplete value leaves
            // that PW property as it was instead of overwriting it.
            if (position.IsProper())
            {
                cmd.Append(Command.TreeviewPrimitiveCirclePropertiesCenter(
                    position.x, position.y, position.z,
                    primitiveName));
            }

            if (normal.IsProper())
            {
                cmd.Append(Command.TreeviewPrimitiveCirclePropertiesAxis_Orientation(
                    normal.i, normal.j, normal.k,
                    primitiveName));
            }

            if (radius.IsProper())
            {
                cmd.Append(Command.TreeviewPrimitiveCirclePropertiesRadius(
                    radius,
                    primitiveName));
            }

            return cmd;
        }

        #region Public properties

        public IDimension<double> Diameter { get { return m_Diameter; } }
        public IAttribute<Vec3D> Normal { get { return m_Normal; } }

        public bool IsInner
        {
            // IsInner is kept as the nominal orientation string and converted both ways by the
            // PwObjectBase helpers.
            get { return PwObjectBase.StrToInner(m_InSpaceOrient.Nominal); }
            set { m_InSpaceOrient.Nominal = PwObjectBase.InnerToStr(value); }
        }

        #endregion
    }

    #endregion
}
