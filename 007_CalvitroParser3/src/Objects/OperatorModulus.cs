/*
 * Implements the remainder operator for the expression evaluator. ValueType predicts the result
 * type from the operands' static types. Do evaluates both operands, left then right, and picks the
 * arithmetic by their runtime types. The instance members forward to these two static methods.
 * Both consult a user-defined % operator found by reflection on the operand types: ValueType does
 * so first, Do only after its table. Do reports unsupported pairs through the executer's Exception
 * property with a null result.
 */
using System;
using System.Reflection;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der mathematische Modulo-Operator
    /// </summary>
    [Serializable]
    public class OperatorModulus : IOperatorBinary
    {
        /// <summary>
        /// CLR name of a user-defined % operator, used by both the type prediction and the
        /// reflection fallback in Do.
        /// </summary>
        const string m_methodName = "op_Modulus";

        #region IOperatorBinary Member
        /// <summary>
        /// Gets the priority of the operator
        /// </summary>
        public UInt16 Priority
        {
            get
            {
                // Precedence value; in this document power uses 12 and the cast and type-test
                // operators use 8.
                return 11;
            }
        }
        /// <summary>
        /// Indicates wheter is operator with with assignments
        /// <summary>
        public bool IsAssignOperator
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Ausführen des Ausdrucks
        /// </summary>
        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // Delegates to the static Do; the instance holds no state.
            return Do(left, right, expressionExecuter);
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression left, IExpression right)
        {
            return ValueType(left, right);
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public static Type ValueType(IExpression left, IExpression right)
        {
            Type tl = left.ValueType;
            Type tr = right.ValueType;
            MethodInfo methodInfo;
            // A user-defined operator on the left type taking (left, right) decides the result
            // type; the right type is asked only if the left has none.
            methodInfo = tl.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { tl, tr }, null);
            if (methodInfo != null)
                return methodInfo.ReturnType;
            methodInfo = tr.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { tl, tr }, null);
            if (methodInfo != null)
                return methodInfo.ReturnType;
            // Otherwise C#-style numeric promotion is checked in order: any decimal operand gives
            // decimal, then double, float, ulong and long. Example: int and double give double;
            // long and byte give long.
            if (tl == typeof(decimal) || tr == typeof(decimal))
                return typeof(decimal);
            if (tl == typeof(double) || tr == typeof(double))
                return typeof(double);
            if (tl == typeof(float) || tr == typeof(float))
                return typeof(float);
            if (tl == typeof(ulong) || tr == typeof(ulong))
                return typeof(ulong);
            if (tl == typeof(long) || tr == typeof(long))
                return typeof(long);
            // A uint with byte, ushort or uint stays uint; with any other type it widens to long
            // so that negative values fit. Example: uint and short give long.
            if (tl == typeof(uint))
            {
                if (tr == typeof(byte) || tr == typeof(ushort) || tr == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            }
            // Mirror case for a uint on the right.
            if (tr == typeof(uint))
            {
                if (tl == typeof(byte) || tl == typeof(ushort) || tl == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            }
            // All remaining pairs, e.g. byte with sbyte or short with int, give int.
            return typeof(int);
        }

        /// <summary>
        /// Ausführen des Ausdrucks
        /// </summary>
        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // Left is evaluated before right. An error from either stops evaluation and returns
            // null, so the right operand is not evaluated when the left fails.
            object lo = left.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null) return null;

            object ro = right.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null) return null;

            // Table keyed first by the left operand's runtime type, then by the right's. The
            // operands are widened to a common type before %, as C# would. Integral and decimal
            // rows throw DivideByZeroException on a zero divisor, which is not caught here; float
            // and double rows give NaN instead.
            if (lo is byte)
            {
                byte l = (byte)lo;

                if (ro is byte)
                    return (int)(l % (byte)ro);
                if (ro is sbyte)
                    return (int)(l % (sbyte)ro);
                if (ro is short)
                    return (int)(l % (short)ro);
                if (ro is ushort)
                    return (int)(l % (ushort)ro);
                if (ro is int)
                    return (int)(l % (int)ro);
                // uint is kept because byte widens to it without loss: 7 % 3u gives 1u.
                if (ro is uint)
                    return (uint)(l % (uint)ro);
                // The cast on l widens it before %, so the remainder is computed in long.
                if (ro is long)
                    return (long)l % (long)ro;
                if (ro is ulong)
                    return (ulong)(l % (ulong)ro);
                if (ro is float)
                    return (float)l % (float)ro;
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            // sbyte has no ulong row, as a signed operand and ulong have no common integral type
            // in C#; such a pair falls to the reflection lookup below.
            if (lo is sbyte)
            {
                sbyte l = (sbyte)lo;

                if (ro is byte)
                    return (int)(l % (byte)ro);
                if (ro is sbyte)
                    return (int)(l % (sbyte)ro);
                if (ro is short)
                    return (int)(l % (short)ro);
                if (ro is ushort)
                    return (int)(l % (ushort)ro);
                if (ro is int)
                    return (int)(l % (int)ro);
                // Signed with uint widens both to long so the sign is kept: -7 % 3u gives -1L,
                // since the remainder takes the dividend's sign.
                if (ro is uint)
                    return (long)(l % (long)(uint)ro);
                if (ro is long)
                    return (long)(l % (long)ro);
                if (ro is float)
                    return (float)l % (float)ro;
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            if (lo is short)
            {
                short l = (short)lo;

                if (ro is byte)
                    return (int)(l % (byte)ro);
                if (ro is sbyte)
                    return (int)(l % (sbyte)ro);
                if (ro is short)
                    return (int)(l % (short)ro);
                if (ro is ushort)
                    return (int)(l % (ushort)ro);
                if (ro is int)
                    return (int)(l % (int)ro);
                if (ro is uint)
                    return (long)(l % (long)(uint)ro);
                if (ro is long)
                    return (long)(l % (long)ro);
                if (ro is float)
                    return (float)(l % (float)ro);
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            if (lo is ushort)
            {
                ushort l = (ushort)lo;

                if (ro is byte)
                    return (int)(l % (byte)ro);
                if (ro is sbyte)
                    return (int)(l % (sbyte)ro);
                if (ro is short)
                    return (int)(l % (short)ro);
                if (ro is ushort)
                    return (int)(l % (ushort)ro);
                if (ro is int)
                    return (int)(l % (int)ro);
                if (ro is uint)
                    return (uint)(l % (uint)ro);
                if (ro is long)
                    return (long)l % (long)ro;
                if (ro is ulong)
                    return (ulong)(l % (ulong)ro);
                if (ro is float)
                    return (float)(l % (float)ro);
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            // The int block follows the sbyte block; int % uint goes through long, e.g. -5 % 4u
            // gives -1L.
            if (lo is int)
            {
                int l = (int)lo;

                if (ro is byte)
                    return (int)(l % (byte)ro);
                if (ro is sbyte)
                    return (int)(l % (sbyte)ro);
                if (ro is short)
                    return (int)(l % (short)ro);
                if (ro is ushort)
                    return (int)(l % (ushort)ro);
                if (ro is int)
                    return (int)(l % (int)ro);
                if (ro is uint)
                    return (long)(l % (long)(uint)ro);
                if (ro is long)
                    return (long)(l % (long)ro);
                if (ro is float)
                    return (float)l % (float)ro;
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            if (lo is uint)
            {
                uint l = (uint)lo;

                if (ro is byte)
                    return (uint)(l % (byte)ro);
                // A signed right operand widens the uint to long: 10u % (sbyte)-3 gives 1L.
                if (ro is sbyte)
                    return (long)l % (sbyte)ro;
                if (ro is short)
                    return (long)l % (short)ro;
                if (ro is ushort)
                    return (uint)(l % (ushort)ro);
                if (ro is int)
                    return (long)l % (int)ro;
                if (ro is uint)
                    return (uint)(l % (uint)ro);
                if (ro is long)
                    return (long)l % (long)ro;
                if (ro is ulong)
                    return (ulong)(l % (ulong)ro);
                if (ro is float)
                    return (float)l % (float)ro;
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            // long with any smaller integral type stays long; long with ulong has no row.
            if (lo is long)
            {
                long l = (long)lo;

                if (ro is byte)
                    return (long)(l % (byte)ro);
                if (ro is sbyte)
                    return (long)(l % (sbyte)ro);
                if (ro is short)
                    return (long)(l % (short)ro);
                if (ro is ushort)
                    return (long)(l % (ushort)ro);
                if (ro is int)
                    return (long)(l % (int)ro);
                // The uint widens to long without loss before %.
                if (ro is uint)
                    return (long)(l % (uint)ro);
                if (ro is long)
                    return (long)(l % (long)ro);
                if (ro is float)
                    return (float)l % (float)ro;
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            // The ulong rows accept only unsigned integrals, the floating types and decimal; a
            // signed right operand matches no row.
            if (lo is ulong)
            {
                ulong l = (ulong)lo;

                if (ro is byte)
                    return (ulong)l % (byte)ro;
                if (ro is ushort)
                    return (ulong)l % (ushort)ro;
                if (ro is uint)
                    return (ulong)l % (uint)ro;
                if (ro is ulong)
                    return (ulong)l % (ulong)ro;
                if (ro is float)
                    return (float)l % (float)ro;
                if (ro is double)
                    return (double)l % (double)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            // The float and double rows accept every integral type but not decimal, as in C#,
            // where floating types and decimal do not mix.
            if (lo is float)
            {
                float l = (float)lo;

                if (ro is byte)
                    return (float)l % (byte)ro;
                if (ro is sbyte)
                    return (float)l % (sbyte)ro;
                if (ro is short)
                    return (float)l % (short)ro;
                if (ro is ushort)
                    return (float)l % (ushort)ro;
                if (ro is int)
                    return (float)l % (int)ro;
                if (ro is uint)
                    return (float)l % (uint)ro;
                if (ro is long)
                    return (float)l % (long)ro;
                if (ro is ulong)
                    return (float)l % (ulong)ro;
                if (ro is float)
                    return (float)l % (float)ro;
                // float with double widens to double.
                if (ro is double)
                    return (double)l % (double)ro;
            }
            if (lo is double)
            {
                double l = (double)lo;

                if (ro is byte)
                    return (double)l % (byte)ro;
                if (ro is sbyte)
                    return (double)l % (sbyte)ro;
                if (ro is short)
                    return (double)l % (short)ro;
                if (ro is ushort)
                    return (double)l % (ushort)ro;
                if (ro is int)
                    return (double)l % (int)ro;
                if (ro is uint)
                    return (double)l % (uint)ro;
                if (ro is long)
                    return (double)l % (long)ro;
                if (ro is ulong)
                    return (double)l % (ulong)ro;
                if (ro is float)
                    return (double)l % (float)ro;
                if (ro is double)
                    return (double)l % (double)ro;
            }
            // The decimal rows accept integrals but not float or double.
            if (lo is decimal)
            {
                decimal l = (decimal)lo;

                if (ro is byte)
                    return (decimal)l % (byte)ro;
                if (ro is sbyte)
                    return (decimal)l % (sbyte)ro;
                if (ro is short)
                    return (decimal)l % (short)ro;
                if (ro is ushort)
                    return (decimal)l % (ushort)ro;
                if (ro is int)
                    return (decimal)l % (int)ro;
                if (ro is uint)
                    return (decimal)l % (uint)ro;
                if (ro is long)
                    return (decimal)l % (long)ro;
                if (ro is ulong)
                    return (decimal)l % (ulong)ro;
                if (ro is decimal)
                    return (decimal)l % (decimal)ro;
            }
            {
                MethodInfo methodInfo;
                // Fallback for user-defined types: the % operator is looked up by the operands'
                // static types, first on the left type and then on the right, and invoked with the
                // evaluated values. A null operand matches no row above and ends here. Invoke
                // wraps any exception the operator throws in TargetInvocationException.
                methodInfo = left.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
                if (methodInfo != null)
                    return methodInfo.Invoke(null, new object[] { lo, ro });
                methodInfo = right.ValueType.GetMethod(m_methodName, BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
                if (methodInfo != null)
                    return methodInfo.Invoke(null, new object[] { lo, ro });
            }

            // No row and no operator fit. The error names the static types, which may differ from
            // the runtime types that drove the table.
            expressionExecuter.Exception = new Exception(String.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "%", left.ValueType.Name, right.ValueType.Name));
            return null;
        }

        /// <summary>
        /// Gibt den Namen des Operators zurück
        /// </summary>
        public string Name
        {
            get
            {
                return "%";
            }
        }
        #endregion
    }
}
