using System;

namespace Calvitro.Parser3.Int
{
    /// <summary>
    /// Operator_Division
    /// </summary>
    [Serializable]
    class OperatorDivisionI : IOperatorBinary
    {
        #region IOperatorBinary Members

        /// <summary>
        /// Priorität
        /// </summary>
        public ushort Priority
        {
            // Priority 11, the same as * and %, so these bind tighter than + and - (10).
            get { return 11; }
        }

        /// <summary>
        /// Assoziativität
        /// </summary>
        public bool IsAssignOperator
        {
            get { return false; }
        }

        /// <summary>
        /// Führt den Operator aus
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            return Do(left, right, expressionExecuter);
        }

        /// <summary>
        /// Ergibt als mögicher Rückgabetyp für den Operator
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public Type GetValueType(IExpression left, IExpression right)
        {
            return ValueType(left, right);
        }

        /// <summary>
        /// Ermittelt den Rückgabetyp des Operators
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Type ValueType(IExpression left, IExpression right)
        {
            // Division of ints always yields int. There is no promotion to a floating type.
            return typeof(int);
        }

        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // C# integer division truncates toward zero: 7 / 2 is 3 and -7 / 2 is -3. A zero
            // divisor makes the lambda throw DivideByZeroException.
            return OperatorFloatHelper.DoBinaryOperator<int>(left, right, expressionExecuter, (l, r) => { return l / r; });
        }

        /// <summary>
        /// Name des Operators
        /// </summary>
        public string Name
        {
            get { return "/"; }
        }

        #endregion
    }
}
