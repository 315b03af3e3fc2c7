/*
 * Represents a variable that stores a value only in memory: its value field is not serialized. A
 * deserialized instance, or one made by Clone, therefore starts with a null value. Its type is
 * kept both as a Type and as an assembly-qualified name that is resolved again after
 * deserialization. SetValue stores the value and Execute returns it unchanged. It never counts as
 * constant, so Optimize leaves it in place.
 */
using System;
using System.Runtime.Serialization;

namespace Calvitro.Parser3
{
    /// <summary>
    /// stellt eine Variable dar, die zwar verwendet aber noch nicht initialisiert werden kann
    /// </summary>
    [Serializable]
    internal class VariableInit : IVariable, IDeserializationCallback
    {
        /// <summary>
        /// Not serialized and not copied by CreateClone; a fresh instance always reads null until
        /// SetValue runs.
        /// </summary>
        [NonSerialized]
        private Object m_value;
        [NonSerialized]
        private Type m_valueType;
        /// <summary>
        /// Persisted in place of the Type so the declared type survives serialization.
        /// </summary>
        private string m_valueTypeName;
        private String m_name;
        /// <summary>
        /// ermittelt den Namen der Variablen
        /// </summary>
        public String Name
        {
            get { return m_name; }
        }

        Object IExpression.Execute(IExpressionExecuter expressionExecuter)
        {
            return m_value;
        }

        Type IExpression.ValueType
        {
            get { return GetValueType(); }
        }

        /// <summary>
        /// The type is resolved in this order: the declared Type, the Type loaded from the stored
        /// name, the runtime type of the current value, then Object. For example, with no declared
        /// type a value of 5 gives Int32, and a null value gives Object.
        /// </summary>
        private Type GetValueType()
        {
            if (m_valueType == null)
            {
                if (!String.IsNullOrEmpty(m_valueTypeName))
                {
                    m_valueType = SerialisationHelper.GetType(m_valueTypeName);
                }
            }
            else m_valueTypeName = m_valueType.AssemblyQualifiedName;
            if (m_valueType != null) return m_valueType;

            if (m_value == null) return typeof(Object);
            else return m_value.GetType();
        }

        Boolean IExpression.IsConstant
        {
            get { return false; }
        }

        IExpression[] IExpression.SubExpressions
        {
            get { return new IExpression[0]; }
        }

        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            throw new Exception("Kein Ausdruck zuweisbar");
        }

        IExpression IExpression.Clone(IExpressionCloneService service)
        {
            return Clone(service);
        }

        /// <summary>
        /// erzeugt eine eigenständige Kopie des Ausdrucks
        /// </summary>
        /// <returns>Ausdruck</returns>
        public IVariable Clone(IExpressionCloneService service)
        {
            if (service == null) throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            // The service may return another object; anything that is not an IVariable is rejected
            // with an exception.
            IVariable pVariable = service.Clone(this, CreateClone) as IVariable;
            if (pVariable == null) throw new Exception("Der Cloneservice hat keine Variable erstellt");
            return pVariable;
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            // Only the name and the resolved type are copied; the value is not.
            return new VariableInit(m_name, GetValueType());
        }

        String IExpression.ToString(ParserSettings settings)
        {
            return m_name;
        }

        IExpression IExpression.Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

        void IVariable.SetValue(Object value, IExpressionExecuter expressionExecuter)
        {
            // The value is not checked against the declared type, and the executer is not used.
            m_value = value;
        }

        /// <summary>
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary>
        /// <param name="name">Name der Variablen</param>
        /// <param name="valueType">Typ der Variablen oder die Standardauflösungsklasse</param>
        public VariableInit(String name ,Type valueType)
        {
            m_name = name;
            m_value = null;
            // Rejects the type of a Type object, e.g. typeof(int).GetType() passed in place of
            // typeof(int).
            if (valueType != null && valueType.Name == "RuntimeType") throw new ArgumentException("ungültiger Typ");
            m_valueType = valueType;
            if (m_valueType != null) m_valueTypeName = m_valueType.AssemblyQualifiedName;
        }

        /// <summary>
        /// gibt den Namen der Variable zurück
        /// </summary>
        /// <returns>Name der Variable</returns>
        public override string ToString()
        {
            return m_name; 
        }

        public void OnDeserialization(object sender)
        {
            // The type is taken from the value only when no type name was stored.
            if (string.IsNullOrEmpty(m_valueTypeName) && m_value != null)
            {
                m_valueType = m_value.GetType();
                m_valueTypeName = m_valueType.AssemblyQualifiedName;
            }
        }
    }
}
