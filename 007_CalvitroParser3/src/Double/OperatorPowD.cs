/*
 * Binary ^ for doubles: Execute calls the static Do, which passes Math.Pow to
 * OperatorFloatHelper.DoBinaryOperator<double>; GetValueType returns double directly.
 */
using System;

namespace Calvitro.Parser3.Double
{
	[Serializable]
	class OperatorPowD : IOperatorBinary
	{
		#region IOperatorBinary Members

		public ushort Priority
		{
			get { return 12; }
		}

		public bool IsAssignOperator
		{
			get { return false; }
		}

		public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			return OperatorPowD.Do(left, right, expressionExecuter);
		}

		public System.Type GetValueType(IExpression left, IExpression right)
		{
			return typeof(double);
		}

		public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			// Math.Pow gives NaN for a negative base with a fractional exponent, e.g. (-8)^(1/3).
			return OperatorFloatHelper.DoBinaryOperator<double>(left, right, expressionExecuter, (l, r) => Math.Pow(l, r));
		}

		public string Name
		{
			get { return "^"; }
		}

		#endregion
	}
}
