/*
 * A serializable call node for a function supplied as a FunctionDelegate. It keeps the delegate's
 * MethodInfo, declaring type and target, the return type and the argument expressions. It invokes
 * the method by reflection, passing the executer and the unevaluated arguments so the function
 * evaluates them itself. The Type and MethodInfo fields are NonSerialized, so their
 * assembly-qualified names and the method name are stored too. CacheMethodInfo rebuilds the
 * reflection objects lazily before Execute, ValueType, cloning and Optimize use them.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ExpressionFunctionX : IExpression
    {
        /// <summary>
        /// The function receives argument expressions, not values, and decides itself which to
        /// evaluate and when.
        /// </summary>
        public delegate object FunctionDelegate(IExpressionExecuter expressionExecuter, params IExpression[] parameter);

        [NonSerialized]
        private MethodInfo m_methodInfo;
        private string m_methodName;
        [NonSerialized]
        private Type m_baseType;
        private string m_baseTypeName;

        /// <summary>
        /// Null for static methods. It picks static or instance binding in CacheMethodInfo and,
        /// when set, makes the node non-constant.
        /// </summary>
        private object m_target;
        private IExpression[] m_parameters;

        [NonSerialized]
        private Type m_returnType;

        private String m_returnTypeName;

        private string m_name;

        public ExpressionFunctionX(string name, Type returnType, FunctionDelegate functionDelegate, IExpression[] parameters)
        {
            m_name = name;
            m_returnType = returnType;
            // returnType must not be null here, or reading AssemblyQualifiedName throws.
            m_returnTypeName = m_returnType.AssemblyQualifiedName;

            m_methodInfo = functionDelegate.Method;
            m_methodName = m_methodInfo.Name;

            m_baseType = m_methodInfo.DeclaringType;
            m_baseTypeName = m_baseType.AssemblyQualifiedName;

            m_target = functionDelegate.Target;

            m_parameters = parameters;
        }
        /// <summary>
        /// Used by cloning and Optimize to reuse an already resolved MethodInfo and target without
        /// a delegate.
        /// </summary>
        private ExpressionFunctionX(string name, Type returnType, MethodInfo methodInfo, object target, IExpression[] parameters)
        {
            m_name = name;
            m_returnType = returnType;
            m_returnTypeName = m_returnType.AssemblyQualifiedName;

            m_methodInfo = methodInfo;
            m_methodName = methodInfo.Name;

            m_baseType = methodInfo.DeclaringType;
            m_baseTypeName = m_baseType.AssemblyQualifiedName;

            m_target = target;

            m_parameters = parameters;
        }

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            CacheMethodInfo();

            // Matches the FunctionDelegate signature: the argument array is passed as the params
            // array itself, not spread into separate values.
            object[] param = new object[2] { expressionExecuter, m_parameters };
            return m_methodInfo.Invoke(m_target, param);
        }


        public Type ValueType
        {
            get
            {
                CacheMethodInfo();
                return m_returnType;
            }
        }

        public bool IsConstant
        {
            get
            {
                // A function bound to an instance is never treated as constant, even with constant
                // arguments. A static function with no arguments is constant and is folded by
                // Optimize.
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
            get { return m_parameters; }
        }
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            // No bounds check; an index outside the argument array throws
            // IndexOutOfRangeException.
            m_parameters[index] = expression;
        }

        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            }
            return service.Clone(this, CreateClone);
        }
        private IExpression CreateClone(IExpressionCloneService service)
        {
            
            IExpression[] parameters = new IExpression[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
            {
                // Arguments are cloned through the service, while the target reference and the
                // resolved MethodInfo are passed to the new node unchanged.
                parameters[i] = m_parameters[i].Clone(service);
            }
            CacheMethodInfo();
            return new ExpressionFunctionX(m_name, m_returnType, m_methodInfo, m_target, parameters);
        }
        public string ToString(ParserSettings settings)
        {
            var sb = new StringBuilder();
            bool bFirst = true;
            foreach (var expression in m_parameters)
            {
                if (!bFirst)
                {
                    // The settings form uses the configured separator plus a space and the
                    // translated name, while the plain ToString uses "; " and the raw name.
                    sb.Append(settings.ParameterSeperator);
                    sb.Append(" ");
                }
                else
                {
                    bFirst = false;
                }
                sb.Append(expression.ToString(settings));                    
            }
            return string.Format("{0}({1})",
                settings.TranslateTo(m_name, ""),
                sb.ToString());
        }
        public override string ToString()
        {
            var sb = new StringBuilder();
            bool bFirst = true;
            foreach (var expression in m_parameters)
            {
                if (!bFirst)
                {
                    sb.Append("; ");
                }
                else
                {
                    bFirst = false;
                }
                sb.Append(expression.ToString());
            }
            return string.Format("{0}({1})",
                m_name,
                sb.ToString());
        }
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            if (IsConstant)
            {
                // A constant call is executed once now and replaced by its result, typed with the
                // return type.
                return new ExpressionValue(Execute(expressionExecuter), ValueType);
            }
            IExpression[] parameters = new IExpression[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
            {
                parameters[i] = m_parameters[i].Optimize(expressionExecuter);
            }
            CacheMethodInfo();
            return new ExpressionFunctionX(m_name, m_returnType, m_methodInfo, m_target, parameters);
        }
        private void CacheMethodInfo()
        {
            if (m_methodInfo == null)
            {
                // After deserialization m_baseType is null and is resolved from its stored name;
                // otherwise the stored name is refreshed from the live type.
                if (m_baseType == null)
                {
                    m_baseType = SerialisationHelper.GetType(m_baseTypeName);
                }
                else
                {
                    m_baseTypeName = m_baseType.AssemblyQualifiedName;
                }
                // Static or instance lookup follows whether a target is stored, and non-public
                // methods are included.
                var flags = (m_target == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.Public | BindingFlags.NonPublic;
                m_methodInfo = m_baseType.GetMethod(m_methodName, flags);
            }
            if (m_returnType == null)
            {
                if (!string.IsNullOrEmpty(m_returnTypeName))
                {
                    m_returnType = SerialisationHelper.GetType(m_returnTypeName);
                }
                // Fallbacks for when no return type name was stored or it could not be resolved:
                // IIF derives its type from its arguments, and typeof always yields Type.
                if (m_returnType == null)
                {
                    if (m_name == "IIF")
                    {
                        m_returnType = Function_IIF.GetReturnType(m_parameters);
                    }
                    if (m_name == "typeof")
                    {
                        m_returnType = typeof(Type);
                    }
                }
            }
            // Fills in the name once a type is known, so a later serialization keeps it.
            if (string.IsNullOrEmpty(m_returnTypeName))
            {
                m_returnTypeName = m_returnType.AssemblyQualifiedName;
            }
        }
    }
}
