/*
 * Adapts a caller's delegate to IDatabindingServiceBackgroundText, so background text for a binder
 * can come from a lambda instead of a dedicated class. ByCallback wraps the delegate in a private
 * class whose TryGetBackgroundText forwards the binder and both out values unchanged.
 */
#region Using directives

using System.Windows.Media;

#endregion

namespace Calvitro.Gui.Wpf.Controls
{
    #region Public declarations

    public static class DatabindingServiceBackgroundText
    {
        #region Public methods

        public static IDatabindingServiceBackgroundText ByCallback(CallbackHandler callback)
        {
            return new DatabindingServiceBackgroundTextByCallback(callback);
        }

        #endregion

        #region Public delegates

        public delegate bool CallbackHandler(IDatabinder binder, out string text, out AlignmentX alignment);

        #endregion

        #region Private declarations

        private class DatabindingServiceBackgroundTextByCallback : IDatabindingServiceBackgroundText
        {
            private readonly CallbackHandler m_callback;

            public DatabindingServiceBackgroundTextByCallback(CallbackHandler callback)
            {
                m_callback = callback;
            }

            public bool TryGetBackgroundText(IDatabinder binder, out string backgroundtext, out AlignmentX alignment)
            {
                // The stored delegate is called as it is, so the result and both out values are
                // exactly the callback's.
                return m_callback(binder, out backgroundtext, out alignment);
            }
        }

        #endregion
    }

    #endregion
}
