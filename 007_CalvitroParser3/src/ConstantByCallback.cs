/*
 * Wraps a delegate as a named constant whose value is fetched anew on each execution instead of
 * being stored. It never reports itself as constant and has no sub-expressions. Clones keep the
 * same name and the same delegate instance, so every clone reads the same source.
 */
using System;

namespace Calvitro.Parser3
{
    public class ConstantByCallback<T> : IConstant<T>
    {
        private readonly string m_name;
        private readonly Func<T> m_callback;

        public ConstantByCallback(string name, Func<T> callback)
        {
            m_name = name;
            m_callback = callback;
        }

        public string Name
        {
            get { return m_name; }
        }

        public IConstant Clone()
        {
            return new ConstantByCallback<T>(m_name, m_callback);
        }

        object IExpression.Execute(IExpressionExecuter expressionExecuter)
        {
            // The callback runs on every execution, so the value can differ between runs. The
            // executer is not consulted, and an exception thrown by the callback is not caught
            // here.
            return m_callback();
        }

        public Type ValueType
        {
            get { return typeof (T); }
        }

        public bool IsConstant
        {
            // Always false, because the callback's result is not fixed. Folding it to a stored
            // value would freeze whatever the callback returned at that moment.
            get { return false; }
        }

        public string ToString(ParserSettings settings)
        {
            return m_name;
        }

        IExpression IExpression.Optimize(IExpressionExecuter expressionExecuter)
        {
            return this;
        }

        IExpression[] IExpression.SubExpressions
        {
            get { return new IExpression[0]; }
        }

        void IExpression.SetSubExpression(int index, IExpression expression)
        {
            throw new Exception("Kein Ausdruck zuweisbar");
        }

        public IExpression Clone(IExpressionCloneService service)
        {
            if (service == null)
                throw new ArgumentNullException("Es muss ein Cloneservice angegeben werden");
            // The service returns the clone it already made for this instance, if there is one.
            // Otherwise it calls CreateClone once and records the result.
            return service.Clone(this, CreateClone);
        }

        private IExpression CreateClone(IExpressionCloneService service)
        {
            return Clone();
        }
    }
}
