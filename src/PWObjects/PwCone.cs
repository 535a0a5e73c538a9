/*
 * Models a cone feature with nominal and measured dimensions for mid point, taper angle, length
 * and axis direction. Its in-space orientation and distance from apex are properties read through
 * query commands. CreatePrimitiveInternal turns the stored mid point into the center the create
 * command takes and reverses the axis. IsInner is kept as the orientation string.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem.DLog;
using SYBETRO.Tools.Math;
using SYBETRO.Tools.Properties;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwCone : PwFeature, ICone
    {
        /// <summary>
        /// Backs NarrowAngle, holding the first taper angle value.
        /// </summary>
        public Dim m_NarrowAngle;
        protected Dim3D m_MidPoint;
        protected Dim m_Length;
        protected StringProperty m_InSpaceOrient;
        protected Dim3D m_Direction;

        public PwCone()
        {
            // Built in the constructor rather than in Init; its value is read through
            // GetDistanceFromApexCommand.
            DistanceFromApex = new DoubleProperty(this, "DistanceFromApex", GetDistanceFromApexCommand);            
        }
        
        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.CONE;
        }

        protected override void Init()
        {
            base.Init();
            m_MidPoint = new Dim3D(EName.MIDPOINT_X, EName.MIDPOINT_Y, EName.MIDPOINT_Z, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.READONLY);
            m_MidPoint.EventDimensionChanged += new DimensionChangedEventHandler<Vec3D>(OnMidPointChanged);
            
            m_NarrowAngle = new Dim(EName.TAPER_ANGLE_1, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_NarrowAngle.EventDimensionChanged += new DimensionChangedEventHandler<double>(OnNarrowAngleChanged);

            m_Length = new Dim(EName.LENGTH, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Length.EventDimensionChanged += new DimensionChangedEventHandler<double>(OnLengthChanged);

            m_InSpaceOrient = new StringProperty(this, "InSpaceOrientation", GetIsoCommand);

            m_Direction = new Dim3D(EName.I, EName.J, EName.K, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_Direction.EventDimensionChanged += new DimensionChangedEventHandler<Vec3D>(OnDirectionChanged);

            // Writes the nominal orientation string, so a cone starts as not inner.
            IsInner = false;
        }

        private void OnDirectionChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

        private void OnMidPointChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

        private void OnNarrowAngleChanged(DimensionChangedEventArgs<double> e)
        {
        }

        private void OnLengthChanged(DimensionChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// The nominal flag picks which primitive name is queried; val is filled when the returned
        /// command runs.
        /// </summary>
        public Command GetIsoCommand(bool nominal, out MString val)
        {
            return Command.TreeviewPrimitiveConePropertiesIn_Space_OrientationGet(out val, GetPrimitiveName(nominal));
        }

        public Command GetDistanceFromApexCommand(bool nominal, out MDbl val)
        {
            return Command.TreeviewPrimitiveConePropertiesDistance_From_ApexGet(out val, GetPrimitiveName(nominal));
        }
        
        /// <summary>
        /// Example: mid point (0,0,0), direction (0,0,1), length 10 and distance from apex 2 give
        /// center (0,0,5)+(0,0,2)=(0,0,7) and normalDir (0,0,-1). Angle, apex distance and length
        /// are passed unchanged, all taken from the same primitive state.
        /// </summary>
        protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
        {
            var center = MidPoint.GetPrimitive(primitiveState) + Direction.GetPrimitive(primitiveState) * 0.5 * Length.GetPrimitive(primitiveState)
                + DistanceFromApex.GetPrimitive(primitiveState) * Direction.GetPrimitive(primitiveState);
            var normalDir = -1 * Direction.GetPrimitive(primitiveState);

            return new Command(Command.FeaturePrimitiveConeCreate(center.x, center.y, center.z, normalDir.i, normalDir.j, normalDir.k, 
                NarrowAngle.GetPrimitive(primitiveState), DistanceFromApex.GetPrimitive(primitiveState), Length.GetPrimitive(primitiveState),
				primitiveState.ToPwString(), Name));
        }
        
        /// <summary>
        /// Stored only as the nominal orientation string, converted each way through StrToInner and
        /// InnerToStr.
        /// </summary>
        public bool IsInner
        {
            get
            {
                return PwObjectBase.StrToInner(m_InSpaceOrient.Nominal);
            }
            set
            {
                m_InSpaceOrient.Nominal = PwObjectBase.InnerToStr(value);
            }
        }

        /// <summary>
        /// Selects this cone first, so the point-from-cones command builds the point named
        /// MidPointName from it.
        /// </summary>
        public override Command GetMiddlePointCommand()
        {
            return TreeviewObjectSelectThisCommand().Append(Command.FeaturePrimitivePointFrom_Cones(MidPointName));
        }

        public IDimension<double> NarrowAngle
        {
            get
            {
                return m_NarrowAngle;
            }
        }

        public IDimension3D MidPoint
        {
            get
            {
                return m_MidPoint;
            }
        }

        /// <summary>
        /// Position and MidPoint return the same dimension object.
        /// </summary>
        public override IDimension3D Position
        {
            get
            {
                return m_MidPoint;
            }
        }

        public IDimension<double> Length
        {
            get 
            {
                return m_Length;
            }
        }

        public IDimension3D Direction
        {
            get
            {
                return m_Direction;
            }
        }

        public IProperty<double> DistanceFromApex { get; }
    }
}
