/*
 * Exposes a method of a target object as a parser function, optionally under a display name that
 * differs from the method name. GetFunctionExpression looks up a public method on the target's
 * run-time type whose parameter types match the arguments' ValueTypes. It wraps a match in an
 * ExpressionFunction and returns null if no method matches.
 */
using System;
using System.Reflection;

namespace Calvitro.Parser3
{
    public class ParserFunctionInstance : IParserFunction
    {
        object m_target;
        string m_name;
        string m_methodName;

        public object Target
        {
            get { return m_target; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string MethodName
        {
            get { return m_methodName; }
        }

        public ParserFunctionInstance(object target, string name)
        {
            m_name = m_methodName = name;
            m_target = target;
        }

        public ParserFunctionInstance(object target, string methodName, string name)
        {
            m_name = name;
            m_methodName = methodName;
            m_target = target;
        }

        public IExpression GetFunctionExpression(params IExpression[] parameter)
        {
            // The arguments' ValueTypes form the signature for overload lookup; two double
            // arguments look for a method taking (double, double).
            var types = new Type[parameter.Length];
            for (int i = 0; i < parameter.Length; i++)
            {
                types[i] = parameter[i].ValueType;
            }
            // The lookup uses the target's run-time type, so a method declared only on a derived
            // class is still found.
            var functionMethodeInfo = m_target.GetType().GetMethod(m_methodName, types);
            if (functionMethodeInfo != null)
            {
                return new ExpressionFunction(m_name, functionMethodeInfo, parameter);
            }
            return null;
        }
    }
}
