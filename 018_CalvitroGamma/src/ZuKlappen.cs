/*
 * Collapses nodes of a tree whose TreeViewItems are held in chapterNodeDict: BaumZuklappen
 * collapses every node, while DatensatzZuklappen collapses only nodes whose Tag is a Datensatz.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calvitro.Gamma
{
    //lokal für Datensätze und Dokumente
    static class ZuKlappen
    {
        public static void BaumZuklappen(Dictionary<object, TreeViewItem> chapterNodeDict)
        {
            foreach (var keyValuePair in chapterNodeDict)
            {
                var item = new TreeViewItem();
                // Only node properties change, not the dictionary, so it can be enumerated while
                // this runs.
                chapterNodeDict.TryGetValue(keyValuePair.Key, out item);
                item.IsExpanded = false;
            }
        }
        public static void DatensatzZuklappen(Dictionary<object, TreeViewItem> chapterNodeDict)
        {
            foreach (var keyValuePair in chapterNodeDict)
            {
                var item = new TreeViewItem();
                chapterNodeDict.TryGetValue(keyValuePair.Key, out item);
                // Other nodes keep their expanded state.
                if (item.Tag is Datensatz)
                    item.IsExpanded = false;

            }
        }
    }
}
