namespace Calvitro.Parser3.Objects {
	[System.Serializable]
	public class OperatorAssign : IOperatorBinary {
		public ushort Priority {
			get { return 0; }
		}

		public bool IsAssignOperator {
			get { return true; }
		}

		/// <summary>
		/// Führt den Ausdruck aus
		/// </summary>
		/// <param name="expressionExecuter">Der ExpressionExecuter</param>
		/// <param name="left">Der linke Ausdruck</param>
		/// <param name="right">Der rechte Ausdruck</param>
		public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter) {
			// Only an IVariable target can receive the value; anything else is reported through
			// the executer rather than thrown.
			if (!(left is IVariable)) {
				expressionExecuter.Exception = new System.Exception(string.Format("Der linke Ausdruck {0} ist nicht zuweisbar", left.ToString(new ParserSettings())));
				return null;
			}

			var r = right.Execute(expressionExecuter);
			// On a failed right side the variable is left unchanged.
			if (expressionExecuter.Exception != null) return null;

			(left as IVariable).SetValue(r, expressionExecuter);

			// The value is read back from the variable rather than returning r, so any conversion
			// done by SetValue shows in the result.
			return left.Execute(expressionExecuter);
		}

		/// <summary>
		/// The result type is the right side's type, whatever the variable's own type is.
		/// </summary>
		public System.Type GetValueType(IExpression left, IExpression right) {
			return right.ValueType;
		}

		/// <summary>
		/// Der Name des Operators
		/// </summary>
		public string Name {
			get { return "="; }
		}
	}
}
