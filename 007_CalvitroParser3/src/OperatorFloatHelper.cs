/*
 * Shared helpers for binary operators. TryGetValues evaluates the left operand and then the right,
 * converts each to T with ImplicitConverter, stops at the first failure and stores it in the
 * executer. DoBinaryOperator applies the operation only when both values are obtained and
 * otherwise returns default(T), which is 0 for float. The right operand is never evaluated if the
 * left one fails.
 */
using System;

namespace Calvitro.Parser3
{
    static class OperatorFloatHelper
    {
        public static bool TryGetValues<T>(IExpression left, IExpression right, IExpressionExecuter expressionExecuter, out T leftValueF, out T rightValueF)
        {
            // Both outputs are set first so that every early return leaves them defined.
            rightValueF = leftValueF = default(T);
            object leftValue = left.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return false;
            Exception exception;
            if(!ImplicitConverter.TryConvert<T>(leftValue, out leftValueF, out exception))
            {
                expressionExecuter.Exception = exception;
                return false;
            }
            object rightValue = right.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null)
                return false;
            if (!ImplicitConverter.TryConvert<T>(rightValue, out rightValueF, out exception))
            {
                expressionExecuter.Exception = exception;
                return false;
            }
            return true;
        }

        public static T DoBinaryOperator<T>(IExpression left, IExpression right, IExpressionExecuter expressionExecuter, Func<T, T, T> operation)
        {
            T leftValue, rightValue;
            if (TryGetValues(left, right, expressionExecuter, out leftValue, out rightValue))
            {
                return operation(leftValue, rightValue);
            }
            return default(T);
        }

    }
}
