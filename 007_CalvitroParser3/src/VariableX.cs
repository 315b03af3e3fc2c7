/*
 * Represents a variable that keeps its value across serialization and cloning. The declared type
 * is stored both as a Type that is not serialized and as an assembly-qualified name, and it is
 * resolved lazily. When neither is set, ValueType follows the runtime type of the current value.
 * Execute returns the stored value, SetValue replaces it, and the variable never counts as
 * constant, so Optimize returns it unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace Calvitro.Parser3
{
    /// <summary>
    /// stellt eine Variable dar
    /// </summary>
    [Serializable]
    internal class VariableX : IVariable, IDeserializationCallback
    {
        /// <summary>
        /// Serialized with the variable, unlike m_valueType, so a deserialized variable keeps its
        /// value.
        /// </summary>
        private Object m_value;
        [NonSerialized]
        private Type m_valueType;
        /// <summary>
        /// Survives serialization; GetValueType turns it back into a Type when the Type field is
        /// null.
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
        /// type a value of "abc" gives String, and null gives Object.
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

            // Without a declared type, ValueType can change with each SetValue.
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
            // The copy gets the same value reference, not a copy of the value object, and the
            // resolved type becomes fixed for the copy.
            return new VariableX(m_name, m_value, GetValueType());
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
        public VariableX(String name)
        {
            // With no type given, ValueType follows the value until a type is fixed.
            m_name = name;
        }

        /// <summary>
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary>
        /// <param name="name">Name der Variablen</param>
        /// <param name="valueType">Typ der Variablen oder die Standardauflösungsklasse</param>
        public VariableX(String name, Type valueType)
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
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary> 
        /// <param name="name">Name der Variablen</param>
        /// <param name="value">Wert der Variablen</param>
        /// <param name="valueType">Typ der Variablen oder die Standardauflösungsklasse</param>
        public VariableX(String name, Object value, Type valueType)
        {
            m_name = name;
            m_value = value;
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

        /// <summary>
        /// Runs after the whole object graph has been deserialized. A variable stored without a
        /// type name takes the runtime type of its deserialized value, which fixes it: a variable
        /// holding "abc" becomes String-typed, even if SetValue later stores a number.
        /// </summary>
        public void OnDeserialization(object sender)
        {
            if (string.IsNullOrEmpty(m_valueTypeName) && m_value != null)
            {
                m_valueType = m_value.GetType();
                m_valueTypeName = m_valueType.AssemblyQualifiedName;
            }
        }
    }
}
