/*
 * Converts a run-time value to a requested type T using rules like C# implicit conversions. On
 * failure it returns false with an exception object instead of throwing. The checks run in this
 * order: null input, direct assignability, a user-defined op_Implicit on the target type, one on
 * the source type, a fixed table of widening numeric conversions, and finally conversion to
 * string. The first rule that applies wins, so a user-defined operator takes precedence over the
 * numeric table. Callers such as IIF and OperatorFloatHelper pass the exception on to the
 * expression executer.
 */
using System;
using System.Reflection;

namespace Calvitro.Parser3
{
    public static class ImplicitConverter
    {
        public static bool TryConvert<T>(object value, out T result, out Exception exception)
        {
            exception = null;
            // A null input always succeeds with default(T): null for reference types, and zero or
            // false for value types. Converting null to bool therefore gives false. Both null
            // branches produce the same result.
            if (value == null && !typeof(T).IsValueType)
            {
                result = default(T);
                return true;
            }
            else if (value == null && typeof(T).IsValueType)
            {
                result = default(T);
                return true;
            }
            else if (value != null && typeof(T).IsAssignableFrom(value.GetType()))
            {
                result = (T)value;
                return true;
            }

            // From here value is non-null, because both null cases returned above.
            Type sourceType = value.GetType();
            Type targetType = typeof(T);
            // Looks for an op_Implicit declared on the target type that takes the source type.
            // System.Decimal declares such operators for the integral types and char, so a decimal
            // target is usually satisfied here rather than by the table below.
            var implicitConvertMethodInfo = targetType.GetMethod("op_Implicit",
                BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic,
                null,
                new Type[] { sourceType },
                null);
            if (implicitConvertMethodInfo != null)
            {
                // If the operator itself throws, Invoke raises a TargetInvocationException instead
                // of reporting through the exception parameter.
                result = (T)implicitConvertMethodInfo.Invoke(null, new object[] { value });
                return true;
            }

            implicitConvertMethodInfo = null;
            // op_Implicit may be declared on either type, so the source type's static methods are
            // searched too. The name, the return type and the single parameter type must match
            // exactly, and the first match is used.
            foreach (MethodInfo candidate in sourceType.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = candidate.GetParameters();
                if (candidate.Name == "op_Implicit" && candidate.ReturnType == targetType
                    && parameters.Length == 1 && parameters[0].ParameterType == sourceType)
                {
                    implicitConvertMethodInfo = candidate;
                    break;
                }
            }
            if (implicitConvertMethodInfo != null && implicitConvertMethodInfo.ReturnType == targetType)
            {
                result = (T)implicitConvertMethodInfo.Invoke(null, new object[] { value });
                return true;
            }


            // Widening numeric conversions for each target type. A boxed value must be unboxed to
            // its exact type before the numeric cast, so the code casts twice, as in
            // (Int16)(SByte)value, and then boxes through object to reach T. A boxed byte 200 with
            // T = int becomes 200, while a double 2.5 with T = int matches no rule and fails.
            if (targetType == typeof(Int16))
            {
                if (value is SByte)
                {
                    result = (T)(object)(Int16)(SByte)value;
                    return true;
                }
                if (value is Byte)
                {
                    result = (T)(object)(Int16)(Byte)value;
                    return true;
                }
            }
            if (targetType == typeof(UInt16))
            {
                if (value is Byte)
                {
                    result = (T)(object)(UInt16)(Byte)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(UInt16)(Char)value;
                    return true;
                }
            }
            if (targetType == typeof(Int32))
            {
                if (value is SByte)
                {
                    result = (T)(object)(Int32)(SByte)value;
                    return true;
                }
                if (value is Byte)
                {
                    result = (T)(object)(Int32)(Byte)value;
                    return true;
                }
                if (value is Int16)
                {
                    result = (T)(object)(Int32)(Int16)value;
                    return true;
                }
                if (value is UInt16)
                {
                    result = (T)(object)(Int32)(UInt16)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(Int32)(Char)value;
                    return true;
                }
            }
            if (targetType == typeof(UInt32))
            {
                if (value is Byte)
                {
                    result = (T)(object)(UInt32)(Byte)value;
                    return true;
                }
                if (value is UInt16)
                {
                    result = (T)(object)(UInt32)(UInt16)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(UInt32)(Char)value;
                    return true;
                }
            }
            if (targetType == typeof(Int64))
            {
                if (value is SByte)
                {
                    result = (T)(object)(Int64)(SByte)value;
                    return true;
                }
                if (value is Byte)
                {
                    result = (T)(object)(Int64)(Byte)value;
                    return true;
                }
                if (value is Int16)
                {
                    result = (T)(object)(Int64)(Int16)value;
                    return true;
                }
                if (value is UInt16)
                {
                    result = (T)(object)(Int64)(UInt16)value;
                    return true;
                }
                if (value is UInt32)
                {
                    result = (T)(object)(Int64)(UInt32)value;
                    return true;
                }
                if (value is Int32)
                {
                    result = (T)(object)(Int64)(Int32)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(Int64)(Char)value;
                    return true;
                }
            }
            if (targetType == typeof(UInt64))
            {
                if (value is Byte)
                {
                    result = (T)(object)(UInt64)(Byte)value;
                    return true;
                }
                if (value is UInt16)
                {
                    result = (T)(object)(UInt64)(UInt16)value;
                    return true;
                }
                if (value is UInt32)
                {
                    result = (T)(object)(UInt64)(UInt32)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(UInt64)(Char)value;
                    return true;
                }
            }
            // Only double also accepts Single; conversions to float from double are never made.
            if (targetType == typeof(double))
            {
                if (value is SByte)
                {
                    result = (T)(object)(double)(SByte)value;
                    return true;
                }
                if (value is Byte)
                {
                    result = (T)(object)(double)(Byte)value;
                    return true;
                }
                if (value is Int16)
                {
                    result = (T)(object)(double)(Int16)value;
                    return true;
                }
                if (value is UInt16)
                {
                    result = (T)(object)(double)(UInt16)value;
                    return true;
                }
                if (value is UInt32)
                {
                    result = (T)(object)(double)(UInt32)value;
                    return true;
                }
                if (value is Int32)
                {
                    result = (T)(object)(double)(Int32)value;
                    return true;
                }
                if (value is UInt64)
                {
                    result = (T)(object)(double)(UInt64)value;
                    return true;
                }
                if (value is Int64)
                {
                    result = (T)(object)(double)(Int64)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(double)(Char)value;
                    return true;
                }
                if (value is Single)
                {
                    result = (T)(object)(double)(Single)value;
                    return true;
                }

            }
            if (targetType == typeof(Single))
            {
                if (value is SByte)
                {
                    result = (T)(object)(Single)(SByte)value;
                    return true;
                }
                if (value is Byte)
                {
                    result = (T)(object)(Single)(Byte)value;
                    return true;
                }
                if (value is Int16)
                {
                    result = (T)(object)(Single)(Int16)value;
                    return true;
                }
                if (value is UInt16)
                {
                    result = (T)(object)(Single)(UInt16)value;
                    return true;
                }
                if (value is UInt32)
                {
                    result = (T)(object)(Single)(UInt32)value;
                    return true;
                }
                if (value is Int32)
                {
                    result = (T)(object)(Single)(Int32)value;
                    return true;
                }
                if (value is UInt64)
                {
                    result = (T)(object)(Single)(UInt64)value;
                    return true;
                }
                if (value is Int64)
                {
                    result = (T)(object)(Single)(Int64)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(Single)(Char)value;
                    return true;
                }
            }
            if (targetType == typeof(decimal))
            {
                if (value is SByte)
                {
                    result = (T)(object)(decimal)(SByte)value;
                    return true;
                }
                if (value is Byte)
                {
                    result = (T)(object)(decimal)(Byte)value;
                    return true;
                }
                if (value is Int16)
                {
                    result = (T)(object)(decimal)(Int16)value;
                    return true;
                }
                if (value is UInt16)
                {
                    result = (T)(object)(decimal)(UInt16)value;
                    return true;
                }
                if (value is UInt32)
                {
                    result = (T)(object)(decimal)(UInt32)value;
                    return true;
                }
                if (value is Int32)
                {
                    result = (T)(object)(decimal)(Int32)value;
                    return true;
                }
                if (value is UInt64)
                {
                    result = (T)(object)(decimal)(UInt64)value;
                    return true;
                }
                if (value is Int64)
                {
                    result = (T)(object)(decimal)(Int64)value;
                    return true;
                }
                if (value is Char)
                {
                    result = (T)(object)(decimal)(Char)value;
                    return true;
                }
            }

            // Any non-null value becomes its ToString result, which follows the current culture. A
            // double 3.5 may therefore become "3,5" under a culture that uses a comma as the
            // decimal separator.
            if (targetType == typeof(string))
            {
                if (value == null)
                    result = (T)(object)(string.Empty);
                else
                    result = (T)(object)(value.ToString());
                return true;
            }

            // The message names the source and target types, and result is set to default(T).
            exception = new Exception(string.Format("Der Typ {0} kann nicht in den Typ {1} umgewandelt werden", value.GetType().Name, typeof(T).Name));
            result = default(T);
            return false;
        }
    }
}
