using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// stellt eine Variable mit festem Typ dar
    /// </summary>
    [Serializable]
    public class Variable<T> : IVariable
    {
        private T m_value;
        private String m_name;

        /// <summary>
        /// ermittelt den Namen der Variablen
        /// </summary>
        public String Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Wert der Variablen
        /// </summary>
        public T Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        Object IExpression.Execute(IExpressionExecuter expressionExecuter)
        {
            return m_value;
        }

        Type IExpression.ValueType
        {
            get { return typeof(T); }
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
        public IVariable Clone(IExpressionCloneService service)
        {
            if (service == null) throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            IVariable pVariable = service.Clone(this, CreateClone) as IVariable;
            if (pVariable == null) throw new Exception("Der Cloneservice hat keine Variable erstellt");
            return pVariable;
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            return new Variable<T>(m_name, m_value);
        }

        String IExpression.ToString(ParserSettings settings)
        {
            return m_name;
        }

        IExpression IExpression.Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

        /// <summary>
        /// The value is converted implicitly to T; a value that does not convert is refused through
        /// the executer.
        /// </summary>
        void IVariable.SetValue(Object value, IExpressionExecuter expressionExecuter)
        {
            T result;
            Exception exception;
            if (ImplicitConverter.TryConvert<T>(value, out result, out exception))
                m_value = result;
            else
                expressionExecuter.Exception = exception;
        }

        /// <summary>
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary>
        /// <param name="name">Name der Variablen</param>
        public Variable(String name)
        {
            m_name = name;
        }

        /// <summary>
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary>
        /// <param name="name">Name der Variablen</param>
        /// <param name="value">Wert der Variablen, muss vom Typ T sein</param>
        public Variable(String name, Object value)
        {
            m_name = name;
            m_value = (T)value;
        }

        /// <summary>
        /// gibt den Namen der Variable zurück
        /// </summary>
        public override string ToString()
        {
            return m_name;
        }
    }
}
