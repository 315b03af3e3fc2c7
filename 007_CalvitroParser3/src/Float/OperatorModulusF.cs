/*
 * Binary % for floats: Execute calls the static Do, which passes a remainder lambda to
 * OperatorFloatHelper.DoBinaryOperator<float>; the value type is always float.
 */
using System;

namespace Calvitro.Parser3.Float
{
	[Serializable]
	class OperatorModulusF : IOperatorBinary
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
			return OperatorModulusF.Do(left, right, expressionExecuter);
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
			// The C# remainder keeps the dividend's sign and does not throw: -7f % 3f gives -1,
			// and x % 0f gives NaN.
			return OperatorFloatHelper.DoBinaryOperator<float>(left, right, expressionExecuter, (l, r) => l % r);
		}

		public string Name
		{
			get { return "%"; }
		}
        
		#endregion
	}
}
