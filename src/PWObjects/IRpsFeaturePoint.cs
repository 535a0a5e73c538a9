/*
 * Extends the RPS base with a bound sub-object, a settable flag for each of X, Y and Z, and an
 * IStorage for looking up other objects.
 */
using SYBETRO.Tools;
using SYBETRO.PW.PWObjects.Attributes;

namespace SYBETRO.PW.PWObjects
{
	public interface IRpsFeaturePoint : IRpsBase, IPwObject
	{
		SubObject BoundObject { get; }
		bool XAlign { get; set; }
		bool YAlign { get; set; }
		bool ZAlign { get; set; }
		IStorage OtherObjects { get; set; }
	}
}
