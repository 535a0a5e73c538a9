/*
 * Describes a line by its origin as a concrete Vec3DProperty, plus orientation, length and angle
 * as dimensions.
 */
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface ILine : IPwFeature, IPwObject, IPositionObject, IMidPointFeature, INormalDirObject
	{
		Vec3DProperty Origin { get; }
		IDimension3D Orientation { get; }
		IDimension<double> Length { get; }
		IDimension<double> Angle3D { get; }
	}
}
