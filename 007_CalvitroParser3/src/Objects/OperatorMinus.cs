namespace Calvitro.Parser3.Objects {
	[System.Serializable]
	public class OperatorMinus : IOperatorUnary {
		/// <summary>
		/// Führt den Ausdruck aus
		/// </summary>
		/// <param name="expressionExecuter">Der ExpressionExecuter</param>
		/// <param name="expression">Der zu negierende Ausdruck</param>
		public object Execute(IExpression expression, IExpressionExecuter expressionExecuter) {
			// Negation is computed as 0 - x with a byte zero, so it follows subtraction's typing:
			// -(byte 5) yields int -5, and an ulong operand finds no byte-ulong case beyond the
			// ones listed.
			return OperatorSubtraction.Do(new ExpressionValue(new byte(), typeof(byte)), expression, expressionExecuter);
		}

		public System.Type GetValueType(IExpression expression) {
			// Uses the same byte zero as Execute so the reported type matches the computed one.
			return OperatorSubtraction.ValueType(new ExpressionValue(new byte(), typeof(byte)), expression);
		}

		public override string ToString() {
			return ToString(null);
		}

		/// <summary>
		/// Der Name des Operators
		/// </summary>
		public string Name {
			get { return "-"; }
		}

		public string ToString(ParserSettings setting) {
			return Name;
		}
	}
}
