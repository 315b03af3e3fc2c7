/*
 * Implements the binary exclusive-or operator (^ in C#) for the expression engine. GetValueType
 * and Execute pass through to the static ValueType and Do. ValueType works from declared operand
 * types only. Do evaluates the operands with the shared IExpressionExecuter and dispatches on the
 * boxed runtime values. Both apply C# integral promotion, together with a static op_ExclusiveOr
 * located by reflection on either operand type. Do reports errors by setting Exception on the
 * executer and returning null instead of throwing, and it checks that property after evaluating
 * each operand.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    [Serializable]
    public class OperatorExclusiveOr : IOperatorBinary
    {
        /// <summary>
        /// Member name C# gives a user-defined ^ operator. It is searched as a static method
        /// accepting the left and right declared types.
        /// </summary>
        const string m_methodName = "op_ExclusiveOr";

        /// <summary>
        /// Precedence value exposed through IOperatorBinary. The bitwise-or class reports 4 and the
        /// shifts report 9.
        /// </summary>
        public ushort Priority { get { return 5; } }
        /// <summary>
        /// ^ yields a new value and never writes back into its left operand.
        /// </summary>
        public bool IsAssignOperator { get { return false; } }

        /// <summary>
        /// Forwards to the static Do, which can also be used without an instance.
        /// </summary>
        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            return Do(left, right, expressionExecuter);
        }
        public Type GetValueType(IExpression left, IExpression right)
        {
            return ValueType(left, right);
        }

        /// <summary>
        /// Computes the result type without evaluating the operands. Without an operator method,
        /// the C# promotion rules decide: byte with byte gives int, uint with ushort gives uint,
        /// uint with sbyte gives long, and ulong on either side gives ulong. Any pair that no rule
        /// covers, for example two strings, also comes out as int.
        /// </summary>
        public static Type ValueType(IExpression left, IExpression right)
        {
            Type t1 = left.ValueType;
            Type t2 = right.ValueType;

            // An operator method on the left type overrides everything below, and its return type
            // is reported unchanged.
            System.Reflection.MethodInfo m = t1.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { t1, t2 }, null);
            if (m != null)
                return m.ReturnType;
            // The right type is searched only if the left has no matching method, since a C#
            // operator can live on either operand's type.
            m = t2.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { t1, t2 }, null);
            if (m != null)
                return m.ReturnType;

            // bool with bool reports bool, in line with Do's logical xor: true ^ true gives false.
            if (t1 == typeof(bool) && t2 == typeof(bool))
                return typeof(bool);
            // ulong is checked first and long second, so either one anywhere in the pair decides
            // the result before the uint rules run.
            if (t1 == typeof(ulong) || t2 == typeof(ulong))
                return typeof(ulong);
            if (t1 == typeof(long) || t2 == typeof(long))
                return typeof(long);
            // uint keeps its type only with byte, ushort, char or uint. Otherwise the pair becomes
            // long: for (uint)5 ^ (int)3, this reports long and Do returns long 6.
            if (t1 == typeof(uint))
                if (t2 == typeof(byte) || t2 == typeof(ushort) || t2 == typeof(char) || t2 == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            // The mirrored check, reached only when the left type is not uint.
            if (t2 == typeof(uint))
                if (t1 == typeof(byte) || t1 == typeof(ushort) || t1 == typeof(char) || t1 == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            return typeof(int);
        }
        /// <summary>
        /// Evaluates the left operand before the right and then combines the boxed values. Built-in
        /// integral pairs are handled before any operator method is tried. Promotion decides the
        /// boxed result type: (byte)0xFF ^ (byte)0xFF gives int 0, and 6 ^ 3 gives int 5.
        /// </summary>
        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            object l = left.Execute(expressionExecuter);
            // A left-side failure returns null at once, and the right side is never evaluated.
            if (expressionExecuter.Exception != null)
                return null;

            object r = right.Execute(expressionExecuter);
            // A right-side failure also returns null. The left side has already been evaluated by
            // then.
            if (expressionExecuter.Exception != null)
                return null;

            // Both bools are already evaluated, so this is a plain logical xor with no
            // short-circuit.
            if (l is bool && r is bool)
                return (bool)l ^ (bool)r;

            System.Reflection.MethodInfo m;

            // Each branch matches the exact boxed type with is. A right type the branch does not
            // list leaves it, and because no later branch shares the same left type, evaluation
            // continues to the operator-method lookup.
            if (l is byte)
            {
                byte l1 = (byte)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
                if (r is ulong)
                    return l1 ^ (ulong)r;
            }
            // There is no ulong case here because C# has no ^ between a signed type and ulong. The
            // pair is left to the operator-method lookup or the error.
            if (l is sbyte)
            {
                // sbyte values are sign-extended to int first, so (sbyte)-1 ^ (byte)0x0F gives int
                // -16.
                sbyte l1 = (sbyte)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
            }
            if (l is short)
            {
                short l1 = (short)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
            }
            // As an unsigned type, ushort also accepts a ulong partner.
            if (l is ushort)
            {
                ushort l1 = (ushort)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
                if (r is ulong)
                    return l1 ^ (ulong)r;
            }
            if (l is char)
            {
                char l1 = (char)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
            }
            // int with uint is carried out in long, so the result is boxed as long.
            if (l is int)
            {
                int l1 = (int)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
            }
            // uint paired with sbyte, short, int or long gives long. With byte, ushort, char or
            // uint it stays uint, as ValueType reports.
            if (l is uint)
            {
                uint l1 = (uint)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
                if (r is ulong)
                    return l1 ^ (ulong)r;
            }
            if (l is long)
            {
                long l1 = (long)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is sbyte)
                    return l1 ^ (sbyte)r;
                if (r is short)
                    return l1 ^ (short)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is int)
                    return l1 ^ (int)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is long)
                    return l1 ^ (long)r;
            }
            // Only unsigned types and char are listed, because ulong has no ^ with a signed type
            // in C#.
            if (l is ulong)
            {
                ulong l1 = (ulong)l;
                if (r is byte)
                    return l1 ^ (byte)r;
                if (r is ushort)
                    return l1 ^ (ushort)r;
                if (r is char)
                    return l1 ^ (char)r;
                if (r is uint)
                    return l1 ^ (uint)r;
                if (r is ulong)
                    return l1 ^ (ulong)r;
            }

            // The method is resolved from the expressions' declared ValueType, not from the
            // runtime types of l and r, and called statically with the evaluated values. If the
            // method throws, the exception comes back wrapped in TargetInvocationException and is
            // not caught here.
            m = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { l, r });
            // The right declared type is tried second, matching ValueType's order.
            m = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { l, r });

            // Nothing applied. The message carries the operator name and both declared type names,
            // and the caller receives null with Exception set.
            expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "Xor", left.ValueType.Name, right.ValueType.Name));
            return null;
        }
        /// <summary>
        /// Used in the error message above. Unlike the other operators, it is a word rather than a
        /// symbol.
        /// </summary>
        public string Name { get { return "Xor"; } }
    }
}
