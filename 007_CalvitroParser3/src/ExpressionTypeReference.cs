using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// eine Typreferenz um statische Eigenschaften und Methoden anzusprechen
    /// </summary>
    [Serializable]
    public class ExpressionTypeReference : IExpression
    {
        /// <summary>
        /// Type is stored directly, so serializing this node depends on the runtime's own support
        /// for serializing Type.
        /// </summary>
        private Type m_type;
        /// <summary>
        /// führt den Ausdruck aus
        /// </summary>
        /// <returns>Ergebnis</returns>
        public Object Execute(IExpressionExecuter expressionExecuter)
        {
            // A type name has no value of its own; it is valid only as the base of a static member
            // access.
            expressionExecuter.Exception = new Exception(String.Format("{0} ist ein Typ, wird aber wie eine Variable verwendet", m_type.Name));
            return null;
        }

        /// <summary>
        /// ermittelt den Typ des Rückgabewertes
        /// </summary>
        /// <returns>Typ</returns>
        public Type ValueType
        {
            get { return m_type; }
        }

        /// <summary>
        /// frägt ab, ob der Ausdruck konstant ist
        /// </summary>
        public Boolean IsConstant
        {
            // Counting as constant lets calls and properties on a type reference be folded during
            // Optimize.
            get { return true; }
        }

        /// <summary>
        /// ermittelt die Unterausdrücke
        /// </summary>
        public IExpression[] SubExpressions
        {
            get { return new IExpression[0]; }
        }

        /// <summary>
        /// setzt einen Unterausdruck
        /// </summary>
        /// <param name="index">Index des Unterausdrucks</param>
        /// <param name="expression">Ausdruck, der gesetzt werden soll</param>
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            throw new Exception("Kein Ausdruck zuweisbar");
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
            return new ExpressionTypeReference(m_type);
        }

        /// <summary>
        /// erzeugt eine lesbare Repräsentation des Ausdrucks
        /// </summary>
        /// <returns>lesbare Repräsentation</returns>
        public String ToString(ParserSettings settings)
        {
            return m_type.Name;
        }

        override public String ToString()
        {
            return m_type.Name;
        }

        /// <summary>
        /// optimiert diesen Ausdruck
        /// </summary>
        /// <param name="expressionExecuter">ExpressionExecuter, den der Ausdruck falls nötig verwenden kann</param>
        /// <returns>optimierter Ausdruck</returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // There is nothing to simplify in a type reference, so the same instance is returned
            // unchanged.
            return this;
        }

        /// <summary>
        /// erstellt eine neue Instanz der Klasse
        /// </summary>
        /// <param name="type">Typ</param>
        public ExpressionTypeReference(Type type)
        {
            m_type = type;
        }
    }
}
