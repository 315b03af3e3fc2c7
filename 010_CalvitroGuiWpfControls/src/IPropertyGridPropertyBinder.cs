using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{
    public interface IPropertyGridPropertyBinder
    {
        /// <summary>
        /// Overwrites the display name of the property
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Overwrites the category-name to which this property belongs
        /// </summary>
        string Category { get; }

        /// <summary>
        /// Overwrites the unit name to which this property belongs
        /// </summary>
        string UnitName { get; }

        /// <summary>
        /// Overwrites the settings of the databinder
        /// </summary>
        IDatabinder Databinder { get; }

        /// <summary>
        /// Returns the description text shown for the bound property.
        /// </summary>
        string GetDescription();
    }
}
