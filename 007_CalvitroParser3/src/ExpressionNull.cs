/*
 * Represents the null literal. It executes to null, is typed as object, is constant, has no
 * children and prints as "null" or its translation from the settings. FindMethod in
 * ExpressionMethod recognizes this node to let a null argument fill a reference-type params slot
 * whose element type is not assignable from object.
 */
using System;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ExpressionNull : IExpression
    {
        public const string NullString = "null";
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            return null;
        }

        public Type ValueType
        {
            // Typed as object, so null fits any parameter that accepts object through the usual
            // assignability checks.
            get { return typeof(object); }
        }

        public bool IsConstant
        {
            get { return true; }
        }
        public IExpression[] SubExpressions
        {
            get { return new IExpression[0]; }
        }
        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            // There are no sub-expressions, so every attempt to replace one throws.
            throw new Exception("Kein Ausdruck zuweisbar");
        }
        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
            {
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            }
            return service.Clone(this, CreateClone);
        }
        private IExpression CreateClone(IExpressionCloneService service)
        {
            return new ExpressionNull();
        }
        public string ToString(ParserSettings settings)
        {
            // The keyword goes through the settings' TranslateTo, while the plain ToString always
            // gives the constant text.
            return settings.TranslateTo(NullString, "");
        }
        public override string ToString()
        {
            return NullString;
        }
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

    }
}
