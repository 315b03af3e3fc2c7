/*
 * Implements IDatabinder over a private string instead of a bound property, so a grid cell can
 * hold free text. Every value is stored as its ToString text, the value type is always string, and
 * ValueUpdated fires when the text changes or Refresh is called. It offers no editors and no
 * choice list, is never read-only, and has nothing to release on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Binder that holds a plain text of its own, for a grid cell without a bound property.
    /// </summary>
    public class DataBinderText : IDatabinder
    {
        /// <summary>
        /// Created per instance through ServiceRegistry.Create by the field initializer.
        /// </summary>
        private readonly IServiceRegistry m_serviceRegistry = Calvitro.Gui.Wpf.Controls.ServiceRegistry.Create();
        private string m_text;

        public event Action<RefreshProperties> ValueUpdated;

        public IEnumerable<IDatabindingEditor> Editors
        {
            get { return new IDatabindingEditor[0]; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool StandardValuesExclusive
        {
            get { return false; }
        }

        public bool StandardValuesSupported
        {
            get { return false; }
        }

        public IServiceRegistry ServiceRegistry
        {
            get { return m_serviceRegistry; }
        }

        public void SetFromString(string text)
        {
            SetValue(text);
        }

        public string ConvertToString(object value)
        {
            return value?.ToString();
        }

        public string GetEmptyValueText()
        {
            return string.Empty;
        }

        public IEnumerable GetStandardValues()
        {
            return null;
        }

        public object GetValue()
        {
            return m_text;
        }

        public void SetValue(object value)
        {
            // Any value is stored as text; SetValue(5) stores "5", and GetValue then returns the
            // string, not the number.
            string text = value?.ToString();
            // Setting the same text again raises no event; null and empty text count as different.
            if (text != m_text)
            {
                m_text = text;
                ValueUpdated?.Invoke(RefreshProperties.None);
            }
        }

        public Type GetValueType()
        {
            return typeof(string);
        }

        public void Refresh()
        {
            // Raises the event even when nothing changed, so listeners reread the value.
            ValueUpdated?.Invoke(RefreshProperties.None);
        }

        public void SetDefaultValue()
        {
            // The default is null, not empty text.
            SetValue(null);
        }

        public void Dispose()
        {
        }
    }
}
