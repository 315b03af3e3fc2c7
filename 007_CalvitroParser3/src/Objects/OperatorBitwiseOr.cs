/*
 * Implements the binary | operator for the expression engine. The interface members GetValueType
 * and Execute forward to the static ValueType and Do. ValueType predicts the result type from the
 * operands' declared ValueType alone. Do evaluates both operands through the shared
 * IExpressionExecuter and branches on the boxed runtime types of the values. Both methods use C#
 * integral promotion for built-in types and a static op_BitwiseOr method found by reflection on
 * either operand type. Do does not throw on failure: it stores an Exception on the executer,
 * returns null, and checks that same property after each operand it evaluates.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    [Serializable]
    public class OperatorBitwiseOr : IOperatorBinary
    {
        /// <summary>
        /// Member name C# gives a user-defined | operator. Both reflection lookups search for a
        /// static method with this name that accepts the left and right declared types.
        /// </summary>
        const string m_methodName = "op_BitwiseOr";

        /// <summary>
        /// Fixed precedence value reported through IOperatorBinary. OperatorExclusiveOr reports 5
        /// and the two shift operators report 9.
        /// </summary>
        public ushort Priority { get { return 4; } }
        /// <summary>
        /// | only computes a value and never stores anything into its left operand.
        /// </summary>
        public bool IsAssignOperator { get { return false; } }

        /// <summary>
        /// The static Do holds all the logic and can also be called without an instance.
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
        /// Predicts the result type without evaluating anything. If no operator method exists, the
        /// rules follow C# promotion for |: byte with short gives int, uint with char gives uint,
        /// uint with int gives long, and any pairing with ulong gives ulong. Pairs that match no
        /// rule, such as double with double, also end at int.
        /// </summary>
        public static Type ValueType(IExpression left, IExpression right)
        {
            Type t1 = left.ValueType;
            Type t2 = right.ValueType;

            // An op_BitwiseOr declared on the left type takes precedence over all later rules, and
            // its declared return type is reported as is.
            System.Reflection.MethodInfo m = t1.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { t1, t2 }, null);
            if (m != null)
                return m.ReturnType;
            // The right type is searched only when the left type has none, with the same parameter
            // list, because a C# operator may be declared on either operand's type.
            m = t2.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { t1, t2 }, null);
            if (m != null)
                return m.ReturnType;

            // Two bools give bool, matching Do, which applies | to two already evaluated bools.
            if (t1 == typeof(bool) && t2 == typeof(bool))
                return typeof(bool);
            // ulong is tested before long, so a pair containing either one reports that 64-bit
            // type before the uint rules are reached.
            if (t1 == typeof(ulong) || t2 == typeof(ulong))
                return typeof(ulong);
            if (t1 == typeof(long) || t2 == typeof(long))
                return typeof(long);
            // uint stays uint only with byte, ushort, char or uint. Any other partner widens to
            // long: uint with int reports long, matching the boxed long 3 that Do returns for
            // (uint)1 | (int)2.
            if (t1 == typeof(uint))
                if (t2 == typeof(byte) || t2 == typeof(ushort) || t2 == typeof(char) || t2 == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            // The same rule with the operands swapped. It is reached only when the left type is
            // not uint.
            if (t2 == typeof(uint))
                if (t1 == typeof(byte) || t1 == typeof(ushort) || t1 == typeof(char) || t1 == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            return typeof(int);
        }
        /// <summary>
        /// Evaluates the left operand, then the right, and combines the two boxed values. Built-in
        /// pairs are tried before any operator method. The result type is whatever C# promotion
        /// produces, so (byte)0x0F | (byte)0xF0 returns a boxed int 255, not a byte.
        /// </summary>
        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            object l = left.Execute(expressionExecuter);
            // If the left operand fails, the method returns null here and the right operand is
            // never evaluated.
            if (expressionExecuter.Exception != null)
                return null;

            object r = right.Execute(expressionExecuter);
            // If the right operand fails, the method also returns null, but only after the left
            // operand has already run.
            if (expressionExecuter.Exception != null)
                return null;

            // Both sides have already been evaluated, so bool | bool acts as a non-short-circuit
            // logical or.
            if (l is bool && r is bool)
                return (bool)l | (bool)r;

            System.Reflection.MethodInfo m;

            // Each branch tests the exact boxed type with is and casts back to it. If the right
            // type is not listed, the pair drops out of the branch. No later branch matches the
            // same left type, so the pair ends at the operator-method lookup.
            if (l is byte)
            {
                byte l1 = (byte)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
                if (r is ulong)
                    return l1 | (ulong)r;
            }
            // This branch has no ulong case because C# defines no | between a signed type and
            // ulong. Such a pair goes to the operator-method lookup and, failing that, to the
            // error.
            if (l is sbyte)
            {
                // A negative sbyte is sign-extended to int before the or: (sbyte)-1 | (byte)0
                // gives int -1.
                sbyte l1 = (sbyte)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
            }
            if (l is short)
            {
                short l1 = (short)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
            }
            // Because ushort is unsigned, this branch accepts ulong, unlike the sbyte and short
            // branches.
            if (l is ushort)
            {
                ushort l1 = (ushort)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
                if (r is ulong)
                    return l1 | (ulong)r;
            }
            if (l is char)
            {
                char l1 = (char)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
            }
            // int with uint widens to long: (int)-1 | (uint)0 gives long -1.
            if (l is int)
            {
                int l1 = (int)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
            }
            // uint paired with sbyte, short, int or long yields long. Paired with byte, ushort,
            // char or uint it stays uint, as ValueType predicts.
            if (l is uint)
            {
                uint l1 = (uint)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
                if (r is ulong)
                    return l1 | (ulong)r;
            }
            if (l is long)
            {
                long l1 = (long)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is sbyte)
                    return l1 | (sbyte)r;
                if (r is short)
                    return l1 | (short)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is int)
                    return l1 | (int)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is long)
                    return l1 | (long)r;
            }
            // Only unsigned partners and char are listed, because C# gives ulong no | with a
            // signed type.
            if (l is ulong)
            {
                ulong l1 = (ulong)l;
                if (r is byte)
                    return l1 | (byte)r;
                if (r is ushort)
                    return l1 | (ushort)r;
                if (r is char)
                    return l1 | (char)r;
                if (r is uint)
                    return l1 | (uint)r;
                if (r is ulong)
                    return l1 | (ulong)r;
            }

            // The method is looked up from each expression's declared ValueType, not from the
            // runtime types of l and r. It is invoked statically with the evaluated values. An
            // exception thrown inside the method arrives wrapped in TargetInvocationException, and
            // nothing here catches it.
            m = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { l, r });
            // The right declared type is searched second, in the same order ValueType uses.
            m = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new Type[] { left.ValueType, right.ValueType }, null);
            if (m != null)
                return m.Invoke(null, new object[] { l, r });

            // No rule or method applied. The message names the operator and both declared type
            // names, and the caller gets null with Exception set.
            expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "|", left.ValueType.Name, right.ValueType.Name));
            return null;
        }
        /// <summary>
        /// Symbol used in the error message above.
        /// </summary>
        public string Name { get { return "|"; } }
    }
}
