using System;
using System.Reflection;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der vergleichsoperator is
    /// </summary>
    [Serializable]
    public class OperatorIs : IOperatorBinary
    {
        #region IOperatorBinary Member
        /// <summary>
        /// Gets the priority of the operator
        /// </summary>
        public UInt16 Priority
        {
            get
            {
                // Same priority as <-, so the type test groups like a relational operator.
                return 8;
            }
        }
        /// <summary>
        /// Indicates wheter is operator with with assignments
        /// <summary>
        public bool IsAssignOperator
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Ausführen des Ausdrucks
        /// </summary>
        public object Execute(IExpression left, IExpression right, IExpressionExecuter expressionExecuter)
        {
            // The right side must be a type name; the left side is not evaluated otherwise.
            if (!(right is ExpressionTypeReference))
            {
            	expressionExecuter.Exception = new Exception("Es wird eine Typbezeichnung erwartet");
            	return null;
            }

	        object lo = left.Execute(expressionExecuter);
	        if (expressionExecuter.Exception != null) return null;
	
	        // null is never an instance of any type, so the test is false instead of an error.
	        if (lo == null)
	            return false;
	
	        // True for the type itself, its base types and implemented interfaces, and also for a
	        // boxed value of the same value type.
	        return right.ValueType.IsAssignableFrom(lo.GetType());
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression left, IExpression right)
        {
            return typeof(Boolean);
        }
        /// <summary>
        /// Gibt den Namen des Operators zurück
        /// </summary>
        public string Name
        {
            get
            {
                return "?";
            }
        }
        #endregion
    }
}
