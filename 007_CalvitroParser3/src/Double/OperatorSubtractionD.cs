/*
 * Binary - for doubles: Execute calls the static Do, which passes a subtracting lambda to
 * OperatorFloatHelper.DoBinaryOperator<double>; the value type is always double.
 */
using System;

namespace Calvitro.Parser3.Double
{
	[Serializable]
	class OperatorSubtractionD : IOperatorBinary
	{
		#region IOperatorBinary Members

		/// <summary>
		/// Priority 10 matches addition.
		/// </summary>
		public ushort Priority
		{
			get { return 10; }
		}
		
		public bool IsAssignOperator
		{
			get { return false; }
		}

		public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			return OperatorSubtractionD.Do(left, right, expressionExecuter);
		}

		public System.Type GetValueType(IExpression left, IExpression right)
		{
			return ValueType(left, right);
		}

		public static System.Type ValueType(IExpression left, IExpression right)
		{
			return typeof(double);
		}

		/// <summary>
		/// OperatorMinusD also calls Do as 0 - x, so a change here changes unary minus too.
		/// </summary>
		public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			return OperatorFloatHelper.DoBinaryOperator<double>(left, right, expressionExecuter, (l, r) => l - r);
		}

		public string Name
		{
			get { return "-"; }
		}
		
		#endregion
	}
}
