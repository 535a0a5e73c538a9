/*
 * Represents a trim comparison point whose position and normal are its edge point and edge
 * direction; Init adds these and a measured-only edge distance on top of the base setup. CreateCmp
 * builds the creation batch from the nominal point, edge vector and, when valid, the surface
 * normal. It then appends the alignment radius, inspection-mode extraction settings and the
 * measurement method. UpdateInPwInternal pushes the nominal point, the vectors and the measured
 * point. On older host versions it only reads back the edge vector and logs a mismatch.
 * AfterAllObjectsCreated sets the CNC probe depth after the base handling.
 */
using SYBETRO.PW.CustomProperties;
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.Tools.ObjectCompare;
using SYBETRO.Tools.Properties;
using MsclEngine;

using System;

namespace SYBETRO.PW.PWObjects
{
  [Serializable]
  public class PwTrimPoint : PwComparisonPoint, ITrimPoint
  {
    private Dim3D m_EdgePt;
    private Dim m_EdgeDistance;
    private Vec3DProperty m_EdgeDir;

    public PwTrimPoint()
    {
    }

    public override EObject.TYPE GetPwType() => EObject.TYPE.TRIM_POINT;

    protected override void Init()
    {
      base.Init();

      // Overrides the flags the base Init set on the surface point, so it must run after
      // base.Init().
      SurfacePt.Flags = DimFlag.DEFAULT;

      m_EdgePt = new Dim3D(EName.EDGE_POINT_X, EName.EDGE_POINT_Y, EName.EDGE_POINT_Z, this);
      m_EdgePt.EventDimensionChanged += OnEdgePtValueChanged;

      // Edge distance is only read as a measured value.
      m_EdgeDistance = new Dim(EName.EDGE_DISTANCE, this, DimFlag.MEASURED | DimFlag.READONLY);
      m_EdgeDistance.EventDimensionChanged += OnEdgeDistanceValueChanged;

      m_EdgeDir = new Vec3DProperty(this, nameof(EdgeDirection), GetEdgeDirCommand);
     
    }

    /// <summary>
    /// Base-class code that uses Normal or Position therefore works on the edge direction and edge
    /// point; both are excluded from object comparison.
    /// </summary>
    [ObjectCompareIgnored]
    public override IAttribute<Vec3D> Normal => EdgeDirection;

    [ObjectCompareIgnored]
    public override IDimension3D Position => m_EdgePt;

    public IDimension3D EdgePoint => m_EdgePt;
    
    public SubObject RealtiveCmpPoint
    {
      get
      {
        // Returns a sub-object only when there is exactly one; zero or several give null.
        if(SubObjects.Count == 0 || SubObjects.Count > 1)
          return null;
        return SubObjects[0];
      }
    }

    public IProperty<Vec3D> EdgeDirection => m_EdgeDir;
    public IDimension<double> EdgeDistance => m_EdgeDistance;
    private static readonly SYBETRO.Tools.LoggingSystem.DLog.Logger Log = SYBETRO.Tools.LoggingSystem.DLog.LogManager.GetCurrentClassLogger();
    protected virtual Command GetEdgeDirCommand(bool nominal, out MDbl x, out MDbl y, out MDbl z)
    {
      return Command.TreeviewComparison_PointTrimPropertiesEdge_VectorGet(out x, out y, out z,  Name);
    }


    private void OnEdgePtValueChanged(DimensionChangedEventArgs<Vec3D> e)
    {

    }

    private void OnEdgeDistanceValueChanged(DimensionChangedEventArgs<double> e)
    {

    }

    protected override Command CreateCmp()
    {
      Command cmd = new Command();
      // Without a proper surface direction, null is passed for all three surface normal
      // components.
      if (Vec3D.IsNullOrNotProper(SurfaceDirection.Nominal))
      {
        cmd.Append(Command.MeasureComparison_PointTrimCreateNumerically(
          Position.Nominal.x, Position.Nominal.y, Position.Nominal.z, Name,
          EdgeDirection.Nominal.i, EdgeDirection.Nominal.j, EdgeDirection.Nominal.k,
          null, null, null));
      }
      else
      {
        cmd.Append(Command.MeasureComparison_PointTrimCreateNumerically(
          Position.Nominal.x, Position.Nominal.y, Position.Nominal.z, Name,
          EdgeDirection.Nominal.i, EdgeDirection.Nominal.j, EdgeDirection.Nominal.k,
          SurfaceDirection.Nominal.i, SurfaceDirection.Nominal.j, SurfaceDirection.Nominal.k));
      }

      if (UsedInAlign)
      {
        // Alignment points get the shared plane radius.
        cmd.Append(Command.TreeviewComparison_PointTrimPropertiesRadius(CPolyWorksBase.RpsPlaneRadius, Name));
      }

      if (CPolyWorksBase.InspectionMode == EInspectionMode.PMP)
      {
        cmd.Append(Command.TreeviewComparison_PointTrimPropertiesExtractMeasuredData_Objects("Surface", null));
        cmd.Append(Command.TreeviewComparison_PointTrimPropertiesExtractMeasuredExtraction_TypeAlong_Edge_Vector("Highest Point", null));
        cmd.Append(Command.TreeviewComparison_PointTrimPropertiesExtractMeasuredUse_Max_Data_To_Nominal_Edge_Angle("Off", null));
      }

      cmd.Append(SetMeasureMethodCmd());

      return cmd;
    }

    public override void AfterAllObjectsCreated(IStorage storage)
    {
      base.AfterAllObjectsCreated(storage);

      try
      {
        if(CPWCreate.MeasureMethod == EMeasureMethod.CNC_PROBE)
        {
          // Applies only when the runtime type reports TRIM_POINT. Depth is half the material
          // thickness, e.g. 2.0 gives 1.0. Any exception is logged and swallowed after the base
          // call has already run.
          if(GetPwType() == EObject.TYPE.TRIM_POINT)
          {
            double materialThickness = CpValue.AsDouble(GetCPVal(ObjectCustomProperties.MaterialThickness));
            ICMD.TREEVIEW.COMPARISON_POINT.TRIM.PROPERTIES.PROBE.CNC.DEPTH.Execute(materialThickness / 2.0, new[] { Name });
          }
        }
      }
      catch(Exception e)
      {
        Log.Error(e, nameof(this.AfterAllObjectsCreated));
      }
    }

    protected override Command UpdateInPwInternal()
    {
      Command cmd = new Command();

      // Only a proper nominal position is written; otherwise the host keeps its current point.
      if (Position.Nominal.IsProper())
      {
        cmd.Append(Command.TreeviewComparison_PointTrimPropertiesPoint(Position.Nominal.x, Position.Nominal.y, Position.Nominal.z, Name));
      }

      // Newer hosts accept both vectors directly. Older ones only update the surface normal and
      // compare the stored edge vector with the one read back, logging differences beyond
      // EqualityToleranceIjk without writing it.
      if (CPolyWorksBase.VersionGetter.GetPolyWorksVersion() >= new Version(18, 5))
      {
        if (!Vec3D.IsNullOrNotProper(SurfaceDirection.Nominal))
        {
          cmd.Append(Command.TreeviewComparison_PointPropertiesSurface_Normal(SurfaceDirection.Nominal.i, SurfaceDirection.Nominal.j, SurfaceDirection.Nominal.k , new[] { Name }));
        }
        if (!Vec3D.IsNullOrNotProper(EdgeDirection.Nominal))
        {
          cmd.Append(Command.TreeviewComparison_PointTrimPropertiesEdge_Vector(EdgeDirection.Nominal.i, EdgeDirection.Nominal.j, EdgeDirection.Nominal.k, new[] { Name }));
        }
      }
      else
      {
        UpdateSurfaceNormal(Name, Resources.TrimPoint);

        Vec3D edgeVecFromPw = GetVec3DFromCommand(GetEdgeDirCommand);
        if (!EdgeDirection.Nominal.IsInTolerance(edgeVecFromPw, CPolyWorksBase.EqualityToleranceIjk))
        {
          Log.Error(string.Format(Resources.WrnChangedEdgeVector, Name, edgeVecFromPw.ToSafeStr("0.00000", " "), EdgeDirection.Nominal.ToSafeStr("0.00000", " ")), nameof(UpdateInPwInternal));
        }
      }

      // Measured coordinates are written only when proper.
      if (Position.Measured.IsProper())
      {
        cmd.Append(Command.TreeviewComparison_PointPropertiesMeasured(Position.Measured.x, Position.Measured.y, Position.Measured.z, Name));
      }

      return cmd;
    }

    protected override Command GetMeasurementMethodCmd(EMeasureMethod method)
    {
      return Command.TreeviewComparison_PointTrimPropertiesMeasurement_Method(method.ToPwName(), Name);
    }
  }
}
