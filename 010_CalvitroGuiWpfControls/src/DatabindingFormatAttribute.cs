/*
 * Attribute carrying a format provider Type, exposed as DatabindingFormatProviderType; a null type
 * is rejected with ArgumentNullException at construction.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class DatabindingFormatAttribute : System.Attribute
    {
        private readonly Type m_databindingFormatProviderType;

        /// <summary>
        /// DatabindingFormatProviderType
        /// </summary>
        public Type DatabindingFormatProviderType => m_databindingFormatProviderType;

        public DatabindingFormatAttribute(Type databindingFormatProviderType)
        {
            if (databindingFormatProviderType == null) throw new ArgumentNullException("databindingFormatProviderType");
            m_databindingFormatProviderType = databindingFormatProviderType;
        }
    }
}
