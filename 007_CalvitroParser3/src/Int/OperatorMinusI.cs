using System;

namespace Calvitro.Parser3.Int
{
    /// <summary>
    /// Operator minus
    /// </summary>
    [Serializable]
    class OperatorMinusI : IOperatorUnary
    {
        #region IOperatorUnary Members
        /// <summary>
        /// Führt den Operator aus
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="expressionExecuter"></param>
        /// <returns></returns>
        public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
        {
            // Negation is computed as 0 - x through the integer subtraction, so it follows the
            // same conversion and error path. Negating int.MinValue gives int.MinValue when
            // unchecked.
            return OperatorSubtractionI.Do(new ExpressionValue(0, typeof(int)), expression, expressionExecuter);
        }

        /// <summary>
        /// Ergibt als mögicher Rückgabetyp für den Operator
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public Type GetValueType(IExpression expression)
        {
            // Always int, matching the int returned by OperatorSubtractionI.
            return typeof(int);
        }

        /// <summary>
        /// Name des Operator
        /// </summary>
        public string Name
        {
            get { return "-"; }
        }

        #endregion

        /// <summary>
        /// Ergibt eine Zeichenkette
        /// </summary>
        /// <returns></returns>
        public String ToString(ParserSettings setting)
        {
            // Only the operator symbol is returned. The settings are not consulted, which is why
            // ToString() may pass null.
            return Name;
        }

        /// <summary>
        /// Ergibt eine Zeichenkette
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return ToString(null);
        }
    }
}
