using System;

namespace Calvitro.Parser3.Objects
{
	[Serializable]
	public class OperatorAssignModulus : IOperatorBinary
	{
		#region IOperator Member

		/// <summary>
		/// Returns the priority
		/// </summary>
		public ushort Priority
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns if this is an assign operator.
		/// </summary>
		public bool IsAssignOperator
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Executes this operator.
		/// </summary>
		public object Execute
		(
		  IExpression left,
		  IExpression right,
		  IExpressionExecuter expressionExecuter)
		{
			// check type of left operand
			if(!(left is IVariable))
			{
				// The result is written back through IVariable.SetValue, so a non-variable left
				// side is rejected up front. The error is stored on the executer instead of being
				// thrown.
				expressionExecuter.Exception = new Exception(
				  String.Format ("Der linke Ausdruck {0} ist nicht zuweisbar", 
				  left.ToString (new ParserSettings())));
				return null;
			}

			// get new value
			object newValue = new ExpressionOperatorBinary 
			  (new OperatorModulus(), left, right).Execute (expressionExecuter);
			// The modulus evaluates left and right once. If it sets Exception, the method returns
			// before SetValue, so the variable keeps its old value.
			if (expressionExecuter.Exception != null) return null;
			(left as IVariable).SetValue (newValue, expressionExecuter);
			// The expression's value is the variable read again after the store.
			return left.Execute (expressionExecuter);
		}

		/// <summary>
		/// Returns the value type.
		/// </summary>
		public Type GetValueType
		(
		  IExpression left,
		  IExpression right)
		{
			// Delegates to OperatorModulus so the reported type matches what is stored.
			return OperatorModulus.ValueType (left, right);
		}

		/// <summary>
		/// Gets the name of the operator
		/// </summary>
		public string Name
		{
			get
			{
				return "%=";
			}
		}
		#endregion
  }
}
