/*
 * Named function that builds an expression from parameter expressions.
 */
namespace Calvitro.Parser3
{
	public interface IParserFunction
	{
		string Name { get; }
		IExpression GetFunctionExpression(params IExpression[] parameter);
	}
}
