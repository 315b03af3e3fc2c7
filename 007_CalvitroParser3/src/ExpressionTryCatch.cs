/*
 * Represents a try/catch statement made of two expressions. Execute runs the try expression and,
 * if it throws, runs the catch expression with the same executer and returns that result instead.
 * ToString writes the translated try keyword, the try expression, the catch keyword and the catch
 * expression on separate lines, indenting non-block parts. Optimize, Clone and SetSubExpression
 * handle both children, with try at index 0 and catch at index 1.
 */
using System;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class ExpressionTryCatch : IExpression
    {
        #region fields

        /// <summary>
        /// Both children are dereferenced without a check in IsConstant, ToString and Optimize, so
        /// both must be set.
        /// </summary>
        private IExpression m_tryExpression;
        private IExpression m_catchExpression;

        #endregion

        #region consts

        /// <summary>
        /// 
        /// </summary>
        public const string WordTry = "try";
        
        /// <summary>
        /// 
        /// </summary>
        public const string WordCatch = "catch";
        
        #endregion

        #region IExpression Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            // Only exceptions thrown out of Execute switch to the catch expression. Errors that
            // the try expression only records on the executer's Exception property pass through
            // unchanged.
            try
            {
                return m_tryExpression.Execute(expressionExecuter);
            }
            catch
            {
                // An exception thrown by the catch expression itself propagates to the caller.
                return m_catchExpression.Execute(expressionExecuter);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public Type ValueType
        {
            get 
            {
                // The statement reports void regardless of its children's types.
                return typeof(void);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsConstant
        {
            // Constant only when both children are constant.
            get { return m_tryExpression.IsConstant && m_catchExpression.IsConstant; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string ToString(ParserSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(settings.TranslateTo(WordTry, string.Empty));
            sb.Append('\n');
            // The three-space indent is prepended once, so it applies to the first line of the
            // child's text.
            if (!(m_tryExpression is ExpressionBlock))
            {
                sb.Append("   ");
            }
            sb.Append(m_tryExpression.ToString(settings));
            sb.Append('\n');
            sb.Append(settings.TranslateTo(WordCatch, string.Empty));
            sb.Append('\n');
            if (!(m_catchExpression is ExpressionBlock))
            {
                sb.Append("   ");
            }
            sb.Append(m_catchExpression.ToString(settings));

            return sb.ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // Both children are optimized and the statement is always rebuilt, even when both are
            // constant.
            return new ExpressionTryCatch(m_tryExpression.Optimize(expressionExecuter), m_catchExpression.Optimize(expressionExecuter));
        }

        /// <summary>
        /// 
        /// </summary>
        public IExpression[] SubExpressions
        {
            get 
            {
                // Fixed order: try first, then catch.
                return new IExpression[2]{m_tryExpression, m_catchExpression};
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="index"></param>
        /// <param name="expression"></param>
        public void SetSubExpression(int index, IExpression expression)
        {
            if (index == 0)
                m_tryExpression = expression;
            else if (index == 1)
                m_catchExpression = expression;
            else
                throw new ArgumentException("Ungültiger Index");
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
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            // Both children are cloned through the service, so the copy shares no subtree.
            return new ExpressionTryCatch(
                m_tryExpression.Clone(service),
                m_catchExpression.Clone(service));
        }

        #endregion

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tryExpression"></param>
        /// <param name="catchExpression"></param>
        public ExpressionTryCatch(IExpression tryExpression, IExpression catchExpression)
        {
            m_tryExpression = tryExpression;
            m_catchExpression = catchExpression;
        }

        #endregion
    }
}
