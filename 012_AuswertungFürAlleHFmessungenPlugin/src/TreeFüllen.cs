/*
 * Rebuilds the window's trace tree with one item per trace, showing a drawn icon, a mode colour
 * and the full or shortened name, and widens the tree to fit the longest name. Each item's left
 * mouse press is forwarded to the MultiSelectTree kept in a static field, so the latest Do call
 * decides which selector gets clicks. The passed dictionary maps each trace's Datensatz to its
 * tree item and is rebuilt on every call.
 */
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;
using Calvitro.Gui.Wpf.Controls;
using ZendazaControls;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    class TreeFüllen
    {
        private static MultiSelectTree m_multiSelect;

        public static void Do(AuswertungsWindow window, IList<Trace> traces, IApplication application, List<TraceContainer> traceContainerListe,
            MultiSelectTree multiSelect, Dictionary<object, TreeViewItem> auswahlNodeDict, bool namenEinkürzen)
        {
            m_multiSelect = multiSelect;
            auswahlNodeDict.Clear();
            window.treeView.Items.Clear();
            int size = application.GetTraceIconGröße();

            Dokument doc = new Dokument();

            // Kleinste gemeinsame zeichenlänge in Namen finden
            int kleinsteGemeinsameZindexInNamen = ZendazaControls.KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(application);

            // Starts below any real width so the first measured name sets it; with no traces, the
            // maximum below still yields 200.
            int breite = int.MinValue;
            foreach (Trace trace in traces)
            {
                System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(size, size);
                TraceIconDrawer iconDrawer = new TraceIconDrawer(trace);
                iconDrawer.DrawIcon(System.Drawing.Graphics.FromImage(bitmap), new System.Drawing.Rectangle(0, 0, size, size), false);

                Datensatz datensatz = trace.GetDatensatz();

                System.Windows.Media.SolidColorBrush brush = Main.Application.ModusFarbeSetzen(trace);
                // Only the red, green and blue channels are copied, so the item colour is fully
                // opaque.
                System.Drawing.Color farbe = System.Drawing.Color.FromArgb(brush.Color.R, brush.Color.G, brush.Color.B);

                TreeViewItem node = new TreeViewItem();

                // Names are shortened only when asked and when a common length above zero was
                // found; the shortened name gets a leading ellipsis.
                if (namenEinkürzen && kleinsteGemeinsameZindexInNamen > 0)
                {
                    string name = "..." + KleinsteGemeinsameZeichenLängeInNamenFinden.PlotnamenKürzen(trace.Name, kleinsteGemeinsameZindexInNamen);

                    // Width is measured for Consolas at size 12, and the largest value over all
                    // names is kept.
                    if (TextLängeUndHöheInPixel.StringLänge(name, new System.Windows.Media.FontFamily("Consolas"), 12) > breite)
                    {
                        breite = TextLängeUndHöheInPixel.StringLänge(name, new System.Windows.Media.FontFamily("Consolas"), 12);
                    }

                    node = ZendazaControls.WpfTreeHelper.BitMapItemErzeugen(datensatz, name, bitmap, farbe);
                }
                else
                {
                    string name = trace.Name;

                    if (TextLängeUndHöheInPixel.StringLänge(name, new System.Windows.Media.FontFamily("Consolas"), 12) > breite)
                    {
                        breite = TextLängeUndHöheInPixel.StringLänge(name, new System.Windows.Media.FontFamily("Consolas"), 12);
                    }

                    node = ZendazaControls.WpfTreeHelper.BitMapItemErzeugen(datensatz, trace.Name, bitmap, farbe);
                }

                node.PreviewMouseLeftButtonDown += Node_PreviewMouseLeftButtonDown;

                // Traces sharing a Datensatz with an earlier one are left out of the tree, yet
                // their names still count toward the width.
                if (!auswahlNodeDict.ContainsKey(datensatz))
                {
                    window.treeView.Items.Add(node);
                    auswahlNodeDict.Add(datensatz, node);
                }
            }
            // Adds 50 to the widest name with a floor of 200; for example, 120 gives 200 and 230
            // gives 280.
            window.treeView.Width = System.Math.Max(breite + 50, 200);
            if (window.treeView.Width < 200) window.treeView.Width = 200;
        }

        static void Node_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passes the clicked item and the host application to the selector saved by the last
            // Do call.
            m_multiSelect.Do(sender, Main.Application);
        }
    }
}
