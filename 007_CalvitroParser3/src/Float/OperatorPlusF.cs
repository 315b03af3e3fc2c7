/*
 * Unary + that returns the operand's executed value unchanged and reports the operand's own
 * ValueType, so unlike unary minus it does not force float.
 */
using System;

namespace Calvitro.Parser3.Float
{
	[Serializable]
	class OperatorPlusF : IOperatorUnary
	{
		#region IOperatorUnary Members

		public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
		{
			return expression.Execute(expressionExecuter);
		}

		public System.Type GetValueType(IExpression expression)
		{
			return expression.ValueType;
		}

		public override string ToString()
		{
			return this.ToString(null);
		}

		public string Name
		{
			get { return "+"; }
		}

		public string ToString(ParserSettings setting)
		{
			return this.Name;
		}

		#endregion
	}
}
