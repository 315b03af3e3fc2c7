using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// ein Ausdruck der eine Variable initialisiert oder den variablen Wert zurückgibt, falls sie nicht initialisiert wird
    /// </summary>
    [Serializable]
    public class ExpressionVariableInit : IExpression
    {
        /// <summary>
        /// das Zeichen, das benutzt wird, um eine Variable zu initialisieren
        /// </summary>
        public const char AssignChar = '=';

        private IVariable m_variable;
        private IExpression m_rightExpression;
        /// <summary>
        /// führt den Ausdruck aus
        /// </summary>
        /// <returns>Ergebnis</returns>
        /// <exception cref="Exception">wenn rightExpression nicht zugewiesen wurde</exception>
        public Object Execute(IExpressionExecuter expressionExecuter)
        {
            // The right side is evaluated before the assignment. Reading the value back through
            // the variable returns whatever the variable keeps after SetValue, not necessarily the
            // raw result.
            Object result = m_rightExpression.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null) return null;
            m_variable.SetValue(result, expressionExecuter);
            if (expressionExecuter.Exception != null) return null;
            return m_variable.Execute(expressionExecuter);
        }

        /// <summary>
        /// ermittelt den Typ des Rückgabewertes
        /// </summary>
        /// <returns>Typ</returns>
        public Type ValueType
        {
            get { return m_variable.ValueType; }
        }

        /// <summary>
        /// frägt ab, ob der Ausdruck konstant ist
        /// </summary>
        public Boolean IsConstant
        {
            // It always reports false, so a parent does not fold this node during Optimize and
            // the assignment runs on every execution.
            get { return false; }
        }

        /// <summary>
        /// ermittelt die Unterausdrücke
        /// </summary>
        IExpression[] IExpression.SubExpressions
        {
            get { return new IExpression[] { m_rightExpression }; }
        }

        /// <summary>
        /// setzt einen Unterausdruck
        /// </summary>
        /// <param name="index">Index des Unterausdrucks</param>
        /// <param name="expression">Ausdruck, der gesetzt werden soll</param>
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            if (index != 0) throw new ArgumentException("Ungültiger Index");

            m_rightExpression = expression;
            return;
        }

        /// <summary>
        /// erzeugt eine eigenständige Kopie des Ausdrucks
        /// </summary>
        /// <returns>Ausdruck</returns>
        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null) throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            return new ExpressionVariableInit(m_variable.Clone(service), m_rightExpression.Clone(service));
        }

        /// <summary>
        /// erzeugt eine lesbare Repräsentation des Ausdrucks
        /// </summary>
        /// <returns>lesbare Repräsentation</returns>
        public String ToString(ParserSettings settings)
        {
            return String.Format("{0} {2} {1}", m_variable.Name, m_rightExpression.ToString(settings), ExpressionVariableInit.AssignChar);
        }

        override public String ToString()
        {
            return String.Format("{0} {2} {1}", m_variable.Name, m_rightExpression, ExpressionVariableInit.AssignChar);
        }

        /// <summary>
        /// optimiert diesen Ausdruck
        /// </summary>
        /// <param name="expressionExecuter">ExpressionExecuter, den der Ausdruck falls nötig verwenden kann</param>
        /// <returns>optimierter Ausdruck</returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            IExpression optimizedRight = m_rightExpression.Optimize(expressionExecuter);

            // The variable itself is not cloned here; the optimized node shares it with the
            // original.
            IVariable v = m_variable;
            IExpression r;
            // A constant right side is replaced by a precomputed value, which keeps its value
            // type.
            if (!optimizedRight.IsConstant) r = optimizedRight;
            else
            {
                IExpression c = new ExpressionValue(optimizedRight.Execute(expressionExecuter), optimizedRight.ValueType);
                r = c;
            }

            return new ExpressionVariableInit(v, r);
        }

        /// <summary>
        /// erstellt eine neue Instanz dieser Klasse 
        /// </summary>
        public ExpressionVariableInit(IVariable variable, IExpression rightExpression)
        {
            m_variable = variable;
            m_rightExpression = rightExpression;
        }
    }
}
