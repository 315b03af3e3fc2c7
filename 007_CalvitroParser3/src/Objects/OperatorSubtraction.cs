/*
 * Implements subtraction on boxed values. Do executes left then right and dispatches on the
 * runtime types of the two results to a built-in C# subtraction, so the usual numeric promotions
 * decide the result type; pairs outside that table fall back to a static op_Subtraction overload
 * looked up on either declared type, and failing that an error is recorded on the executer.
 * ValueType predicts the result type from the declared types with matching promotion rules;
 * OperatorMinus calls both static helpers and OperatorAssignSubtraction calls ValueType.
 */
namespace Calvitro.Parser3.Objects {
	using System.Reflection;

	[System.Serializable]
	public class OperatorSubtraction : IOperatorBinary {
		/// <summary>
		/// Reflection name of a user-defined C# subtraction operator, used by both ValueType and
		/// Do.
		/// </summary>
		private const string m_methodName = "op_Subtraction";
		
		public ushort Priority {
			get { return 10; }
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
			// Execute and GetValueType only forward to the static Do and ValueType, which other
			// operators call without an instance.
			return Do(left, right, expressionExecuter);
		}

		public System.Type GetValueType(IExpression left, IExpression right) {
			return ValueType(left, right);
		}

		/// <summary>
		/// The overload search comes first, then the numeric rules run from the widest type down
		/// and the first match wins: long and float gives float because float is tested before
		/// long, as C# does for (long)x - (float)y.
		/// </summary>
		public static System.Type ValueType(IExpression left, IExpression right) {
			var vt1 = left.ValueType;
			var vt2 = right.ValueType;

			var mi = vt1.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { vt1, vt2 }, null);
			if (mi != null) return mi.ReturnType;

			mi = vt2.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { vt1, vt2 }, null);
			if (mi != null) return mi.ReturnType;

			if (vt1 == typeof(decimal) || vt2 == typeof(decimal)) return typeof(decimal);
			if (vt1 == typeof(double) || vt2 == typeof(double)) return typeof(double);
			if (vt1 == typeof(float) || vt2 == typeof(float)) return typeof(float);
			if (vt1 == typeof(ulong) || vt2 == typeof(ulong)) return typeof(ulong);
			if (vt1 == typeof(long) || vt2 == typeof(long)) return typeof(long);
			// uint stays uint only beside byte, ushort or uint; with sbyte, short or int C# widens
			// both to long, e.g. uint and int gives long, matching the (uint)v1 - (int)v2 row in
			// Do.
			if (vt1 == typeof(uint)) {
				if (vt2 == typeof(byte) || vt2 == typeof(ushort) || vt2 == typeof(uint)) return typeof(uint);
				return typeof(long);
			}
			if (vt2 == typeof(uint)) {
				if (vt1 == typeof(byte) || vt1 == typeof(ushort) || vt1 == typeof(uint)) return typeof(uint);
				return typeof(long);
			}
			// Remaining pairs, such as byte and short, subtract as int in C#, so int is the
			// default.
			return typeof(int);
		}

		/// <summary>
		/// Errors are reported through expressionExecuter.Exception with a null return rather than
		/// thrown, so callers check Exception after each call. OperatorMinus calls this with a zero
		/// byte on the left, so negating an int 5 runs byte - int and yields int -5.
		/// </summary>
		public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter) {
			var v1 = left.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;

			var v2 = right.Execute(expressionExecuter);
			if (expressionExecuter.Exception != null) return null;

			// Each row unboxes to the exact runtime type it tested, since unboxing a boxed value
			// as any other type throws; the arithmetic then follows C# promotion, so byte 3 minus
			// byte 5 gives int -2, not a byte.
			if (v1 is byte) {
				if (v2 is byte) return (byte)v1 - (byte)v2;
				if (v2 is sbyte) return (byte)v1 - (sbyte)v2;
				if (v2 is short) return (byte)v1 - (short)v2;
				if (v2 is ushort) return (byte)v1 - (ushort)v2;
				if (v2 is int) return (byte)v1 - (int)v2;
				if (v2 is uint) return (byte)v1 - (uint)v2;
				if (v2 is long) return (byte)v1 - (long)v2;
				if (v2 is ulong) return (byte)v1 - (ulong)v2;
				if (v2 is float) return (byte)v1 - (float)v2;
				if (v2 is double) return (byte)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(byte)v1 - (decimal)v2;
			}
			if (v1 is sbyte) {
				if (v2 is byte) return (sbyte)v1 - (byte)v2;
				if (v2 is sbyte) return (sbyte)v1 - (sbyte)v2;
				if (v2 is short) return (sbyte)v1 - (short)v2;
				if (v2 is ushort) return (sbyte)v1 - (ushort)v2;
				if (v2 is int) return (sbyte)v1 - (int)v2;
				// sbyte with uint has no common 32-bit type, so C# widens both to long; sbyte 1
				// minus uint 2 gives long -1.
				if (v2 is uint) return (sbyte)v1 - (uint)v2;
				if (v2 is long) return (sbyte)v1 - (long)v2;
				if (v2 is float) return (sbyte)v1 - (float)v2;
				if (v2 is double) return (sbyte)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(sbyte)v1 - (decimal)v2;
			}
			if (v1 is short) {
				if (v2 is byte) return (short)v1 - (byte)v2;
				if (v2 is sbyte) return (short)v1 - (sbyte)v2;
				if (v2 is short) return (short)v1 - (short)v2;
				if (v2 is ushort) return (short)v1 - (ushort)v2;
				if (v2 is int) return (short)v1 - (int)v2;
				if (v2 is uint) return (short)v1 - (uint)v2;
				if (v2 is long) return (short)v1 - (long)v2;
				if (v2 is float) return (short)v1 - (float)v2;
				if (v2 is double) return (short)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(short)v1 - (decimal)v2;
			}
			if (v1 is ushort) {
				if (v2 is byte) return (ushort)v1 - (byte)v2;
				if (v2 is sbyte) return (ushort)v1 - (sbyte)v2;
				if (v2 is short) return (ushort)v1 - (short)v2;
				if (v2 is ushort) return (ushort)v1 - (ushort)v2;
				if (v2 is int) return (ushort)v1 - (int)v2;
				if (v2 is uint) return (ushort)v1 - (uint)v2;
				if (v2 is long) return (ushort)v1 - (long)v2;
				if (v2 is ulong) return (ushort)v1 - (ulong)v2;
				if (v2 is float) return (ushort)v1 - (float)v2;
				if (v2 is double) return (ushort)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(ushort)v1 - (decimal)v2;
			}
			if (v1 is int) {
				if (v2 is byte) return (int)v1 - (byte)v2;
				if (v2 is sbyte) return (int)v1 - (sbyte)v2;
				if (v2 is short) return (int)v1 - (short)v2;
				if (v2 is ushort) return (int)v1 - (ushort)v2;
				if (v2 is int) return (int)v1 - (int)v2;
				if (v2 is uint) return (int)v1 - (uint)v2;
				if (v2 is long) return (int)v1 - (long)v2;
				if (v2 is float) return (int)v1 - (float)v2;
				if (v2 is double) return (int)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(int)v1 - (decimal)v2;
			}
			if (v1 is uint) {
				if (v2 is byte) return (uint)v1 - (byte)v2;
				if (v2 is sbyte) return (uint)v1 - (sbyte)v2;
				if (v2 is short) return (uint)v1 - (short)v2;
				if (v2 is ushort) return (uint)v1 - (ushort)v2;
				if (v2 is int) return (uint)v1 - (int)v2;
				// Two uint operands keep uint, matching ValueType, so the difference cannot be
				// negative.
				if (v2 is uint) return (uint)v1 - (uint)v2;
				if (v2 is long) return (uint)v1 - (long)v2;
				if (v2 is ulong) return (uint)v1 - (ulong)v2;
				if (v2 is float) return (float)(uint)v1 - (float)v2;
				if (v2 is double) return (uint)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(uint)v1 - (decimal)v2;
			}
			if (v1 is long) {
				if (v2 is byte) return (long)v1 - (byte)v2;
				if (v2 is sbyte) return (long)v1 - (sbyte)v2;
				if (v2 is short) return (long)v1 - (short)v2;
				if (v2 is ushort) return (long)v1 - (ushort)v2;
				if (v2 is int) return (long)v1 - (int)v2;
				if (v2 is uint) return (long)v1 - (uint)v2;
				if (v2 is long) return (long)v1 - (long)v2;
				if (v2 is float) return (long)v1 - (float)v2;
				if (v2 is double) return (long)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(long)v1 - (decimal)v2;
			}
			// C# defines no subtraction between ulong and a signed integer type, so sbyte, short,
			// int and long are absent here and in the reverse rows; such pairs reach the
			// reflection lookup below.
			if (v1 is ulong) {
				if (v2 is byte) return (ulong)v1 - (byte)v2;
				if (v2 is ushort) return (ulong)v1 - (ushort)v2;
				if (v2 is uint) return (ulong)v1 - (uint)v2;
				if (v2 is ulong) return (ulong)v1 - (ulong)v2;
				if (v2 is float) return (float)(ulong)v1 - (float)v2;
				if (v2 is double) return (ulong)v1 - (double)v2;
				if (v2 is decimal) return (decimal)(ulong)v1 - (decimal)v2;
			}
			// float and double have no predefined operator with decimal, so those pairs are
			// missing in both directions and also fall through.
			if (v1 is float) {
				if (v2 is byte) return (float)v1 - (byte)v2;
				if (v2 is sbyte) return (float)v1 - (sbyte)v2;
				if (v2 is short) return (float)v1 - (short)v2;
				if (v2 is ushort) return (float)v1 - (ushort)v2;
				if (v2 is int) return (float)v1 - (int)v2;
				if (v2 is uint) return (float)v1 - (uint)v2;
				if (v2 is long) return (float)v1 - (long)v2;
				if (v2 is ulong) return (float)v1 - (ulong)v2;
				if (v2 is float) return (float)v1 - (float)v2;
				if (v2 is double) return (float)v1 - (double)v2;
			}
			if (v1 is double) {
				if (v2 is byte) return (double)v1 - (byte)v2;
				if (v2 is sbyte) return (double)v1 - (sbyte)v2;
				if (v2 is short) return (double)v1 - (short)v2;
				if (v2 is ushort) return (double)v1 - (ushort)v2;
				if (v2 is int) return (double)v1 - (int)v2;
				if (v2 is uint) return (double)v1 - (uint)v2;
				if (v2 is long) return (double)v1 - (long)v2;
				if (v2 is ulong) return (double)v1 - (ulong)v2;
				if (v2 is float) return (double)v1 - (float)v2;
				if (v2 is double) return (double)v1 - (double)v2;
			}
			if (v1 is decimal) {
				if (v2 is byte) return (decimal)v1 - (byte)v2;
				if (v2 is sbyte) return (decimal)v1 - (sbyte)v2;
				if (v2 is short) return (decimal)v1 - (short)v2;
				if (v2 is ushort) return (decimal)v1 - (ushort)v2;
				if (v2 is int) return (decimal)v1 - (int)v2;
				if (v2 is uint) return (decimal)v1 - (uint)v2;
				if (v2 is long) return (decimal)v1 - (long)v2;
				if (v2 is ulong) return (decimal)v1 - (ulong)v2;
				if (v2 is decimal) return (decimal)v1 - (decimal)v2;
			}

			// Here the declared ValueType picks the overload, unlike the runtime-type table above;
			// the left type is searched before the right.
			var mi = left.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);
			if (mi != null) return mi.Invoke(null, new[] { v1, v2 });

			mi = right.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);
			if (mi != null) return mi.Invoke(null, new[] { v1, v2 });

			// Only reached when neither a built-in pair nor an overload matched; the message names
			// the declared types.
			expressionExecuter.Exception = new System.Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "-", left.ValueType.Name, right.ValueType.Name));
			return null;
		}

		/// <summary>
		/// Der Name des Operators
		/// </summary>
		public string Name {
			get { return "-"; }
		}
	}
}
