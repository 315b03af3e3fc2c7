/*
 * Three System.ComponentModel attributes whose text is passed through
 * GlobalTranslatorService.Translate with a context and a country code that defaults to "de".
 * Category and display name first go through SortSuffixHelper.RemoveOrderNumber. Only the
 * remaining text is translated, and the order part is put back unchanged in front of it, so
 * sorting by it still works. The description is translated whole.
 */
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{
    public class CategoryTranslateableAttribute : CategoryAttribute
    {

        private readonly string m_countryCode;
        private readonly string m_context;
        
        /// <summary>
        /// CategoryAttribute calls this with the raw category string; the text returned becomes the
        /// category that is shown.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            string order;
            string toTrans = SortSuffixHelper.RemoveOrderNumber(value, out order);

            return order + GlobalTranslatorService.Translate(toTrans, m_context, m_countryCode);

        }

        public CategoryTranslateableAttribute(string category, string context = "", string countryCode = "de") : base(category)
        {
            m_context = context;
            m_countryCode = countryCode;
        }
    }


    public class DescriptionTranslateableAttribute : DescriptionAttribute
    {
        private readonly string m_countryCode;
        private readonly string m_context;

        public override string Description
        {
            get
            {
                // Translated on every read; this class stores no translated value.
                return GlobalTranslatorService.Translate(base.Description, m_context, m_countryCode);
            }
        }

        public DescriptionTranslateableAttribute(string description, string context = "", string countryCode = "de") : base(description)
        {
            m_context = context;
            m_countryCode = countryCode;
        }
    }

    public class DisplayNameTranslateableAttribute : DisplayNameAttribute
    {

        private readonly string m_countryCode;
        private readonly string m_context;

        public override string DisplayName
        {
            get
            {
                string order;
                // The base property returns the untranslated name passed to the constructor, so
                // the order part is split off before translating.
                string toTrans = SortSuffixHelper.RemoveOrderNumber(base.DisplayName, out order);

                return order + GlobalTranslatorService.Translate(toTrans, m_context, m_countryCode);
            }
        }

        public DisplayNameTranslateableAttribute(string displayName, string context = "", string countryCode = "de") : base(displayName)
        {
            m_context = context;
            m_countryCode = countryCode;
        }

    }

}
