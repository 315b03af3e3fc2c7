/*
 * Implements an explicit cast whose target type comes from an inner expression supplied at
 * construction. Execute evaluates the operand, then tries conversion operators found by reflection
 * in a fixed order: implicit on the target type, implicit on the source type, explicit on the
 * target type, explicit on the source type. If none applies, it uses a table of C# casts among
 * eleven numeric types and char. When nothing fits, the error is stored in the executer's
 * Exception property and null is returned. GetValueType and both ToString overloads read the same
 * inner expression, which only the one-argument constructor sets.
 */
using System;
using System.Reflection;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der mathematische Cast-operator
    /// </summary>
    [Serializable]
    public class OperatorExplicit : IOperatorUnary
    {
    	/// <summary>
    	/// Expression naming the target type. Its ValueType is both the type the operand is
    	/// converted to and the static result type. It stays null when the parameterless
    	/// constructor is used, and Execute and GetValueType read its ValueType without a null
    	/// check, so it must be set before either is called.
    	/// </summary>
    	IExpression m_expressionInside;

        #region IOperatorUnary Member

        /// <summary>
        /// Gibt den Namen des Operators zurück
        /// </summary>
        public string Name
        {
            get
            {
                // Placeholder text, also returned by both ToString overloads when no inner
                // expression is set.
                return "(Typ)";
            }
        }

        /// <summary>
        /// Ausführen des Ausdrucks
        /// </summary>
        public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
        {
	        // The operand is evaluated first; if that left an error on the executer, the error is
	        // kept and null is returned without trying any conversion.
	        object lo = expression.Execute(expressionExecuter);
	        if (expressionExecuter.Exception != null) return null;
	
	        // A null operand yields null with no error set, whatever the target type, so casting
	        // null even to int gives null.
	        if (lo == null)
	            return null;
	
	        // The lookup uses the operand's runtime type, not its static ValueType, so an operand
	        // declared as object but holding an int takes the int rows below.
	        Type typeLo = lo.GetType();
	        Type typeTo = m_expressionInside.ValueType;
	
	        {
                MethodInfo methodInfo;
                // First choice is an implicit operator declared on the target type that takes the
                // source type. For example, decimal declares implicit conversions from int, so an
                // int cast to decimal is served here before the table is reached. Invoke wraps any
                // exception thrown by the operator in a TargetInvocationException, which is not
                // caught here.
                methodInfo = typeTo.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeLo }, null);
                if (methodInfo != null)
                    return methodInfo.Invoke(null, new object[] { lo });
                // Second choice is an implicit operator on the source type returning exactly the
                // target type. A type's conversions away from itself all take the same parameter
                // and differ only in return type, so a lookup by parameter types alone could match
                // several; FindConversion filters by return type instead.
                methodInfo = FindConversion(typeLo, "op_Implicit", typeLo, typeTo);
                if (methodInfo != null && methodInfo.ReturnType == typeTo)
                    return methodInfo.Invoke(null, new object[] { lo });
	        }
            {
                MethodInfo methodInfo;
                // Explicit operators are tried only when no implicit one fits, again target type
                // first, and again the return type must equal the target type.
                methodInfo = FindConversion(typeTo, "op_Explicit", typeLo, typeTo);
                if (methodInfo != null)
                    return methodInfo.Invoke(null, new object[] { lo });
                // Last reflection attempt: an explicit operator on the source type, e.g. decimal's
                // explicit conversion to int, found by scanning decimal's op_Explicit overloads
                // for the one returning int.
                methodInfo = FindConversion(typeLo, "op_Explicit", typeLo, typeTo);
                if (methodInfo != null && methodInfo.ReturnType == typeTo)
                    return methodInfo.Invoke(null, new object[] { lo });
            }

            // Built-in conversions, reached only when no conversion operator was found. Each block
            // is chosen by the target type and each row by the operand's runtime type, and each
            // row applies the ordinary C# cast. In an unchecked context integral narrowing keeps
            // the low bits, and in-range floating values are truncated toward zero, e.g. 3.9
            // becomes 3. A target or source type outside these twelve, bool included, falls
            // through to the error at the end.
            if (m_expressionInside.ValueType == typeof(byte))
            {
                if (lo is byte)
                {
                    return (byte)(byte)lo;
				}
                if (lo is sbyte)
                {
                    // Example: sbyte -1 becomes 255 in an unchecked context, because the bit
                    // pattern is kept.
                    return (byte)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (byte)(ushort)lo;
				}
                if (lo is short)
                {
                    return (byte)(short)lo;
				}
                if (lo is char)
                {
                    return (byte)(char)lo;
				}
                if (lo is uint)
                {
                    // Example: uint 300 keeps its low eight bits and becomes 44.
                    return (byte)(uint)lo;
				}
                if (lo is int)
                {
                    return (byte)(int)lo;
				}
                if (lo is ulong)
                {
                    return (byte)(ulong)lo;
				}
                if (lo is long)
                {
                    return (byte)(long)lo;
				}
                if (lo is float)
                {
                    // Within range the fraction is dropped, so 2.9f becomes 2. A float outside the
                    // byte range gives an unspecified value in an unchecked context.
                    return (byte)(float)lo;
				}
                if (lo is double)
                {
                    return (byte)(double)lo;
				}
                if (lo is decimal)
                {
                    // A decimal outside 0..255 throws OverflowException even in an unchecked
                    // context; the exception is not caught here.
                    return (byte)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(sbyte))
            {
                if (lo is byte)
                {
                    // Example: byte 200 becomes -56 in an unchecked context.
                    return (sbyte)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (sbyte)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (sbyte)(ushort)lo;
				}
                if (lo is short)
                {
                    return (sbyte)(short)lo;
				}
                if (lo is char)
                {
                    return (sbyte)(char)lo;
				}
                if (lo is uint)
                {
                    return (sbyte)(uint)lo;
				}
                if (lo is int)
                {
                    return (sbyte)(int)lo;
				}
                if (lo is ulong)
                {
                    return (sbyte)(ulong)lo;
				}
                if (lo is long)
                {
                    return (sbyte)(long)lo;
				}
                if (lo is float)
                {
                    return (sbyte)(float)lo;
				}
                if (lo is double)
                {
                    return (sbyte)(double)lo;
				}
                if (lo is decimal)
                {
                    return (sbyte)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(ushort))
            {
                if (lo is byte)
                {
                    return (ushort)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (ushort)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (ushort)(ushort)lo;
				}
                if (lo is short)
                {
                    return (ushort)(short)lo;
				}
                if (lo is char)
                {
                    return (ushort)(char)lo;
				}
                if (lo is uint)
                {
                    return (ushort)(uint)lo;
				}
                if (lo is int)
                {
                    return (ushort)(int)lo;
				}
                if (lo is ulong)
                {
                    return (ushort)(ulong)lo;
				}
                if (lo is long)
                {
                    return (ushort)(long)lo;
				}
                if (lo is float)
                {
                    return (ushort)(float)lo;
				}
                if (lo is double)
                {
                    return (ushort)(double)lo;
				}
                if (lo is decimal)
                {
                    return (ushort)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(short))
            {
                if (lo is byte)
                {
                    return (short)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (short)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    // Example: ushort 40000 becomes -25536 in an unchecked context.
                    return (short)(ushort)lo;
				}
                if (lo is short)
                {
                    return (short)(short)lo;
				}
                if (lo is char)
                {
                    return (short)(char)lo;
				}
                if (lo is uint)
                {
                    return (short)(uint)lo;
				}
                if (lo is int)
                {
                    return (short)(int)lo;
				}
                if (lo is ulong)
                {
                    return (short)(ulong)lo;
				}
                if (lo is long)
                {
                    return (short)(long)lo;
				}
                if (lo is float)
                {
                    return (short)(float)lo;
				}
                if (lo is double)
                {
                    return (short)(double)lo;
				}
                if (lo is decimal)
                {
                    return (short)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(char))
            {
                if (lo is byte)
                {
                    return (char)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (char)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (char)(ushort)lo;
				}
                if (lo is short)
                {
                    return (char)(short)lo;
				}
                if (lo is char)
                {
                    return (char)(char)lo;
				}
                if (lo is uint)
                {
                    return (char)(uint)lo;
				}
                if (lo is int)
                {
                    // A char target takes the number as a UTF-16 code unit, e.g. int 65 becomes
                    // 'A'.
                    return (char)(int)lo;
				}
                if (lo is ulong)
                {
                    return (char)(ulong)lo;
				}
                if (lo is long)
                {
                    return (char)(long)lo;
				}
                if (lo is float)
                {
                    return (char)(float)lo;
				}
                if (lo is double)
                {
                    return (char)(double)lo;
				}
                if (lo is decimal)
                {
                    return (char)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(uint))
            {
                if (lo is byte)
                {
                    return (uint)(byte)lo;
				}
                if (lo is sbyte)
                {
                    // Example: sbyte -1 becomes 4294967295 in an unchecked context.
                    return (uint)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (uint)(ushort)lo;
				}
                if (lo is short)
                {
                    return (uint)(short)lo;
				}
                if (lo is char)
                {
                    return (uint)(char)lo;
				}
                if (lo is uint)
                {
                    return (uint)(uint)lo;
				}
                if (lo is int)
                {
                    return (uint)(int)lo;
				}
                if (lo is ulong)
                {
                    return (uint)(ulong)lo;
				}
                if (lo is long)
                {
                    return (uint)(long)lo;
				}
                if (lo is float)
                {
                    return (uint)(float)lo;
				}
                if (lo is double)
                {
                    return (uint)(double)lo;
				}
                if (lo is decimal)
                {
                    return (uint)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(int))
            {
                if (lo is byte)
                {
                    return (int)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (int)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (int)(ushort)lo;
				}
                if (lo is short)
                {
                    return (int)(short)lo;
				}
                if (lo is char)
                {
                    return (int)(char)lo;
				}
                if (lo is uint)
                {
                    return (int)(uint)lo;
				}
                if (lo is int)
                {
                    return (int)(int)lo;
				}
                if (lo is ulong)
                {
                    return (int)(ulong)lo;
				}
                if (lo is long)
                {
                    return (int)(long)lo;
				}
                if (lo is float)
                {
                    return (int)(float)lo;
				}
                if (lo is double)
                {
                    // Truncation is toward zero, so -3.9 becomes -3.
                    return (int)(double)lo;
				}
                if (lo is decimal)
                {
                    return (int)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(ulong))
            {
                if (lo is byte)
                {
                    return (ulong)(byte)lo;
				}
                if (lo is sbyte)
                {
                    // Example: sbyte -1 becomes 18446744073709551615 in an unchecked context.
                    return (ulong)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (ulong)(ushort)lo;
				}
                if (lo is short)
                {
                    return (ulong)(short)lo;
				}
                if (lo is char)
                {
                    return (ulong)(char)lo;
				}
                if (lo is uint)
                {
                    return (ulong)(uint)lo;
				}
                if (lo is int)
                {
                    return (ulong)(int)lo;
				}
                if (lo is ulong)
                {
                    return (ulong)(ulong)lo;
				}
                if (lo is long)
                {
                    return (ulong)(long)lo;
				}
                if (lo is float)
                {
                    return (ulong)(float)lo;
				}
                if (lo is double)
                {
                    return (ulong)(double)lo;
				}
                if (lo is decimal)
                {
                    return (ulong)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(long))
            {
                if (lo is byte)
                {
                    return (long)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (long)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (long)(ushort)lo;
				}
                if (lo is short)
                {
                    return (long)(short)lo;
				}
                if (lo is char)
                {
                    return (long)(char)lo;
				}
                if (lo is uint)
                {
                    return (long)(uint)lo;
				}
                if (lo is int)
                {
                    return (long)(int)lo;
				}
                if (lo is ulong)
                {
                    // A ulong above long.MaxValue wraps to a negative value in an unchecked
                    // context, e.g. 9223372036854775808 becomes -9223372036854775808.
                    return (long)(ulong)lo;
				}
                if (lo is long)
                {
                    return (long)(long)lo;
				}
                if (lo is float)
                {
                    return (long)(float)lo;
				}
                if (lo is double)
                {
                    return (long)(double)lo;
				}
                if (lo is decimal)
                {
                    return (long)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(float))
            {
                if (lo is byte)
                {
                    return (float)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (float)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (float)(ushort)lo;
				}
                if (lo is short)
                {
                    return (float)(short)lo;
				}
                if (lo is char)
                {
                    return (float)(char)lo;
				}
                if (lo is uint)
                {
                    return (float)(uint)lo;
				}
                if (lo is int)
                {
                    // Conversions into float can round: int 16777217 becomes 16777216, because
                    // float has a 24-bit significand.
                    return (float)(int)lo;
				}
                if (lo is ulong)
                {
                    return (float)(ulong)lo;
				}
                if (lo is long)
                {
                    return (float)(long)lo;
				}
                if (lo is float)
                {
                    return (float)(float)lo;
				}
                if (lo is double)
                {
                    return (float)(double)lo;
				}
                if (lo is decimal)
                {
                    return (float)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(double))
            {
                if (lo is byte)
                {
                    return (double)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (double)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (double)(ushort)lo;
				}
                if (lo is short)
                {
                    return (double)(short)lo;
				}
                if (lo is char)
                {
                    return (double)(char)lo;
				}
                if (lo is uint)
                {
                    return (double)(uint)lo;
				}
                if (lo is int)
                {
                    return (double)(int)lo;
				}
                if (lo is ulong)
                {
                    return (double)(ulong)lo;
				}
                if (lo is long)
                {
                    return (double)(long)lo;
				}
                if (lo is float)
                {
                    return (double)(float)lo;
				}
                if (lo is double)
                {
                    return (double)(double)lo;
				}
                if (lo is decimal)
                {
                    return (double)(decimal)lo;
				}
			}
            if (m_expressionInside.ValueType == typeof(decimal))
            {
                if (lo is byte)
                {
                    return (decimal)(byte)lo;
				}
                if (lo is sbyte)
                {
                    return (decimal)(sbyte)lo;
				}
                if (lo is ushort)
                {
                    return (decimal)(ushort)lo;
				}
                if (lo is short)
                {
                    return (decimal)(short)lo;
				}
                if (lo is char)
                {
                    return (decimal)(char)lo;
				}
                if (lo is uint)
                {
                    return (decimal)(uint)lo;
				}
                if (lo is int)
                {
                    return (decimal)(int)lo;
				}
                if (lo is ulong)
                {
                    return (decimal)(ulong)lo;
				}
                if (lo is long)
                {
                    return (decimal)(long)lo;
				}
                if (lo is float)
                {
                    // A float or double that is NaN, infinite or beyond decimal's range throws
                    // OverflowException here, and it is not caught.
                    return (decimal)(float)lo;
				}
                if (lo is double)
                {
                    return (decimal)(double)lo;
				}
                if (lo is decimal)
                {
                    return (decimal)(decimal)lo;
				}
			}

            // No operator and no table row applied, so the error goes to the executer and null is
            // returned. The message names the operand's runtime type and the target type.
            expressionExecuter.Exception = new Exception(String.Format("Keine Explizite Umwandlung von {0} in {1} vorhanden.", typeLo.Name, typeTo.Name));
            return null;
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression expression)
        {
            // The static result type is the named target type, independent of the operand, even
            // though Execute returns null for a null operand.
            return m_expressionInside.ValueType;
        }
        #endregion

        #region IExpressionConvertable Member

        /// <summary>
        /// Creates a string representation of this expression
        /// </summary>
        /// <param name="settings">Die Parser-Einstellungen</param>
        public string ToString(ParserSettings settings)
        {
            // Renders the inner expression in parentheses with the given settings; without an
            // inner expression the placeholder is returned.
            if (m_expressionInside != null)
                return String.Format("({0})", m_expressionInside.ToString(settings));
            else
                return "(Typ)";
        }

        /// <summary>
        /// Creates a string representation of this expression
        /// </summary>
        public override string ToString()
        {
            // Same as the settings overload, but it uses the inner expression's own parameterless
            // ToString.
            if (m_expressionInside != null)
                return String.Format("({0})", m_expressionInside);
            else
                return "(Typ)";
        }

        #endregion

        /// <summary>
        /// Konstruktor
        /// </summary>
        public OperatorExplicit(IExpression expressionInside)
        {
            // The only place the inner expression is set; the parameterless constructor below
            // leaves it null.
            m_expressionInside = expressionInside;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        public OperatorExplicit()
        {
        }

        /// <summary>
        /// Sucht einen Konvertierungsoperator mit passendem Parameter- und Rückgabetyp
        /// </summary>
        private static MethodInfo FindConversion(Type declaringType, string name, Type typeFrom, Type typeTo)
        {
            // Scans every public and non-public static method of the declaring type and returns
            // the first match. Reflection does not promise an order, so if several overloads fit,
            // which one wins is not fixed.
            foreach (MethodInfo method in declaringType.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic))
            {
                // Both the operator name and the exact return type must match; the return type is
                // what tells apart conversions from the same source type.
                if (method.Name != name || method.ReturnType != typeTo)
                    continue;
                ParameterInfo[] parameters = method.GetParameters();
                // Requires exactly one parameter whose type accepts the source type. A base class
                // or implemented interface also matches, e.g. a parameter of type object accepts a
                // string source.
                if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeFrom))
                    return method;
            }
            // Null tells the caller to try its next step.
            return null;
        }
    }
}
