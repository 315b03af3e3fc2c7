/*
 * Memoizes cloning. Each origin expression is cloned at most once per service instance, and later
 * requests return the recorded clone. Shared nodes in a tree therefore stay shared in the copy.
 * The second constructor lets a caller supply the dictionary, for example to pre-seed mappings or
 * to read them after cloning.
 */
using System.Collections.Generic;

namespace Calvitro.Parser3
{
    public class ExpressionCloneService : IExpressionCloneService
    {
        protected IDictionary<IExpression, IExpression> m_originCloneDict;

        public virtual IExpression Clone(IExpression origin, CreateCloneCallback createCloneMethod)
        {
            IExpression result;
            if (!m_originCloneDict.TryGetValue(origin, out result))
            {
                // The callback, which may clone children recursively through this service, runs
                // before the origin is recorded.
                result = createCloneMethod(this);
                m_originCloneDict.Add(origin, result);
            }
            return result;
        }

        public ExpressionCloneService()
        {
            m_originCloneDict = new Dictionary<IExpression, IExpression>();
        }

        public ExpressionCloneService(IDictionary<IExpression, IExpression> originCloneDict)
        {
            m_originCloneDict = originCloneDict;
        }
    }
}
