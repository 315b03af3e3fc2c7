/*
 * Implements < for the parser. Execute evaluates left, then right, and first tries a static
 * op_LessThan declared on either operand's declared type; otherwise NumericComparer orders the
 * values. GetValueType mirrors the lookup and defaults to bool. An error sets the executer's
 * Exception, and null is returned instead of an exception being thrown.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    [Serializable]
    public class OperatorLessThan : IOperatorBinary
    {
        private const string m_methodName = "op_LessThan";

        public UInt16 Priority
        {
            // Same priority as > and >=.
            get { return 8; }
        }

        public bool IsAssignOperator
        {
            get { return false; }
        }

        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            var leftValue = left.Execute(expressionExecuter);

            // A failure in the left operand ends evaluation before the right side is touched.
            if (expressionExecuter.Exception != null)
                return null;

            var rightValue = right.Execute(expressionExecuter);

            if (expressionExecuter.Exception != null)
                return null;

            // A user-defined operator on the left declared type comes first, then one on the
            // right, both invoked statically with the values in left, right order.
            var method = left.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);

            if (method != null)
                return method.Invoke(null, new[] { leftValue, rightValue });

            method = right.ValueType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { left.ValueType, right.ValueType }, null);

            if (method != null)
                return method.Invoke(null, new[] { leftValue, rightValue });

            int compareValue;

            // Only a negative compare result means less. Example: comparing 3 with 7 gives a
            // negative value, so the result is true; equal values give false.
            if (NumericComparer.TryCompareValues(leftValue, rightValue, out compareValue))
                return compareValue < 0;

            // Pairs that neither an operator method nor NumericComparer handles become an error
            // naming the symbol and both declared types.
            expressionExecuter.Exception = new Exception(string.Format("Der Operator {0} kann nicht auf die Typen {1} und {2} angewendet werden", this.Name, left.ValueType.Name, right.ValueType.Name));
            
            return null;
        }

        public Type GetValueType(IExpression left, IExpression right)
        {
            var leftType = left.ValueType;
            var rightType = right.ValueType;

            var method = leftType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { leftType, rightType }, null);

            if (method != null)
                return method.ReturnType;

            method = rightType.GetMethod(m_methodName, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new[] { leftType, rightType }, null);

            if (method != null)
                return method.ReturnType;

            // Bool is the default result type when no operator method is declared on either type.
            return typeof(bool);
        }

        public string Name
        {
            get { return "<"; }
        }
    }
}
