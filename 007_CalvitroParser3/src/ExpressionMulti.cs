/*
 * Holds a sequence of expressions evaluated in order, such as the statements of a formula. The
 * result is the value of the last expression with a non-void type, or the value carried by an
 * ExpressionReturn.Value, which stops the sequence early. ExecuteExpressions walks nested
 * ExpressionMulti lists directly, so a return inside a nested block also stops every enclosing
 * block. Execute unwraps the returned Value only at the outermost call. Printing joins the
 * statements with newlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ExpressionMulti : IExpression
    {
        private readonly List<IExpression> m_expressions;

        public void Add(IExpression expression)
        {
            m_expressions.Add(expression);
        }

        public object Execute(IExpressionExecuter expressionExecuter)
        {
            object ret = ExecuteExpressions(m_expressions, expressionExecuter);
            // Only the outermost Execute unwraps a return value into its Result.
            if (ret is ExpressionReturn.Value)
            {
                ret = (ret as ExpressionReturn.Value).Result;
            }
            return ret;
        }


        public Type ValueType
        {
            get {
                // The type is that of the last statement; an empty sequence has none.
                if (m_expressions.Count > 0)
                {
                    return m_expressions[m_expressions.Count - 1].ValueType;
                }
                return null;
            }
        }

        public bool IsConstant
        {
            get {
                foreach (var expression in m_expressions)
                {
                    if (!expression.IsConstant)
                        return false;

                }
                return true; 
            }
        }
        public IExpression[] SubExpressions
        {
            get {
                return m_expressions.ToArray();
            }
        }
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            // Index follows statement order.
            m_expressions[index] = expression;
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
            IExpression[] expressions = new IExpression[m_expressions.Count];
            for (int i = 0; i < m_expressions.Count; i++)
            {
                expressions[i] = m_expressions[i].Clone(service);
            }
            return new ExpressionMulti(expressions);
            
        }
        /// <summary>
        /// Converts the expression string
        /// </summary>
        /// <returns></returns>
        public string ToString(ParserSettings settings)
        {
            var sb = new StringBuilder();
            foreach (var operatorBlock in m_expressions)
            {
                // A newline goes only between statements, never before the first.
                if (sb.Length > 0)
                {
                    sb.Append('\n');
                }
                sb.Append(operatorBlock.ToString(settings));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Converts the expression string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToString(new ParserSettings());
        }
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            // Each statement is optimized on its own; the sequence itself is never folded into one
            // value.
            var expression = new ExpressionMulti();
            foreach (var operatorBlock in m_expressions)
            {
                expression.Add(operatorBlock.Optimize(expressionExecuter));
            }
            return expression;
        }

        public ExpressionMulti()
        {
            m_expressions = new List<IExpression>();
        }
        public ExpressionMulti(IEnumerable<IExpression> expressions)
        {
            m_expressions = new List<IExpression>(expressions);
        }
        /// <summary>
        /// Return Einzelergebnis oder das Ergebnis der Funktion Return
        /// </summary>
        /// <param name="expressions"></param>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public static object ExecuteExpressions(IEnumerable<IExpression> expressions, IExpressionExecuter expressionExecuter)
        {
            object ret = null;
            foreach (var expression in expressions)
            {
                // Nested blocks are walked through their list, not through Execute, so their
                // return value stays wrapped and reaches this loop. Example: [a, [return 5, b], c]
                // yields Value(5) from the inner block, the outer loop stops there, and Execute
                // returns 5.
                var value = expression is ExpressionMulti
                    ? ExecuteExpressions(((ExpressionMulti)expression).m_expressions, expressionExecuter)
                    : expression.Execute(expressionExecuter);
                // An error set by any statement ends the sequence at once with null.
                if (expressionExecuter.Exception != null)
                    return null;
                if (value is ExpressionReturn.Value)
                {
                    ret = value;
                    break;
                }
                // Statements of void or unknown type do not replace the result. Example: a
                // statement yielding 3 followed by a void call still gives 3.
                if (expression.ValueType != null && expression.ValueType != typeof(void))
                    ret = value;
            }
            return ret;

        }
    }
}
