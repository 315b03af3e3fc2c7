/*
 * Unary minus for doubles, computed as 0 - x through OperatorSubtractionD.Do with a constant
 * double 0, so negating 0 gives +0 rather than -0; the value type is always double.
 */
using System;

namespace Calvitro.Parser3.Double
{
	[Serializable]
	class OperatorMinusD : IOperatorUnary
	{
		#region IOperatorUnary Members

		public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
		{
			return OperatorSubtractionD.Do(new ExpressionValue(0d, typeof(double)), expression, expressionExecuter);
		}

		public System.Type GetValueType(IExpression expression)
		{
			return typeof(double);
		}

		public override string ToString()
		{
			return this.ToString(null);
		}

		public string Name
		{
			get { return "-"; }
		}

		public string ToString(ParserSettings setting)
		{
			return this.Name;
		}

		#endregion
	}
}
