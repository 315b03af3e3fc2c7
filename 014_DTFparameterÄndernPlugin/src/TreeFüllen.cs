/*
 * Builds one tree item per trace, with a drawn icon and the full or shortened name. Each item is
 * tagged with its Datensatz and registered in the dictionary. The selector is kept in a static
 * field so that the item click handler can forward presses to it.
 */
using Calvitro.Gamma;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;
using Calvitro.Gamma.Drawings;
using ZendazaControls;
using static ZendazaControls.WpfTreeHelper;
using static System.Windows.Input.MouseButtonEventArgs;

namespace DTFparameterÄndern_Plugin
{
    static class TreeFüllen
    {
        /// <summary>
        /// Each Do call replaces this, so clicks go to the selector of the most recently filled
        /// tree.
        /// </summary>
        private static MultiSelectTree m_multiSelect;
        public static void Do(DTFWindow window, IList<Trace> traces, Calvitro.Gamma.IApplication application, MultiSelectTree multiSelect, Dictionary<object, TreeViewItem> auswahlNodeDict, bool plotnamenKürzen)
        {
            m_multiSelect = multiSelect;
            int bitmapGröße = application.GetTraceIconGröße();

            Dokument temp = new Dokument();

            // Computed once over the application's traces and then used to shorten every name.
            int kleinsteGemeineDifferenz = KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(application);

            foreach (Trace trace in traces)
            {
                // A square bitmap per trace, sized by the application's trace icon size.
                Bitmap diagrammBitmap = new Bitmap(bitmapGröße, bitmapGröße);
                TraceIconDrawer traceIconDrawer = new TraceIconDrawer(trace);
                traceIconDrawer.DrawIcon(Graphics.FromImage(diagrammBitmap), new System.Drawing.Rectangle(0, 0, bitmapGröße, bitmapGröße), false);

                Datensatz datensatz = trace.GetDatensatz();

                string traceName;

                if (plotnamenKürzen)
                {
                    traceName = KleinsteGemeinsameZeichenLängeInNamenFinden.PlotnamenKürzen(trace.Name, kleinsteGemeineDifferenz);
                }
                else
                {
                    traceName = trace.Name;
                }

                TreeViewItem tviTrace = BitMapItemErzeugen(datensatz, traceName, diagrammBitmap, Color.White);
                tviTrace.Tag = datensatz;
                tviTrace.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(Node_PreviewMouseLeftButtonDown);

                window.treeView.Items.Add(tviTrace);
                // Throws if two traces share a Datensatz or if the dictionary was not cleared
                // before a refill.
                auswahlNodeDict.Add(datensatz, tviTrace);
            }
        }
        /// <summary>
        /// Every left press on an item is forwarded to the shared selector together with the item.
        /// </summary>
        private static void Node_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeViewItem tvi = sender as TreeViewItem;
            m_multiSelect.Do(sender, Main.Application);
        }
    }
}
