using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Two-way link between a control and a value, with text conversion, standard values, editors
    /// and a registry for services of the binding.
    /// </summary>
    public interface IDatabinder : IDisposable
    {
        event Action<RefreshProperties> ValueUpdated;

        IEnumerable<IDatabindingEditor> Editors { get; }

        bool IsReadOnly { get; }

        bool StandardValuesExclusive { get; }

        bool StandardValuesSupported { get; }

        IServiceRegistry ServiceRegistry { get; }

        void SetFromString(string text);

        string ConvertToString(object value);

        string GetEmptyValueText();

        IEnumerable GetStandardValues();

        object GetValue();

        void SetValue(object value);

        Type GetValueType();

        void Refresh();

        void SetDefaultValue();
    }
}
