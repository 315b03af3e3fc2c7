/*
 * Represents a call to a .NET method on the value of a base expression, or a static call when the
 * base is an ExpressionTypeReference. GetMethodByName finds the method by name from the arguments'
 * current value types, trying an exact overload first and then a params-array candidate. The
 * result is cached in NonSerialized fields together with the base type and argument types it was
 * found for, so it is looked up again after deserialization or when those types change. Execute
 * evaluates the arguments left to right, packs trailing ones into a params array, then evaluates
 * the instance. Failures are reported through expressionExecuter.Exception instead of being
 * thrown.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ExpressionMethod : IExpression
    {
        private IExpression m_baseExpression;
        [NonSerialized]
        private MethodInfo m_methodInfoCache;
        [NonSerialized]
        private Type m_methodInfoCacheType;
        [NonSerialized]
        private Type[] m_methodInfoCacheParameterTypes;


        private string m_methodName;
        private IExpression[] m_parameters;

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            CacheMethodInfo();
            // An unresolved method is reported by setting the executer's Exception and returning
            // null; callers check Exception rather than the null value.
            if (m_methodInfoCache == null)
            {
                expressionExecuter.Exception = new MissingMethodException(string.Format("Methode {0} konnte nicht gefunden werden", m_methodName));
                return null;
            }
            ParameterInfo[] parameters = m_methodInfoCache.GetParameters();

            bool bParametersArray = false;
            ParameterInfo pim = null;
            if (parameters.Length != 0)
            {
                pim = parameters[parameters.Length - 1];
                bParametersArray = IsParamArrayAttribute(pim);
            }
            object[] methodeParameters = new object[parameters.Length];
            int iPMax = methodeParameters.Length;
            Array pArray = null;
            if (bParametersArray)
            {
                // The params array takes every argument beyond the fixed parameters. Example:
                // Format(string, params object[]) with 3 arguments gives an array of 1+3-2 = 2,
                // and iPMax becomes 1. Argument 0 fills the first slot, and arguments 1 and 2 go
                // to pArray[0] and pArray[1].
                pArray = Array.CreateInstance(pim.ParameterType.GetElementType(), 1 + m_parameters.Length - methodeParameters.Length);
                methodeParameters[methodeParameters.Length - 1] = pArray;
                iPMax--;
            }
            for (int i = 0; i < m_parameters.Length; i++)
            {
                object o = m_parameters[i].Execute(expressionExecuter);
                // Stops at the first argument whose evaluation sets an Exception; the later
                // arguments and the instance are not evaluated.
                if (expressionExecuter.Exception != null)
                    return null;
                if (i < iPMax)
                {
                    methodeParameters[i] = o;
                }
                else
                {
                    pArray.SetValue(o, i - iPMax);
                }
            }        

            // For a type reference the base is not executed and the method is invoked with a null
            // target.
            if (m_baseExpression is ExpressionTypeReference)
            {
                return m_methodInfoCache.Invoke(null, methodeParameters);
            }

            // The instance is evaluated after all arguments; a null instance sets a
            // NullReferenceException on the executer instead of reaching Invoke.
            object instanz = m_baseExpression.Execute(expressionExecuter);
            if (instanz == null)
            {
                expressionExecuter.Exception = new NullReferenceException(string.Format("die Instanz {0} ist null", m_baseExpression.ToString(new ParserSettings())));
            }
            if (expressionExecuter.Exception != null)
                 return null;
            return m_methodInfoCache.Invoke(instanz, methodeParameters);
        }
        private void CacheMethodInfo()
        {
            // Argument types are recomputed on every call, so each cache check reads ValueType
            // from the base and every argument.
            Type[] parameterTypes = new Type[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
            {
                parameterTypes[i] = m_parameters[i].ValueType;
            }
            // The cached method is reused only when it is non-null and the base type and argument
            // types equal those it was last resolved for.
            if (m_methodInfoCache != null && m_methodInfoCacheType == m_baseExpression.ValueType && EqualityHelper.ItemsEquals(m_methodInfoCacheParameterTypes, parameterTypes))
                return;

            m_methodInfoCacheType = m_baseExpression.ValueType;
            m_methodInfoCacheParameterTypes = parameterTypes;
            // The lookup may yield null; that is stored too, and ValueType then reports null.
            m_methodInfoCache = ExpressionMethod.GetMethodByName(m_baseExpression.ValueType, m_methodName, m_baseExpression is ExpressionTypeReference, m_parameters);
        }
        public Type ValueType
        {
            get
            {
                CacheMethodInfo();
                return m_methodInfoCache == null ? null : m_methodInfoCache.ReturnType;
            }
        }

        public bool IsConstant
        {
            get
            {
                // Constant only if the base and every argument are constant.
                if (!m_baseExpression.IsConstant)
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
            get
            {
                // Index 0 is the base and arguments follow from index 1; SetSubExpression uses the
                // same layout.
                IExpression[] expressions = new IExpression[1 + m_parameters.Length];
                expressions[0] = m_baseExpression;
                for (int i = 0; i < m_parameters.Length; i++)
                {
                    expressions[i + 1] = m_parameters[i];
                }
                return expressions;
            }
        }
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            if (index == 0)
                m_baseExpression = expression;
            else
                m_parameters[index - 1] = expression;
        }
        
        public static MethodInfo GetMethodByName(Type type, string methodName, bool staticMethod, IExpression[] parameter)
        {
            Type[] parameterTypes = new Type[parameter.Length];
            for (int i = 0; i < parameter.Length; i++)
            {
                parameterTypes[i] = parameter[i].ValueType;
            }

            MethodInfo methodInfo;

            if (FindMethod(type, methodName, parameter, parameterTypes, out methodInfo))
                return methodInfo;

            // Reached when neither an exact overload nor a params match exists. For instance calls
            // on an interface type, the inherited interfaces are searched as well, and the first
            // one yielding a match wins.
            if (!staticMethod)
            {
                if (type.IsInterface)
                {
                    foreach (var iface in type.GetInterfaces())
                    {
                        
                        if(FindMethod(iface, methodName, parameter, parameterTypes, out methodInfo))
                            return methodInfo;
                    }
                }
            }
            return null;
        }

        private static bool FindMethod(Type type, string methodName, IExpression[] parameterExpressions , Type[] parameterTypes, out MethodInfo methodInfo)
        {
            // Exact overload lookup by the arguments' value types comes first.
            methodInfo = type.GetMethod(methodName, parameterTypes);
            if (methodInfo != null)
            {
                return true;
            }

            // Fallback over the public methods of the type with exactly this name whose last
            // parameter is a params array.
            foreach (var methodeInfo in type.GetMethods())
            {
                if (!string.Equals(methodName, methodeInfo.Name))
                    continue;

                var arrParams = methodeInfo.GetParameters();
                // The params array may receive zero or more items, so a candidate may have at most
                // one parameter more than there are arguments.
                if (arrParams.Length == 0 || arrParams.Length > parameterTypes.Length + 1)
                    continue;

                ParameterInfo pim = arrParams[arrParams.Length - 1];

                if (!IsParamArrayAttribute(pim) || !pim.ParameterType.IsArray)
                    continue;

                bool bMatch = true;
                // Each fixed parameter must accept the corresponding argument's type.
                for (int i = 0; i < arrParams.Length - 1; i++)
                {
                    if (!arrParams[i].ParameterType.IsAssignableFrom(parameterTypes[i]))
                    {
                        bMatch = false;
                        break;
                    }
                }
                if (bMatch)
                {
                    Type arrayItemType = pim.ParameterType.GetElementType();
                    // Every remaining argument must fit the array element type. A null literal is
                    // also allowed when the element type is a reference type. Example: params
                    // string[] with arguments "a" and null matches, because the null comes from an
                    // ExpressionNull.
                    for (int i = arrParams.Length - 1; i < parameterTypes.Length; i++)
                    {

                        if (!arrayItemType.IsAssignableFrom(parameterTypes[i]))
                        {
                            if (!(parameterExpressions[i] is ExpressionNull) || arrayItemType.IsValueType)
                            {
                                bMatch = false;
                                break;
                            }
                        }
                    }
                }
                // The first matching candidate in GetMethods order is taken.
                if (bMatch)
                {
                    methodInfo = methodeInfo;
                    return true;
                }
            }
            return false;
        }

        private static bool IsParamArrayAttribute(System.Reflection.ParameterInfo param)
        {
            // Looks for ParamArrayAttribute, which marks a C# params parameter, including
            // inherited attributes.
            bool hasParamArray = false;

            foreach (object attr in param.GetCustomAttributes(true))
            {
                if (attr is System.ParamArrayAttribute)
                {
                    hasParamArray = true;
                    break;
                }
            }
            return hasParamArray;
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
                parameters[i] = m_parameters[i].Clone(service);
            }
            // Resolves the method first so the clone receives the current MethodInfo.
            CacheMethodInfo();
            return new ExpressionMethod(m_baseExpression.Clone(service), m_methodInfoCache, parameters);
        }

        public string ToString(ParserSettings settings)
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
                sb.Append(expression.ToString(settings));
            }
            // The base and the method name are joined with the configured member separator, while
            // arguments are always joined with "; ".
            return string.Format("{0}{3}{1}({2})"
                , m_baseExpression.ToString(settings)
                , m_methodName
                , sb.ToString(),
                settings.MemberSeperator);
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
            return string.Format("{0}.{1}({2})"
                , m_baseExpression.ToString()
                , m_methodName
                , sb.ToString());
        }
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            CacheMethodInfo();
            if (IsConstant)
            {
                // A constant call is executed once now and replaced by its result, typed with the
                // method's return type.
                return new ExpressionValue(Execute(expressionExecuter), m_methodInfoCache.ReturnType);
            }
            IExpression[] parameters = new IExpression[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
            {
                parameters[i] = m_parameters[i].Optimize(expressionExecuter);
            }
            // Both the base and the arguments are optimized, and the resolved method is carried
            // over.
            return new ExpressionMethod(m_baseExpression.Optimize(expressionExecuter), m_methodInfoCache, parameters);
        }

        public ExpressionMethod(IExpression baseExpression, MethodInfo methodInfo, IExpression[] parameters)
        {
            m_baseExpression = baseExpression;
            // The given method becomes the initial cache, but the cached base and argument types
            // stay null. The first CacheMethodInfo call therefore normally looks the method up
            // again by name.
            m_methodInfoCache = methodInfo;
            m_methodName = methodInfo.Name;
            m_parameters = parameters;

        }
    }
}
