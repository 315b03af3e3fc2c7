/*
 * Implements << for the expression engine. Execute first evaluates the right operand and requires
 * a boxed int, then evaluates the left. It then tries a static op_LeftShift found by reflection on
 * either declared type, and otherwise shifts the built-in integral types. GetValueType predicts
 * the matching result type from declared types. Errors are stored on the shared
 * IExpressionExecuter with a null return instead of being thrown.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    // left shift x << y
    [Serializable]
    public class OperatorLeftShift : IOperatorBinary
    {
        #region functions
        // operator functions

        const string m_methodName = "op_LeftShift";

        /// <summary>
        /// Same priority as the right shift.
        /// </summary>
        public ushort Priority { get { return 9; } }
        public bool IsAssignOperator { get { return false; } }

        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // The right side runs before the left, the reverse of the | and ^ operators. A failing
            // or non-int count therefore stops evaluation before the left operand runs.
            object rightResult = right.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;
            // The count must be a boxed int exactly, so a byte or long count is rejected. This
            // check comes before the operator-method lookup, so an overload is reached only with
            // an int right value.
            if (!(rightResult is int))
            {
                expressionExecuter.Exception = new Exception(string.Format("Der rechte Teil des Operators {0} muss vom Typ int sein", Name));
                return null;
            }
            int rightShifter = (int)rightResult;

            object leftResult = left.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;

            // Overloads are searched on the declared left type, then the declared right type, and
            // invoked statically with the evaluated values.
            System.Reflection.MethodInfo m = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { leftResult, rightResult });
            m = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { leftResult, rightResult });

            // Types narrower than int are promoted first, so the result is int and bits shifted
            // past the original width are kept: (byte)0x80 << 1 gives 256. C# masks the count to 5
            // bits for int and uint and to 6 bits for long and ulong, so (int)1 << 33 gives 2.
            if (leftResult is byte)
                return ((byte)leftResult) << rightShifter;
            if (leftResult is sbyte)
                return ((sbyte)leftResult) << rightShifter;
            if (leftResult is ushort)
                return ((ushort)leftResult) << rightShifter;
            if (leftResult is short)
                return ((short)leftResult) << rightShifter;
            if (leftResult is char)
                return ((char)leftResult) << rightShifter;
            if (leftResult is uint)
                return ((uint)leftResult) << rightShifter;
            if (leftResult is int)
                return ((int)leftResult) << rightShifter;
            if (leftResult is ulong)
                return ((ulong)leftResult) << rightShifter;
            if (leftResult is long)
                return ((long)leftResult) << rightShifter;
            // No overload and no integral left value: the message names the operator and both
            // declared types.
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
            // Mirrors Execute's promotion: a short left reports int, while a uint left reports
            // uint whatever the right type is.
            if (t == typeof(byte) || t == typeof(sbyte) || t == typeof(ushort) || t == typeof(short) || t == typeof(char))
                return typeof(int);
            return t;
        }

        #endregion

        /// <summary>
        /// Symbol used in both error messages.
        /// </summary>
        public string Name { get { return "<<"; } }

    }
}
