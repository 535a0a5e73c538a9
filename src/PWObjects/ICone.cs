/*
 * Describes a cone by narrow angle, length, apex distance and direction, plus position, iso and
 * midpoint traits.
 */
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface ICone : IPwFeature, IPwObject, IPositionObject, IIsoFeature, IMidPointFeature
	{
		IDimension<double> NarrowAngle { get; }
		IDimension<double> Length { get; }
		IProperty<double> DistanceFromApex { get; }
		IDimension3D Direction { get; }
	}
}
