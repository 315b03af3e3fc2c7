namespace Calvitro.Parser3.Objects {
	using System.Reflection;

	[System.Serializable]
	public class OperatorInequality : IOperatorBinary {
		private const string m_methodName = "op_Inequality";

		public ushort Priority {
			get { return 7; }
		}

		public bool IsAssignOperator {
			get { return false; }
		}

		/// <summary>
		/// Führt den Ausdruck aus
		/// </summary>
		/// <param name="expressionExecuter">Der ExpressionExecuter</param>
		/// <param name="left">Der linke Ausdruck</param>
		/// <param name="right">Der rechte Ausdruck</param>
		public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter) {
			var v1 = left.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;

			var v2 = right.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;

			// A user-defined op_Inequality on the left type wins, then one on the right type; both
			// are looked up with the exact (left, right) parameter types.
			var mi = left.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);
			// A TargetInvocationException from the invoked operator is not caught here.
			if (mi != null) return mi.Invoke(null, new[] { v1, v2 });

			mi = right.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);
			if (mi != null) return mi.Invoke(null, new[] { v1, v2 });

			int i;
			// Numeric values of different types compare by value, so 1 != 1.0 is false.
			if (NumericComparer.TryCompareValues(v1, v2, out i))
				return i != 0;
			// For non-numeric values this is value inequality via object.Equals, so two
			// boxes of equal value count as equal.
			return !object.Equals(v1, v2);
		}
		
		public System.Type GetValueType(IExpression left, IExpression right) {
			var vt1 = left.ValueType;
			var vt2 = right.ValueType;

			// If an overload is found, its return type is reported, which need not be bool.
			var mi = vt1.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { vt1, vt2 }, null);
			if (mi != null) return mi.ReturnType;

			mi = vt2.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { vt1, vt2 }, null);
			if (mi != null) return mi.ReturnType;

			return typeof(bool);
		}

		/// <summary>
		/// Der Name des Operators
		/// </summary>
		public string Name {
			get { return "!="; }
		}
	}
}
