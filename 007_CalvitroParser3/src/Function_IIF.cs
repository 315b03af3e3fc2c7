/*
 * Implements IIF, a conditional taking three arguments. At parse time GetFunctionExpression checks
 * that the first argument is bool or that its own type declares an op_Implicit to bool, then
 * derives the result type from the two branches. At run time Method evaluates the condition,
 * converts it with ImplicitConverter and executes only the chosen branch. Run-time failures are
 * stored in the executer's Exception property and the method returns null; parse-time failures are
 * thrown.
 */
using System;

namespace Calvitro.Parser3
{
    public class Function_IIF : IParserFunction
    {
        /// <summary>
        /// Only one branch is executed, so errors or side effects in the other branch never happen.
        /// If evaluating the condition sets an exception, null is returned at once.
        /// </summary>
        static object Method(IExpressionExecuter expressionExecuter, params IExpression[] parameter)
        {
            object valueCondition = parameter[0].Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return null;
            Exception exception;
            bool condition;
            if (ImplicitConverter.TryConvert(valueCondition, out condition, out exception))
            {
                if (condition)
                {
                    return parameter[1].Execute(expressionExecuter);
                }
                else
                {
                    return parameter[2].Execute(expressionExecuter);
                }
            }
            // Reached only when the condition value cannot be converted to bool; the converter's
            // exception is passed on to the executer.
            expressionExecuter.Exception = exception;
            return null;
        }


        public string Name
        {
            get { return "IIF"; }
        }

        public IExpression GetFunctionExpression(params IExpression[] parameter)
        {
            // A null or wrongly sized argument list returns null instead of throwing.
            if (parameter == null || parameter.Length != 3)
                return null;
            if (!typeof(bool).IsAssignableFrom(parameter[0].ValueType))
            {
                bool hasExplicitConveter = false;
                if (parameter[0].ValueType != null)
                {
                    // Only the condition's own type is searched for an op_Implicit returning bool;
                    // bool itself declares no such operator. The type may declare conversions to
                    // several targets, so each one is checked.
                    foreach (var explicitConvertMethodInfo in parameter[0].ValueType.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    {
                        var convertParameters = explicitConvertMethodInfo.GetParameters();
                        if (explicitConvertMethodInfo.Name == "op_Implicit" && explicitConvertMethodInfo.ReturnType == typeof(bool)
                            && convertParameters.Length == 1 && convertParameters[0].ParameterType == parameter[0].ValueType)
                            hasExplicitConveter = true;
                    }
                }
                if (!hasExplicitConveter)
                {
                    throw new Exception("Der erste Ausdruck kann nicht in Bool konvertiert werden");
                }
            }
            var valueType = GetReturnType(parameter);
            return new ExpressionFunctionX(Name, valueType, Method, parameter);
        }

        /// <summary>
        /// Chooses the more general branch type: if one branch type is assignable from the other,
        /// it becomes the result type. For object and string the result is object. Unrelated types
        /// throw; int and double also throw, because neither type is assignable from the other.
        /// </summary>
        public static Type GetReturnType(IExpression[] parameter)
        {
            Type valueType;
            if (parameter[1].ValueType.IsAssignableFrom(parameter[2].ValueType))
            {
                valueType = parameter[1].ValueType;
            }
            else if (parameter[2].ValueType.IsAssignableFrom(parameter[1].ValueType))
            {
                valueType = parameter[2].ValueType;
            }
            else
            {
                throw new Exception("Die beiden Ausdrücke nach der Bedingung müssen dem selben Typ entsprechen");
            }
            return valueType;
        }
    }
}
