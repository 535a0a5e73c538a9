/*
 * Models an RPS target point in PolyWorks that is tied to one bound feature, such as a point, held
 * as the first and only entry of SubObjects. ReadSubObjects reads the bound feature's name from
 * PolyWorks, and AfterAllObjectsParsed resolves it, marks it and its sub-objects as used in
 * alignment, and checks it has a position. CreateInPwInternalOrUpdate creates the target from that
 * feature, or from a position when there is none, or updates point and binding. PostCreateInPw
 * then sets the alignment directions, weight and tolerance. Direction, Point and HasMeasured take
 * their values from the bound feature when it provides them.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using MsclEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SYBETRO.Tools.LoggingSystem.DLog;

namespace SYBETRO.PW.PWObjects
{
    /// <summary>
    /// RPS Target Point
    /// </summary>
    [Serializable]
    public class PwRpsFeaturePoint : PwRpsBase, IRpsFeaturePoint
    {
        #region Fields

        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Not serialized, so it is empty after deserialization until assigned again.
        /// </summary>
        [NonSerialized]
        private IStorage _OtherObjects;

        /// <summary>
        /// Per-axis alignment flags, stored as the PolyWorks strings "on"/"off".
        /// </summary>
        private StringProperty m_AlignX;
        private StringProperty m_AlignY;
        private StringProperty m_AlignZ;

        #endregion Fields

        #region Ctors
        public IStorage OtherObjects
        {
            get { return _OtherObjects; }
            set { _OtherObjects = value; }
        }

        /// <summary>
        /// Fallback returned by Direction when the bound object gives no direction.
        /// </summary>
        private Vec3D _direction = new Vec3D(Vec3D.UNDEFINED);

        public PwRpsFeaturePoint(IStorage otherObjects)
        {
            OtherObjects = otherObjects;
            // Starts with one empty placeholder so BoundObject (index 0) exists before any binding
            // is read.
            SubObjects = new List<SubObject>(new[] { new SubObject() });
        }
        #endregion Ctors

        #region Methods

        /// <summary>
        /// Runs the query at once; the returned name "0" or an empty name means no feature is
        /// bound, and the empty placeholder is kept.
        /// </summary>
        public override void ReadSubObjects()
        {
            Command getCommand = new Command();
            getCommand.Append(GetBoundFeatureCommand(true, out MString boundFeatureName));
            getCommand.Execute(CommandBase.ExecutionOptions.KeepParsing);
            if (boundFeatureName.Value == "0" || string.IsNullOrEmpty(boundFeatureName.Value)) return;
            SubObjects[0] = new SubObject(boundFeatureName.Value, this);
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.RPS_FEATURE_POINT;
        }

        protected override void Init()
        {
            base.Init();
            m_AlignX = new StringProperty(this, "AlignX", GetAlignX);
            m_AlignY = new StringProperty(this, "AlignY", GetAlignY);
            m_AlignZ = new StringProperty(this, "AlignZ", GetAlignZ);
        }

        /// <summary>
        /// The nominal flag is not used; the query always targets the object with this Name.
        /// </summary>
        private Command GetBoundFeatureCommand(bool nominal, out MString val)
        {
            return Command.TreeviewReference_TargetPointFeaturePropertiesBound_FeatureGet(out val, Name);
        }

        /// <summary>
        /// All three axis getters run the same query and keep only their own output, discarding the
        /// other two.
        /// </summary>
        private Command GetAlignX(bool nominal, out MString val)
        {
            return Command.TreeviewReference_TargetPointFeaturePropertiesAlignment_DirectionsGet(out val, out MString _,
                out MString _, Name);
        }

        private Command GetAlignY(bool nominal, out MString val)
        {
            return Command.TreeviewReference_TargetPointFeaturePropertiesAlignment_DirectionsGet(out MString _, out val,
                out MString _,
                Name);
        }

        private Command GetAlignZ(bool nominal, out MString val)
        {
            return Command.TreeviewReference_TargetPointFeaturePropertiesAlignment_DirectionsGet(out MString _, out MString _,
                out val,
                Name);
        }
        /// <summary>
        /// Runs once all objects are parsed, so the bound sub-object can already point to its
        /// parsed object.
        /// </summary>
        public override void AfterAllObjectsParsed(IStorage storage, IList<IPwObject> addedSubObjects)
        {
            base.AfterAllObjectsParsed(storage, addedSubObjects);

            // A bound comparison point also gets a referenced feature point created for it.
            if (BoundObject.Object is IComparisonPoint comparisonPoint)
            {
                comparisonPoint.UsedInAlign = true;
                CreateReferencedFeaturePoint(BoundObject, storage, addedSubObjects);
            }

            if (BoundObject.Object != null)
            {
                BoundObject.Object.UsedInAlign = true;

                foreach (var subObject in BoundObject.Object.SubObjects)
                {
                    if (subObject.Object != null)
                        subObject.Object.UsedInAlign = true;
                }
            }

            // These asserts report a missing name, an unresolved object, or a bound object without
            // a position.
            SYBETROTools.Assert(!string.IsNullOrEmpty(BoundObject.Name),
                "Bound object is not set for RpsFeaturePoint '" + Name + "'");
            SYBETROTools.Assert(BoundObject.Object != null,
               "Bound object is not created for RpsFeaturePoint '" + Name + "'");
            if (BoundObject.Object != null)
                SYBETROTools.Assert(BoundObject.Object is IPositionObject, "Bound object is not from IPositionObject: '" + Name + "'");
        }

        protected override Command CreateInPwInternal()
        {
            return CreateInPwInternalOrUpdate(true);
        }

        protected override Command UpdateInPwInternal()
        {
            return CreateInPwInternalOrUpdate(false);
        }

        /// <summary>
        /// Uses the stored point, or the bound object's nominal position when that point is null or
        /// not proper.
        /// </summary>
        private Command CreateInPwInternalOrUpdate(bool create)
        {
            Command command = new Command();
            Vec3D pos = new Vec3D(Point.Nominal);
            if (Vec3D.IsNullOrNotProper(pos) && BoundObject.Object != null && BoundObject.Object is IPositionObject point)
            {
                pos = point.Position.Nominal;
            }
            if (create)
            {
                // With a bound object the target is created from it; otherwise a numeric surface
                // target is created at pos with no direction.
                if (BoundObject.Object != null)
                {
                    command.Append(Command.MeasureReference_TargetPointFeatureCreateFrom_Objects(Name,
                        (new List<string>() { BoundObject.Object.Name })));
                }
                else
                {
                    command.Append(Command.MeasureReference_TargetPointSurfaceCreateNumerically(pos.x,pos.y, pos.z, null, null, null, 
                        Name));
                }
            }
            else
            {
                // An update always sets the point and, if bound, rebinds the feature by name.
                command.Append(Command.TreeviewReference_TargetPointPropertiesPoint(pos.x, pos.y, pos.z, Name));
                if (BoundObject.Object != null)
                    command.Append(Command.TreeviewReference_TargetPointFeaturePropertiesBound_Feature(
                        BoundObject.Object.Name, Name));
            }
            return command;
        }

        protected override Command PostCreateInPw()
        {
            Command command = new Command();

            // Alignment directions are only sent when a feature is bound.
            if (BoundObject?.Object != null)
            {
                string xAlign = XAlign ? "on" : "off";
                string yAlign = YAlign ? "on" : "off";
                string zAlign = ZAlign ? "on" : "off";
                command.Append(Command.TreeviewReference_TargetPointFeaturePropertiesAlignment_Directions(xAlign, yAlign, zAlign, Name));
            }

            // Weight 1 makes the target count in the alignment, 0 excludes it.
            double weight = UseForAlignment ? 1 : 0;
            command.Append(Command.TreeviewReference_TargetPropertiesWeight(weight, Name));
            try
            {
                List<double> toleranceValues = new List<double>();

                // try to use the tolerance-values from the bound object
                IDimension3D pos = null;
                // A bound object that has no position aborts the tolerance step via the catch
                // below, which only logs; the base post-create commands are still appended.
                if (BoundObject.Object is IPositionObject posObj) 
                    pos = posObj.Position;
                else if (BoundObject.Object != null)
                    throw new Exception(
                        $"The Type '{BoundObject.Object?.GetPwType()}'  of the Bound Object '{BoundObject.Name}' is not expected! The default Tolerance will be used for: '{Name}'.");

                // first check if the direction is used
                if (pos != null)
                {
                    // Only axes used for alignment with a proper upper tolerance count. E.g. X and
                    // Z on, X upper 0.5, Z upper 0.8, Y off: the list is [0.5, 0.8] and the
                    // tolerance becomes 0.8.
                    if (XAlign && pos.X.Tolerance.Upper.IsProper())
                        toleranceValues.Add(pos.X.Tolerance.Upper);
                    if (YAlign && pos.Y.Tolerance.Upper.IsProper())
                        toleranceValues.Add(pos.Y.Tolerance.Upper);
                    if (ZAlign && pos.Z.Tolerance.Upper.IsProper())
                        toleranceValues.Add(pos.Z.Tolerance.Upper);
                }

                // check whether values were found and take the maximum
                if (toleranceValues.Count > 0)
                {
                    // The maximum is stored on the object as well as sent to PolyWorks.
                    Tolerance.Nominal = toleranceValues.Max();
                    command.Append(Command.TreeviewReference_TargetPropertiesTolerance(Tolerance.Nominal, Name));
                }
                else
                {
                    Log.Info("Unable to find a Tolerance for RPS Point " + Name + "! The default Tolerance will be used.");
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            command.Append(base.PostCreateInPw());
            return command;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Null only if SubObjects is empty; the constructor puts one entry in it.
        /// </summary>
        public SubObject BoundObject
        {
            get { return SubObjects.ElementAtOrDefault(0); }
        }

        public bool XAlign
        {
            // Compares without regard to case, so "On" or "ON" also count as on.
            get { return m_AlignX.Nominal.Equals("on", StringComparison.InvariantCultureIgnoreCase); }
            set { m_AlignX.Nominal = value ? "on" : "off"; }
        }

        public bool YAlign
        {
            get { return m_AlignY.Nominal.Equals("on", StringComparison.InvariantCultureIgnoreCase); }
            set { m_AlignY.Nominal = value ? "on" : "off"; }
        }

        public bool ZAlign
        {
            get { return m_AlignZ.Nominal.Equals("on", StringComparison.InvariantCultureIgnoreCase); }
            set { m_AlignZ.Nominal = value ? "on" : "off"; }
        }

        /// <summary>
        /// Prefers the bound object's nominal normal, then the surface direction of a point's
        /// connected surface point, else the undefined fallback.
        /// </summary>
        public override Vec3D Direction
        {
            get
            {
                if (BoundObject.Object != null)
                {
                    if (BoundObject.Object is INormalDirObject dirObj)
                    {
                        return (dirObj).Normal.Nominal;
                    }

                    if (BoundObject.Object is PwPoint { ConnectedSurfacePoint: { } } pwPoint)
                    {
                        return pwPoint.ConnectedSurfacePoint.SurfaceDirection.Nominal;
                    }
                }

                return _direction;
            }
        }

        public override bool HasMeasured
        {
            // True only when a bound object exists and reports a measurement; the setter ignores
            // writes.
            get => BoundObject?.Object?.HasMeasured == true;
            protected set { }
        }

        public override IProperty<Vec3D> Point
        {
            get
            {
                // With a bound position object a new attribute is built on each call from its
                // nominal and measured position, so m_Point is bypassed.
                return !(BoundObject?.Object is IPositionObject positionObject) ? m_Point : (Vec3DProperty)new SimpleAttribute<Vec3D>
                {
                    Nominal = positionObject.Position.Nominal,
                    Measured = positionObject.Position.Measured,
                };
            }
        }

        #endregion Properties
    }
}
