using System;

namespace Calvitro.Parser3.Int
{
    /// <summary>
    /// Operator plus
    /// </summary>
    [Serializable]
    class OperatorPlusI : IOperatorUnary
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
            // Unary plus returns the operand's value unchanged, without any conversion to int.
            return expression.Execute(expressionExecuter);
        }

        /// <summary>
        /// Ergibt als mögicher Rückgabetyp für den Operator
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        public Type GetValueType(IExpression expression)
        {
            // Reports the operand's own type, unlike unary minus, which always reports int.
            return expression.ValueType;
        }

        /// <summary>
        /// Name des Operator
        /// </summary>
        public string Name
        {
            get { return "+"; }
        }

        #endregion

        /// <summary>
        /// Ergibt eine Zeichenkette
        /// </summary>
        /// <returns></returns>
        public String ToString(ParserSettings setting)
        {
            // Returns only the symbol. The settings are ignored, so null is accepted.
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
