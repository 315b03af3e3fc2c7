/*
 * Rebuilds the tree header of the Datensatz that owns a given trace, so the node shows its current
 * state after that trace was removed. Each matching node gets a new name-editing control, bound to
 * the Datensatz's Name through the command stack of its document.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Calvitro.Gamma
{
    internal static class DatensatzItemHeaderIconNeuZeichnen
    {
        public static void Do(Trace trace, TreeView m_treeView, Dictionary<object, TreeViewItem> m_chapterNodeDict)
        {
            var datensatz = trace.GetDatensatz();
            foreach(var key in m_chapterNodeDict.Keys)
            {
                // Keys that are not Datensätze become null here and fail the comparison, unless
                // the trace has no Datensatz.
                if(key as Datensatz == datensatz)
                {
                    m_chapterNodeDict[key].Header = new TreeViewItemEditNameControl(Calvitro.Gui.Wpf.Controls.Databinder.WithCommandStack(            Calvitro.Gui.Wpf.Controls.Databinder.FromProperty(key as Datensatz, "Name"),
            Controller.Instance.GetCommandStack(datensatz.GetDokument()))
                        ,

                        datensatz);
                }
            }
        }
    }
}
