/*
 * Attribute that describes a file-selection dialog: its filter, its title, whether several files
 * may be picked, and the starting folder. All values are fixed at construction. Only Title passes
 * through GlobalTranslatorService, using the context and country code given to the constructor.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class SelectFileEditorAttribute : System.Attribute
    {
        protected readonly string m_filter;
        protected readonly string m_title;
        protected readonly bool m_multiselect;
        protected readonly string m_initialDirectory;
        protected readonly string m_context;
        protected readonly string m_countryCode;

        public virtual string Filter
        {
            get { return m_filter; }
        }

        public virtual string Title
        {
            // The title is translated on every read rather than once, so the result is whatever
            // the translator returns at the time of the call.
            get { return GlobalTranslatorService.Translate(m_title, m_context, m_countryCode); }
        }

        public virtual bool Multiselect
        {
            get { return m_multiselect; }
        }

        public virtual string InitialDirectory
        {
            get { return m_initialDirectory; }
        }

        public SelectFileEditorAttribute(string title, string filter, bool multiselect, string initialDirectory, string context = "", string countryCode = "de")
        {
            m_title = title;
            m_filter = filter;
            m_multiselect = multiselect;
            m_initialDirectory = initialDirectory;
            m_context = context;
            m_countryCode = countryCode;
        }
    }
}
