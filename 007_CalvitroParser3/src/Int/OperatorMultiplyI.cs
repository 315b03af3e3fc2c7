using System;

namespace Calvitro.Parser3.Int
{
    /// <summary>
    /// Operator_Multiplikation
    /// </summary>
    [Serializable]
    class OperatorMultiplyI : IOperatorBinary
    {
        #region IOperatorBinary Members

        /// <summary>
        /// Priorität
        /// </summary>
        public ushort Priority
        {
            // Priority 11, the same as / and %, above + and -.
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
        /// Ermittelt den Rückgabetyp des Ausdruckes
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static Type ValueType(IExpression left, IExpression right)
        {
            // The product is always typed as int, with no widening to long.
            return typeof(int);
        }

        public static object Do(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // The product wraps on overflow unless compiled checked, e.g. 65536 * 65536 gives 0.
            return OperatorFloatHelper.DoBinaryOperator<int>(left, right, expressionExecuter, (l, r) => { return l * r; });
        }

        /// <summary>
        /// Name des Operators
        /// </summary>
        public string Name
        {
            get { return "*"; }
        }

        #endregion
    }
}
