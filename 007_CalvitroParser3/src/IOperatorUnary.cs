using System;

namespace Calvitro.Parser3
{
	/// <summary>
	/// basic interface for all unary operators
	/// </summary>
	public interface IOperatorUnary
	{
		string Name { get; }
		/// <summary>
		/// Evaluates the operator on the single operand's value.
		/// </summary>
		object Execute(IExpression expression, IExpressionExecuter expressionExecuter);
		System.Type GetValueType(IExpression expression);
	    /// <summary>
	    /// Text form of the operator; settings may be null.
	    /// </summary>
	    string ToString(ParserSettings settings);
	}
}
