/*
 * Sphere roles: position, iso, diameter and 3D distance, without a normal.
 */
namespace SYBETRO.PW.PWObjects
{
	public interface ISphere : IPwFeature, IPwObject, IPositionObject, IIsoFeature, IDiameterFeature, IDistance3dObject
	{
	}
}
