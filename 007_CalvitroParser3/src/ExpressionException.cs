/*
 * Represents a throw expression. On execution it evaluates the message child and stores a new
 * Exception in the executer instead of throwing, then returns null. Other nodes detect the failure
 * by checking expressionExecuter.Exception, as ConstantBySubexpression does. The node is never
 * constant, Optimize returns it unchanged, and cloning copies the message through the service,
 * keeping null as null.
 */
using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Exceptionausdruck
    /// </summary>
    [Serializable]
    public class ExpressionException : IExpression
    {
        private IExpression m_message;

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            // If the message does not evaluate to a string, the `as` cast yields null and the
            // exception gets the framework's default message. An exception already stored in the
            // executer is overwritten.
            expressionExecuter.Exception = new Exception(m_message.Execute(expressionExecuter) as string);
            return null;
        }

        public Type ValueType
        {
            get { return null; }
        }
        
        public bool IsConstant
        {
            get { return false; }
        }

        public string ToString(ParserSettings settings)
        {
            // Argument {2} is the string character placed on both sides of the message's default
            // ToString. For example, a message printing Fehler with '"' as StringChar gives: throw
            // "Fehler".
            return string.Format("{0} {2}{1}{2}", settings.TranslateTo("throw"), m_message, settings.StringChar);
        }

        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

        public IExpression[] SubExpressions
        {
            // Returns null rather than an empty array, so the message is not exposed as a child.
            get { return null; }
        }

        public void SetSubExpression(int index, IExpression expression)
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
            return new ExpressionException(m_message == null ? null : m_message.Clone(service));
        }

        public override string ToString()
        {
            return ToString(new ParserSettings());
        }

        public ExpressionException(IExpression message)
        {
            m_message = message;
        }
    }
}
