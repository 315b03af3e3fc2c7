/*
 * Evaluates the AND of two expressions for the parser. GetValueType predicts the result type from
 * the operands' declared types, and Execute evaluates both operands and computes the value. Both
 * go through static helpers that look for a static op_BitwiseAnd method on the left or the right
 * declared type. ValueType tries that lookup first, while Do tries it only after the built-in bool
 * and integer pairs fail to match. Integer results follow C# binary promotion, so the boxed result
 * can be wider than either operand. Errors are not thrown; they are stored in the executer's
 * Exception and null is returned.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    [Serializable]
    public class OperatorBitwiseAnd : IOperatorBinary
    {
        /// <summary>
        /// Name of the static method, public or non-public, that a type must declare to supply its
        /// own &amp; implementation; both the type prediction and the evaluation look it up by this
        /// name.
        /// </summary>
        private const string m_methodName = "op_BitwiseAnd";

        /// <summary>
        /// Precedence value handed to the parser; the comparison operators in this document use 8.
        /// </summary>
        public UInt16 Priority
        {
            get { return 6; }
        }

        public bool IsAssignOperator
        {
            get { return false; }
        }

        /// <summary>
        /// Forwards to the static Do, so the same evaluation is also reachable without an instance.
        /// </summary>
        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            return Do(left, right, expressionExecuter);
        }

        /// <summary>
        /// Forwards to the static ValueType, which predicts the type without evaluating either
        /// operand.
        /// </summary>
        public Type GetValueType(IExpression left, IExpression right)
        {
            return ValueType(left, right);
        }

        /// <summary>
        /// Works only on declared types. Example: UInt32 with Int32 is not in the unsigned list, so
        /// the result is Int64. Byte with Byte matches no branch and falls through to Int32, as in
        /// C#, where both sides are promoted to int.
        /// </summary>
        public static Type ValueType(IExpression left, IExpression right)
        {
            var leftType = left.ValueType;
            var rightType = right.ValueType;

            // Looks up op_BitwiseAnd on the left type with a (left, right) parameter list; a match
            // overrides every built-in rule below, and its declared return type is used.
            var method = leftType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { leftType, rightType }, null);

            if (method != null)
                return method.ReturnType;

            // Second lookup on the right type, still with the parameters in left, right order, for
            // types that declare the operator on the right operand.
            method = rightType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { leftType, rightType }, null);

            if (method != null)
                return method.ReturnType;

            // static bool op_BitwiseAnd(bool x, bool y);
            if (leftType == typeof(bool) && rightType == typeof(bool))
                return typeof(bool);

            // Any UInt64 operand makes the predicted type UInt64. This check comes before the
            // Int64 one, so an Int64 with UInt64 pair is typed UInt64 here.
            if (leftType == typeof(UInt64) || rightType == typeof(UInt64))
                return typeof(UInt64);

            // static long op_BitwiseAnd(long x, long y);
            if (leftType == typeof(Int64) || rightType == typeof(Int64))
                return typeof(Int64);

            // A left UInt32 stays UInt32 only against Byte, UInt16, Char or UInt32; with any
            // signed partner both sides widen to Int64, so UInt32 with SByte gives Int64.
            if (leftType == typeof(UInt32))
            {
                if (rightType == typeof(Byte) ||
                    rightType == typeof(UInt16) ||
                    rightType == typeof(Char) ||
                    rightType == typeof(UInt32))
                {
                    return typeof(UInt32);
                }

                return typeof(Int64);
            }

            // Mirror of the previous check for when only the right operand is UInt32.
            if (rightType == typeof(UInt32))
            {
                if (leftType == typeof(Byte) ||
                    leftType == typeof(UInt16) ||
                    leftType == typeof(Char) ||
                    leftType == typeof(UInt32))
                {
                    return typeof(UInt32);
                }

                return typeof(Int64);
            }

            // static int op_BitwiseAnd(int x, int y);
            return typeof(Int32);
        }

        /// <summary>
        /// Evaluates left, then right, and stops as soon as the executer reports an exception, so
        /// the right operand is never run after the left one fails. Both sides are evaluated before
        /// the operator is chosen, so bool &amp; bool does not short-circuit.
        /// </summary>
        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            var leftValue = left.Execute(expressionExecuter);

            // The executer's Exception is the error channel: a non-null value means evaluation
            // failed, and null is passed upward.
            if (expressionExecuter.Exception != null)
                return null;

            var rightValue = right.Execute(expressionExecuter);

            // Second check so that a failure in the right operand is not masked by the type
            // dispatch below.
            if (expressionExecuter.Exception != null)
                return null;

            // static bool op_BitwiseAnd(bool x, bool y);
            if (leftValue is Boolean && rightValue is Boolean)
                return (Boolean)leftValue & (Boolean)rightValue;

            // Declared here but assigned only in the fallback after all built-in integer branches.
            System.Reflection.MethodInfo method;

            // Integer pairs dispatch on the runtime types of the boxed values and use C#'s own &,
            // so the result is promoted. Byte & Byte yields a boxed Int32, Byte & UInt32 a UInt32
            // and Byte & Int64 an Int64. Example: (Byte)200 & (Int16)-1 promotes both to int and
            // returns 200.
            if (leftValue is Byte)
            {
                var l = (Byte)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;

                if (rightValue is UInt64)
                    return l & (UInt64)rightValue;
            }

            // The SByte block has no UInt64 case, because C# defines no & between a signed type
            // and ulong. Such pairs fall through to the operator lookup below. Against UInt32, an
            // SByte widens to Int64.
            if (leftValue is SByte)
            {
                var l = (SByte)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;
            }

            if (leftValue is Int16)
            {
                var l = (Int16)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;
            }

            if (leftValue is UInt16)
            {
                var l = (UInt16)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;

                if (rightValue is UInt64)
                    return l & (UInt64)rightValue;
            }

            if (leftValue is Char)
            {
                var l = (Char)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;
            }

            if (leftValue is Int32)
            {
                var l = (Int32)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;
            }

            // With UInt32 on the left, a signed right operand (SByte, Int16 or Int32) widens both
            // sides to Int64, while an unsigned one keeps UInt32. Example: 0xFFFFFFFFu & -1 gives
            // the Int64 value 4294967295.
            if (leftValue is UInt32)
            {
                var l = (UInt32)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;

                if (rightValue is UInt64)
                    return l & (UInt64)rightValue;
            }

            if (leftValue is Int64)
            {
                var l = (Int64)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is SByte)
                    return l & (SByte)rightValue;

                if (rightValue is Int16)
                    return l & (Int16)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is Int32)
                    return l & (Int32)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is Int64)
                    return l & (Int64)rightValue;
            }

            // UInt64 pairs only with unsigned types and Char, so the result stays UInt64; any
            // signed partner reaches the fallback.
            if (leftValue is UInt64)
            {
                var l = (UInt64)leftValue;

                if (rightValue is Byte)
                    return l & (Byte)rightValue;

                if (rightValue is UInt16)
                    return l & (UInt16)rightValue;

                if (rightValue is Char)
                    return l & (Char)rightValue;

                if (rightValue is UInt32)
                    return l & (UInt32)rightValue;

                if (rightValue is UInt64)
                    return l & (UInt64)rightValue;
            }

            // No built-in pair matched. Tries a user-defined op_BitwiseAnd found through each
            // expression's declared ValueType, not the runtime type of the value, left type first,
            // and invokes it statically with the evaluated values.
            method = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);

            if (method != null)
                return method.Invoke(null, new[] { leftValue, rightValue });

            method = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);

            if (method != null)
                return method.Invoke(null, new[] { leftValue, rightValue });

            // Nothing applies. Records the failure on the executer with the & symbol and both
            // declared type names, and returns null instead of throwing.
            expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "&", left.ValueType.Name, right.ValueType.Name));

            return null;
        }

        /// <summary>
        /// Symbol this operator reports as its name.
        /// </summary>
        public string Name
        {
            get { return "&"; }
        }
    }
}
