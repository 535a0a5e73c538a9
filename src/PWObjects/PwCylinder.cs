/*
 * Cylinder feature that stores its axis midpoint, direction, length and diameter and derives its
 * start position from them. It inherits PwFeature's update path directly, so changes reach PW by
 * deleting and recreating the primitive rather than through property updates. Creation sends a
 * single cylinder command built from the derived position, the direction, half the diameter and
 * the full length.
 */
using System;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
	#region PwCylinder
	[Serializable]
	public class PwCylinder : PwFeature, ICylinder
	{
		private Dim m_Diameter;
		private Dim3D m_MidPoint;
		private Dim m_Length;
		private Dim3D m_Direction;
        protected StringProperty m_InSpaceOrient;

        public PwCylinder()
		{
		}

		public override EObject.TYPE GetPwType()
		{
			return EObject.TYPE.CYLINDER;
		}

		protected override void Init()
		{
			base.Init();

		    // The midpoint uses default flags, unlike the other dimensions, which are nominal,
		    // measured and required.
		    m_MidPoint = new Dim3D(EName.MIDPOINT_X, EName.MIDPOINT_Y, EName.MIDPOINT_Z, this, DimFlag.DEFAULT);
		    m_MidPoint.EventDimensionChanged += OnMidPointChanged;
			m_Diameter = new Dim(EName.DIAMETER, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
			m_Diameter.EventDimensionChanged += OnDiameterChanged;
			m_Length = new Dim(EName.LENGTH, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
			m_Length.EventDimensionChanged += OnLengthChanged;
		    m_Direction = new Dim3D(EName.I, EName.J, EName.K, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
		    m_Direction.EventDimensionChanged += OnDirectionChanged;

		    m_InSpaceOrient = new StringProperty(this, "InSpaceOrientation", GetIsoCommand);

		    // Defaults to inner orientation; this works only once the orientation property above
		    // exists.
		    IsInner = true;
        }

        public Command GetIsoCommand(bool nominal, out MString val)
        {
            return Command.TreeviewPrimitiveCylinderPropertiesIn_Space_OrientationGet(
                out val,
                GetPrimitiveName(nominal));
        }

        private void OnDirectionChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

        private void OnLengthChanged(DimensionChangedEventArgs<double> e)
        {
        }

        private void OnMidPointChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

		private void OnDiameterChanged(DimensionChangedEventArgs<double> e)
		{
		}

		protected override Command CreatePrimitiveInternal(PrimitiveState primitiveState)
		{
			var result = new Command();

		    // Each read of Position recomputes the derived start point, so it is rebuilt three
		    // times here, once each for x, y and z.
		    result.Append(Command.FeaturePrimitiveCylinderCreate(
		        Position.GetPrimitive(primitiveState).x,
		        Position.GetPrimitive(primitiveState).y,
		        Position.GetPrimitive(primitiveState).z,
                Direction.GetPrimitive(primitiveState).i,
                Direction.GetPrimitive(primitiveState).j,
                Direction.GetPrimitive(primitiveState).k,
                Diameter.GetPrimitive(primitiveState) / 2,
                Length.GetPrimitive(primitiveState),
                primitiveState.ToPwString(),
				Name
				)
			);
			return result;
		}

		#region Public properties

	    public bool IsInner
	    {
            get { return PwObjectBase.StrToInner(m_InSpaceOrient.Nominal); }
            set { m_InSpaceOrient.Nominal = PwObjectBase.InnerToStr(value); }
	    }

        public override Command GetMiddlePointCommand()
        {
            // Selects the cylinder, then creates a point from its midpoints under MidPointName.
            return TreeviewObjectSelectThisCommand().Append(
                Command.FeaturePrimitivePointFrom_Cylinder_Midpoints(MidPointName));
        }

        public IDimension<double> Diameter { get { return m_Diameter; } }
	    public IDimension3D MidPoint { get { return m_MidPoint; } }
        /// <summary>
        /// Position is derived on every read and written back into m_Position: the midpoint moved
        /// back by half the length along the direction. Example: midpoint (0,0,10), direction
        /// (0,0,1) and length 4 give (0,0,8).
        /// </summary>
        public override IDimension3D Position { get { return m_Position = m_MidPoint - m_Direction * 0.5 * m_Length; } }
	    public IDimension<double> Length { get { return m_Length; } }
		public IDimension3D Direction { get { return m_Direction; } }
        /// <summary>
        /// Normal is the same attribute as Direction, not a separate vector.
        /// </summary>
        public IAttribute<Vec3D> Normal { get { return Direction; } }

        #endregion
    }
	#endregion
}
