/*
 * Holds comment text as an expression node that has no effect when executed. Execute gives null,
 * the node has no children and no value type, counts as constant and optimizes to itself. Its only
 * output is the text placed behind the settings' remark marker. The class is marked obsolete in
 * favour of ExpressionRemarkLine.
 */
using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// 
    /// </summary>
    [Serializable]
	[Obsolete("stattdessen ExpressionRemarkLine benutzen")]
    public class ExpressionRemark : IExpression
    {
        #region fields

        /// <summary>
        /// The text without the marker. ToString(settings) adds the marker in front.
        /// </summary>
        private string m_text;

        #endregion

        #region IExpression Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        public Type ValueType
        {
            get 
            {
                // The value type is null here, not void as in ExpressionIf.
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsConstant
        {
            // Constant because executing it has no effect and always yields null.
            get { return true; }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string ToString(ParserSettings settings)
        {
            return settings.RemarkMarker + m_text;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // There is nothing to optimize, so the same instance is returned.
            return this;
        }

        /// <summary>
        /// 
        /// </summary>
        public IExpression[] SubExpressions
        {
            get 
            {
                // No children. SetSubExpression therefore rejects every index.
                return new IExpression[0];
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="index"></param>
        /// <param name="expression"></param>
        public void SetSubExpression(int index, IExpression expression)
        {
            // Throws for any index, because the node holds no subexpression slot.
            throw new Exception("Kein Ausdruck zuweisbar");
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
            // The copy shares only the text string, which is immutable.
            return new ExpressionRemark(m_text);
        }


        #endregion

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses default ParserSettings, so the default remark marker is written.
            return ToString(new ParserSettings());
        }

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="text"></param>
        public ExpressionRemark(string text)
        {
            m_text = text;
        }

        #endregion
    }
}
