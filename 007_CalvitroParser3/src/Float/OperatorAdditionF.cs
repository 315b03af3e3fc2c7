/*
 * Binary + for floats. Execute forwards to the static Do, which passes both operands and an
 * addition lambda to OperatorFloatHelper.DoBinaryOperator<float>; the value type is float whatever
 * the operands are.
 */
using System;

namespace Calvitro.Parser3.Float
{
	/// <summary>
	/// f端gt auf zwei Operanden eine Addition aus (+)
	/// </summary>

	[Serializable]
	class OperatorAdditionF : IOperatorBinary
	{
		#region IOperatorBinary Members

		/// <summary>
		/// Shares priority 10 with subtraction; multiplication, division and modulus use 11, power
		/// 12.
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
			return OperatorAdditionF.Do(left, right, expressionExecuter);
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
			return OperatorFloatHelper.DoBinaryOperator<float>(left, right, expressionExecuter, (l, r) => l + r);
		}

		public string Name
		{
			get { return "+"; }
		}

		#endregion
	}
}
