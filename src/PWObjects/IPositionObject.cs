/*
 * Shared contract for objects exposing a position as a 3D dimension.
 */
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IPositionObject
	{
		IDimension3D Position { get; }
	}
}
