using System;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der Negations-Operator
    /// </summary>
    [Serializable]
    public class OperatorNegation : IOperatorUnary
    {
        #region IOperatorUnary Member
        /// <summary>
        /// Ausführen des Ausdrucks
        /// </summary>
        public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
        {
	        object lo = expression.Execute(expressionExecuter);
	        if (expressionExecuter.Exception != null) return null;	

	        // Only bool is accepted; a null or numeric value is an error, not a truth value.
	        if (lo is Boolean)
	            return !(Boolean)lo;

	        // The message says "null" instead of a type name when the operand evaluated to null.
	        expressionExecuter.Exception = new Exception(String.Format("Der Operator ! kann nicht auf {0} angewendet werden", lo == null ? "null" : "den Typ " + lo.GetType()));
	        return null;
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression expression)
        {
            return typeof(Boolean);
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
                return "!";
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
