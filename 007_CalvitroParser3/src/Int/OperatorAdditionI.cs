using System;

namespace Calvitro.Parser3.Int
{
    /// <summary>
    /// Operator_Addition
    /// </summary>
    [Serializable]
    class OperatorAdditionI : IOperatorBinary
    {
        #region IOperatorBinary Members


        /// <summary>
        /// Priorität
        /// </summary>
        public ushort Priority
        {
            // Integer addition shares priority 10 with subtraction.
            get { return 10; }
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
        /// Ermittelt den Rückgabetyp des Ausdruckes
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Type ValueType(IExpression left, IExpression right)
        {
            // The integer operator set always yields int, whatever the operand expressions report.
            return typeof(int);
        }

        static public object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // Evaluation, conversion to int and error handling are left to DoBinaryOperator. The
            // sum wraps on overflow unless compiled checked, e.g. int.MaxValue + 1 gives
            // int.MinValue.
            return OperatorFloatHelper.DoBinaryOperator<int>(left, right, expressionExecuter, (l, r) => { return l + r; });
        }

        /// <summary>
        /// Name des Operators
        /// </summary>
        public string Name
        {
            get { return "+"; }
        }
        #endregion
    }
}
