/*
 * Defines reference-point-system targets. A shared base reads point, weight and tolerance from the
 * tree view, and a surface-point variant adds a normal, an alignment direction and a distance.
 * Init builds the properties, each bound to a getter command keyed by Name. PostCreateInPw writes
 * the alignment flag out as a weight, and PostReadFromPw turns the weight it reads back into that
 * flag. The surface point then derives its measured position by shifting the nominal point along
 * the axis named by its alignment direction, and a static helper finds the feature an RPS object
 * belongs to from its name.
 */
using System;
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem.DLog;
using SYBETRO.Tools.Math;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    [ Serializable ]
    public abstract class PwRpsBase : PwObjectBase, IRpsBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        #region fields

        protected Vec3DProperty m_Point;

        /// <summary>
        /// Both start at double.MaxValue in Init until a read replaces them, and Position treats a
        /// tolerance of double.MaxValue as a special case.
        /// </summary>
        private DoubleProperty _tolerance;
        private DoubleProperty _weight;

        #endregion

        public bool UseForAlignment { get; set; } = true;

        public abstract Vec3D Direction { get; }

        public override bool HasNominal { get; protected set; } = true;

        #region constructor

        protected PwRpsBase()
        {
            // Every RPS object is tagged into the custom property set named RPS-System when it is
            // constructed.
            SetCPVal(ObjectCustomProperties.Set, "RPS-System");
        }

        #endregion

        public override bool HasMeasured { get; protected set; }

        protected override void Init()
        {
            base.Init();

            m_Point = new Vec3DProperty(this, "Point", GetPointCommand);
            _weight = new DoubleProperty(this, "weight", GetWeightCommand)
            {
                Nominal = double.MaxValue
            };
            _tolerance = new DoubleProperty(this, "Tolerance", GetToleranceCommand)
            {
                Nominal = double.MaxValue
            };
        }

        private Command GetPointCommand(bool nominal, out MDbl x, out MDbl y, out MDbl z)
        {
            return Command.TreeviewReference_TargetPointPropertiesPointGet(out x, out y, out z, Name);
        }

        private Command GetWeightCommand(bool nominal, out MDbl val)
        {
            return Command.TreeviewReference_TargetPropertiesWeightGet(out val, Name);
        }

        private Command GetToleranceCommand(bool nominal, out MDbl val)
        {
            return Command.TreeviewReference_TargetPropertiesToleranceGet(out val, Name);
        }

        protected override Command PostCreateInPw()
        {
            var cmd = new Command();

            // Alignment use is stored as the target's weight: 1 when it is used, 0 when it is not.
            var w = this.UseForAlignment ? 1d : 0d;
            cmd.Append(Command.TreeviewReference_TargetPropertiesWeight(w, Name));

            cmd.Append(base.PostCreateInPw());

            return cmd;
        }

        protected override void PostReadFromPw()
        {
            base.PostReadFromPw();

            // This reverses PostCreateInPw: any positive weight marks the target as used for
            // alignment, and that includes a weight still at its double.MaxValue initial value.
            UseForAlignment = Weight.Nominal > 0;
        }

        protected override bool HasCustomProperties => false;
        protected override bool HasMeasureControls => false;

        #region IRps

        public virtual IProperty<Vec3D> Point => m_Point;

        public IProperty<double> Tolerance => _tolerance;

        public IProperty<double> Weight => _weight;

        public IDimension3D Position
        {
            get
            {
                // A new Dim3D is built on every access from the current nominal and measured
                // point, so later changes to Point do not show up in a value already returned.
                var pos = new Dim3D(EName.X, EName.Y, EName.Z, this, DimFlag.DEFAULT)
                {
                    Nominal = this.Point.Nominal,
                    Measured = this.Point.Measured
                };

                // A tolerance of double.MaxValue gives MaxValue for both bounds. Any other value t
                // gives a symmetric band; for example, 0.5 yields a lower bound of -0.5 and an
                // upper bound of 0.5.
                var tol = this.Tolerance.Nominal;
                pos.Tolerance = new Dimension3dTolerance(
                    tol.Equals(double.MaxValue) ? (Vec3D)double.MaxValue : (Vec3D)(-this.Tolerance.Nominal),
                    (Vec3D)this.Tolerance.Nominal);

                return pos;
            }
        }

        #endregion


        /// <summary>
        /// Takes the part of objName before the first "_RP" (for example "DOOR_RP1" gives "DOOR"),
        /// collects the objects whose names start with it and picks the first one ending in "_PT".
        /// boundFeat is overwritten only when that object is a feature with exactly one eldest
        /// sub-object. Otherwise it keeps its incoming value, as it also does when the name has no
        /// "_RP" or nothing before it.
        /// </summary>
        public static void TryGetRelatedFeatureByName(ref IPwObject boundFeat, CD3DClass data, string objName)
        {
            var index = objName.IndexOf("_RP");
            if (index != -1)
            {
                var name_beggining = objName.Substring(0, index);
                if (!string.IsNullOrWhiteSpace(name_beggining))
                {
                    var relObjList = data.PwObjects.FindAll(o => o.Name.StartsWith(name_beggining));
                    if (relObjList != null && relObjList.Count > 0)
                    {
                        var surfPt = relObjList.Find(bo => bo.Name.EndsWith("_PT")) as IPwFeature;
                        if (surfPt != null && surfPt.GetEldestSubObjectsRecursive() != null &&
                            surfPt.GetEldestSubObjectsRecursive().Count == 1)
                        {
                            boundFeat = surfPt.GetEldestSubObjectsRecursive()[0];
                        }
                    }
                }
            }
        }

        public override Positioning GetNominalYPositioning()
        {
            return GetPositioning(Point.Nominal.y);
        }

        protected override Command GetMeasurementMethodCmd(EMeasureMethod method)
        {
            return null;
        }
    }

    [Serializable]
    public class PwRpsSurfacePoint : PwRpsBase, IRpsSurfacePoint
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        protected override void Init()
        {
            base.Init();

            // Init calls base first, so Point, weight and tolerance exist before the
            // surface-specific properties are built; the direction is read from the point's
            // surface normal.
            this._direction = new Vec3DProperty(this, "Direction", GetDirectionCommand);

            this.AlignmentDirection = new StringProperty(this, "AlignmentDirection", (bool nominal, out MString val) => Command.TreeviewReference_TargetPointSurfacePropertiesAlignment_DirectionGet(out val, this.Name));
            this.DistanceAlongXyz = new DoubleProperty(this, "DistanceAlongXYZ", (bool nominal, out MDbl val) => Command.TreeviewReference_TargetPropertiesDistance_Along_XyzGet(out val, this.Name));
        }

        private Command GetDirectionCommand(bool nominal, out MDbl x, out MDbl y, out MDbl z)
        {
            return Command.TreeviewReference_TargetPointSurfacePropertiesNormalGet(out x, out y, out z, Name);
        }

        #region fields

        private Vec3DProperty _direction;

        #endregion

        public StringProperty AlignmentDirection { get; private set; }

        public DoubleProperty DistanceAlongXyz { get; private set; }

        #region constructor

        public PwRpsSurfacePoint(){}

        #endregion

        /// <summary>
        /// Direction is the nominal surface normal read through GetDirectionCommand.
        /// </summary>
        public override Vec3D Direction => _direction.Nominal;

        /// <summary>
        /// A surface point always reports measured values because PostReadFromPw computes one, and
        /// the setter discards any assignment.
        /// </summary>
        public override bool HasMeasured { get { return true; } protected set{} }

        public override EObject.TYPE GetPwType() { return EObject.TYPE.RPS_SURFACE_POINT; }

        protected override Command CreateInPwInternal()
        {
            var p = new Vec3D(Point.Nominal);
            // Only the point coordinates are passed; the three remaining arguments are null.
            return Command.MeasureReference_TargetPointSurfaceCreateNumerically(p.x , p.y, p.z, null, null, null, Name);
        }

        protected override Command UpdateInPwInternal()
        {
            var p = new Vec3D(Point.Nominal);
            return Command.TreeviewReference_TargetPointPropertiesPoint(p.x, p.y, p.z, Name);
        }

        protected override void PostReadFromPw()
        {
            base.PostReadFromPw();
            // Example: nominal point (10, 20, 30), direction "+Y" and distance 2 give a measured
            // point of (10, 22, 30). Both signs of an axis add along the positive unit axis. "XYZ"
            // moves along the normal Direction, and "Point Normal" does the same and then passes
            // the sum through Vec3D.Abs. Any other direction leaves the nominal point unchanged.
            var p = new Vec3D(Point.Nominal);

            if (!string.IsNullOrEmpty(AlignmentDirection.Nominal))
            {
                if (AlignmentDirection.Nominal.Equals("+X", StringComparison.InvariantCulture) ||
                    AlignmentDirection.Nominal.Equals("-X", StringComparison.InvariantCulture))
                {
                    p += Vec3D.X_ONE * DistanceAlongXyz.Nominal;
                }
                else if (AlignmentDirection.Nominal.Equals("+Y", StringComparison.InvariantCulture) ||
                         AlignmentDirection.Nominal.Equals("-Y", StringComparison.InvariantCulture))
                {
                    p += Vec3D.Y_ONE * DistanceAlongXyz.Nominal;
                }
                else if (AlignmentDirection.Nominal.Equals("+Z", StringComparison.InvariantCulture) ||
                         AlignmentDirection.Nominal.Equals("-Z", StringComparison.InvariantCulture))
                {
                    p += Vec3D.Z_ONE * DistanceAlongXyz.Nominal;
                }
                else if (AlignmentDirection.Nominal.Equals("XYZ", StringComparison.InvariantCulture))
                {
                    p += Direction * DistanceAlongXyz.Nominal;
                }
                else if (AlignmentDirection.Nominal.Equals("Point Normal", StringComparison.InvariantCulture))
                {
                    p = Vec3D.Abs(p + Direction * DistanceAlongXyz.Nominal);
                }
            }
            else
            {
                // With no alignment direction, the error is logged and the measured value falls
                // back to the nominal point.
                Log.Error($"Cannot calculate RPS surface point \"{Name}\" measure value, alignment direction not specified.", "PostReadFromPw");
            }

            this.Point.Measured = p;
        }
    }
}
