/*
 * Applies a unary operator to a single operand. The operator receives the unevaluated operand and
 * the executer and computes both the value and the value type. The node is constant exactly when
 * its operand is, and Optimize then replaces it with the computed value. Cloning copies the
 * operand and shares the operator instance.
 */
using System;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ExpressionOperatorUnary : IExpression
    {
        private IOperatorUnary m_operator;
        private IExpression m_expression;

        public ExpressionOperatorUnary(IOperatorUnary op, IExpression expression)
        {
            m_operator = op;
            m_expression = expression;
        }

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            // The operator evaluates the operand itself.
            return m_operator.Execute(m_expression, expressionExecuter);
        }


        public Type ValueType
        {
            get { return m_operator.GetValueType(m_expression); }
        }

        public bool IsConstant
        {
            get { return m_expression.IsConstant; }
        }
        public IExpression[] SubExpressions
        {
            get { return new[] { this.m_expression}; }
        }
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            // The only sub-expression is at index 0; any other index throws.
            if (index != 0)
                throw new ArgumentException("Ungültiger Index");
            m_expression = expression;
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
            // The operator instance is shared between original and clone, and only the operand is
            // cloned.
            return new ExpressionOperatorUnary(m_operator, m_expression.Clone(service));
        }
        public override string ToString()
        {
            // The operator is written directly before the operand, with no space or parentheses.
            return string.Format("{0}{1}",
                m_operator.ToString(),
                m_expression.ToString());
        }
        public string ToString(ParserSettings settings)
        {
            return string.Format("{0}{1}",
                m_operator.ToString(settings),
                m_expression.ToString(settings));
        }
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            if (m_expression.IsConstant)
            {
                // The folded value is typed with the operand's ValueType rather than through the
                // operator's GetValueType.
                return new ExpressionValue(m_operator.Execute(m_expression, expressionExecuter), m_expression.ValueType);
                
            }
            // A non-constant operand is optimized and wrapped in a new node with the same
            // operator.
            return new ExpressionOperatorUnary(m_operator, m_expression.Optimize(expressionExecuter));
        }
    }
}
