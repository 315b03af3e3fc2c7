/*
 * Implements exponentiation. Both operands are evaluated in turn, left first, converted to double
 * from any built-in integral or floating type, and passed to Math.Pow; the static result type is
 * always double.
 */
using System;

namespace Calvitro.Parser3.Objects
{
    /// <summary>
    /// Der mathematische potenzier-operator
    /// </summary>
    [Serializable]
    public class OperatorPow : IOperatorBinary
    {

        #region IOperatorBinary Member
        /// <summary>
        /// Gets the priority of the operator
        /// </summary>
        public UInt16 Priority
        {
            get
            {
                // Precedence 12 is the highest value among the operators in this document.
                return 12;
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
            double la_db;
            // The left operand is evaluated and converted before the right is evaluated, so a
            // failure on the left leaves the right unevaluated.
            object la_loExec1 = left.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null) return null;
            
            // Widening to double. Decimal, bool, null and other types have no row. Large 64-bit
            // values may round, e.g. ulong.MaxValue becomes about 1.8446744073709552E19.
            if (la_loExec1 is byte) { la_db = ((byte)la_loExec1); }
            else if (la_loExec1 is sbyte) { la_db = ((sbyte)la_loExec1); }
            else if (la_loExec1 is short) { la_db = ((short)la_loExec1); }
            else if (la_loExec1 is ushort) { la_db = ((ushort)la_loExec1); }
            else if (la_loExec1 is int) { la_db = ((int)la_loExec1); }
            else if (la_loExec1 is uint) { la_db = ((uint)la_loExec1); }
            else if (la_loExec1 is long) { la_db = ((long)la_loExec1); }
            else if (la_loExec1 is ulong) { la_db = ((ulong)la_loExec1); }
            else if (la_loExec1 is float) { la_db = ((float)la_loExec1); }
            else if (la_loExec1 is double) { la_db = ((double)la_loExec1); }
            else
            {
            	// The message shows the operand rendered with default settings; the error stays on
            	// the executer and null is returned.
            	expressionExecuter.Exception = new Exception(String.Format("Der Ausdruck {0} ist nicht in double konvertierbar", left.ToString(new ParserSettings())));
            	return null;
            }

            double lo2;
            
            object la_loExec2 = right.Execute(expressionExecuter);
            if (expressionExecuter.Exception != null) return null;
            
            // Same conversion for the exponent.
            if (la_loExec2 is byte) { lo2 = ((byte)la_loExec2); }
            else if (la_loExec2 is sbyte) { lo2 = ((sbyte)la_loExec2); }
            else if (la_loExec2 is short) { lo2 = ((short)la_loExec2); }
            else if (la_loExec2 is ushort) { lo2 = ((ushort)la_loExec2); }
            else if (la_loExec2 is int) { lo2 = ((int)la_loExec2); }
            else if (la_loExec2 is uint) { lo2 = ((uint)la_loExec2); }
            else if (la_loExec2 is long) { lo2 = ((long)la_loExec2); }
            else if (la_loExec2 is ulong) { lo2 = ((ulong)la_loExec2); }
            else if (la_loExec2 is float) { lo2 = ((float)la_loExec2); }
            else if (la_loExec2 is double) { lo2 = ((double)la_loExec2); }
            else
            {
            	expressionExecuter.Exception = new Exception(String.Format("Der Ausdruck {0} ist nicht in double konvertierbar", right.ToString(new ParserSettings())));
            	return null;
            }

            // Math.Pow rules apply: 2 ^ 10 gives 1024.0, 0 ^ 0 gives 1.0, and a negative base with
            // a fractional exponent, e.g. -8 ^ (1.0/3), gives NaN.
            return Math.Pow(la_db, lo2);
        }

        /// <summary>
        /// Ermittelt den Rückgabetype dieses Operators
        /// </summary>
        public Type GetValueType(IExpression left, IExpression right)
        {
            // Always double, regardless of the operand types, matching what Math.Pow returns.
            return typeof(double);
        }
        /// <summary>
        /// Gibt den Namen des Operators zurück
        /// </summary>
        public string Name
        {
            get
            {
                return "^";
            }
        }
        #endregion
    }
}
