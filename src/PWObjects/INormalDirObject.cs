/*
 * Shared contract for objects exposing a normal as a Vec3D attribute.
 */
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface INormalDirObject
	{
		IAttribute<Vec3D> Normal { get; }
	}
}
