/*
 * Extends a comparison point with edge data: an edge point, an edge direction and an edge
 * distance. It also holds a relative comparison point as a SubObject.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.PWObjects
{
	public interface
		ITrimPoint : IComparisonPoint, IPwObject, IPositionObject, IDistance3dObject, INormalDirObject
	{
		IDimension3D EdgePoint { get; }
		SubObject RealtiveCmpPoint { get; }
		IProperty<Vec3D> EdgeDirection { get; }
		IDimension<double> EdgeDistance { get; }
	}
}
