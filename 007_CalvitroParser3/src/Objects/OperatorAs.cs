using System;
using System.Reflection;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der mathematische Cast-operator
    /// </summary>
    [Serializable]
    public class OperatorAs : IOperatorBinary
    {

        #region IOperatorBinary Member
        /// <summary>
        /// Gets the priority of the operator
        /// </summary>
        public UInt16 Priority
        {
            get
            {
                // Same priority as the type test ?, so <- and ? group like relational operators.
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
            // The right side must be a type name; any other expression is rejected before the left
            // side is evaluated.
            if (!(right is ExpressionTypeReference))
            {
            	expressionExecuter.Exception = new Exception("Es wird eine Typbezeichnung erwartet");
            	return null;
            }
            // Only reference types are allowed, because a failed cast yields null, which a value
            // type cannot hold.
            if (right.ValueType.IsValueType)
            {
            	expressionExecuter.Exception = new Exception(String.Format("Der Operator {0} ist für Werttypen nicht zugelassen", Name));
            	return null;
			}
            
	        object lo = left.Execute(expressionExecuter);
	        if (expressionExecuter.Exception != null) return null;

	        // A null value or a value of an incompatible type both give null instead of an error,
	        // as C# as does.
	        if (lo == null || !(right.ValueType.IsAssignableFrom(lo.GetType())))
	            return null;
	

	        // The object is returned unchanged; only its static type, reported by GetValueType,
	        // changes.
	        return lo;
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression left, IExpression right)
        {
            // The static type is the target type even though the runtime value may be null.
            return right.ValueType;
        }
        /// <summary>
        /// Gibt den Namen des Operators zurück
        /// </summary>
        public string Name
        {
            get
            {
                return "<-";
            }
        }
        #endregion
    }
}
