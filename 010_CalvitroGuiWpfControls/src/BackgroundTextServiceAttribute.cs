/*
 * Attribute that carries a service Type, read through BackgroundServiceType; a null type is
 * rejected with ArgumentNullException at construction.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class BackgroundTextServiceAttribute : System.Attribute
    {

        private readonly Type m_backgroundServiceType;

        /// <summary>
        /// BackgroundServiceType
        /// </summary>
        public Type BackgroundServiceType => m_backgroundServiceType;

        public BackgroundTextServiceAttribute(Type backgroundServiceType)
        {
            if (backgroundServiceType == null) throw new ArgumentNullException("backgroundServiceType");
            m_backgroundServiceType = backgroundServiceType;
        }

    }
}
