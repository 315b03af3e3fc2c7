/*
 * Evaluates == by running left then right, trying a static op_Equality overload found on the left
 * type and then on the right type, comparing value-type pairs through NumericComparer, and
 * otherwise using object.Equals; GetValueType repeats the same overload search.
 */
namespace Calvitro.Parser3.Objects {
	using System.Reflection;

	[System.Serializable]
	public class OperatorEquality : IOperatorBinary {
		private const string m_methodName = "op_Equality";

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
			object v1 = left.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;

			object v2 = right.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;

			// The lookup uses the declared ValueType, not the runtime types of v1 and v2, and asks
			// for parameters in left, right order on both types.
			var mi = left.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);
			if (mi != null) return mi.Invoke(null, new[] { v1, v2 });

			mi = right.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);
			if (mi != null) return mi.Invoke(null, new[] { v1, v2 });

			// Numeric comparison is tried only when both sides are value types, since
			// object.Equals on boxes of different types, such as int 5 and long 5, returns false.
			if (left.ValueType.IsValueType && right.ValueType.IsValueType) {
				int i;
				if (NumericComparer.TryCompareValues(v1, v2, out i))
					return i == 0;
			}

			// Otherwise this is value equality via object.Equals, so two boxes of equal value
			// compare true.
			return object.Equals(v1, v2);
		}

		public System.Type GetValueType(IExpression left, IExpression right) {
			var vt1 = left.ValueType;
			var vt2 = right.ValueType;

			// An overload's own return type is reported, which need not be bool; without an
			// overload the result is bool.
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
			get { return "=="; }
		}
	}
}
