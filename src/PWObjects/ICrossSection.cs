/*
 * Exposes a cross section's centroid, normal, height and width directions as Vec3D attributes, and
 * its width and height as double attributes, all through getters only.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.PWObjects
{
	public interface ICrossSection : IPwObject
	{
		IAttribute<Vec3D> Centroid { get; }
		IAttribute<Vec3D> Normal { get; }
		IAttribute<Vec3D> HeightDir { get; }
		IAttribute<Vec3D> WidthDir { get; }
		IAttribute<double> Width { get; }
		IAttribute<double> Height { get; }
	}
}
