/*
 * Describes a polygon by a vertex-orientation vector and an integer side count, plus position,
 * normal, iso, diameter and distance traits.
 */
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface
		IPolygon : IPwFeature, IPwObject, IPositionObject, INormalDirObject, IIsoFeature, IDiameterFeature,
		IDistance3dObject
	{
		IProperty<Vec3D> VertexOrientation { get; }
		IProperty<int> NumberOfSides { get; }
	}
}
