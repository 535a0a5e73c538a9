/*
 * Joins the circle's roles: position, normal, diameter and 3D distance.
 */
namespace SYBETRO.PW.PWObjects
{
	public interface ICircle : IPwFeature, IPwObject, IPositionObject, INormalDirObject, IIsoFeature, IDiameterFeature,
		IDistance3dObject
	{
	}
}
