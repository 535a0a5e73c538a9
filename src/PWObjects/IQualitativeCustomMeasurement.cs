/*
 * Adds a read-only string tolerance-zone result to the custom measurement contract.
 */
namespace SYBETRO.PW.PWObjects
{
	public interface IQualitativeCustomMeasurement : ICustomMeasurement, IPwObject, INormalDirObject
	{
		string CustomToleranceZoneResult { get; }
	}
}
