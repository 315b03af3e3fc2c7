/*
 * Narrows a property filter to browsable properties; a null filter gives one that checks
 * IsBrowsable alone.
 */
#region Using directives

using System.ComponentModel;

#endregion

namespace Calvitro.Gui.Wpf.Controls
{
    public static class PropertiesFilter
    {
        #region Public methods

        public static IFilter<PropertyDescriptor> AndIsBrowsable(this IFilter<PropertyDescriptor> filter)
        {
            // IsBrowsable is checked first, so the wrapped filter never sees non-browsable
            // properties.
            return new FilterByCallback<PropertyDescriptor>(
                property =>
                    property.IsBrowsable &&
                    (filter == null || filter.Accept(property)));
        }

        #endregion
    }
}
