/*
 * Binary ^ for floats: the static Do passes Math.Pow, computed in double and cast back to float,
 * to OperatorFloatHelper.DoBinaryOperator<float>; GetValueType returns float directly.
 */
using System;

namespace Calvitro.Parser3.Float
{
	[Serializable]
	class OperatorPowF : IOperatorBinary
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
			return OperatorPowF.Do(left, right, expressionExecuter);
		}

		public System.Type GetValueType(IExpression left, IExpression right)
		{
			return typeof(float);
		}

		public string Name
		{
			get { return "^"; }
		}

		#endregion

		public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
		{
			// Results beyond float range become infinity on the cast: 2^200 turns into positive
			// infinity.
			return OperatorFloatHelper.DoBinaryOperator<float>(left, right, expressionExecuter, (l, r) => (float)Math.Pow(l, r));
		}
	}
}
