/*
 * Reads a unit name for a property from its first attribute that implements IUnitNameAttribute.
 * The attribute receives a descriptor context built from the component and the property, along
 * with the property's current value. The result is an empty string for a null property or when no
 * such attribute exists.
 */
using System.ComponentModel;
using System.Windows;
using System.Xaml;

namespace Calvitro.Gui.Wpf.Controls
{
    public static class PropertyDescriptionHelper
    {
        public static string GetUnitName(this PropertyDescriptor property, object component)
        {
            if (property != null)
            {
                foreach (var attribute in property.Attributes)
                {
                    var unitNameSource = attribute as IUnitNameAttribute;
                    if (unitNameSource != null)
                    {
                        return unitNameSource.UnitName(new TypeDescriptorContext(component, property), property.GetValue(component));
                    }
                }
            }
            return string.Empty;
        }
    }
}
