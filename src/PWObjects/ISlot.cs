/*
 * A slot is a rectangle feature and object, with no added members.
 */
namespace SYBETRO.PW.PWObjects
{
	public interface ISlot : IRectangle, IPwFeature, IPwObject
	{
	}
}
