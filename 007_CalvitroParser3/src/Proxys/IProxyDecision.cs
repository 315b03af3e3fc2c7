/*
 * Validity check on items, untyped and as a typed generic overload.
 */
namespace Calvitro.Parser3.Proxys
{
	public interface IProxyDecision
	{
		bool IsValid(object item);
	}

	public interface IProxyDecision<T> : IProxyDecision
	{
		bool IsValid(T item);
	}
}
