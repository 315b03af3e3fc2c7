/*
 * Implements the binary + operator for values of any runtime type. It adds numbers with C#-style
 * promotion, concatenates when a string or char is involved, and otherwise calls a user-defined
 * op_Addition found by reflection. ValueType predicts the result type from the operands' declared
 * ValueType before anything runs. Do evaluates both operands and dispatches on their boxed runtime
 * types. A failure in an operand, or a type pair no branch handles, is reported through the
 * executer's Exception with a null result instead of an exception being thrown.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Operator_Addition
    /// </summary>
    [Serializable]
    public class OperatorAddition : IOperatorBinary
    {
        #region IOperatorBinary Members

        /// <summary>
        /// The method name C# gives a user-defined + operator. It is looked up on the left
        /// operand's type first, then on the right's.
        /// </summary>
        private const string m_methodName = "op_Addition";

        /// <summary>
        /// Priorität
        /// </summary>
        public ushort Priority
        {
            // Same priority as the Int subtraction operator; the Int multiplicative operators use
            // 11.
            get { return 10; }
        }

        /// <summary>
        /// Assoziativität
        /// </summary>
        public bool IsAssignOperator
        {
            get { return false; }
        }

        /// <summary>
        /// Führt den Operator aus
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // Do is static so it can run without an instance. OperatorMinusI uses the same pattern
            // by calling OperatorSubtractionI.Do.
            return Do(left, right, expressionExecuter);
        }

        /// <summary>
        /// Ergibt als mögicher Rückgabetyp für den Operator
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public Type GetValueType(IExpression left, IExpression right)
        {
            return ValueType(left, right);
        }

        /// <summary>
        /// Ermittelt den Rückgabetyp des Ausdruckes
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Type ValueType(IExpression left, IExpression right)
        {
            // The checks run in a fixed order and the first match wins: user-defined operator,
            // string, char, decimal, double, float, ulong, long, the uint rules, then int. For
            // example, int and long give long, and byte and short give int.
            Type leftType = left.ValueType;
            Type rightType = right.ValueType;

            // A null type on either side skips the reflection lookup and goes straight to the
            // built-in rules.
            if (leftType != null && rightType != null)
            {
                // GetMethod needs a static method whose parameters are exactly (leftType,
                // rightType), public or not. Its return type becomes the prediction.
                var info = leftType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static 
                        | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, 
                        null, new Type[] { leftType, rightType }, null);
                if (info != null)
                    return info.ReturnType;

                // The same signature is searched on the right type, which covers an operator that
                // only the right operand's type declares.
                info = rightType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static 
                        | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, 
                        null, new Type[] { leftType, rightType }, null);
                if (info != null)
                    return info.ReturnType;
            }

            if (leftType == typeof(string) || rightType == typeof(string))
                return typeof(string);

            // A char on either side predicts string, since Do joins chars as text.
            if (leftType == typeof(char) || rightType == typeof(char))    // String
                return typeof(string);

            // Decimal on either side outranks double and float in this prediction.
            if (leftType == typeof(decimal) || rightType == typeof(decimal))
                return typeof(Decimal);

            if (leftType == typeof(double) || rightType == typeof(double))
                return typeof(double);

            if (leftType == typeof(float) || rightType == typeof(float))
                return typeof(float);

            if (leftType == typeof(ulong) || rightType == typeof(ulong))
                return typeof(ulong);

            if (leftType == typeof(long) || rightType == typeof(long))
                return typeof(long);

            // A uint stays uint only with byte, ushort or uint. Any other type, such as int or
            // short, predicts long, as in C#, because a negative operand does not fit uint.
            if (leftType == typeof(uint))
            {
                if (rightType == typeof(byte) || rightType == typeof(ushort) || rightType == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            }

            // The mirror image of the uint-left rule.
            if (rightType == typeof(uint))
            {
                if (leftType == typeof(byte) || leftType == typeof(ushort) || leftType == typeof(uint))
                    return typeof(uint);
                else
                    return typeof(long);
            }

            // All remaining pairs, such as byte with short or int with int, predict int, matching
            // C#'s promotion of small integral types.
            return typeof(int);
        }

        /// <summary>
        /// Left is evaluated before right. If the left operand reports an exception, the right one
        /// is never evaluated.
        /// </summary>
        static public object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            //  if one parameter is null it must be handled as null-value 
            object leftValue = left.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;

            object rightValue = right.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;

            // Each branch tests the exact boxed type, so a boxed int does not match "is long". The
            // C# operator picks the result type: byte 200 plus byte 100 gives int 300, with no
            // wrap to byte. If no case inside a branch matches, control falls through to the
            // reflection fallback and then the error.
            if (leftValue is byte)
            {
                byte localLeftValue = (byte)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is ulong)
                    return localLeftValue + (ulong)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                // Decimal has no implicit mix with float or double here. Integral left values are
                // cast to Decimal first, so the sum is exact.
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // The sbyte branch has no ulong case, since C# defines no sbyte + ulong. That pair
            // ends in the error at the bottom.
            if (leftValue is sbyte)
            {
                sbyte localLeftValue = (sbyte)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // Like sbyte, short has no ulong case.
            if (leftValue is short)
            {
                short localLeftValue = (short)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // Being unsigned, ushort also pairs with ulong, giving ulong.
            if (leftValue is ushort)
            {
                ushort localLeftValue = (ushort)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is ulong)
                    return localLeftValue + (ulong)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // int plus uint gives long in C#, so -1 + 1u yields long 0. There is no ulong case.
            if (leftValue is int)
            {
                int localLeftValue = (int)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // uint with a signed integral type gives long, while uint with uint stays uint. With
            // float, the left value is cast to float first.
            if (leftValue is uint)
            {
                uint localLeftValue = (uint)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is ulong)
                    return localLeftValue + (ulong)rightValue;
                if (rightValue is float)
                    return (float)localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // long plus uint gives long; long has no ulong case.
            if (leftValue is long)
            {
                long localLeftValue = (long)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // Only unsigned integral types pair with ulong. A signed right operand such as int
            // ends in the error.
            if (leftValue is ulong)
            {
                ulong localLeftValue = (ulong)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is ulong)
                    return localLeftValue + (ulong)rightValue;
                if (rightValue is float)
                    return (float)localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                if (rightValue is Decimal)
                    return (Decimal)localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // float with double gives double, and float with any integral type gives float.
            // Decimal on the right has no case here.
            if (leftValue is float)
            {
                float localLeftValue = (float)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (float)(uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is ulong)
                    return localLeftValue + (float)(ulong)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // Double absorbs every integral type and float. Decimal is not paired with it.
            if (leftValue is double)
            {
                double localLeftValue = (double)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (long)rightValue;
                if (rightValue is ulong)
                    return localLeftValue + (ulong)rightValue;
                if (rightValue is float)
                    return localLeftValue + (float)rightValue;
                if (rightValue is double)
                    return localLeftValue + (double)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // Every integral right value is cast to Decimal, so the result stays exact. Float and
            // double have no case.
            if (leftValue is Decimal)
            {
                Decimal localLeftValue = (Decimal)leftValue;
                if (rightValue is byte)
                    return localLeftValue + (Decimal)(byte)rightValue;
                if (rightValue is sbyte)
                    return localLeftValue + (Decimal)(sbyte)rightValue;
                if (rightValue is short)
                    return localLeftValue + (Decimal)(short)rightValue;
                if (rightValue is ushort)
                    return localLeftValue + (Decimal)(ushort)rightValue;
                if (rightValue is int)
                    return localLeftValue + (Decimal)(int)rightValue;
                if (rightValue is uint)
                    return localLeftValue + (Decimal)(uint)rightValue;
                if (rightValue is long)
                    return localLeftValue + (Decimal)(long)rightValue;
                if (rightValue is ulong)
                    return localLeftValue + (Decimal)(ulong)rightValue;
                if (rightValue is Decimal)
                    return localLeftValue + (Decimal)rightValue;
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
            }
            // Taken for a string value, or for a null whose declared type is string, so a null
            // string concatenates as empty: null + 3 gives "3". Numbers are formatted with the
            // parameterless ToString, which follows the current culture, so 1.5 can become "1,5".
            if (leftValue is string || (left.ValueType == typeof(string) && leftValue == null))
            {
                string localLeftValue = (string)leftValue;

                if (rightValue is byte)
                    return localLeftValue + ((byte)rightValue).ToString();
                if (rightValue is sbyte)
                    return localLeftValue + ((sbyte)rightValue).ToString();
                if (rightValue is short)
                    return localLeftValue + ((short)rightValue).ToString();
                if (rightValue is ushort)
                    return localLeftValue + ((ushort)rightValue).ToString();
                if (rightValue is int)
                    return localLeftValue + ((int)rightValue).ToString();
                if (rightValue is uint)
                    return localLeftValue + ((uint)rightValue).ToString();
                if (rightValue is long)
                    return localLeftValue + ((long)rightValue).ToString();
                if (rightValue is ulong)
                    return localLeftValue + ((ulong)rightValue).ToString();
                if (rightValue is float)
                    return localLeftValue + ((float)rightValue).ToString();
                if (rightValue is double)
                    return localLeftValue + ((double)rightValue).ToString();
                if (rightValue is Decimal)
                    return localLeftValue + ((Decimal)rightValue).ToString();
                else if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue + (string)rightValue;
                else if (rightValue is char)
                    return localLeftValue + ((char)rightValue).ToString();
            }

            // Char joins only with strings and chars, and two chars form a two-character string:
            // 'a' and 'b' give "ab" rather than a numeric sum.
            if (leftValue is char)
            {
                char localLeftValue = (char)leftValue;
                if (rightValue is string || (right.ValueType == typeof(string) && rightValue == null))
                    return localLeftValue.ToString() + (string)rightValue;
                if (rightValue is char)
                    return localLeftValue.ToString() + ((char)rightValue).ToString();
            }

            // Reflection is tried only when both values are non-null. The lookup uses the declared
            // ValueType, not the runtime type, and tries the left type before the right. Invoke
            // throws TargetInvocationException if the operator throws, so such a failure leaves Do
            // as an exception and is not stored on the executer.
            if(leftValue != null && rightValue != null)
            { 
                // versuchen mit Operatormethode auszuführen
                if (left.ValueType != null && right.ValueType != null)
                {
                    var info = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static
                            | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, 
                            null, new Type[] { left.ValueType, right.ValueType }, null);
                    if (info != null)
                        return info.Invoke(null, new object[] { leftValue, rightValue });
                }

                if (left.ValueType != null && right.ValueType != null)
                {
                    var info = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static
                            | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, 
                            null, new Type[] { left.ValueType, right.ValueType }, null);
                    if (info != null)
                        return info.Invoke(null, new object[] { leftValue, rightValue });
                }
            }

            // The null-conditional access lets a missing type print as an empty name in the
            // message.
            expressionExecuter.Exception = new System.Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "+", left.ValueType?.Name, right.ValueType?.Name));

            // A null result with the executer's exception set matches what the operand-failure
            // checks return.
            return null;
        }

        /// <summary>
        /// Name des Operators
        /// </summary>
        public string Name
        {
            get { return "+"; }
        }

        #endregion
    }
}
