/*
 * Represents a call to a reflected method and evaluates it as an expression node. It keeps a
 * MethodInfo and its declaring Type only in memory, and it always keeps the method name and the
 * assembly-qualified type name as strings so that a serialized or copied node can look the method
 * up again. Execute evaluates the argument expressions left to right, then resolves and invokes
 * the method on m_target, which is null for static calls. Optimize and CreateClone build new nodes
 * through the private name-based constructor, so each copy resolves its MethodInfo again on first
 * use.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Calvitro.Parser3
{
    /// <summary>
    /// ein Funktionsaufruf
    /// </summary>
    [Serializable]
    public class ExpressionFunction : IExpression
    {
        /// <summary>
        /// Not serialized; CacheMethodInfo rebuilds it from m_methodName, m_baseTypeName and the
        /// argument value types.
        /// </summary>
        [NonSerialized]
        private MethodInfo m_methodInfo;
        private String m_methodName;
        [NonSerialized]
        private Type m_baseType;
        private String m_baseTypeName;
        /// <summary>
        /// Null for static calls; Optimize and CreateClone pass it to the copy as the same
        /// reference.
        /// </summary>
        private Object m_target;
        /// <summary>
        /// SubExpressions returns this array itself, so a caller writing into it changes this node.
        /// </summary>
        private IExpression[] m_parameters;
        private String m_name;

        /// <summary>
        /// führt den Ausdruck aus
        /// </summary>
        /// <returns>Ergebnis</returns>
        public Object Execute(IExpressionExecuter expressionExecuter)
        {
            Object[] parameterValues = new object[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
            {
                // Argument errors are not thrown; they are recorded on the executer and checked
                // after each argument.
                parameterValues[i] = m_parameters[i].Execute(expressionExecuter);
                // Stops at the first failing argument, so the remaining arguments are not
                // evaluated and the method is not invoked.
                if (expressionExecuter.Exception != null) return null;
            }
            // Resolution runs after the arguments, so on a deserialized node the argument
            // ValueTypes pick the overload.
            CacheMethodInfo();
            return m_methodInfo.Invoke(m_target, parameterValues);
        }

        /// <summary>
        /// ermittelt den Typ des Rückgabewertes
        /// </summary>
        /// <returns>Typ</returns>
        public Type ValueType
        {
            get
            {
                CacheMethodInfo();
                return m_methodInfo.ReturnType;
            }
        }

        /// <summary>
        /// frägt ab, ob der Ausdruck konstant ist
        /// </summary>
        public Boolean IsConstant
        {
            get
            {
                // A call on an instance never counts as constant. A static call counts as constant
                // only when every argument does, so a static call with no arguments is constant
                // and Optimize folds it.
                if (m_target != null) return false;
                foreach (IExpression pExpression in m_parameters)
                    if (!pExpression.IsConstant) return false;
                return true;
            }
        }

        /// <summary>
        /// ermittelt die Unterausdrücke
        /// </summary>
        public IExpression[] SubExpressions
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// setzt einen Unterausdruck
        /// </summary>
        /// <param name="index">Index des Unterausdrucks</param>
        /// <param name="expression">Ausdruck, der gesetzt werden soll</param>
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            // There is no range check, so an index outside m_parameters throws from the array
            // access.
            m_parameters[index] = expression;
            return;
        }

        /// <summary>
        /// erzeugt eine eigenständige Kopie des Ausdrucks
        /// </summary>
        /// <returns>Ausdruck</returns>
        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null) throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            // The service receives CreateClone as a callback and passes itself back, so the
            // argument clones go through the same service.
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            IExpression[] subExpressions = new IExpression[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
                subExpressions[i] = m_parameters[i].Clone(service);
            // The private constructor takes only names, so the type name is filled in from the
            // Type before it is copied.
            if (String.IsNullOrEmpty(m_baseTypeName) && m_baseType != null) m_baseTypeName = m_baseType.AssemblyQualifiedName;
            // The copy starts without a MethodInfo and resolves it lazily; the target object is
            // handed over, not cloned.
            return new ExpressionFunction(m_name, m_methodName, m_baseTypeName, m_target, subExpressions);
        }

        IExpression IExpression.Clone(IExpressionCloneService service)
        {
            return this.Clone(service);
        }

        /// <summary>
        /// erzeugt eine lesbare Repräsentation des Ausdrucks
        /// </summary>
        /// <returns>lesbare Repräsentation</returns>
        public String ToString(ParserSettings settings)
        {
            StringBuilder builder = new StringBuilder();
            Boolean first = true;
            foreach (IExpression pExpression in m_parameters)
            {
                // A separator plus a space goes before every argument except the first, e.g. with
                // separator ',' the result is "f(a, b)".
                if (!first)
                {
                    builder.Append(settings.ParameterSeperator);
                    builder.Append(" ");
                }
                else first = false;
                builder.Append(pExpression.ToString(settings));
            }
            return String.Format("{0}({1})", settings.TranslateTo(m_name, ""), builder.ToString());
        }

        override public String ToString()
        {
            return this.ToString(new ParserSettings());
        }

        /// <summary>
        /// optimiert diesen Ausdruck
        /// </summary>
        /// <param name="expressionExecuter">ExpressionExecuter, den der Ausdruck falls nötig verwenden kann</param>
        /// <returns>optimierter Ausdruck</returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // A constant call runs once here and is replaced by its result, typed with the
            // method's return type.
            if (this.IsConstant) return new ExpressionValue(this.Execute(expressionExecuter), this.ValueType);

            IExpression[] subExpressions = new IExpression[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
                subExpressions[i] = m_parameters[i].Optimize(expressionExecuter);

            // Same name fill-in as in CreateClone, because the rebuilt node carries only names.
            if (String.IsNullOrEmpty(m_baseTypeName) && m_baseType != null) 
                m_baseTypeName = m_baseType.AssemblyQualifiedName;
            return new ExpressionFunction(m_name, m_methodName, m_baseTypeName, m_target, subExpressions);
        }

        /// <summary>
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary>
        /// <param name="name">Name der Funktion</param>
        /// <param name="methodInfo">Methode</param>
        /// <param name="parameters">Parameter</param>
        public ExpressionFunction(String name, MethodInfo methodInfo, IExpression[] parameters)
        {
            m_name = name;
            m_methodInfo = methodInfo;
            m_methodName = methodInfo.Name;
            m_baseType = methodInfo.DeclaringType;
            m_baseTypeName = m_baseType.AssemblyQualifiedName;
            m_target = null;
            m_parameters = parameters;
        }

        /// <summary>
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary>
        /// <param name="name">Name der Funktion</param>
        /// <param name="methodInfo">Methode</param>
        /// <param name="target">Instanz, auf der die Funktion ausgeführt werden soll</param>
        /// <param name="parameters">Parameter</param>
        public ExpressionFunction(String name, MethodInfo methodInfo, Object target, IExpression[] parameters)
        {
            m_name = name;
            m_methodInfo = methodInfo;
            m_methodName = methodInfo.Name;
            m_baseType = methodInfo.DeclaringType;
            m_baseTypeName = m_baseType.AssemblyQualifiedName;
            m_target = target;
            m_parameters = parameters;
        }

        /// <summary>
        /// Leaves m_methodInfo and m_baseType null; CacheMethodInfo fills them on the first Execute
        /// or ValueType access.
        /// </summary>
        private ExpressionFunction(String name, String methodInfoName, String baseTypeName, Object target, IExpression[] parameters)
        {
            m_name = name;
            m_methodName = methodInfoName;
            m_baseTypeName = baseTypeName;
            m_target = target;
            m_parameters = parameters;
        }

        private void CacheMethodInfo()
        {
            // Nodes built from a MethodInfo skip resolution entirely.
            if (m_methodInfo != null) return;

            Type[] parameterTypes = new Type[m_parameters.Length];
            for (int i = 0; i < m_parameters.Length; i++)
                parameterTypes[i] = m_parameters[i].ValueType;
            // After deserialization or a name-based copy, the Type comes back from its stored
            // name. Otherwise the name is kept in sync with the Type.
            if (m_baseType == null) m_baseType = SerialisationHelper.GetType(m_baseTypeName);
            else m_baseTypeName = m_baseType.AssemblyQualifiedName;
            // Type.GetMethod with a type array looks only at public methods that fit the argument
            // types. Overloads that differ only in return type cannot be told apart here.
            m_methodInfo = m_baseType.GetMethod(m_methodName, parameterTypes);
        }
    }
}
