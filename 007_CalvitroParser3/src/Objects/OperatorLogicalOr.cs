/*
 * Evaluates a short-circuit logical OR for the expression evaluator: Execute hands off to the
 * static Do, which runs the left expression first. Do stops with null when the executer already
 * holds an exception or the left value is not a bool, and it returns true at once when the left
 * value is true. Only otherwise is the right expression run, and its bool value becomes the
 * result. Type errors are stored in the executer's Exception rather than thrown, so callers must
 * check that property.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Implements "||" for the evaluator: a logical OR of bool operands. The right operand is
    /// evaluated only when the left one is false.
    /// </summary>
    [Serializable]
    public class OperatorLogicalOr : IOperatorBinary
    {
        /// <summary>
        /// Below "&&" (3), above the assignments (0).
        /// </summary>
        public UInt16 Priority
        {
            get { return 2; }
        }

        public bool IsAssignOperator
        {
            get { return false; }
        }

        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            return Do(left, right, expressionExecuter);
        }

        public Type GetValueType(IExpression left, IExpression right)
        {
            return ValueType(left, right);
        }

        public static Type ValueType(IExpression left, IExpression right)
        {
            return typeof(bool);
        }

        /// <summary>
        /// A non-bool operand is reported through expressionExecuter.Exception with a null return.
        /// </summary>
        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            var leftValue = left.Execute(expressionExecuter);

            // An exception raised while running the left expression ends evaluation here before
            // any type check, so that error is not overwritten.
            if (expressionExecuter.Exception != null)
                return null;

            if (!(leftValue is Boolean))
            {
                // The message uses the static value types of both operands, although the right one
                // has not been run.
                expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "||", left.ValueType?.Name, right.ValueType?.Name));
                return null;
            }

            // Short circuit: in "true || x" the expression x is never executed, so its side
            // effects and errors do not happen.
            if ((Boolean)leftValue)
                return true;

            var rightValue = right.Execute(expressionExecuter);

            if (expressionExecuter.Exception != null)
                return null;

            if (!(rightValue is Boolean))
            {
                expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "||", left.ValueType?.Name, right.ValueType?.Name));
                return null;
            }

            // With a false left value the right value decides alone: false || true gives true.
            return (Boolean)rightValue;
        }

        public string Name
        {
            get { return "||"; }
        }
    }
}
