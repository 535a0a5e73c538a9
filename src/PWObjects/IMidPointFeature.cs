/*
 * Shared contract for features exposing a midpoint as a 3D dimension.
 */
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IMidPointFeature
	{
		IDimension3D MidPoint { get; }
	}
}
