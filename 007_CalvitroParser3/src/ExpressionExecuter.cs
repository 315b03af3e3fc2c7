/*
 * Creates IExpressionExecuter instances whose only state is an exception slot held in a private
 * holder object. Create makes a new holder for each executer, so separate executers do not see
 * each other's errors.
 */
using System;

namespace Calvitro.Parser3
{
    /// <summary>
    /// Hält einen Exceptionobjekt. Dient zum ausführen von Expressions
    /// notwendig
    /// </summary>
    public static class ExpressionExecuter
    {
        class ExceptionHolder
        {
            public Exception Exception { get; set; }
        }
        class ExpressionExecuterImpl : IExpressionExecuter
        {
            private readonly ExceptionHolder m_exceptiopnHolder;

            public ExpressionExecuterImpl(ExceptionHolder exceptionHolder)
            {
                // A null holder is replaced by a new one, so the Exception property always has
                // storage behind it.
                this.m_exceptiopnHolder = exceptionHolder ?? new ExceptionHolder();
            }

            public System.Exception Exception
            {
                get
                {
                    return m_exceptiopnHolder.Exception;
                }
                set
                {
                    m_exceptiopnHolder.Exception = value;
                }
            }
        }
        public static IExpressionExecuter Create()
        {
            return new ExpressionExecuterImpl(new ExceptionHolder());
        }
    }
}
