/*
 * Combines position, 3D distance and normal with surface-side members: a surface point, its
 * direction, a surface distance and a further 3D point.
 */
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;
using MsclEngine;

namespace SYBETRO.PW.PWObjects
{
	public interface IComparisonPoint : IPwObject, IPositionObject, IDistance3dObject, INormalDirObject
	{
		IDimension3D SurfacePt { get; }
		IProperty<Vec3D> SurfaceDirection { get; }
		IDimension<double> SurfaceDistance { get; }
		IDimension3D Srf3dPt { get; }
	}
}
