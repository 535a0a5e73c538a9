/*
 * Represents a comparison point and turns its nominal and measured values into commands for the
 * external measuring application, batched in MsclEngine Command objects. Creation builds the point
 * from the nominal position and surface direction. Update rewrites the point, normal and measured
 * position, and reading asks whether nominal and measured data exist. After parsing, plane links
 * are moved out of SubObjects into the shared static name list. After creation, a single remaining
 * comparison sub-object becomes a relative offset reference, which ReadSubObjects reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.LoggingSystem.DLog;
using SYBETRO.Tools.Math;
using SYBETRO.Tools.ObjectCompare;
using SYBETRO.Tools.Properties;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
    [Serializable]
    public class PwComparisonPoint : PwObjectBase, IComparisonPoint
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shared by every instance; AfterAllObjectsParsed appends the name of each comparison
        /// point that had a plane among its resolved sub-objects.
        /// </summary>
        public static List<string> CmpsWithPlanesLinked = new List<string>();
        /// <summary>
        /// Backs both SurfacePt and Position, so a write through either is seen by both.
        /// </summary>
        private Dim3D m_SurfacePt;
        private Dim3D m_3dPt;
        private Dim m_SurfaceDistance;
        private Dim m_Distance3D;
        private Vec3DProperty m_ComparisonDir;

        public PwComparisonPoint()
            : base()
        {
        }

        public override EObject.TYPE GetPwType()
        {
            return EObject.TYPE.COMPARISON_POINT;
        }

        /// <summary>
        /// Set only by PreReadFromPw, from the existence query and the data-point-count query.
        /// </summary>
        public override bool HasNominal { get; protected set; }
        public override bool HasMeasured { get; protected set; }

        protected override void Init()
        {
            base.Init();
            m_SurfacePt = new Dim3D(EName.SURFACE_POINT_X, EName.SURFACE_POINT_Y, EName.SURFACE_POINT_Z, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.REQUIRED);
            m_SurfacePt.EventDimensionChanged += new DimensionChangedEventHandler<Vec3D>(OnSurfacePtChanged);
            
            m_SurfaceDistance = new Dim(EName.SURFACE_DISTANCE, this, DimFlag.MEASURED | DimFlag.READONLY);
            m_SurfaceDistance.EventDimensionChanged += new DimensionChangedEventHandler<double>(OnSurfaceDistanceValueChanged);

            // Unlike the surface point, this dimension is not required and is flagged as one whose
            // measured read may fail.
            m_3dPt = new Dim3D(EName.SRF_3D_POINT_X, EName.SRF_3D_POINT_Y, EName.SRF_3D_POINT_Z, this, DimFlag.NOMINAL | DimFlag.MEASURED | DimFlag.MEASURED_READ_COULD_FAIL);
            
            m_Distance3D = new Dim(EName.DIST_3D, this, DimFlag.MEASURED | DimFlag.READONLY);
            m_Distance3D.EventDimensionChanged += new DimensionChangedEventHandler<double>(OnDistance3DChanged);

            // The direction is not a Dim; its value is fetched through GetSurfaceNormalCommand.
            m_ComparisonDir = new Vec3DProperty(this, "SurfacePoint direction", GetSurfaceNormalCommand);
        }

        private void OnDistance3DChanged(DimensionChangedEventArgs<double> e)
        {
        }

        private void OnSurfacePtChanged(DimensionChangedEventArgs<Vec3D> e)
        {
        }

        private void OnSurfaceDistanceValueChanged(DimensionChangedEventArgs<double> e)
        {
        }
        
        public override Positioning GetNominalYPositioning()
        {
            return GetPositioning(Position.Nominal.y);
        }

        /// <summary>
        /// The offset is read only when the setting is "On", compared case-insensitively, and a
        /// relative object name comes back. In that case SubObjects is replaced by a new list
        /// holding just that name; otherwise SubObjects is left as it was.
        /// </summary>
        public override void ReadSubObjects()
        {
            MString onOff;
            ICMD.TREEVIEW.COMPARISON_POINT.PROPERTIES.USE_OFFSET.GET.Execute(out onOff, Name);
            if (onOff.Value.Equals("On", StringComparison.InvariantCultureIgnoreCase))
            {
                MString subObjName;
                ICMD.TREEVIEW.COMPARISON_POINT.PROPERTIES.OFFSET.RELATIVE.GET.Execute(out subObjName, Name);
                if (string.IsNullOrEmpty(subObjName.Value))
                {
                    return;
                }
                
                SubObjects = new List<SubObject>(); //reset subobjects (reseting UseOffset property in pw reset also SubObject)
                RegisterSubObject(subObjName.Value);
            }
        }

        /// <summary>
        /// Both queries go into one command and one Execute, so the out values carry answers only
        /// after that call. HasMeasured counts data points: 0 gives false and 3 gives true.
        /// HasNominal needs the existence result to be exactly 1.
        /// </summary>
        protected override bool PreReadFromPw(IStorage storage = null)
        {
            if (!base.PreReadFromPw(storage))
                return false;

            var cmd = new Command();
            
            MInt nominalExist;
            cmd.Append(Command.TreeviewNameExist(Name, out nominalExist));

            MInt measuredExist;
            cmd.Append(Command.TreeviewComparison_PointSurfacePropertiesNb_Data_PointsGet(out measuredExist, Name));
                      
            cmd.Execute(CommandBase.ExecutionOptions.ShowTextField);
            
            HasNominal = nominalExist.Value == 1;
            HasMeasured = measuredExist.Value >= 1;
            return true;
        }

        /// <summary>
        /// Returns the command without running it. The create step comes first, followed by the
        /// alignment radius, the PMP extraction settings and the measurement method, in that order.
        /// </summary>
        protected virtual Command CreateCmp()
        {
            var cmd = new Command();
            cmd.Append(Command.MeasureComparison_PointSurfaceCreateNumerically(
                    Position.Nominal.x, Position.Nominal.y, Position.Nominal.z, Name ,
                                                SurfaceDirection.Nominal.i,
                                                SurfaceDirection.Nominal.j,
                                                SurfaceDirection.Nominal.k));
            if (UsedInAlign)
                cmd.Append(Command.TreeviewComparison_PointSurfacePropertiesRadius(CPolyWorksBase.RpsPlaneRadius, Name));
            if (CPolyWorksBase.InspectionMode == EInspectionMode.PMP)
            {
                // Both suffixes are checked because a name such as "P1_BK_SRF" does not end with
                // "BK". Either ending switches measured extraction to the highest point on surface
                // data, with the angle limit turned off.
                if (Name.EndsWith("BK") || Name.EndsWith("BK_SRF"))
                {
                    cmd.Append(Command.TreeviewComparison_PointSurfacePropertiesExtractMeasuredExtraction_Type("Highest Point", Name));
                    cmd.Append(Command.TreeviewComparison_PointSurfacePropertiesExtractMeasuredUse_Max_Data_To_Nominal_Surface_Angle("Off"));
                    cmd.Append(Command.TreeviewComparison_PointSurfacePropertiesExtractMeasuredData_Objects("Surface", Name));
                }
            }
            cmd.Append(SetMeasureMethodCmd());
            return cmd;
        }

        protected override Command CreateInPwInternal()
        {
            var cmd = new Command();
            if (CanBeCreated(PrimitiveState.Nominal))
            {
                cmd.Append(Command.MeasureComparison_PointOptionsCreate_Back_Points("Off"));
                cmd.Append(CreateCmp());
                // A measured position is sent only when measured import is on and the value is
                // proper; otherwise the new point has nominal data only.
                if (CPolyWorksBase.ImportMeasured && Position.Measured.IsProper())
                    cmd.Append(Command.TreeviewComparison_PointPropertiesMeasured(Position.Measured.x, Position.Measured.y, Position.Measured.z, Name));
            }
            else
            {
                // Nothing is appended here, so the caller receives an empty command.
                Log.Error(string.Format("Cannot create comparison point without proper nominal values: {0}({1})", Name, GetPwType()));
            }
            return cmd;
        }

        public override void AfterAllObjectsParsed(IStorage storage, IList<IPwObject> addedSubObjects)
        {
            base.AfterAllObjectsParsed(storage, addedSubObjects);

            // Walks backwards so that RemoveAt does not shift entries still to be visited. With
            // [plane, comparison], index 1 is checked first, then index 0 is removed, and no entry
            // is skipped. Entries with a null Object are kept.
            for (int i = SubObjects.Count - 1; i >= 0; i--)
            {//pws bug: plane referance can be written as subobject after comparison point line
                var subObject = SubObjects[i];
                if (subObject.Object != null)
                {
                    if (subObject.Object.GetPwType() == EObject.TYPE.PLANE)
                    {//comparison point linked with plane (after comparison point you can find line with plane referance)
                        //needed later to create creation cmps
                        CmpsWithPlanesLinked.Add(Name);
                        SubObjects.RemoveAt(i);//do not create this link
                    }
                }
            }

        }

        public override void AfterAllObjectsCreated(IStorage storage)
        {
            base.AfterAllObjectsCreated(storage);

            // Only a lone sub-object becomes an offset; zero or several entries are left alone.
            // This command is executed at once rather than returned to the caller.
            if (SubObjects.Count == 1)
            {
                var pwObject = SubObjects[0].Object;
                if (pwObject == null)
                {
                    Log.Error(string.Format("Linked object \"{0}\" is not defined within measure plan!", SubObjects[0].Name));
                    return;
                }
                else if (!EObject.IsComparison(pwObject.GetPwType()))
                {
                    Log.Warn(string.Format(Properties.Resources.WarnLinkObjectNotCmp, Name));
                    return;
                }

                var commandLink = new Command();
                commandLink.Append(ICMD.TREEVIEW.COMPARISON_POINT.PROPERTIES.USE_OFFSET.Create("On", new[] { Name }));
                commandLink.Append(ICMD.TREEVIEW.COMPARISON_POINT.PROPERTIES.OFFSET.RELATIVE.Create(SubObjects[0].Name, new[] { Name }));
                commandLink.Execute(CommandBase.ExecutionOptions.ShowTextField);
            }
        }

        /// <summary>
        /// Builds, without executing, the update of the position, normal and measured position.
        /// From version 18.5 the nominal normal is written. Before that it is only read back and
        /// compared, which may log an error but adds nothing to the command.
        /// </summary>
        protected override Command UpdateInPwInternal()
        {
            string name;
            Vec3D pos;
            // When either nominal is null, the surface point nominal is used; both branches
            // address the object by its own name.
            if ((Position.Nominal == null) || (SurfaceDirection.Nominal == null))
            {
                pos = m_SurfacePt.Nominal;
                name = Name;
            }
            else
            {
                pos = Position.Nominal;
                name = Name;
            }
            var cmd = new Command();
            if (pos.IsProper())
                cmd.Append(Command.TreeviewComparison_PointSurfacePropertiesPoint(pos.x, pos.y, pos.z, name));
            if (CPolyWorksBase.VersionGetter.GetPolyWorksVersion() >= new Version(18, 5))
            {//PWROA-8
                if (!Vec3D.IsNullOrNotProper(SurfaceDirection.Nominal))
                {
                    cmd.Append(Command.TreeviewComparison_PointPropertiesSurface_Normal(SurfaceDirection.Nominal.i,
                                                                                        SurfaceDirection.Nominal.j,
                                                                                        SurfaceDirection.Nominal.k, new[] { name }));
                }
            }
            else
            {
                UpdateSurfaceNormal(name, Resources.ComparisonPoint);
            }
            if (Position.Measured.IsProper())
                cmd.Append(Command.TreeviewComparison_PointPropertiesMeasured(Position.Measured.x, Position.Measured.y, Position.Measured.z, name));

            return cmd;
        }

        /// <summary>
        /// Runs the normal query immediately through GetVec3DFromCommand and compares the result
        /// with the nominal direction within EqualityToleranceIjk. A difference is logged with both
        /// vectors at five decimals, and neither side is changed. A null or non-proper nominal
        /// skips the check.
        /// </summary>
        protected void UpdateSurfaceNormal(string name, string type)
        {
            if (!Vec3D.IsNullOrNotProper(SurfaceDirection.Nominal))
            {
                Vec3D n = GetVec3DFromCommand(GetSurfaceNormalCommand);
                if (!SurfaceDirection.Nominal.IsInTolerance(n, CPolyWorksBase.EqualityToleranceIjk))
                    Log.Error(string.Format(Resources.WrnChangedSurfNormal, type, name, n.ToSafeStr("0.00000", " "), SurfaceDirection.Nominal.ToSafeStr("0.00000", " ")));
            }
        }

        /// <summary>
        /// The nominal flag is not used, so one query serves both states; i, j and k are filled
        /// when the returned command runs.
        /// </summary>
        public MsclEngine.Command GetSurfaceNormalCommand(bool nominal, out MDbl i, out MDbl j, out MDbl k)
        {//PW5.0
            return Command.TreeviewComparison_PointPropertiesSurface_NormalGet(out i, out j, out k, Name);
        }

        /// <summary>
        /// Selects this object first, so the point-from-comparison-points command acts on it and
        /// creates the point named MidPointName.
        /// </summary>
        public override Command GetMiddlePointCommand()
        {
            return TreeviewObjectSelectThisCommand().Append(FeaturePrimitivePointFrom_Comparison_Points(MidPointName));
        }

        /// <summary>
        /// Names that do not resolve in storage map to TYPE.NONE and are dropped, along with
        /// non-comparison objects. The group gets the name "MeasGroup" when none is given, and the
        /// command is executed at once.
        /// </summary>
        protected override void CreateObjectGroup(IEnumerable<string> objectNames, IStorage storage, string groupName = null)
        {
            Command.TreeviewComparison_PointGroup(groupName ?? "MeasGroup",
                objectNames.Where(s => EObject.IsComparison(storage.GetObject(s)?.GetPwType() ?? EObject.TYPE.NONE)))
                .Execute(CommandBase.ExecutionOptions.ShowTextField);
        }

        protected override Command GetMeasurementMethodCmd(EMeasureMethod method)
        {
            return Command.TreeviewComparison_PointSurfacePropertiesMeasurement_Method(method.ToPwName(), Name);
        }

        [ObjectCompareIgnored]
        public IDimension3D SurfacePt
        {
            get { return m_SurfacePt; }
        }
        
        /// <summary>
        /// Normal and SurfaceDirection return the same property object.
        /// </summary>
        [ObjectCompareIgnored]
        public virtual IAttribute<Vec3D> Normal
        {
            get { return m_ComparisonDir; }
        }
        public IProperty<Vec3D> SurfaceDirection
        {
            get { return m_ComparisonDir; }
        }
        public IDimension<double> Distance3D
        {
            get { return m_Distance3D; }
        }

        public IDimension<double> SurfaceDistance
        {
            get { return m_SurfaceDistance; }
        }

        public IDimension3D Srf3dPt
        {
            get { return m_3dPt; }
        }

        public virtual IDimension3D Position
        {
            get { return m_SurfacePt; }
        }
    }


}
