/*
 * Binary / for floats: Execute calls the static Do, which gives a dividing lambda to
 * OperatorFloatHelper.DoBinaryOperator<float>; the value type is always float.
 */
using System;

namespace Calvitro.Parser3.Float
{
	[Serializable]
	class OperatorDivisionF : IOperatorBinary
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
			return OperatorDivisionF.Do(left, right, expressionExecuter);
		}

		public System.Type GetValueType(IExpression left, IExpression right)
		{
			return ValueType(left, right);
		}

		public static System.Type ValueType(IExpression left, IExpression right)
		{
			return typeof(float);
		}

		public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			// The lambda does not throw on a zero divisor: 1f/0f gives positive infinity and 0f/0f
			// NaN.
			return OperatorFloatHelper.DoBinaryOperator<float>(left, right, expressionExecuter, (l, r) => l / r);
		}

		public string Name
		{
			get { return "/"; }
		}
        
		#endregion
	}
}
