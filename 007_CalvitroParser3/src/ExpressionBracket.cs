/*
 * Wraps one inner expression as a parenthesized group in the expression tree. Execution, value
 * type and constness pass straight through to the inner expression, and only the text output adds
 * the surrounding parentheses. Optimize folds a constant inner expression into a single
 * ExpressionValue; otherwise it rebuilds the bracket around the optimized inner expression.
 * Cloning goes through the supplied clone service, which gets CreateClone to build the copy.
 */
using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class ExpressionBracket : IExpression
    {
        /// <summary>
        /// The single child. Index 0 in SubExpressions and SetSubExpression refers to it.
        /// </summary>
        private IExpression m_expressionInside;

        #region IExpression Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object  Execute(IExpressionExecuter expressionExecuter)
        {
            return m_expressionInside.Execute(expressionExecuter);
        }

        /// <summary>
        /// 
        /// </summary>
        public Type ValueType
        {
            get 
            {
                return m_expressionInside.ValueType;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsConstant
        {
            get 
            {
                return m_expressionInside.IsConstant;
            }
        }

        public IExpression[] SubExpressions
        {
            get 
            {
                // A new one-element array is built on each read, so writing into the returned
                // array does not replace the child. Use SetSubExpression for that.
                return new IExpression[]
                {
                    m_expressionInside
                };
            }
        }

        void  IExpression.SetSubExpression(int index, IExpression  expression)
        {
            // Only index 0 exists. Any other index, such as 1, raises ArgumentException.
            if (index != 0)
                throw new ArgumentException("Ungültiger Index");
            m_expressionInside = expression;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            // The service receives this instance and CreateClone, which it uses as the factory for
            // the copy.
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            // The inner expression is cloned through the same service, so the whole subtree is
            // copied rather than shared.
            return new ExpressionBracket(
                m_expressionInside.Clone(service));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string ToString(ParserSettings settings)
        {
            return string.Format("({0})", m_expressionInside.ToString(settings));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("({0})", m_expressionInside.ToString());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            if (m_expressionInside.IsConstant)
            {
                // The inner value is computed once, here, with the given executer and stored with
                // the inner expression's value type. The bracket itself disappears from the
                // optimized tree.
                return new ExpressionValue(m_expressionInside.Execute(expressionExecuter), m_expressionInside.ValueType);
            }

            return new ExpressionBracket(m_expressionInside.Optimize(expressionExecuter));
        }

        #endregion

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionInside"></param>
        public ExpressionBracket(IExpression expressionInside)
        {
            m_expressionInside = expressionInside;
        }

        #endregion

    }
}
