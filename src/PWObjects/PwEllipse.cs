/*
 * Represents an ellipse feature, reading its values from the host application and building the
 * command that creates its primitive. Init builds the diameter dimensions, the normal, the major
 * direction and the in-space orientation, each with a query getter whose nominal flag selects the
 * primitive name. The two foci have no query; PostReadFromPw computes them from position, major
 * direction and both diameters, separately for nominal and measured values. IsInner is stored as
 * text in the in-space orientation property.
 */
using System;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwEllipse : PwDistance3dFeature, IEllipse
    {
        #region Attributes
        /// <summary>
        /// Both diameters are flagged as required and carry nominal and measured values; their
        /// change handlers are attached in Init.
        /// </summary>
        protected Dim m_MajorDiameter;
        protected Dim m_MinorDiameter;
        protected Dim3D m_Normal;
        protected Vec3DProperty m_Focus1;
        protected Vec3DProperty m_Focus2;
        public StringProperty InSpaceOrient;
        /// <summary>
        /// Public field also exposed read-only through MajorDirection; the creation command reads
        /// it from there.
        /// </summary>
        public Vec3DProperty m_MajorAxisDirection;
        #endregion

        #region Constructors
        public PwEllipse()
            : base()
        {
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.ELLIPSE;
        }
        protected override void Init() // Needed by DeSerialization
        {
            base.Init();
            // Every attribute is built here, so any object that skips Init has null fields.
            m_MajorDiameter = new Dim(EName.MAJOR_DIAMETER, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_MajorDiameter.EventDimensionChanged += OnMajorDiameterValueChange;
            m_MinorDiameter = new Dim(EName.MINOR_DIAMETER, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_MinorDiameter.EventDimensionChanged += OnMinorDiameterValueChanged;
            InSpaceOrient = new StringProperty(this, "InSpaceOrientation", GetIsoCommand);
            m_MajorAxisDirection = new Vec3DProperty(this, "Major direction", GetMajorAxisOrientCommand);
            m_Normal = new Dim3D(EName.I, EName.J, EName.K, this);
            m_Normal.EventDimensionChanged += OnNormalChanged;
            // Foci start UNDEFINED and keep that until PostReadFromPw runs after a read.
            m_Focus1 = new Vec3DProperty(new Vec3D(Vec3D.UNDEFINED), new Vec3D(Vec3D.UNDEFINED));
            m_Focus2 = new Vec3DProperty(new Vec3D(Vec3D.UNDEFINED), new Vec3D(Vec3D.UNDEFINED));
            // Setting IsInner writes InSpaceOrient.Nominal, so it must follow the creation of
            // InSpaceOrient above.
            IsInner = true;
        }

        private void OnNormalChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

        private void OnMajorDiameterValueChange(DimensionChangedEventArgs<double> e)
        {
        }

        private void OnMinorDiameterValueChanged(DimensionChangedEventArgs<double> e)
        {
        }

        protected override void PostReadFromPw()
        {
            base.PostReadFromPw();

            Vec3D focus1Nominal;
            Vec3D focus2Nominal;

            // Nominal foci use only nominal inputs and measured foci only measured ones, so a
            // missing measured value affects only the measured foci.
            SYBETROTools.GetFocusPoint(out focus1Nominal, out focus2Nominal, m_Position.Nominal, m_MajorAxisDirection.Nominal, m_MajorDiameter.Nominal, m_MinorDiameter.Nominal);

            Vec3D focus1Measured;
            Vec3D focus2Measured;

            SYBETROTools.GetFocusPoint(out focus1Measured, out focus2Measured, m_Position.Measured, m_MajorAxisDirection.Measured, m_MajorDiameter.Measured, m_MinorDiameter.Measured);

            m_Focus1.Nominal = focus1Nominal;
            m_Focus1.Measured = focus1Measured;

            m_Focus2.Nominal = focus2Nominal;
            m_Focus2.Measured = focus2Measured;
        }

        #endregion

        public Command GetMajorAxisOrientCommand(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {
            // The nominal flag chooses the primitive name passed to the query.
            return Command.TreeviewPrimitiveEllipsePropertiesMajor_Axis_OrientationGet(out i, out j, out k, GetPrimitiveName(nominal));
        }

        public Command GetIsoCommand(bool nominal, out MString val)
        {
            return Command.TreeviewPrimitiveEllipsePropertiesIn_Space_OrientationGet(out val, GetPrimitiveName(nominal));
        }

        protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            Command cmd = new Command();
            // Every value is fetched through GetPrimitive with the same primitiveState, so
            // position, directions and diameters all come from one consistent side; the state is
            // also sent as its host string.
            cmd.Append(Command.FeaturePrimitiveEllipseCreate(Position.GetPrimitive(primitiveState).x,
                Position.GetPrimitive(primitiveState).y, Position.GetPrimitive(primitiveState).z,
                MajorDirection.GetPrimitive(primitiveState).i,
                MajorDirection.GetPrimitive(primitiveState).j,
                MajorDirection.GetPrimitive(primitiveState).k,
                Normal.GetPrimitive(primitiveState).i,
                Normal.GetPrimitive(primitiveState).j,
                Normal.GetPrimitive(primitiveState).k,
                MajorDiameter.GetPrimitive(primitiveState),
                MinorDiameter.GetPrimitive(primitiveState),
                primitiveState.ToPwString(),
                Name));
            return cmd;
        }

        #region Functional Methods
        public bool IsInner
        {
            // Only the nominal side of InSpaceOrient is used, converted by StrToInner and
            // InnerToStr.
            get { return StrToInner(InSpaceOrient.Nominal); }
            set { InSpaceOrient.Nominal = InnerToStr(value); }
        }
        #endregion

        #region Get 'PointFrom' Commands
        public override Command GetMiddlePointCommand()
        {
            // Selects this object first, because the point-from-ellipse command acts on the
            // selection and names its result MidPointName.
            return TreeviewObjectSelectThisCommand().Append(Command.FeaturePrimitivePointFrom_Ellipses(MidPointName));
        }
        #endregion

        #region Published Members
        public IDimension<double> MajorDiameter
        {
            get { return m_MajorDiameter; }
        }

        public IDimension<double> MinorDiameter
        {
            get { return m_MinorDiameter; }
        }

        public IAttribute<Vec3D> Normal
        {
            // Backed by a Dim3D over the I, J and K names; it has no query getter of its own.
            get { return m_Normal; }
        }

        public IProperty<Vec3D> Focus1
        {
            get { return m_Focus1; }
        }

        public IProperty<Vec3D> Focus2
        {
            get { return m_Focus2; }
        }

        public IProperty<Vec3D> MajorDirection
        {
            get { return m_MajorAxisDirection; }
        }
        #endregion
    }
}
