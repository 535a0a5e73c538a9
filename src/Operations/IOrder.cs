/*
 * Declares a pair of parameterless actions, Do and UnDo, for an operation.
 */
namespace SYBETRO.PW.Operations
{
	public interface IOrder
	{
		void Do();
		void UnDo();
	}
}
