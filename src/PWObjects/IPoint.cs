/*
 * Links a point to an IComparisonPoint and tests whether it is a symmetry or intersection point.
 */
namespace SYBETRO.PW.PWObjects
{
  public interface IPoint : IPwFeature, IPwObject, IPositionObject, IDistance3dObject
  {
    IComparisonPoint ConnectedSurfacePoint { get; }

    bool IsSymmetryPoint();
    bool IsIntersectionPoint();
  }
}
