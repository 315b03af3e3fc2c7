/*
 * Binary % for doubles: Execute calls the static Do, which passes a remainder lambda to
 * OperatorFloatHelper.DoBinaryOperator<double>; the value type is always double.
 */
using System;

namespace Calvitro.Parser3.Double
{
	[Serializable]
	class OperatorModulusD : IOperatorBinary
	{
		#region IOperatorBinary Members

		public ushort Priority
		{
			get { return 11; }
		}

		public bool IsAssignOperator
		{
			get { return false; }
		}

		public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			return OperatorModulusD.Do(left, right, expressionExecuter);
		}

		public System.Type GetValueType(IExpression left, IExpression right)
		{
			return ValueType(left, right);
		}

		public static System.Type ValueType(IExpression left, IExpression right)
		{
			return typeof(double);
		}

		public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			// The C# remainder keeps the dividend's sign and does not throw: -7 % 3 gives -1, and
			// x % 0 gives NaN.
			return OperatorFloatHelper.DoBinaryOperator<double>(left, right, expressionExecuter, (l, r) => l % r);
		}

		public string Name
		{
			get { return "%"; }
		}
        
		#endregion
	}
}
