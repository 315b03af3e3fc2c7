/*
 * Turns a method with the MethodDelegate shape into an expression node and calls it through
 * reflection with the executer and the parameter expressions. The MethodInfo and Type fields are
 * not serialized. The method name, the type name and the target are kept so that CacheMethodInfo
 * can look the method up again after deserialization. Because ValueType is void, IsConstant
 * returns false and Optimize only optimizes the parameters into a new node. Cloning and optimizing
 * both resolve the method first and build a fresh node from it.
 */
using System;
using System.Reflection;
using System.Text;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ExpressionMethodX : IExpression
    {
        /// <summary>
        /// The method receives the unevaluated parameter expressions together with the executer and
        /// evaluates them itself.
        /// </summary>
        public delegate void MethodDelegate(IExpressionExecuter expressionExecuter, params IExpression[] parameter);

        [NonSerialized]
        private MethodInfo m_methodInfo;
        /// <summary>
        /// Kept as a string so the method can be found again after deserialization resets
        /// m_methodInfo.
        /// </summary>
        private string m_methodName;
        [NonSerialized]
        private Type m_baseType;
        private string m_baseTypeName;
        /// <summary>
        /// Null for a static method. CacheMethodInfo uses this to choose between static and
        /// instance lookup.
        /// </summary>
        private object m_target;
        private IExpression[] m_parameters;
        private string m_name;

        public string Name
        {
            get { return m_name; }
        }

        public IExpression[] Parameters
        {
            get { return m_parameters; }
        }

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            CacheMethodInfo();
            // Resolves the method on first use, then passes the executer and the parameter array
            // as two arguments. A void method yields null, and reflection wraps exceptions from
            // the method in TargetInvocationException.
            return
                m_methodInfo.Invoke(
                    m_target, new object[]
                    {
                        expressionExecuter,
                        m_parameters
                    });
        }

        public Type ValueType
        {
            get { return typeof(void); }
        }

        /// <summary>
        /// A call bound to an instance target is never constant, because the target's state may
        /// change. A static call is constant only when all of its parameters are.
        /// A call without a result value runs for its effects and is never constant.
        /// </summary>
        public bool IsConstant
        {
            get
            {
                if (ValueType == typeof(void))
                    return false;
                if (m_target != null)
                    return false;
                foreach (var parameter in m_parameters)
                {
                    if (!parameter.IsConstant)
                        return false;
                }
                return true;
            }
        }

        public IExpression[] SubExpressions
        {
            // Returns the live array, so writes into it change this node.
            get { return m_parameters; }
        }

        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            m_parameters[index] = expression;
        }

        /// <summary>
        /// Klont den Ausdruck mit Hilfe des Cloneservices.
        /// Achtung. Ein Ausdruck sollte nur ein mal im Formelbaum verwendet werde. Ansonsten kommt es beim späteren Optimieren oder
        /// Referenzieren zum Abstürzen
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            IExpression[] parameter = new IExpression[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
            {
                parameter[i] = m_parameters[i].Clone(service);
            }
            // Makes sure the MethodInfo is resolved, for instance after deserialization, because
            // the private constructor reads methodInfo.Name.
            CacheMethodInfo();
            return new ExpressionMethodX(m_name, m_methodInfo, m_target, parameter);
        }

        public string ToString(ParserSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (var parameter in m_parameters)
            {
                if (!first)
                {
                    // Uses the configured separator and the translated name. ToString() instead
                    // uses "; " and the raw name, so parameters a and b of f print as "f(a; b)".
                    sb.Append(settings.ParameterSeperator);
                    sb.Append(" ");
                }
                else
                {
                    first = false;
                }
                sb.Append(parameter.ToString(settings));
            }
            return string.Format("{0}({1})", settings.TranslateTo(m_name), sb.ToString());
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (var parameter in m_parameters)
            {
                if (!first)
                {
                    sb.Append("; ");
                }
                else
                {
                    first = false;
                }
                sb.Append(parameter);
            }
            return string.Format("{0}({1})", m_name, sb.ToString());
        }

        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // The node is folded to a fixed ExpressionValue only when IsConstant holds. Otherwise
            // the parameters are optimized into a new node and this node stays unchanged.
            if (IsConstant)
                return new ExpressionValue(Execute(expressionExecuter), ValueType);

            IExpression[] parameter = new IExpression[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
            {
                parameter[i] = m_parameters[i].Optimize(expressionExecuter);
            }
            CacheMethodInfo();
            return new ExpressionMethodX(m_name, m_methodInfo, m_target, parameter);
        }

        private void CacheMethodInfo()
        {
            if (m_methodInfo != null)
                return;
            // A null type means the node was deserialized, so the type is resolved from its stored
            // assembly-qualified name. Otherwise the stored name is refreshed from the type.
            if (m_baseType == null)
            {
                m_baseType = SerialisationHelper.GetType(m_baseTypeName);
            }
            else
            {
                m_baseTypeName = m_baseType.AssemblyQualifiedName;
            }
            // Looks up static methods when there is no target and instance methods otherwise, at
            // any visibility. Overloads sharing the name make GetMethod throw
            // AmbiguousMatchException.
            BindingFlags flags = (m_target == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public |
                                 BindingFlags.NonPublic;
            m_methodInfo = m_baseType.GetMethod(m_methodName, flags);
        }

        public ExpressionMethodX(string name, MethodDelegate methodDelegate, IExpression[] parameters)
        {
            m_name = name;
            m_methodInfo = methodDelegate.Method;
            m_methodName = m_methodInfo.Name;
            m_baseType = m_methodInfo.DeclaringType;
            m_baseTypeName = m_baseType.AssemblyQualifiedName;
            // For a static method the delegate's Target is null, so IsConstant and CacheMethodInfo
            // treat the node as static.
            m_target = methodDelegate.Target;
            m_parameters = parameters;
        }

        private ExpressionMethodX(string name, MethodInfo methodInfo, object target, IExpression[] parameters)
        {
            m_name = name;
            m_methodInfo = methodInfo;
            m_methodName = methodInfo.Name;
            m_baseType = methodInfo.DeclaringType;
            m_baseTypeName = m_baseType.AssemblyQualifiedName;
            m_target = target;
            m_parameters = parameters;
        }
    }
}
