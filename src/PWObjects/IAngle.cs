/*
 * Declares an object exposing a 3D angle plus XY, YZ and ZX angles, each as a double dimension.
 */
using SYBETRO.Tools;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IAngle : IPwObject
	{
		IDimension<double> Angle3D { get; }
		IDimension<double> XyAngle { get; }
		IDimension<double> YzAngle { get; }
		IDimension<double> ZxAngle { get; }
	}
}
