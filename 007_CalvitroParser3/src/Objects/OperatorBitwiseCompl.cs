using System;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der mathematische Complement-Operator
    /// </summary>
    [Serializable]
    public class OperatorBitwiseCompl : IOperatorUnary
    {
        #region IOperatorUnary Member
        /// <summary>
        /// Ausführen des Ausdrucks
        /// </summary>
        public object Execute(IExpression expression, IExpressionExecuter expressionExecuter)
        {
	        object lo = expression.Execute(expressionExecuter);
	        if (expressionExecuter.Exception != null) return null;	

	        // Only 32 and 64 bit integers are accepted; smaller integer types are rejected instead
	        // of being promoted to int as C# would.
	        if (lo is Int32)
	            return ~(Int32)lo;
	        // Complement keeps the width, for example ~0u gives 4294967295 and ~5 gives -6.
	        if (lo is UInt32)
	            return ~(UInt32)lo;
	        if (lo is Int64)
	            return ~(Int64)lo;
	        if (lo is UInt64)
	            return ~(UInt64)lo;
	
	        // Null and all other types, including byte or short, report this error.
	        expressionExecuter.Exception = new Exception(String.Format("Der Operator ~ kann nicht auf {0} angewendet werden", lo == null ? "null" : "den Typ " + lo.GetType()));
	        return null;
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression expression)
        {
            // Reports the operand type unchanged, which matches Execute only for int, uint, long
            // and ulong.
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
                return "~";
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
