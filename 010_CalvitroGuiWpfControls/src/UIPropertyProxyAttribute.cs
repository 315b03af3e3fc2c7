/*
 * Attribute, allowed on classes and properties, that holds proxy settings: whether to use a proxy,
 * a read-only flag, and category, prefix and suffix texts. The text properties are translated on
 * each read with the stored context and country code. The flags are returned as stored.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class UIPropertyProxyAttribute : System.Attribute
    {
        protected readonly bool m_useProxy;
        protected readonly string m_präfix;
        protected readonly string m_suffix;
        protected readonly string m_category;
        protected readonly bool m_readOnly;
        protected readonly string m_context;
        protected readonly string m_countryCode;

        public bool UseProxy
        {
            get { return m_useProxy; }
        }

        public string Präfix
        {
            get { return GlobalTranslatorService.Translate(m_präfix, m_context, m_countryCode); }
        }

        public string Suffix
        {
            get { return GlobalTranslatorService.Translate(m_suffix, m_context, m_countryCode); }
        }

        public string Category
        {
            get { return GlobalTranslatorService.Translate(m_category, m_context, m_countryCode); }
        }

        public bool ReadOnly
        {
            get { return m_readOnly; }
        }

        /// <summary>
        /// Every argument is optional, so a bare usage means useProxy true, readOnly false, empty
        /// category, prefix and suffix texts, and country code "de".
        /// </summary>
        public UIPropertyProxyAttribute(bool useProxy = true, bool readOnly = false, string category = "", string präfix = "", string suffix = "", string context = "", string countryCode = "de")
        {
            m_useProxy = useProxy;
            m_präfix = präfix;
            m_suffix = suffix;
            m_category = category;
            m_readOnly = readOnly;
            m_context = context;
            m_countryCode = countryCode;
        }
    }
}
