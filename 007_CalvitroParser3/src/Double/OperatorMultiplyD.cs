/*
 * Binary * for doubles: Execute calls the static Do, which passes a multiplying lambda to
 * OperatorFloatHelper.DoBinaryOperator<double>; the value type is always double.
 */
using System;

namespace Calvitro.Parser3.Double
{
	[Serializable]
	class OperatorMultiplyD :IOperatorBinary
	{
		#region IOperatorBinary Members

		/// <summary>
		/// Priority 11, the same as division and modulus, above addition and subtraction (10) and
		/// below power (12).
		/// </summary>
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
			return OperatorMultiplyD.Do(left, right, expressionExecuter);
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
			return OperatorFloatHelper.DoBinaryOperator<double>(left, right, expressionExecuter, (l, r) => l * r);
		}

		public string Name
		{
			get { return "*"; }
		}

		#endregion
	}
}
