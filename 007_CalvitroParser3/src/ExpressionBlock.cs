/*
 * Holds a sequence of expressions written between the block characters and runs them through
 * ExpressionMulti.ExecuteExpressions, whose result it returns. Its declared value type is void. It
 * counts as constant only when every child is constant, which means an empty block is constant.
 * Optimize and cloning both build a new block from transformed children and leave this block
 * unchanged. For text output, every line of every child is indented by three spaces.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Blockexpression in { }
    /// </summary>
    [Serializable]
    public class ExpressionBlock : IExpression
    {
        /// <summary>
        /// A private copy of the sequence passed to the constructor. Only SetSubExpression changes
        /// it afterwards.
        /// </summary>
        private List<IExpression> m_expressions;

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            return ExpressionMulti.ExecuteExpressions(m_expressions, expressionExecuter);
        }

        public Type ValueType
        {
            get { return typeof(void); }
        }

        public bool IsConstant
        {
            get
            {
                // For an empty list the loop does not run and the result is true.
                foreach (IExpression expression in m_expressions)
                {
                    if (!expression.IsConstant)
                        return false;
                }
                return true;
            }
        }


        public string ToString(ParserSettings settings)
        {
            if (m_expressions.Count == 0)
            {
                // An empty block prints the open character directly followed by the close
                // character, with no newline.
                return string.Format("{0}{1}", settings.BlockOpenChar, settings.BlockCloseChar);
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(settings.BlockOpenChar);
            sb.Append('\n');
            foreach (var expression in m_expressions)
            {
                // Splitting on '\n' indents each line of a multi-line child separately, so nested
                // blocks indent further at each level. For example, a child printing "a\nb"
                // becomes "   a\n   b\n".
                foreach (var line in expression.ToString(settings).Split('\n'))
                {
                    sb.Append("   ");
                    sb.Append(line);
                    sb.Append('\n');
                }
            }
            sb.Append(settings.BlockCloseChar);
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToString(new ParserSettings());
        }

        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // Builds a new list rather than replacing children in place, so the original tree
            // remains usable after optimizing.
            List<IExpression> expressions = new List<IExpression>(m_expressions.Count);
            foreach (var expression in m_expressions)
            {
                expressions.Add(expression.Optimize(expressionExecuter));
            }

            return new ExpressionBlock(expressions);
        }

        public IExpression[] SubExpressions
        {
            // Returns a copy, so changes to the array do not reach the block.
            get { return m_expressions.ToArray(); }
        }

        public void SetSubExpression(int index, IExpression expression)
        {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the List
            // indexer.
            m_expressions[index] = expression;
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
            var expressions = new List<IExpression>(m_expressions.Count);
            foreach (var expression in m_expressions)
            {
                // Each child goes through the same service, so a child that is shared maps to one
                // clone.
                expressions.Add(expression.Clone(service));
            }
            return new ExpressionBlock(expressions);
        }

        public ExpressionBlock(IEnumerable<IExpression> expressions)
        {
            m_expressions = new List<IExpression>(expressions);
        }
    }
}
