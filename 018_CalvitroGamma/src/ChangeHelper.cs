/*
 * Updates tree view nodes after model changes. TraceChanged swaps the Datensatz that owns a trace
 * for a rebuilt copy and then selects that copy's node. The other methods replace a node's Header
 * with a TreeViewItemEditNameControl bound to the item's Name through the command stack of its
 * Dokument. Nodes are found in chapterNodeDict, which maps model objects to their TreeViewItem, by
 * reference match on the key. Marker and limit headers also show an on or off icon taken from
 * IsOn, and MarkerUndLimitNamenÄndern moves a marker or limit to the end of its trace's list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Calvitro.Gui.Wpf.Controls;
using Calvitro.Collections;
using System.Windows.Media;
using System.Windows.Input;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Treeview soll Datensätze im selben Dokument durcharbeiten können.
    /// Als auch Dokumente durcharbeiten können.
    /// </summary>

    static class ChangeHelper
    {
        /// <summary>
        /// Finds the Datensatz holding trace and replaces it in its Dokument with a new Datensatz
        /// that has the same name and cloned traces, then expands and selects the tree node of the
        /// replacement.
        /// </summary>
        public static void TraceChanged(Dictionary<object, TreeViewItem> chapterNodeDict, Trace trace, TreeView treeView)
        {
            // Placeholder that belongs to no listed Dokument: if no Datensatz holds the trace, the
            // second loop matches nothing and the method returns without changes.
            var datensatz = new Datensatz(new Dokument());
            foreach (Datensatz datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int i = datensatzTemp.Traces.Count - 1; i >= 0; i--)
                {
                    if (datensatzTemp.Traces[i] == trace)
                    {
                        datensatz = datensatzTemp;
                        // break leaves only the inner loop, so the scan goes on through all
                        // Datensätze and the last one holding the trace is used.
                        break;
                    }
                }
            }
            foreach (var dokumentTemp in Controller.Instance.Dokumente)
            {
                for (int i = dokumentTemp.AnzahlDatensätze - 1; i >= 0; i--)
                {
                    if (dokumentTemp.Datensätze[i] == datensatz)
                    {
                        // The replacement gets the same Dokument and the old Name, and each trace
                        // is cloned with the new Datensatz as its owner and its own empty Marker
                        // map.
                        datensatz = new Datensatz(dokumentTemp);
                        datensatz.Name = dokumentTemp.Datensätze[i].Name;
                        for (int j = 0; j < dokumentTemp.Datensätze[i].Traces.Count; j++)
                        {
                            datensatz.Traces.Add(dokumentTemp.Datensätze[i].Traces[j].Clone(datensatz, new Dictionary<Marker, Marker>()));
                        }
                        // Assigning at index i keeps the Datensatz at its position in the list.
                        dokumentTemp.Datensätze[i] = datensatz;
                        // The indexer looks up the new Datensatz, so chapterNodeDict must already
                        // hold a node for it at this point, or a KeyNotFoundException is thrown.
                        var te = chapterNodeDict[datensatz];
                        te.IsExpanded = true;
                        te.IsSelected = true;
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Sets the header of the sender trace's node, then of its Datensatz's node, to an
        /// edit-name control; each binder routes Name changes through the command stack of that
        /// object's Dokument.
        /// </summary>
        public static void TraceModusWechsel(object sender, Dictionary<object, TreeViewItem> chapterNodeDict, TreeView treeView)
        {
            var trace = sender as Trace;
            foreach (var keyValuePair in chapterNodeDict)
            {
                // Key is typed object, so == compares references.
                if (keyValuePair.Key == trace)
                {
                    var te = GetNode(chapterNodeDict, keyValuePair);
                    var binder = Databinder.WithCommandStack(Databinder.FromProperty(trace, nameof(Trace.Name)), Controller.Instance.GetCommandStack(trace.GetDokument()));

                    te.Header = new TreeViewItemEditNameControl(binder, trace);
                    break;
                }
            }

            // Runs even when no node for the trace was found, because the Datensatz node is
            // updated on its own.
            var dataset = trace.GetDatensatz();
            foreach (var keyValuePair in chapterNodeDict)
            {
                if (keyValuePair.Key == dataset)
                {
                    var te = GetNode(chapterNodeDict, keyValuePair);
                    var binder = Databinder.WithCommandStack(Databinder.FromProperty(dataset, nameof(Datensatz.Name)), Controller.Instance.GetCommandStack(dataset.GetDokument()));

                    te.Header = new TreeViewItemEditNameControl(binder, dataset);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the node for key.Key; TryGetValue always overwrites item, so the new
        /// TreeViewItem is never returned, and a missing key yields null.
        /// </summary>
        public static TreeViewItem GetNode(Dictionary<object, TreeViewItem> chapterNodeDict, KeyValuePair<object, TreeViewItem> key)
        {
           var item = new TreeViewItem();
            chapterNodeDict.TryGetValue(key.Key, out item);
            return item;
        }
        /// <summary>
        /// Double-click handler whose sender is the TreeViewItem with the Marker in its Tag.
        /// </summary>
        public static void MouseDoubleClickMarker(object sender, TreeView treeView)
        {
            var te = sender as TreeViewItem;
            var marker = te.Tag as Marker;
            // The toggle comes before the icon is picked, so the header shows the new state: a
            // marker that was on gets MarkerOff.
            ContextMenuHelfer.MarkerOnOffInvertieren(marker);

            System.Windows.Media.Drawing v = Zendaza.Icons.ResourcesCached.Marker;
            if (!marker.IsOn)
                v = Zendaza.Icons.ResourcesCached.MarkerOff;

            te.Header = new TreeViewItemEditNameControl( Databinder.WithCommandStack(Databinder.FromProperty(marker, nameof(marker.Name)), Controller.Instance.GetCommandStack(marker.GetDokument())), v);
        }
        /// <summary>
        /// Same steps as MouseDoubleClickMarker, for a Limit held in the node's Tag.
        /// </summary>
        public static void MouseDoubleClickLimit(object sender, TreeView treeView)
        {
            var te = sender as TreeViewItem;
            var limit = te.Tag as Limit;
            ContextMenuHelfer.LimitOnOffInvertieren(limit);
            
            System.Windows.Media.Drawing v = Zendaza.Icons.ResourcesCached.Limit;
            if (!limit.IsOn)
                v = Zendaza.Icons.ResourcesCached.LimitOff;

            te.Header = new TreeViewItemEditNameControl(Databinder.WithCommandStack(Databinder.FromProperty(limit, nameof(limit.Name)), Controller.Instance.GetCommandStack(limit.GetDokument())), v);
        }
        /// <summary>
        /// Rebuilds the header of the marker's node with the icon for its current IsOn, without
        /// toggling it, and stops at the first reference match.
        /// </summary>
        public static void Marker(Dictionary<object, TreeViewItem> chapterNodeDict, Marker marker, TreeView treeView)
        {
            foreach (var keyValuePair in chapterNodeDict)
            {
                if (keyValuePair.Key == marker)
                {
                    TreeViewItem te = GetNode(chapterNodeDict, keyValuePair);
                    System.Windows.Media.Drawing v = Zendaza.Icons.ResourcesCached.Marker;
                    if (!marker.IsOn)
                        v = Zendaza.Icons.ResourcesCached.MarkerOff;

                    te.Header = new TreeViewItemEditNameControl(Databinder.WithCommandStack(Databinder.FromProperty(marker, nameof(marker.Name)), Controller.Instance.GetCommandStack(marker.GetDokument())), v);
                    break;
                }
            }
        }
        /// <summary>
        /// Limit counterpart of Marker: refreshes the icon and name binding of the limit's node.
        /// </summary>
        public static void Limit(Dictionary<object, TreeViewItem> chapterNodeDict, Limit limit, TreeView treeView)
        {
            foreach (var keyValuePair in chapterNodeDict)
            {
                if (keyValuePair.Key == limit)
                {
                    TreeViewItem te = GetNode(chapterNodeDict, keyValuePair);
                    System.Windows.Media.Drawing v = Zendaza.Icons.ResourcesCached.Limit;
                    if (!limit.IsOn)
                        v = Zendaza.Icons.ResourcesCached.LimitOff;
                    
                    te.Header = new TreeViewItemEditNameControl(Databinder.WithCommandStack(Databinder.FromProperty(limit, nameof(limit.Name)), Controller.Instance.GetCommandStack(limit.GetDokument())), v);
                    break;
                }
            }
        }
        /// <summary>
        /// Moves the item to the end of its trace's list by adding a clone and removing the item
        /// itself. The clone is taken before removal; any item that is not a
        /// Marker is cast to Limit.
        /// </summary>
        public static void MarkerUndLimitNamenÄndern(object item)
        {
            //Limit oder Marker an das Ende der Liste schieben
            if (item is Marker)
            {
                var trace = (item as Marker).GetTrace();
                // The clone is made while the original is still in the list.
                var marker = (item as Marker).Clone(trace);

                for (int i = trace.Markers.Count - 1; i >= 0; i--)
                {
                    // Matching is by reference, so with duplicate names only item itself is
                    // removed.
                    if (trace.Markers[i] == (item as Marker))
                    {
                        trace.Markers.RemoveAt(i);
                        break;
                    }
                }
                // Adding after the removal puts the clone last: with markers A, B, C and item B,
                // the list becomes A, C and the clone of B.
                trace.Markers.Add(marker);
            }
            else
            {
                // The as cast yields null for anything other than a Limit, so item must be a
                // Marker or a Limit.
                var trace = (item as Limit).GetTrace();
                var limit = (item as Limit).Clone(trace);

                for (int i = trace.Limits.Count - 1; i >= 0; i--)
                {
                    if (trace.Limits[i] == (item as Limit))
                    {
                        trace.Limits.RemoveAt(i);
                        break;
                    }
                }
                trace.Limits.Add(limit);
            }
        }
    }
}
