using System;

namespace Calvitro.Parser3
{
	/// <summary>
	/// basic interface for all binary operators
	/// </summary>
	public interface IOperatorBinary
	{
		/// <summary>
		/// the priority of the operator. This value is important to identify the execution order when there are multible operators
		/// </summary>
		ushort Priority { get; }
		/// <summary>
		/// return true if the operator is an assign operator
		/// </summary>
		bool IsAssignOperator { get; }
		/// <summary>
		/// compute the left and right expression to one
		/// </summary>
		object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter);
		/// <summary>
		/// Result type, determined from the operands without running them.
		/// </summary>
		System.Type GetValueType(IExpression left, IExpression right);
		string Name { get; }
	}
}
