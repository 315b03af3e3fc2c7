using System;

namespace Calvitro.Parser3.Int
{
    /// <summary>
    /// Operator_Subtraktion
    /// </summary>
    [Serializable]
    class OperatorSubtractionI : IOperatorBinary
    {
        #region IOperatorBinary Members

        /// <summary>
        /// Priorität
        /// </summary>
        public ushort Priority
        {
            // Same priority as addition, 10.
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
        /// Ermittelt den Rückgabetyp des Operators
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Type ValueType(IExpression left, IExpression right)
        {
            // Always int, like the other integer operators.
            return typeof(int);
        }

        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // The difference wraps on overflow unless compiled checked, e.g. int.MinValue - 1
            // gives int.MaxValue.
            return OperatorFloatHelper.DoBinaryOperator<int>(left, right, expressionExecuter, (l, r) => { return l - r; });
        }

        /// <summary>
        /// Name des Operators
        /// </summary>
        public string Name
        {
            get { return "-"; }
        }

        #endregion
    }
}
