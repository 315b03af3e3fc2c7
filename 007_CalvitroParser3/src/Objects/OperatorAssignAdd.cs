/*
 * Compound += builds a throwaway addition over the same two operands, writes its result into the
 * left variable, and returns the variable read back afterwards.
 */
namespace Calvitro.Parser3.Objects {
	[System.Serializable]
	public class OperatorAssignAdd : IOperatorBinary {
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
			// A left side that is not an IVariable is recorded on the executer as an error and
			// yields null rather than throwing.
			if (!(left is IVariable)) {
				expressionExecuter.Exception = new System.Exception(string.Format("Der linke Ausdruck {0} ist nicht zuweisbar", left.ToString(new ParserSettings())));
				return null;
			}

			var r = new ExpressionOperatorBinary(new OperatorAddition(), left, right).Execute(expressionExecuter);
			// Stopping here leaves the variable untouched when the addition fails.
			if (expressionExecuter.Exception != null) return null;

			(left as IVariable).SetValue(r, expressionExecuter);

			return left.Execute(expressionExecuter);
		}

		/// <summary>
		/// The reported type is the addition's result type, not the variable's type.
		/// </summary>
		public System.Type GetValueType(IExpression left, IExpression right) {
			return OperatorAddition.ValueType(left, right);
		}

		/// <summary>
		/// Der Name des Operators
		/// </summary>
		public string Name {
			get { return "+="; }
		}
	}
}
