using System;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der mathematischen Plus-Operator
    /// </summary>
    [Serializable]
    public class OperatorPlus : IOperatorUnary
    {
        #region IOperatorUnary Member
        /// <summary>
        /// Ausführen des Ausdrucks
        /// </summary>
        public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
        {
	        // Unary plus passes the value through unchanged, so it accepts any type, including
	        // null and non-numeric values, without an error.
	        return expression.Execute(expressionExecuter);
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression expression)
        {
            // The result type equals the operand type because the value is not converted.
            return expression.ValueType;
        }
        /// <summary>
        /// Creates a string representation of this expression
        /// </summary>
        public override string ToString()
        {
            return ToString(null);
        }

        /// <summary>
        /// Gibt den Namen des Operators zurück
        /// </summary>
        public string Name
        {
            get
            {
                return "+";
            }
        }

        /// <summary>
        /// Creates a string representation of this expression
        /// </summary>
        public string ToString(ParserSettings setting)
        {
            return Name;
        }
        #endregion
    }
}
