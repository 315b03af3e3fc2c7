/*
 * Generic wrappers over IDataObject that use typeof(T) as the data format. A null data object
 * yields default(T) or false instead of a call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Windows.Media.Effects;
using System.Windows.Automation.Peers;
using System.Windows.Automation;

namespace Calvitro
{
    public static class DataObjectExtensions
    {
        public static T GetData<T>(this IDataObject dataObject)
        {
            if (dataObject == null) return default(T);

            return (T)dataObject.GetData(typeof(T));
        }

        public static bool GetDataPresent<T>(this IDataObject dataObject)
        {
            if (dataObject == null) return false;
            
            return dataObject.GetDataPresent(typeof(T));
        }
    }
}
