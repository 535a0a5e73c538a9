using SYBETRO.Tools;

namespace SYBETRO.PW
{
	public enum ECreationTarget
	{
		CURRENT_PIECE,
		NEW_PIECE,
		ALL_PIECES
	}

	/// <summary>
	/// Note that RPS_OBJECTS is 3, the same bits as COMPARISON_POINTS with CROSS_SECTIONS. It does
	/// not hold a bit of its own.
	/// </summary>
	[System.Flags]
	public enum ERecoverObjects
	{
		/// <summary>
		/// FEATURES is 0, so it adds nothing to a combination. A HasFlag test for it is always
		/// true.
		/// </summary>
		FEATURES = 0,
		COMPARISON_POINTS = 1 << 0,
		CROSS_SECTIONS = 1 << 1,
		RPS_OBJECTS = 3,
		FLUSH_GAP_OBJECTS = 1 << 2,
		ALL = (FEATURES | COMPARISON_POINTS | CROSS_SECTIONS | RPS_OBJECTS | FLUSH_GAP_OBJECTS),
		BASIC_OBJECTS = COMPARISON_POINTS
	}

	public enum EInspectionMode
	{
		/// <summary>
		/// EXTRACT gets 0 by position. VW_TACTILE, PW, COORDIANTE_MEASURING and STANDARD are also
		/// set to 0, so all five are the same value, and PMP follows at 1.
		/// </summary>
		[System.Obsolete]
		EXTRACT,

		[System.Obsolete]
		VW_TACTILE = 0,

		PW = 0,

		COORDIANTE_MEASURING = 0,

		STANDARD = 0,

		PMP,
	}

	/// <summary>
	/// Specific type of measurement. If the item will be measured as regular or slow probe, the value is not that important
	/// (you will still measure it). NONE is interpreted as EXTRACT, ergo default.
	/// </summary>
	public enum EMeasureMethod
	{
		/// <summary>
		/// NONE is -1, so EXTRACT starts at 0.
		/// </summary>
		[NameAttribute("Undefined")] NONE = -1,
		[NameAttribute("Extract")] EXTRACT,
		[NameAttribute("Probe")] PROBE,
		[NameAttribute("CNC Probe")] CNC_PROBE,
	}

	public interface IMeasureAble
	{
		void Measure(EInspectionMode inspectionMode);
	}
	public interface IAlignAble
	{
		void Align(double safety_factor, bool updateable);
	}
}
