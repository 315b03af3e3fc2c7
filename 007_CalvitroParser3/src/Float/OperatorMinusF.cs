/*
 * Unary minus for floats, computed as 0 - x through OperatorSubtractionF.Do with a constant float
 * 0, so negating 0 gives +0 rather than -0; the value type is always float.
 */
using System;

namespace Calvitro.Parser3.Float
{
	[Serializable]
	class OperatorMinusF : IOperatorUnary
	{
		#region IOperatorUnary Members

		public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
		{
			return OperatorSubtractionF.Do(new ExpressionValue(0f, typeof(float)), expression, expressionExecuter);
		}

		public System.Type GetValueType(IExpression expression)
		{
			return typeof(float);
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
