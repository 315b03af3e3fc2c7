/*
 * Attribute holding a fixed unit name, which UnitName returns for any context and value; the
 * method is virtual so subclasses can vary it.
 */
using System;

namespace Calvitro.Gui.Wpf.Controls
{
    public class UnitNameAttribute : Attribute, IUnitNameAttribute
    {
        private readonly string m_unitName;

        public UnitNameAttribute(string unitName)
        {
            m_unitName = unitName;
        }

        public virtual string UnitName(System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            return m_unitName;
        }
    }
}
