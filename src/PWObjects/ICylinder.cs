/*
 * Describes a cylinder by length and 3D direction, plus position, diameter, iso, normal and
 * midpoint traits.
 */
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface ICylinder : IPwFeature, IPwObject, IPositionObject, IDiameterFeature, IIsoFeature, INormalDirObject, IMidPointFeature
	{
		IDimension<double> Length { get; }
		IDimension3D Direction { get; }
	}
}
