/*
 * Shows what a clicked data explorer node stands for. The node's Tag decides which data set goes
 * to the drawing panel, and the Tag itself is bound to the property grid. Limit, marker and trace
 * nodes draw the data set of their trace, and a data set node draws itself.
 */
using Calvitro.Gui.Wpf.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Gamma
{
    static class AnklickHelfer
    {
        public static void Helfer(Object sender, TreeView datenExplorer, MeinZeichenPanel meinPanel, PropertyGrid propertyGrid)
        {
            if (datenExplorer.SelectedItem == null)
                return;

            TreeViewItem item = (sender as TreeView).SelectedItem as TreeViewItem;

            if (item.Tag is Limit)
            {
                Trace trace1 = (item.Tag as Limit).GetTrace();
                meinPanel.DatensatzZeichnen = trace1.GetDatensatz();
            }

            if (item.Tag is Marker)
            {
                Trace trace1 = (item.Tag as Marker).GetTrace();
                meinPanel.DatensatzZeichnen = trace1.GetDatensatz();
            }

            if (item.Tag is Trace || item.Tag is TraceOTDR)
            {
                Trace trace = (item.Tag as Trace);
                meinPanel.DatensatzZeichnen = trace.GetDatensatz();
            }
            if (item.Tag is Datensatz)
            {
                Datensatz datensatz = (item.Tag as Datensatz);
                meinPanel.DatensatzZeichnen = datensatz;
            }
            // The "Markers" and "Limits" group nodes carry only a label string. Swapping in a
            // fresh item, whose Tag is null, leaves the property grid with no object.
            if (item.Tag as String == "Markers" || item.Tag as String == "Limits")
            {
                item = new TreeViewItem();
            }

            PropertyGridBinder.SetSelectedObject(propertyGrid, item.Tag);
        }
    }
}
