using System;

namespace Calvitro
{
    /// <summary>
    /// Runs the given action once when disposed.
    /// </summary>
    public class DisposeableByCallback : IDisposable
    {
        private Action m_callback;

        public DisposeableByCallback(Action callback)
        {
            m_callback = callback;
        }

        public void Dispose()
        {
            Action callback = m_callback;
            m_callback = null;
            callback?.Invoke();
        }
    }
}
