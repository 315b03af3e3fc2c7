using System;
using System.Collections.Generic;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Source of items for a whitelist filter, with string conversion and an untyped sort
    /// comparison.
    /// </summary>
    public interface IUIFilterWhiteList
    {
        /// <summary>
        /// Gets a method to convert an item to string
        /// </summary>
        Func<object, string> ConverterToString { get; }

        /// <summary>
        /// Enumerates alle Items without whitelist-filtering
        /// </summary>
        /// <returns>All Items of the filter</returns>
        IEnumerable<object> AllItems();

        /// <summary>
        /// Gets a method to compare items for sorting (Method is not generic!)
        /// </summary>
        Comparison<object> Comparison { get; }
    }
}
