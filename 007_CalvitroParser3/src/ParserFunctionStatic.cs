/*
 * Binds a public method of a given type, chosen by name and argument types, as a parser function
 * whose display name may differ from the method name. ParserFloat and ParserInt use it with
 * typeof(Math).
 */
using System;
using System.Reflection;

namespace Calvitro.Parser3
{
    public class ParserFunctionStatic : IParserFunction
    {
        Type m_basisClassType;
        string m_name;
        string m_methodName;

        public Type BasisClass
        {
            get { return m_basisClassType; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string MethodName
        {
            get { return m_methodName; }
        }

        public ParserFunctionStatic(Type staticClass, string name)
        {
            m_name = m_methodName = name;
            m_basisClassType = staticClass;
        }

        public ParserFunctionStatic(Type staticClass, string methodName, string name)
        {
            m_name = name;
            m_methodName = methodName;
            m_basisClassType = staticClass;
        }

        public IExpression GetFunctionExpression(params IExpression[] parameter)
        {
            // The arguments' ValueTypes form the signature used to pick the overload.
            var types = new Type[parameter.Length];
            for (int i = 0; i < parameter.Length; i++)
            {
                types[i] = parameter[i].ValueType;
            }
            // Returns null when no overload matches the argument types; for example, Max with a
            // single argument finds nothing.
            var functionMethodeInfo = m_basisClassType.GetMethod(m_methodName, types);
            if (functionMethodeInfo != null)
            {
                return new ExpressionFunction(m_name, functionMethodeInfo, parameter);
            }
            return null;
        }

    }
}
