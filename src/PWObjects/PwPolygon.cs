/*
 * Models a polygon feature described by side count, center position, vertex direction, normal,
 * diameter and an inner/outer orientation string. The constructor creates NumberOfSides, and Init
 * creates the remaining attributes after the base init, setting IsInner to true by default. The
 * engine getters read a value from either the nominal or the measured primitive, depending on the
 * nominal flag. CreatePrimitiveInternal passes all values for one state to a single polygon-create
 * command.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.PWObjects
{
    [System.Serializable]
    public class PwPolygon : PwDistance3dFeature, IPolygon
    {
        public PwPolygon()
        {
            // The side count is read back from the engine through GetNumberOfSidesCommand.
            NumberOfSides = new IntProperty(this, "NumberOfSides", GetNumberOfSidesCommand);
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.POLYGON;
        }

        protected override void Init()
        {
            base.Init();

            m_Diameter = new Dim(EName.DIAMETER, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Diameter.EventDimensionChanged += OnDiameterChanged;

            // The inner/outer state is kept only as this string property; IsInner converts it on
            // each access.
            m_InSpaceOrient = new StringProperty(this, "InSpaceOrientation", GetIsoCommand);

            m_Normal = new Dim3D(EName.I, EName.J, EName.K, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Normal.EventDimensionChanged += OnNormalChanged;

            m_VertexOrientation = new Vec3DProperty(this, "Vertex direction", GeVertexDirCommand);
            // The default is written through the string property, so the nominal orientation
            // string starts as InnerToStr(true).
            IsInner = true;
        }

        private void OnNormalChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

        private void OnDiameterChanged(DimensionChangedEventArgs<double> e)
        {
        }

        public MsclEngine.Command GetIsoCommand(bool nominal, out MsclEngine.MString val)
        {
            // The nominal flag selects the primitive name, so the same getter serves both nominal
            // and measured reads.
            return MsclEngine.Command.TreeviewPrimitivePolygonPropertiesIn_Space_OrientationGet(out val, GetPrimitiveName(nominal));
        }


        public MsclEngine.Command GetNumberOfSidesCommand(bool nominal, out MsclEngine.MInt val)
        {
            return MsclEngine.Command.TreeviewPrimitivePolygonPropertiesNb_SidesGet(out val, GetPrimitiveName(nominal));
        }

        protected override MsclEngine.Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            MsclEngine.Command cmd = new MsclEngine.Command();
            // Arguments go in this order: side count, center, vertex direction, normal, diameter,
            // state and name, all taken from the same primitive state.
            cmd.Append(MsclEngine.Command.FeaturePrimitivePolygonCreate(
                NumberOfSides.GetPrimitive(primitiveState),
                Position.GetPrimitive(primitiveState).x,
                Position.GetPrimitive(primitiveState).y,
                Position.GetPrimitive(primitiveState).z,
                VertexOrientation.GetPrimitive(primitiveState).i,
                VertexOrientation.GetPrimitive(primitiveState).j,
                VertexOrientation.GetPrimitive(primitiveState).k,
                Normal.GetPrimitive(primitiveState).i,
                Normal.GetPrimitive(primitiveState).j,
                Normal.GetPrimitive(primitiveState).k,
                Diameter.GetPrimitive(primitiveState),
                primitiveState.ToPwString(),
                Name
                ));
            return cmd;
        }

        public MsclEngine.Command GeVertexDirCommand(bool nominal, out MsclEngine.MDbl i, out MsclEngine.MDbl j, out MsclEngine.MDbl k)
        {
            return MsclEngine.Command.TreeviewPrimitivePolygonPropertiesVertex_DirectionGet(out i, out j, out k, GetPrimitiveName(nominal));
        }

        public IDimension<double> Diameter => m_Diameter;
        public IAttribute<Vec3D> Normal => m_Normal;
        public IProperty<Vec3D> VertexOrientation => m_VertexOrientation;

        public IProperty<int> NumberOfSides { get; }

        public override MsclEngine.Command GetMiddlePointCommand()
        {
            // The middle point is built by selecting this polygon and making a point from polygons
            // under MidPointName.
            return TreeviewObjectSelectThisCommand().Append(MsclEngine.Command.FeaturePrimitivePointFrom_Polygons(MidPointName));
        }

        /// <summary>
        /// IsInner has no field of its own: it reads and writes the nominal orientation string, so
        /// changing that string also changes IsInner.
        /// </summary>
        public bool IsInner
        {
            get { return StrToInner(m_InSpaceOrient.Nominal); }
            set { m_InSpaceOrient.Nominal = InnerToStr(value); }
        }

        protected Dim m_Diameter;
        protected Dim3D m_Normal;
        protected StringProperty m_InSpaceOrient;
        protected Vec3DProperty m_VertexOrientation;
    }
}
