/*
 * Holds a component and a PropertyDescriptor in readonly fields set once at construction: the pair
 * a descriptor needs to get or set that component's value.
 */
namespace Calvitro.Gui.Wpf.Controls
{
    using System.ComponentModel;
    using Calvitro.CommandStacking;

    public class ComponentPropertyPair
    {
        public readonly object Component;
        public readonly PropertyDescriptor Property;

        public ComponentPropertyPair(object component, PropertyDescriptor property)
        {
            this.Component = component;
            this.Property = property;
        }
    }
}
