using System.Collections;
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Defines methodes, so that display name, category name and attribtes can be changed dynamicly.
    /// </summary>
    /// <remarks>
    /// Can not be used for <see cref="TypeConverterAttribute"/>, because this attribute is only loadded oince per type.
    /// </remarks>
    public interface IPropertyTextReplacer
    {
        /// <summary>
        /// Gets the display name of the given <paramref name="propDescr"/>
        /// </summary>
        /// <param name="propDescr">Currently displayed property</param>
        /// <param name="displayName">Current display name, which was specified by <see cref="DisplayAttribute"/></param>
        /// <returns>The new display name</returns>
        string GetPropertyDisplayName(PropertyDescriptor propDescr, string displayName);

        /// <summary>
        /// Gets the category name of the given <paramref name="propDescr"/>
        /// </summary>
        /// <param name="propDescr">Currently displayed property</param>
        /// <param name="categoryName">Current category name, which was specified by <see cref="DisplayAttribute"/></param>
        /// <returns>The new category name</returns>
        string GetPropertyCategoryName(PropertyDescriptor propDescr, string categoryName);

        /// <summary>
        /// Gets all attributes of the given <paramref name="propDescr"/>
        /// </summary>
        /// <param name="propDescr">Currently displayed property</param>
        /// <returns>The attributes, who define behaviour of <see cref="Calvitro.Gui.Wpf.Controls.PropertyGrid"/></returns>
        IEnumerable GetAttributes(PropertyDescriptor propDescr);
    }
}
