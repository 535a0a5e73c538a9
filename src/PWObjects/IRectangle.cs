/*
 * Describes a rectangle by length and width dimensions, a Vec3D property for the length
 * orientation and a double corner radius. It also takes on the position, normal, iso and distance
 * traits.
 */
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface
		IRectangle : IPwFeature, IPwObject, IPositionObject, INormalDirObject, IIsoFeature, IDistance3dObject
	{
		IDimension<double> Length { get; }
		IDimension<double> Width { get; }
		IProperty<Vec3D> LengthOrientation { get; }
		IProperty<double> CornerRadius { get; }
	}
}
