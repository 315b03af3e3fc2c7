/*
 * Binary - for floats: Execute calls the static Do, which passes a subtracting lambda to
 * OperatorFloatHelper.DoBinaryOperator<float>; the value type is always float.
 */
using System;

namespace Calvitro.Parser3.Float
{
	[Serializable]
	class OperatorSubtractionF : IOperatorBinary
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
			return Do(left, right, expressionExecuter);
		}

		public System.Type GetValueType(IExpression left, IExpression right)
		{
			return ValueType(left, right);
		}

		public static System.Type ValueType(IExpression left, IExpression right)
		{
			return typeof(float);
		}

		/// <summary>
		/// OperatorMinusF also calls Do as 0 - x, so a change here changes unary minus too.
		/// </summary>
		public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			return OperatorFloatHelper.DoBinaryOperator<float>(left, right, expressionExecuter, (l, r) => l - r);
		}

		public string Name
		{
			get { return "-"; }
		}
		
		#endregion
	}
}
