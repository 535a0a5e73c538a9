/*
 * Adds a double CustomValue dimension to the custom measurement contract.
 */
using SYBETRO.Tools;
using SYBETRO.Tools.Math;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface INumericalCustomMeasurement : ICustomMeasurement, IPwObject, INormalDirObject
	{
		IDimension<double> CustomValue { get; }
	}
}
