/*
 * Describes a plane by a normal-distance dimension and a 3D centroid, with position and normal
 * taken from the shared interfaces.
 */
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IPlane : IPwFeature, IPwObject, IPositionObject, INormalDirObject
	{
		IDimension<double> NormalDistance { get; }
		IDimension3D Centroid { get; }
	}
}
