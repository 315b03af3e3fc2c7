using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Eine Konstante. Kann einem Funktionsausdruck für eine Parameter übergeben werden.
    /// </summary>
    /// <typeparam name="T">Der Typ der Konstante</typeparam>
    [Serializable]
    public class Constant<T> : IConstant<T>, IExpression
    {
        private T m_value;
        private string m_name;
        private ConstantMode m_constantMode;

        /// <summary>
        /// Konstantenmode der Konstante
        /// </summary>
        public ConstantMode ConstantMode
        {
            get { return m_constantMode; }
            set { m_constantMode = value; }
        }

        /// <summary>
        /// Der Name der Konstante
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Der Wert der Konstante
        /// </summary>
        public T Value
        {
            get { return m_value; }
        }

        object IExpression.Execute(IExpressionExecuter expressionExecuter)
        {
            return m_value;
        }

        Type IExpression.ValueType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Decides whether the optimiser may treat the value as fixed. IfValueType counts only
        /// value types as constant, because a referenced object could still change. NonConstant,
        /// the default mode, never does.
        /// </summary>
        bool IExpression.IsConstant
        {
            get
            {
                switch (m_constantMode)
                {
                    case ConstantMode.Constant:
                        return true;
                    case ConstantMode.IfValueType:
                        return typeof(T).IsValueType;
                    default:
                        break;
                }
                return false;
            }
        }

        IExpression[] IExpression.SubExpressions
        {
            get { return new IExpression[0]; }
        }

        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            throw new Exception("Kein Ausdruck zuweisbar");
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

        /// <summary>
        /// The clone copies the value itself, so for a reference type T both constants share the
        /// same object.
        /// </summary>
        private IExpression CreateClone(IExpressionCloneService service)
        {
            return Clone();
        }

        /// <summary>
        /// Setzt einen neuen Wert der Konstanten
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(T value)
        {
            m_value = value;
        }

        string IExpression.ToString(ParserSettings settings)
        {
            return m_name;
        }

        public override string ToString()
        {
            return m_name;
        }

        IExpression IExpression.Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

        /// <summary>
        /// Erstelle eine neue Konstante
        /// </summary>
        /// <param name="name">Der Name der Konstante</param>
        /// <param name="value">Der Wert der Konstante</param>
        public Constant(string name, T value) : this(name, value, ConstantMode.NonConstant)
        {
        }

        /// <summary>
        /// Erstelle eine neue Konstante
        /// </summary>
        /// <param name="name">Der Name der Konstante</param>
        /// <param name="value">Der Wert der Konstante</param>
        /// <param name="constantMode">Der Modus als der Typ von dritten Parameter des ExpressionCreator ausgewertet werden soll</param>
        public Constant(string name, T value, ConstantMode constantMode)
        {
            m_name = name;
            m_value = value;
            m_constantMode = constantMode;
        }

        public Constant<T> Clone()
        {
            return new Constant<T>(m_name, m_value, m_constantMode);
        }

        IConstant IConstant.Clone()
        {
            return Clone();
        }
    }

    /// <summary>
    /// Eine Konstante. Kann einem Funktionsausdruck für eine Parameter übergeben werden.
    /// </summary>
    [Serializable]
    public class Constant : IConstant, IExpression
    {
        private object m_value;
        private string m_name;

        /// <summary>
        /// Der Name der Konstante
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Der Wert der Konstante
        /// </summary>
        public object Value
        {
            get { return m_value; }
        }
        
                object IExpression.Execute(IExpressionExecuter expressionExecuter)
        {
            return m_value;
        }

        Type IExpression.ValueType
        {
            // The runtime type of the value is used, which is why the constructor rejects null.
            get { return m_value.GetType(); }
        }

        bool IExpression.IsConstant
        {
            // A value-type payload counts as constant. Reference payloads never do.
            get { return m_value.GetType().IsValueType; }
        }

        IExpression[] IExpression.SubExpressions
        {
            get { return new IExpression[0]; }
        }

        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            throw new Exception("Kein Ausdruck zuweisbar");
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
            return Clone();
        }

        string IExpression.ToString(ParserSettings settings)
        {
            return m_name;
        }

        public override string ToString()
        {
            return m_name;
        }

        IExpression IExpression.Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

        /// <summary>
        /// Erstelle eine neue Konstante
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public Constant(string name, object value)
        {
            if (value == null)
                throw new Exception("Es ist keine Konstante mit dem Wert NULL möglich");
            
            m_name = name;
            m_value = value;
        }

        public Constant Clone()
        {
            return new Constant(m_name, m_value);
        }

        IConstant IConstant.Clone()
        {
            return Clone();
        }
    }
}
