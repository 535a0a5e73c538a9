/*
 * Bit flags describing a dimension. DEFAULT is NOMINAL|MEASURED, value 3, and every other member
 * is a single bit.
 */
namespace SYBETRO.PW.PWObjects.Attributes
{
	[System.Flags]
	public enum DimFlag
	{
		DEFAULT = NOMINAL | MEASURED,
		NOMINAL = 1 << 0,
		MEASURED = 1 << 1,
		REQUIRED = 1 << 2,
		READONLY = 1 << 3,
		NOMINAL_READ_COULD_FAIL = 1 << 4,
		MEASURED_READ_COULD_FAIL = 1 << 5,
		IGNORE_TOLERANCES = 1 << 6,
		REFERENCED = 1 << 7
	}
}
