/*
 * Shared contract for any feature exposing a diameter as a double dimension.
 */
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IDiameterFeature
	{
		IDimension<double> Diameter { get; }
	}
}
