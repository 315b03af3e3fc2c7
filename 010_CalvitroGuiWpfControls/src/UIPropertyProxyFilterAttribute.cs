/*
 * Attribute that records a System.Type and exposes it read-only as FilterType; nothing here checks
 * that type or uses it.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UIPropertyProxyFilterAttribute : System.Attribute
    {
        private readonly System.Type m_filterType;

        public System.Type FilterType
        {
            get { return m_filterType; }
        }

        public UIPropertyProxyFilterAttribute(System.Type filterType)
        {
            m_filterType = filterType;
        }
    }
}
