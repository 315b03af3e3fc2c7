/*
 * Wraps an ExpressionFunction so that executing it yields a float, converted by ImplicitConverter,
 * and reports float as its value type. Constness, string forms and the single sub-expression all
 * come from the wrapped call. Cloning goes through the clone service with CreateClone, which
 * clones the wrapped call as well. Optimize folds a constant call into a float ExpressionValue.
 */
using System;

namespace Calvitro.Parser3.Float
{
    /// <summary>
    /// Represents a function which returns a float beening called
    /// </summary>
    [Serializable]
    internal class ExpressionFunctionF : IExpression
    {
        /// <summary>
        /// The wrapped call and the only sub-expression.
        /// </summary>
        private ExpressionFunction m_baseExpression;

        public ExpressionFunctionF(ExpressionFunction baseExpression)
        {
            m_baseExpression = baseExpression;
        }

        #region IExpression Members

        /// <summary>
        /// If the call leaves an exception on the executer, 0.0f is returned without converting. If
        /// the conversion fails, the converter's exception is stored on the executer and conv is
        /// returned as set by TryConvert.
        /// </summary>
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            object result = m_baseExpression.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return 0.0f;

            float conv;
            System.Exception ex;
            if (!ImplicitConverter.TryConvert(result, out conv, out ex))
                expressionExecuter.Exception = ex;
            return conv;
        }

        public Type ValueType
        {
            get { return typeof(float); }
        }

        public bool IsConstant
        {
            get { return m_baseExpression.IsConstant; }
        }

        #endregion

        #region IExpressionItem Members


        public IExpression[] SubExpressions
        {
            get { return new IExpression[] { m_baseExpression }; }
        }

        /// <summary>
        /// Only index 0 exists, and only an ExpressionFunction may replace the wrapped call.
        /// </summary>
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            if (index != 0)
                throw new ArgumentException("Ungültiger Index");
            if (!(expression is ExpressionFunction))
                throw new ArgumentException("Der Ausdruck ist nicht vom Typ ExpressionFunction");

            m_baseExpression = expression as ExpressionFunction;
        }

        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");

            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            return new ExpressionFunctionF(m_baseExpression.Clone(service) as ExpressionFunction);
        }

        public String ToString(ParserSettings settings)
        {
            return m_baseExpression.ToString(settings);
        }

        public override string ToString()
        {
            return m_baseExpression.ToString();
        }

        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // Execute returns a boxed float, so the cast holds. The constant call runs once here
            // and its value replaces this node.
            if (m_baseExpression.IsConstant)
                return new ExpressionValue((float)Execute(expressionExecuter), typeof(float));
            return this;
        }

        #endregion
    }
}
