/*
 * Represents an if/else statement in the expression tree: a condition term plus optional true and
 * false branches, either of which may be null. Execute evaluates the term, converts it to bool
 * where needed and runs only the chosen branch. ToString lays the statement out with the keyword,
 * the term in parentheses and the branches indented by three spaces. Optimize removes the
 * statement when the term is constant; otherwise it rebuilds it from optimized children.
 * SubExpressions and SetSubExpression address the term, true branch and false branch as indices 0,
 * 1 and 2.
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
    public class ExpressionIf : IExpression
    {
        #region consts

        /// <summary>
        /// 
        /// </summary>
        public const string WordIf = "if";
        
        /// <summary>
        /// 
        /// </summary>
        public const string WordElse = "else";
        
        #endregion

        #region fields

        /// <summary>
        /// The condition. Execute, IsConstant, ToString and Optimize dereference it without a
        /// check, so it must be set.
        /// </summary>
        private IExpression m_term;
        /// <summary>
        /// Branches. Null means the branch is absent, which Execute turns into a null result and
        /// Optimize into ExpressionNull when the term is constant.
        /// </summary>
        private IExpression m_expressionTrue;
        private IExpression m_expressionFalse;

        #endregion

        #region IExpression Members

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            object value = m_term.Execute(expressionExecuter);
            // An error recorded on the executer while the term is evaluated stops the statement
            // before any branch runs.
            if (expressionExecuter.Exception != null)
                return null;

            bool term_value = false;
            // A bool is used directly. Any other value goes through ImplicitConverter, and a
            // failed conversion is recorded on the executer rather than thrown.
            if (value is bool)
                term_value = (bool)value;
            else
            {
                Exception exc;
                if (false == ImplicitConverter.TryConvert<bool>(value, out term_value, out exc))
                {
                    expressionExecuter.Exception = new Exception
                        (string.Format("Der Ausdruck {0} kann nicht in einen boolschen Wert umgewandelt werden",
                        m_term.ToString()));
                    return null;
                }
            }

            if (term_value)
            {
                if (m_expressionTrue != null)
                    return m_expressionTrue.Execute(expressionExecuter);
            }
            else
            {
                if (m_expressionFalse != null)
                    return m_expressionFalse.Execute(expressionExecuter);
            }

            // Reached when the chosen branch is absent, for example a false term with no else
            // branch.
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        public Type ValueType
        {
            get 
            {
                // The statement reports void regardless of its branch types.
                return typeof(void);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsConstant
        {
            get 
            {
                // The statement is constant only if the term and every present branch are
                // constant. An absent branch counts as constant.
                if (!m_term.IsConstant)
                    return false;

                if (m_expressionTrue != null)
                {
                    if (!m_expressionTrue.IsConstant)
                        return false;
                }
                if (m_expressionFalse != null)
                {
                    if (!m_expressionFalse.IsConstant)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public string ToString(ParserSettings settings)
        {
            StringBuilder sb = new StringBuilder();
            // The keyword is written in translated form, followed by the term in parentheses and a
            // line break.
            sb.Append(settings.TranslateTo(
                settings.TranslateTo(WordIf, string.Empty),
                string.Empty));
            sb.Append('(');
            sb.Append(m_term.ToString(settings));
            sb.Append(')');
            sb.Append('\n');
            // A block branch is written as it is. Any other branch has each of its lines indented
            // by three spaces, so "a\nb" becomes "   a\n   b".
            if (m_expressionTrue is ExpressionBlock)
            {
                sb.Append(m_expressionTrue.ToString(settings));
            }
            else if (m_expressionTrue != null)
            {
                bool firsted = true;
                string[] splits = m_expressionTrue.ToString(settings).Split(new char[] { '\n' });
                foreach(var x in splits)
                {
                    if (firsted)
                        firsted = false;
                    else
                        sb.Append('\n');

                    sb.Append("   ");
                    sb.Append(x);
                }
            }

            if (m_expressionFalse != null)
            {
                sb.Append('\n');
                sb.Append(
                    settings.TranslateTo(
                    settings.TranslateTo(WordElse, string.Empty),
                    string.Empty));
                // A false branch that is not itself an if starts on a new line after the else
                // keyword.
                if (!(m_expressionFalse is ExpressionIf))
                {
                    sb.Append('\n');
                    if (m_expressionFalse is ExpressionBlock)
                    {
                        sb.Append(m_expressionFalse.ToString(settings));
                    }
                    else if (m_expressionFalse != null)
                    {
                        bool firsted = true;
                        string[] splits = m_expressionFalse.ToString(settings).Split(new char[] { '\n' });
                        foreach (var x in splits)
                        {
                            if (firsted)
                                firsted = false;
                            else
                                sb.Append('\n');
                            sb.Append("   ");
                            sb.Append(x);
                        }
                    }
                }
                else
                {
                    // For an else-if chain no line break follows the keyword, so the nested if
                    // starts on the else line as "else   if(...)", and its remaining lines are
                    // indented.
                    bool firsted = true;
                    string[] splits = m_expressionFalse.ToString(settings).Split(new char[] { '\n' });
                    foreach (var x in splits)
                    {
                        if (firsted)
                            firsted = false;
                        else
                            sb.Append('\n');
                        sb.Append("   ");
                        sb.Append(x);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses default ParserSettings.
            return ToString(new ParserSettings());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // With a constant term the statement collapses to the optimized chosen branch, or to
            // ExpressionNull when that branch is absent.
            if(m_term.IsConstant)
            {
                try
                {
                    // The cast requires a bool result. Any exception here, such as from a non-bool
                    // term value, is caught, and the statement is rebuilt below as if the term
                    // were not constant.
                    if ((bool)m_term.Execute(expressionExecuter))
                    {
                        if (m_expressionTrue != null)
                            return m_expressionTrue.Optimize(expressionExecuter);

                        return new ExpressionNull();
                    }
                    else
                    {
                        if (m_expressionFalse != null)
                            return m_expressionFalse.Optimize(expressionExecuter);
                        
                        return new ExpressionNull();
                    }
                }
                catch
                {
                }
            }

            // Absent branches stay null in the rebuilt statement.
            return new ExpressionIf(
                m_term.Optimize(expressionExecuter),
                m_expressionTrue != null ? m_expressionTrue.Optimize(expressionExecuter) : m_expressionTrue,
                m_expressionFalse != null ? m_expressionFalse.Optimize(expressionExecuter) : m_expressionFalse);
        }

        /// <summary>
        /// 
        /// </summary>
        public IExpression[] SubExpressions
        {
            get 
            {
                // Always three entries. Absent branches appear as null entries.
                return new IExpression[3]
                {
                    m_term,
                    m_expressionTrue,
                    m_expressionFalse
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
            // Indices 0 to 2 follow the same order as SubExpressions.
            if (index == 0)
                m_term = expression;
            else if (index == 1)
                m_expressionTrue = expression;
            else if (index == 2)
                m_expressionFalse = expression;
            else
                throw new Exception("Ungültiger Index");
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public IExpression Clone(IExpressionCloneService service)
        {
            if(service == null)
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            // Term and present branches are cloned through the service, so the copy shares no
            // subtree. Absent branches stay null.
            return new ExpressionIf(
                m_term.Clone(service),
                m_expressionTrue != null ? m_expressionTrue.Clone(service) : m_expressionTrue,
                m_expressionFalse != null ? m_expressionFalse.Clone(service) : m_expressionFalse);
        }

        #endregion

        #region ctor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="term"></param>
        /// <param name="expressionTrue"></param>
        /// <param name="expressionFalse"></param>
        public ExpressionIf(IExpression term, IExpression expressionTrue, IExpression expressionFalse)
        {
            m_term = term;
            m_expressionTrue = expressionTrue;
            m_expressionFalse = expressionFalse;
        }

        #endregion
    }
}
