/*
 * Joins the RPS base role with the common object role.
 */
namespace SYBETRO.PW.PWObjects
{
	public interface IRpsSurfacePoint : IRpsBase, IPwObject
	{
	}
}
