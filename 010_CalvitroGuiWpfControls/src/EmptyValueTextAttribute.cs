using System;
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Text a bound control shows in place of an empty value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EmptyValueTextAttribute : Attribute
    {
        private readonly string m_text;

        public EmptyValueTextAttribute(string text)
        {
            m_text = text;
        }

        public virtual string GetText(ITypeDescriptorContext context, object value)
        {
            return m_text;
        }
    }
}
