using System;

namespace SYBETRO.PW.PWObjects
{
	[Flags]
	public enum EObjectFlags : int
	{
		/// <summary>
		/// NONE is 0, so HasFlag(NONE) is always true.
		/// </summary>
		NONE = 0,

		/// <summary>
		/// This flag is set for objects whose nominal value is multiple of (-1).
		/// </summary>
		SYMMETRICAL = (1 << 0),

		/// <summary>
		/// This flag is set for objects whose nominal value is multiple of (-1) and their measured value is flipped.
		/// </summary>
		MIRRORED = (1 << 1),
	}
}
