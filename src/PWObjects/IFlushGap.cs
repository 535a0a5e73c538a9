/*
 * Describes a flush-and-gap object. Flush, gap and two radii are dimensions, and width and height
 * are attributes. Position and three directions use the concrete SimpleDimension<Vec3D> rather
 * than an interface. The type and the cross-section name are string properties.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.PWObjects
{
	public interface IFlushGap : IPwObject
	{
		IDimension<double> Flush { get; }
		IDimension<double> Gap { get; }
		IDimension<double> RadiusA { get; }
		IDimension<double> RadiusB { get; }
		IProperty<string> FlushGapType { get; }
		IAttribute<double> Width { get; }
		IAttribute<double> Height { get; }
		SimpleDimension<Vec3D> Position { get; }
		SimpleDimension<Vec3D> HeightDir { get; }
		SimpleDimension<Vec3D> WidthDir { get; }
		SimpleDimension<Vec3D> Normal { get; }
		IProperty<string> CrossSectionName { get; }
	}
}
