using System;

namespace Calvitro.Gui.Wpf
{
    /// <summary>
    /// DisplayNameAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumValueDisplayNameAttribute : Attribute
    {
        /// <summary>
        /// Only one of m_displayName and m_value is set, depending on which constructor was used.
        /// </summary>
        protected readonly string m_displayName;
        protected readonly string m_context;
        protected readonly string m_countryCode;
        protected readonly double? m_value;
        protected readonly string m_format;

        /// <summary>
        /// DisplayName
        /// </summary>
        public virtual string DisplayName => m_value!=null? m_value.Value.ToString(GlobalTranslatorService.Translate(m_format, m_context, m_countryCode)): GlobalTranslatorService.Translate(m_displayName,m_context, m_countryCode);

        public EnumValueDisplayNameAttribute(string displayName, string context = "", string countryCode = "de")
        {
            m_displayName = displayName;
            m_context = context;
            m_countryCode = countryCode;
        }
        
        public EnumValueDisplayNameAttribute(double value, string format, string context = "", string countryCode = "de")
        {
            m_value = value;
            m_format = format;
            m_context = context;
            m_countryCode = countryCode;
        }

        /// <summary>
        /// Every numeric entry counts as the default attribute, because m_displayName is null for
        /// those entries.
        /// </summary>
        public override bool IsDefaultAttribute()
        {
            return string.IsNullOrEmpty(m_displayName);
        }

        /// <summary>
        /// Gets a value indicating whether the current instance is equal to a specified object.
        /// </summary>
        /// <returns>
        /// true if the current instance is equal to the specified object; otherwise, false
        /// .
        /// </returns>
        /// <param name="obj">An <see cref="T:System.Object"/> to compare with the current instance </param>
        public override bool Equals(object obj)
        {
            // Equality and hash both use the translated DisplayName. Two entries that translate to
            // the same text are therefore equal, and the result can change when the translation
            // changes.
            if ((obj is EnumValueDisplayNameAttribute) && obj.GetType()==this.GetType()) //Exact match, not match if is a subtype
            {
                var tmpObname = (EnumValueDisplayNameAttribute)obj;
                return this.DisplayName == tmpObname.DisplayName;
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            var tmpDisplayName = DisplayName;
            return string.IsNullOrEmpty(tmpDisplayName)? 0 : tmpDisplayName.GetHashCode();
        }
    }
}
