/*
 * Presents a named value that is computed by a single child expression and converted to T on each
 * execution. Errors are not thrown. They are written to the executer's Exception, and default(T)
 * is returned. The child can be replaced through the Expression property or through
 * SetSubExpression with index 0. Cloning copies the child through the same clone service, so child
 * nodes that are shared stay shared in the clone.
 */
using System;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ConstantBySubexpression<T> : IConstant<T>
    {
        /// <summary>
        /// The only child. Execute, SubExpressions and CreateClone all read it without a null
        /// check.
        /// </summary>
        private IExpression m_expression;
        private string m_name;

        public IExpression Expression
        {
            get { return m_expression; }
            set { m_expression = value; }
        }

        object IExpression.Execute(IExpressionExecuter expressionExecuter)
        {
            object result = m_expression.Execute(expressionExecuter);
            // An exception recorded by the child, or one already present before this call, skips
            // the conversion. In that case the method returns default(T), for example 0 when T is
            // int.
            if (expressionExecuter.Exception == null)
            {
                T typedResult;
                Exception exc;
                // A failed conversion is reported through the executer instead of being thrown, so
                // callers must check expressionExecuter.Exception after executing.
                if (!ImplicitConverter.TryConvert(result, out typedResult, out exc))
                {
                    expressionExecuter.Exception = exc;
                    return default(T);
                }
                return typedResult;
            }
            return default(T);
        }

        Type IExpression.ValueType
        {
            get { return typeof(T); }
        }

        bool IExpression.IsConstant
        {
            // Reports false despite the name, so the result is recomputed on every execution.
            get { return false; }
        }

        /// <summary>
        /// Der Name der Konstante
        /// </summary>
        public string Name
        {
            get { return m_name; }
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

        IExpression[] IExpression.SubExpressions
        {
            // Returns a new one-element array on each call, so writing into it does not replace
            // the child. Use SetSubExpression(0, …) for that.
            get { return new IExpression[] {m_expression}; }
        }

        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            if (index == 0)
            {
                m_expression = expression;
            }
            else
            {
                throw new ArgumentException("Ungültiger Index");
            }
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
            // The child is cloned through the same service, so a node that appears twice under
            // this expression maps to one clone.
            return new ConstantBySubexpression<T>(m_name, m_expression.Clone(service));
        }

        /// <summary>
        /// Erstelle ein neue berechnete Konstante
        /// </summary>
        /// <param name="name">Der Name der Konstante</param>
        /// <param name="expression">Der Ausdruck der die Konstante berechnet</param>
        public ConstantBySubexpression(string name, IExpression expression)
        {
            m_name = name;
            m_expression = expression;
        }

        IConstant IConstant.Clone()
        {
            // Uses a fresh service, so this clone shares no nodes with clones made elsewhere.
            return Clone(new ExpressionCloneService()) as ConstantBySubexpression<T>;
        }
    }
}
