/*
 * Shared contract for objects exposing a scalar 3D distance dimension.
 */
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IDistance3dObject
	{
		IDimension<double> Distance3D { get; }
	}
}
