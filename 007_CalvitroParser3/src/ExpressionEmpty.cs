/*
 * A placeholder expression for nothing: it executes to null, has no value type, counts as
 * constant, has no children and prints as an empty string. Optimize returns the same instance, and
 * Clone hands CreateClone to the clone service as the factory for a fresh instance.
 */
using System;

namespace Calvitro.Parser3
{
    [Serializable]
    public class ExpressionEmpty : IExpression
    {
        public object Execute(IExpressionExecuter expressionExecuter)
        {
            return null;
        }

        public Type ValueType
        {
            get { return null; }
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
            // A clone service is required; without one an ArgumentNullException is thrown before
            // anything is copied.
            if (service == null)
            {
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            }
            return service.Clone(this, CreateClone);
        }
        private IExpression CreateClone(IExpressionCloneService service)
        {
            return new ExpressionEmpty();
        }
        public string ToString(ParserSettings settings)
        {
            return "";
        }
        public override string ToString()
        {
            return "";
        }
        public IExpression Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

    }
}
