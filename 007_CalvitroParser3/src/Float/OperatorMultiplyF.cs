/*
 * Binary * for floats: Execute calls the static Do, which passes a multiplying lambda to
 * OperatorFloatHelper.DoBinaryOperator<float>; the value type is always float.
 */
using System;

namespace Calvitro.Parser3.Float
{
	[Serializable]
	class OperatorMultiplyF : IOperatorBinary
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
			return OperatorMultiplyF.Do(left, right, expressionExecuter);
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
			return OperatorFloatHelper.DoBinaryOperator<float>(left, right, expressionExecuter, (l, r) => l * r);
		}

		public string Name
		{
			get { return "*"; }
		}

		#endregion
	}
}
