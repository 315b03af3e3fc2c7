/*
 * Builds property descriptors for the grid: Create forwards its five arguments unchanged to the
 * nested implementation, which stores them in readonly fields and exposes them through getters,
 * with the description returned by GetDescription rather than by a property.
 */
namespace Calvitro.Gui.Wpf.Controls
{
    public static class PropertyGridPropertyBinder
    {
        public static IPropertyGridPropertyBinder Create(string displayName, string category, string description, string unitName, IDatabinder databinder)
        {
            return new PropertyGridPropertyBinderImpl(displayName, category, description, unitName, databinder);
        }

        /// <summary>
        /// No argument is checked, so null names, descriptions or databinders are stored and
        /// returned as given; PropertyGrid treats a null or whitespace description as none.
        /// </summary>
        public class PropertyGridPropertyBinderImpl : IPropertyGridPropertyBinder
        {
            private readonly string m_displayName;
            private readonly string m_category;
            private readonly string m_description;
            private readonly string m_unitName;
            private readonly IDatabinder m_dataBinder;

            public PropertyGridPropertyBinderImpl(string displayName, string category, string description, string unitName, IDatabinder databinder)
            {
                m_displayName = displayName;
                m_category = category;
                m_description = description;
                m_unitName = unitName;
                m_dataBinder = databinder;
            }

            public string Category
            {
                get { return m_category; }
            }

            public IDatabinder Databinder
            {
                get { return m_dataBinder; }
            }

            public string DisplayName
            {
                get { return m_displayName; }
            }

            public string UnitName
            {
                get { return m_unitName; }
            }

            public string GetDescription()
            {
                return m_description;
            }
        }
    }
}
