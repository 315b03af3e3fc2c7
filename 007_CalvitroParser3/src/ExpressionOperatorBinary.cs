/*
 * Tree node applying a binary operator to two sub-expressions. Evaluation and the result type are
 * handed to the operator, which receives the operands unevaluated. The node itself handles child
 * replacement, cloning and constant folding.
 */
using System;

namespace Calvitro.Parser3
{
    #region Binärer Operator

    [Serializable]
    public class ExpressionOperatorBinary : IExpression
    {
        private IOperatorBinary m_operator;

        private IExpression m_left;
        private IExpression m_right;

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            return m_operator.Execute(m_left, m_right, expressionExecuter);
        }

        public Type ValueType
        {
            get
            {
                return m_operator.GetValueType(m_left, m_right);
            }
        }

        public bool IsConstant
        {
            // Constant only when both operands are, which lets Optimize fold it.
            get { return m_left.IsConstant && m_right.IsConstant; }
        }

        public IExpression[] SubExpressions
        {
            get { return new IExpression[] { m_left, m_right }; }
        }

        /// <summary>
        /// Index 0 is the left operand and index 1 the right one, matching the order in
        /// SubExpressions; any other index throws.
        /// </summary>
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            if (index == 0)
            {
                m_left = expression;
                return;
            }
            if (index == 1)
            {
                m_right = expression;
                return;
            }
            throw new ArgumentException("Ungültiger Index");
        }


        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            }
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            // Children are cloned through the same service, giving a deep copy.
            return new ExpressionOperatorBinary(m_operator, m_left.Clone(service), m_right.Clone(service));
        }


        public ExpressionOperatorBinary(IOperatorBinary op, IExpression left, IExpression right)
        {
            m_operator = op;
            m_left = left;
            m_right = right;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2}", m_left, m_operator.Name, m_right);
        }
        public string ToString(ParserSettings settings)
        {
            return string.Format("{0} {1} {2}", m_left.ToString(settings), m_operator.Name, m_right.ToString(settings));
        }

        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // When both operands are constant, the node is evaluated now and replaced by an
            // ExpressionValue carrying the operator's value and type.
            if (m_left.IsConstant && m_right.IsConstant)
            {
                return new ExpressionValue(m_operator.Execute(m_left, m_right, expressionExecuter), m_operator.GetValueType(m_left,m_right));
            }

            // The left operand of an assignment operator stays as written, so its target is not
            // rewritten; all other operands are optimized recursively into a new node.
            return new ExpressionOperatorBinary(m_operator, m_operator.IsAssignOperator ? m_left : m_left.Optimize(expressionExecuter), m_right.Optimize(expressionExecuter)) ;
        }
    }

    #endregion
}
