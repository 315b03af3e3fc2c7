/*
 * Implements typeof(...). It accepts exactly one argument, which must be a type reference
 * expression. At run time it returns that expression's ValueType as a System.Type, without
 * executing the expression.
 */
using System;

namespace Calvitro.Parser3
{
    public class Function_TypeOf : IParserFunction
    {

        public string Name
        {
            get { return "typeof"; }
        }


        static object Method(IExpressionExecuter expressionExecuter, params IExpression[] parameter)
        {
            return parameter[0].ValueType;
        }

        public IExpression GetFunctionExpression(params IExpression[] parameter)
        {
            if (parameter == null || parameter.Length != 1)
                return null;
            if(!(parameter[0] is ExpressionTypeReference))
            {
                throw new Exception("Es wird eine Typbezeichnung erwartet");
            }
            // The declared result type is System.Type, matching what Method returns.
            return new ExpressionFunctionX(Name, typeof(Type), Method, parameter);
        }
    }
}
