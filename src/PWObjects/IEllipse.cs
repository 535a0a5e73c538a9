/*
 * Describes an ellipse by its major and minor diameters as dimensions, and by two foci and a major
 * direction as Vec3D properties. It also takes on the position, iso, normal and distance traits.
 */
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IEllipse : IPwFeature, IPwObject, IPositionObject, IIsoFeature, INormalDirObject, IDistance3dObject
	{
		IDimension<double> MajorDiameter { get; }
		IDimension<double> MinorDiameter { get; }
		IProperty<Tools.Math.Vec3D> Focus1 { get; }
		IProperty<Tools.Math.Vec3D> Focus2 { get; }
		IProperty<Tools.Math.Vec3D> MajorDirection { get; }
	}
}
