/*
 * Implements >> for the expression engine. Execute evaluates the right operand first and requires
 * it to be a boxed int. It then evaluates the left, tries a static op_RightShift found by
 * reflection on either declared type, and otherwise shifts the built-in integral types.
 * GetValueType predicts the same result type from declared types. Failures set Exception on the
 * shared IExpressionExecuter and return null instead of throwing.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    // Right shift (x) >> y
    [Serializable]
    public class OperatorRightShift : IOperatorBinary
    {
    #region functions

        // operator functions

        const string m_methodName = "op_RightShift";

        /// <summary>
        /// Same priority as the left shift.
        /// </summary>
        public ushort Priority { get { return 9; } }  
        public bool IsAssignOperator { get { return false; } }

        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // The count is evaluated before the left operand. If it fails or is not an int, the
            // left side never runs.
            object rightResult = right.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;
            // Only an exact boxed int passes. Since this precedes the overload lookup, an
            // op_RightShift overload is reached only with an int count.
            if (!(rightResult is int))
            {
                expressionExecuter.Exception = new Exception(string.Format("Der rechte Teil des Operators {0} muss vom Typ int sein", Name));
                return null;
            }
            int rightShifter = (int)rightResult;

            object leftResult = left.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;

            // The left declared type is searched first, then the right. A match is invoked
            // statically with the evaluated values.
            System.Reflection.MethodInfo m = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { leftResult, rightResult });
            m = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { leftResult, rightResult });

            // Narrow types are promoted to int before shifting. Signed values shift arithmetically
            // and unsigned ones logically: (short)-8 >> 1 gives int -4, and (uint)0x80000000 >> 31
            // gives uint 1. The count is masked to 5 bits for 32-bit and 6 bits for 64-bit values,
            // so (long)256 >> 72 gives 1.
            if (leftResult is byte)
                return ((byte)leftResult) >> rightShifter;
            if (leftResult is sbyte)
                return ((sbyte)leftResult) >> rightShifter;
            if (leftResult is ushort)
                return ((ushort)leftResult) >> rightShifter;
            if (leftResult is short)
                return ((short)leftResult) >> rightShifter;
            if (leftResult is char)
                return ((char)leftResult) >> rightShifter;
            if (leftResult is uint)
                return ((uint)leftResult) >> rightShifter;
            if (leftResult is int)
                return ((int)leftResult) >> rightShifter;
            if (leftResult is ulong)
                return ((ulong)leftResult) >> rightShifter;
            if (leftResult is long)
                return ((long)leftResult) >> rightShifter;
            // Neither an overload nor an integral left value applied. The message names the
            // operator and both declared types.
            expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", Name, left.ValueType.Name, right.ValueType.Name));
            return null;
        }

        /// <summary>
        /// Reports the type Execute returns: an overload's return type, int for narrow types, else
        /// the left ValueType.
        /// </summary>
        public Type GetValueType(IExpression left, IExpression right)
        {
            System.Reflection.MethodInfo m = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m == null)
                m = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.ReturnType;
            Type t = left.ValueType;
            // Same promotion as Execute: byte through char report int, and wider types report
            // themselves.
            if (t == typeof(byte) || t == typeof(sbyte) || t == typeof(ushort) || t == typeof(short) || t == typeof(char))
                return typeof(int);
            return t;
        }

    #endregion

        /// <summary>
        /// Symbol used in both error messages.
        /// </summary>
        public string Name { get { return ">>"; } }
    }
}
