/*
 * Adds a Vec3D position attribute to the shared object and normal contracts.
 */
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface ICustomMeasurement : IPwObject, INormalDirObject
	{
		IAttribute<Vec3D> Position { get; }
	}
}
