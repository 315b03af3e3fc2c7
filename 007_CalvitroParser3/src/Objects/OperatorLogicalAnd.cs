using System;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Implements "&amp;&amp;" for the evaluator: a logical AND of bool operands. The right operand is
    /// evaluated only when the left one is true.
    /// </summary>
    [Serializable]
    public class OperatorLogicalAnd : IOperatorBinary
    {
        /// <summary>
        /// Below "|" (4), above the assignments (0).
        /// </summary>
        public UInt16 Priority
        {
            get { return 3; }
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

            if (expressionExecuter.Exception != null)
                return null;

            if (!(leftValue is Boolean))
            {
                expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "&&", left.ValueType?.Name, right.ValueType?.Name));
                return null;
            }

            if (!(Boolean)leftValue)
                return false;

            var rightValue = right.Execute(expressionExecuter);

            if (expressionExecuter.Exception != null)
                return null;

            if (!(rightValue is Boolean))
            {
                expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", "&&", left.ValueType?.Name, right.ValueType?.Name));
                return null;
            }

            return (Boolean)rightValue;
        }

        public string Name
        {
            get { return "&&"; }
        }
    }
}
