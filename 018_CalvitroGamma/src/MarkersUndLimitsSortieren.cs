using System;

namespace Calvitro.Gamma
{
	using System;
    using System.ComponentModel;
    using System.Text.RegularExpressions;
    using System.Windows.Controls;

    static class MarkersUndLimitsSortieren
    {
	  
        /// <summary>
        /// Normalisiert den Namen. Es werden Sonderzeichen und Leerzeichen entfernt. Falls der Name mit einer Zahl
		/// beginnt wird ein "z" vorangestellt.
        /// </summary>
        /// <param name="name">Zu normalisierender Name.</param>
        /// <returns>Der normalisierte Name.</returns>
        public static string NamenNormieren(string name)
        {
            // Strips everything except ASCII letters, digits and whitespace, then spaces; e.g. "3
            // dB-Punkt" becomes "z3dBPunkt".
            string str = string.Empty;

            try
            {
                // Umlauts are not in the class and are removed as well.
                var pattern = @"[^a-zA-Z0-9\s]";
                str = Regex.Replace(name, pattern, "");
                str = str.Replace(" ", "").Trim().ToString();

                if (str.Length > 0 && char.IsDigit(str[0]))
                {
                    str = "z" + str;
                }
            }
            catch
            {
                // Any failure, such as a null name, yields the fixed fallback "zzz".
                return "zzz";
            }

            return str;
        }
        
        /// <summary>
        /// Sortiert die Items im Baum alphabetisch aufsteigend.
        /// </summary>
        public static void ItemsAbisZsortieren(TreeViewItem item)
        {
            // Every call adds another SortDescription, so repeated calls stack duplicate keys.
            item.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }
    }
}
