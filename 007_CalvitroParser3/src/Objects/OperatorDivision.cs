/*
 * Implements the binary / operator for the expression parser in two paired steps. ValueType
 * predicts the result type from the operands' static ValueType, and Do evaluates both operands and
 * divides the boxed results. Do picks a branch from the runtime types of the values through a
 * cascade of is-tests, so each handled numeric pair is divided with ordinary C# promotion and the
 * boxed result carries the promoted type. Unhandled pairs fall back to a static op_Division found
 * by reflection. Errors are stored in expressionExecuter.Exception with null returned, the same
 * property Do checks after evaluating each operand.
 */
using System;
using System.Reflection;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Has no instance state; every member returns a constant or forwards to the static ValueType
    /// or Do.
    /// </summary>
    [Serializable]
    public class OperatorDivision : IOperatorBinary
    {
        /// <summary>
        /// CLR special name under which C# emits a user-defined / operator; both reflection lookups
        /// search for a static method with this name.
        /// </summary>
        private const string m_methodName = "op_Division";

        /// <summary>
        /// Same value as OperatorMultiply.Priority, so / and * share one priority level.
        /// </summary>
        public ushort Priority
        {
            get { return 11; }
        }

        /// <summary>
        /// Do only computes and returns a value; it writes nothing back to either operand.
        /// </summary>
        public bool IsAssignOperator
        {
            get { return false; }
        }

        /// <summary>
        /// Name des Operators
        /// </summary>
        public string Name
        {
            get { return "/"; }
        }

        /// <summary>
        /// Interface entry point; forwards to the static Do so the same logic is callable without
        /// an instance.
        /// </summary>
        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            return Do(left, right, expressionExecuter);
        }

        /// <summary>
        /// Lets callers obtain the result type through the interface without evaluating either
        /// operand.
        /// </summary>
        public Type GetValueType(IExpression left, IExpression right)
        {
            return ValueType(left, right);
        }

        /// <summary>
        /// Uses static types only. A matching op_Division wins; otherwise a ladder mirroring C#
        /// numeric promotion picks decimal, double, float, ulong, long in that order, then the uint
        /// rules, then int. Example: short / uint fails the first five tests, left is not uint,
        /// right is uint and short is not in the unsigned set, so long is returned.
        /// </summary>
        public static Type ValueType(IExpression left, IExpression right)
        {
            Type left_type = left.ValueType;
            Type right_type = right.ValueType;

            // Searches the left type for a static op_Division, public or not, whose parameters
            // take (left_type, right_type); its declared return type is the answer.
            MethodInfo minf = left_type.GetMethod(m_methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { left_type, right_type }, null); 
            if (minf != null)
                return minf.ReturnType;

            // Same search on the right type, still with the left type as first parameter, so an
            // operator declared only by the right operand's type is also found.
            minf = right_type.GetMethod(m_methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { left_type, right_type }, null); 
            if (minf != null)
                return minf.ReturnType;

            // Tested before double and float, so decimal / double is typed decimal.
            if (left_type == typeof(decimal) || right_type == typeof(decimal))
                return typeof(decimal);
            if (left_type == typeof(double) || right_type == typeof(double))
                return typeof(double);
            if (left_type == typeof(float) || right_type == typeof(float))
                return typeof(float);
            if (left_type == typeof(ulong) || right_type == typeof(ulong))
                return typeof(ulong);
            if (left_type == typeof(long) || right_type == typeof(long))
                return typeof(long);
            // A uint paired with byte, ushort or uint stays unsigned, while a signed partner
            // forces long so both ranges fit; uint / int gives long.
            if (left_type == typeof(uint))
            {
                if (right_type == typeof(byte) || right_type == typeof(ushort) || right_type == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            }
            if (right_type == typeof(uint))
            {
                if (left_type == typeof(byte) || left_type == typeof(ushort) || left_type == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            }

            // Remaining pairs of byte, sbyte, short, ushort and int promote to int, as C# does for
            // operands narrower than int; a pair of non-numeric types without op_Division also
            // returns int.
            return typeof(int);
        }

        /// <summary>
        /// Berechnet das Ergebnis des Operators
        /// </summary>
        /// <param name="left">Parameter links vom Operator</param>
        /// <param name="right">Parameter rechts vom Operator</param>
        /// <returns>Ergebnis des Operators</returns>
        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // Left is evaluated first; if it sets the executer's Exception, the right side is
            // never evaluated and null is returned so the stored error travels upward.
            object left_obj = left.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;
            // Same check after the right operand, so division only runs on two successfully
            // evaluated values.
            object right_obj = right.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;

            MethodInfo minf;
            // Each block tests the left value's runtime type, then the right's; the first match
            // returns. A left block whose right tests all fail falls through to the later blocks
            // and finally to reflection. byte / byte returns a boxed int: 7 / 2 gives 3.
            if (left_obj is byte)
            {
                byte left_byte = (byte)left_obj;
                // Integer and decimal branches throw DivideByZeroException on a zero divisor,
                // which leaves Do directly instead of being stored in the executer; float and
                // double branches yield infinity or NaN.
                if (right_obj is byte)
                    return left_byte / (byte)right_obj;
                if (right_obj is sbyte)
                    return left_byte / (sbyte)right_obj;
                if (right_obj is short)
                    return left_byte / (short)right_obj;
                if (right_obj is ushort)
                    return left_byte / (ushort)right_obj;
                if (right_obj is int)
                    return left_byte / (int)right_obj;
                // The byte widens to uint, so the result is a boxed uint rather than int.
                if (right_obj is uint)
                    return left_byte / (uint)right_obj;
                if (right_obj is long)
                    return left_byte / (long)right_obj;
                if (right_obj is ulong)
                    return left_byte / (ulong)right_obj;
                if (right_obj is float)
                    return left_byte / (float)right_obj;
                if (right_obj is double)
                    return left_byte / (double)right_obj;
                if (right_obj is decimal)
                    return left_byte / (decimal)right_obj;
            }
            // No ulong branch: C# has no / for sbyte with ulong, so such a pair reaches the
            // reflection lookup.
            if (left_obj is sbyte)
            {
                sbyte left_sbyte = (sbyte)left_obj;
                if (right_obj is byte)
                    return left_sbyte / (byte)right_obj;
                if (right_obj is sbyte)
                    return left_sbyte / (sbyte)right_obj;
                if (right_obj is short)
                    return left_sbyte / (short)right_obj;
                if (right_obj is ushort)
                    return left_sbyte / (ushort)right_obj;
                if (right_obj is int)
                    return left_sbyte / (int)right_obj;
                if (right_obj is uint)
                    return left_sbyte / (uint)right_obj;
                if (right_obj is long)
                    return left_sbyte / (long)right_obj;
                if (right_obj is float)
                    return left_sbyte / (float)right_obj;
                if (right_obj is double)
                    return left_sbyte / (double)right_obj;
                if (right_obj is decimal)
                    return left_sbyte / (decimal)right_obj;
            }
            if (left_obj is short)
            {
                short left_short = (short)left_obj;
                if (right_obj is byte)
                    return left_short / (byte)right_obj;
                if (right_obj is sbyte)
                    return left_short / (sbyte)right_obj;
                if (right_obj is short)
                    return left_short / (short)right_obj;
                if (right_obj is ushort)
                    return left_short / (ushort)right_obj;
                if (right_obj is int)
                    return left_short / (int)right_obj;
                if (right_obj is uint)
                    return left_short / (uint)right_obj;
                if (right_obj is long)
                    return left_short / (long)right_obj;
                if (right_obj is float)
                    return left_short / (float)right_obj;
                if (right_obj is double)
                    return left_short / (double)right_obj;
                if (right_obj is decimal)
                    return left_short / (decimal)right_obj;
            }
            if (left_obj is ushort)
            {
                ushort left_ushort = (ushort)left_obj;
                if (right_obj is byte)
                    return left_ushort / (byte)right_obj;
                if (right_obj is sbyte)
                    return left_ushort / (sbyte)right_obj;
                if (right_obj is short)
                    return left_ushort / (short)right_obj;
                if (right_obj is ushort)
                    return left_ushort / (ushort)right_obj;
                if (right_obj is int)
                    return left_ushort / (int)right_obj;
                if (right_obj is uint)
                    return left_ushort / (uint)right_obj;
                if (right_obj is long)
                    return left_ushort / (long)right_obj;
                if (right_obj is ulong)
                    return left_ushort / (ulong)right_obj;
                if (right_obj is float)
                    return left_ushort / (float)right_obj;
                if (right_obj is double)
                    return left_ushort / (double)right_obj;
                if (right_obj is decimal)
                    return left_ushort / (decimal)right_obj;
            }
            // int / int stays int and truncates toward zero: -7 / 2 returns -3. The language
            // raises an ArithmeticException for int.MinValue / -1.
            if (left_obj is int)
            {
                int left_int = (int)left_obj;
                if (right_obj is byte)
                    return (int)(left_int / (byte)right_obj);
                if (right_obj is sbyte)
                    return (int)(left_int / (sbyte)right_obj);
                if (right_obj is short)
                    return (int)(left_int / (short)right_obj);
                if (right_obj is ushort)
                    return (int)(left_int / (ushort)right_obj);
                if (right_obj is int)
                    return (int)(left_int / (int)right_obj);
                // C# promotes int with uint to long, so 10 / 3u returns the long 3; long, float,
                // double and decimal divisors yield their own type.
                if (right_obj is uint)
                    return left_int / (uint)right_obj;
                if (right_obj is long)
                    return left_int / (long)right_obj;
                if (right_obj is float)
                    return left_int / (float)right_obj;
                if (right_obj is double)
                    return left_int / (double)right_obj;
                if (right_obj is decimal)
                    return left_int / (decimal)right_obj;
            }
            // uint with byte, ushort or uint stays uint; with sbyte, short or int it becomes long,
            // matching the ladder in ValueType.
            if (left_obj is uint)
            {
                uint left_uint = (uint)left_obj;
                if (right_obj is byte)
                    return (uint)(left_uint / (byte)right_obj);
                if (right_obj is sbyte)
                    return left_uint / (sbyte)right_obj;
                if (right_obj is short)
                    return left_uint / (short)right_obj;
                if (right_obj is ushort)
                    return (uint)(left_uint / (ushort)right_obj);
                if (right_obj is int)
                    return left_uint / (int)right_obj;
                if (right_obj is uint)
                    return (uint)(left_uint / (uint)right_obj);
                if (right_obj is long)
                    return left_uint / (long)right_obj;
                if (right_obj is ulong)
                    return left_uint / (ulong)right_obj;
                // The explicit (float) on left_uint performs the conversion C# would apply
                // implicitly; the result is float.
                if (right_obj is float)
                    return (float)left_uint / (float)right_obj;
                if (right_obj is double)
                    return left_uint / (double)right_obj;
                if (right_obj is decimal)
                    return left_uint / (decimal)right_obj;
            }
            if (left_obj is long)
            {
                long left_long = (long)left_obj;
                if (right_obj is byte)
                    return left_long / (byte)right_obj;
                if (right_obj is sbyte)
                    return (long)(left_long / (sbyte)right_obj);
                if (right_obj is short)
                    return (long)(left_long / (short)right_obj);
                if (right_obj is ushort)
                    return left_long / (ushort)right_obj;
                if (right_obj is int)
                    return (long)(left_long / (int)right_obj);
                if (right_obj is uint)
                    return left_long / (uint)right_obj;
                if (right_obj is long)
                    return (long)(left_long / (long)right_obj);
                if (right_obj is float)
                    return left_long / (float)right_obj;
                if (right_obj is double)
                    return left_long / (double)right_obj;
                if (right_obj is decimal)
                    return left_long / (decimal)right_obj;
            }
            // ulong is paired only with unsigned integers and floating types; C# rejects ulong
            // with sbyte, short, int or long, so those mixes go to reflection.
            if (left_obj is ulong)
            {
                ulong left_ulong = (ulong)left_obj;
                if (right_obj is byte)
                    return (ulong)(left_ulong / (byte)right_obj);
                if (right_obj is ushort)
                    return (ulong)(left_ulong / (ushort)right_obj);
                if (right_obj is uint)
                    return (ulong)(left_ulong / (uint)right_obj);
                if (right_obj is ulong)
                    return (ulong)(left_ulong / (ulong)right_obj);
                if (right_obj is float)
                    return (float)left_ulong / (float)right_obj;
                if (right_obj is double)
                    return left_ulong / (double)right_obj;
                if (right_obj is decimal)
                    return left_ulong / (decimal)right_obj;
            }
            // float with any integer divisor stays float; only a double divisor lifts the result
            // to double.
            if (left_obj is float)
            {
                float left_float = (float)left_obj;
                if (right_obj is byte)
                    return (float)(left_float / (byte)right_obj);
                if (right_obj is sbyte)
                    return (float)(left_float / (sbyte)right_obj);
                if (right_obj is short)
                    return (float)(left_float / (short)right_obj);
                if (right_obj is ushort)
                    return (float)(left_float / (ushort)right_obj);
                if (right_obj is int)
                    return (float)(left_float / (int)right_obj);
                if (right_obj is uint)
                    return (float)(left_float / (uint)right_obj);
                if (right_obj is long)
                    return (float)(left_float / (long)right_obj);
                if (right_obj is ulong)
                    return (float)(left_float / (ulong)right_obj);
                if (right_obj is float)
                    return (float)(left_float / (float)right_obj);
                if (right_obj is double)
                    return left_float / (double)right_obj;
            }
            if (left_obj is double)
            {
                double left_double = (double)left_obj;
                if (right_obj is byte)
                    return (double)(left_double / (byte)right_obj);
                if (right_obj is sbyte)
                    return (double)(left_double / (sbyte)right_obj);
                if (right_obj is short)
                    return (double)(left_double / (short)right_obj);
                if (right_obj is ushort)
                    return (double)(left_double / (ushort)right_obj);
                if (right_obj is int)
                    return (double)(left_double / (int)right_obj);
                if (right_obj is uint)
                    return (double)(left_double / (uint)right_obj);
                if (right_obj is long)
                    return (double)(left_double / (long)right_obj);
                if (right_obj is ulong)
                    return (double)(left_double / (ulong)right_obj);
                if (right_obj is float)
                    return (double)(left_double / (float)right_obj);
                if (right_obj is double)
                    return (double)(left_double / (double)right_obj);
            }
            // Integer divisors are converted to decimal, so 1m / 3 returns
            // 0.3333333333333333333333333333 instead of truncating.
            if (left_obj is decimal)
            {
                decimal left_decimal = (decimal)left_obj;
                if (right_obj is byte)
                    return (decimal)(left_decimal / (byte)right_obj);
                if (right_obj is sbyte)
                    return (decimal)(left_decimal / (sbyte)right_obj);
                if (right_obj is short)
                    return (decimal)(left_decimal / (short)right_obj);
                if (right_obj is ushort)
                    return (decimal)(left_decimal / (ushort)right_obj);
                if (right_obj is int)
                    return (decimal)(left_decimal / (int)right_obj);
                if (right_obj is uint)
                    return (decimal)(left_decimal / (uint)right_obj);
                if (right_obj is long)
                    return (decimal)(left_decimal / (long)right_obj);
                if (right_obj is ulong)
                    return (decimal)(left_decimal / (ulong)right_obj);
                if (right_obj is decimal)
                    return (decimal)(left_decimal / (decimal)right_obj);
            }

            // Fallback for every pair not matched above, non-numeric values included. Unlike the
            // cascade it uses the static ValueType of both expressions, trying the left type and
            // then the right.
            minf = left.ValueType.GetMethod(m_methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null); 
            // Invoke passes null as target because the operator is static; an exception thrown
            // inside it arrives wrapped in TargetInvocationException.
            if (minf != null)
                return minf.Invoke(null, new object[] { left_obj, right_obj });
            minf = right.ValueType.GetMethod(m_methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null); 
            if (minf != null)
                return minf.Invoke(null, new object[] { left_obj, right_obj });

            // Stores an error naming the operator and both static type names, then returns null as
            // the early exits do.
            expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "/", left.ValueType.Name, right.ValueType.Name));
            return null;
        }
    }
}
