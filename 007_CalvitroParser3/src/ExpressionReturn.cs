/*
 * Represents a return statement. On execution it evaluates its single child and wraps the result
 * in a nested Value object, so even a null result comes back as a non-null object. Value type and
 * constness pass through from the child. Text output is the translated keyword, a space, and the
 * child's text.
 */
using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
    public class ExpressionReturn : IExpression
    {
        #region consts

        /// <summary>
        /// 
        /// </summary>
        public const string Word = "return";
      
        #endregion

        #region fields

        /// <summary>
        /// The single child, at index 0 in SubExpressions and SetSubExpression.
        /// </summary>
        private IExpression m_expression;

        #endregion

        /// <summary>
        /// 
        /// </summary>
        public class Value
        {
            /// <summary>
            /// The returned value. It is set only by the constructor and exposed read-only through
            /// Result.
            /// </summary>
            private object m_result;

            /// <summary>
            /// 
            /// </summary>
            public object Result
            {
                get { return m_result; }
            }

            /// <summary>
            /// 
            /// </summary>
            /// <param name="result"></param>
            public Value(object result)
            {
                m_result = result;
            }

            /// <summary>
            /// 
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Formatting with "{0}" turns a null result into an empty string instead of
                // throwing.
                return string.Format("{0}", m_result);
            }
        }

        #region IExpression Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            // The result is wrapped even when it is null, so Execute never returns null.
            return new Value(m_expression.Execute( expressionExecuter));
        }

        /// <summary>
        /// 
        /// </summary>
        public Type ValueType
        {
            get 
            {
                // Reports the child's type, not the Value wrapper type that Execute actually
                // returns.
                return m_expression.ValueType;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsConstant
        {
            get
            {
                return m_expression.IsConstant;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string ToString(ParserSettings settings)
        {
            // Produces, for example, "return a" from the keyword and the child's text.
            return string.Format("{0} {1}",
                settings.TranslateTo(Word, string.Empty),
                m_expression.ToString(settings));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToString(new ParserSettings());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // No constant folding happens here; the return wrapper is kept around the optimized
            // child.
            return new ExpressionReturn(m_expression.Optimize(expressionExecuter));
        }

        /// <summary>
        /// 
        /// </summary>
        public IExpression[] SubExpressions
        {
            get 
            {
                // A new one-element array is built on each read, so changing it does not replace
                // the child.
                return new IExpression[]
                {
                    m_expression
                };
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
                m_expression = expression;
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
            // Builds the copy directly, without passing this instance to service.Clone as the
            // other nodes do. Only the child is cloned through the service.
            return new ExpressionReturn(m_expression.Clone(service));
        }

        #endregion

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expression"></param>
        public ExpressionReturn(IExpression expression)
        {
            m_expression = expression;
        }

        #endregion
    }
}
