/*
 * Common RPS contract: a point property, a settable alignment flag, tolerance and weight
 * properties, a position dimension, and Direction as a plain Vec3D.
 */
using SYBETRO.PW.PWObjects.Attributes;
using SYBETRO.Tools.Math;

namespace SYBETRO.PW.PWObjects
{
	public interface IRpsBase : IPwObject
	{
		IProperty<Vec3D> Point { get; }
		bool UseForAlignment { get; set; }
		IProperty<double> Tolerance { get; }
		IProperty<double> Weight { get; }
		Vec3D Direction { get; }
		IDimension3D Position { get; }
	}
}
