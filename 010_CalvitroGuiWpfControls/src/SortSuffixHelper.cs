using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Names may start with an order number and two underscores, e.g. "2__Datum": the number sorts
    /// them, and it is taken off for display.
    /// </summary>
    public static class SortSuffixHelper
    {
        private static readonly Regex s_orderRegex = new Regex(@"^(\d+)__");

        public static string RemoveOrderNumber(string text)
        {
            string order;
            return RemoveOrderNumber(text, out order);
        }

        /// <summary>
        /// order gets the prefix as written ("2__"), or an empty text when there is none.
        /// </summary>
        public static string RemoveOrderNumber(string text, out string order)
        {
            Match match = text == null ? Match.Empty : s_orderRegex.Match(text);
            if (match.Success)
            {
                order = match.Value;
                return text.Substring(match.Length);
            }
            order = string.Empty;
            return text;
        }

        /// <summary>
        /// Texts with an order number come first, ordered by that number; then the texts without
        /// their prefixes decide.
        /// </summary>
        public static int CompareTextWithSuffix(string text1, string text2)
        {
            string order1;
            string order2;
            string name1 = RemoveOrderNumber(text1, out order1);
            string name2 = RemoveOrderNumber(text2, out order2);
            if (order1.Length > 0 && order2.Length > 0)
            {
                int result = decimal.Parse(order1.Substring(0, order1.Length - 2), CultureInfo.InvariantCulture).CompareTo(decimal.Parse(order2.Substring(0, order2.Length - 2), CultureInfo.InvariantCulture));
                if (result != 0)
                {
                    return result;
                }
            }
            else if (order1.Length > 0 || order2.Length > 0)
            {
                return order1.Length > 0 ? -1 : 1;
            }
            return string.Compare(name1, name2, StringComparison.CurrentCulture);
        }
    }
}
