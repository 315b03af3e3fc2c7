/*
 * Named expression whose Clone returns another IConstant.
 */
namespace Calvitro.Parser3
{
	public interface IConstant : IExpression
	{
		string Name { get; }
		IConstant Clone();
	}
}
