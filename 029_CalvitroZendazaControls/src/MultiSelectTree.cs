/*
 * Keeps a multi-selection of data sets for a tree whose nodes are mapped from data sets in a
 * dictionary the caller provides. Do is the click entry point: it finds the clicked node's data
 * set, chooses a Shift range, a Ctrl toggle or a plain single selection, and records the anchor
 * for the next Shift click. Markieren and Demarkieren are the only places that change the
 * IsMultiselected flag, the selection list and the node background together, and m_hintergründe
 * stores each node's background from before marking so it can be restored.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;

namespace ZendazaControls
{
    /// <summary>
    /// Selects several data sets in a tree: a click selects one, Ctrl+click adds or removes one,
    /// Shift+click adds the range of siblings from the last clicked node. The selected data sets
    /// are flagged IsMultiselected and their nodes get the marked background.
    /// </summary>
    public class MultiSelectTree
    {
        /// <summary>
        /// Held by reference from the constructor, so changes the caller makes later are seen here.
        /// </summary>
        public Dictionary<object, TreeViewItem> m_treeChapterNodeDict;

        private List<Datensatz> m_ausgewählteDatensätze;
        /// <summary>
        /// Anchor for Shift ranges; it is set after every click handled by Do.
        /// </summary>
        private Datensatz m_letzterDatensatz;
        /// <summary>
        /// Holds only the first background stored for each node, so marking a node twice still
        /// restores its original brush.
        /// </summary>
        private readonly Dictionary<TreeViewItem, Brush> m_hintergründe = new Dictionary<TreeViewItem, Brush>();
        /// <summary>
        /// Created once per instance from a new palette object.
        /// </summary>
        private readonly Brush m_markiert = new ThemeDark().TreeViewItemBackroundMarkiert.ColorBrushErzeugen();

        public MultiSelectTree(Dictionary<object, TreeViewItem> treeChapterNodeDict)
        {
            m_treeChapterNodeDict = treeChapterNodeDict;
        }

        /// <summary>
        /// Null until the first data set node is clicked.
        /// </summary>
        public List<Datensatz> AusgewählteDatensätze
        {
            get { return m_ausgewählteDatensätze; }
        }

        /// <summary>
        /// The document of the data set clicked last.
        /// </summary>
        public Dokument GetDokument
        {
            get { return m_letzterDatensatz == null ? null : m_letzterDatensatz.GetDokument(); }
        }

        /// <summary>
        /// Clicks on nodes that have no data set are ignored and do not move the anchor.
        /// </summary>
        public void Do(object sender, IApplication application)
        {
            TreeViewItem node = sender as TreeViewItem;
            Datensatz datensatz = DatensatzZuKnoten(node);
            if (datensatz == null)
            {
                return;
            }
            if (m_ausgewählteDatensätze == null)
            {
                m_ausgewählteDatensätze = new List<Datensatz>();
            }

            bool strg = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            bool shift = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

            // Shift needs a known anchor that is still in the dictionary; the range is only added
            // to, and nothing already selected is removed. Without an anchor, the Ctrl or plain
            // branch is used.
            if (shift && m_letzterDatensatz != null && m_treeChapterNodeDict.ContainsKey(m_letzterDatensatz))
            {
                BereichMarkieren(m_treeChapterNodeDict[m_letzterDatensatz], node);
            }
            else if (strg)
            {
                // Ctrl toggles only the clicked data set and keeps the rest of the selection.
                if (m_ausgewählteDatensätze.Contains(datensatz))
                {
                    Demarkieren(datensatz);
                }
                else
                {
                    Markieren(datensatz);
                }
            }
            else
            {
                // A plain click clears everything first, so the clicked data set ends up as the
                // only one selected.
                AlleDemarkieren(application);
                Markieren(datensatz);
            }
            m_letzterDatensatz = datensatz;
        }

        /// <summary>
        /// Creates the list here as well, because AlleMarkieren adds to it.
        /// </summary>
        public void AlleDatensätzeMarkieren(TreeView treeView)
        {
            if (m_ausgewählteDatensätze == null)
            {
                m_ausgewählteDatensätze = new List<Datensatz>();
            }
            AlleMarkieren(treeView.Items);
        }

        /// <summary>
        /// Empties the list only; IsMultiselected flags and marked backgrounds stay as they are.
        /// </summary>
        public void AusgewählteItemsClear()
        {
            if (m_ausgewählteDatensätze != null)
            {
                m_ausgewählteDatensätze.Clear();
            }
        }

        /// <summary>
        /// Recurses through every level; items that are not TreeViewItem objects are skipped,
        /// together with their children.
        /// </summary>
        private void AlleMarkieren(ItemCollection items)
        {
            foreach (object item in items)
            {
                TreeViewItem node = item as TreeViewItem;
                if (node == null)
                {
                    continue;
                }
                Datensatz datensatz = DatensatzZuKnoten(node);
                // The Contains check keeps the list free of duplicates, since Markieren adds
                // without checking.
                if (datensatz != null && !m_ausgewählteDatensätze.Contains(datensatz))
                {
                    Markieren(datensatz);
                }
                AlleMarkieren(node.Items);
            }
        }

        /// <summary>
        /// Works only when both nodes have the same parent; for example, anchor index 5 and clicked
        /// index 2 are swapped into 2..5, and both ends are included.
        /// </summary>
        private void BereichMarkieren(TreeViewItem von, TreeViewItem bis)
        {
            ItemsControl eltern = ItemsControl.ItemsControlFromItemContainer(bis);
            if (eltern == null || ItemsControl.ItemsControlFromItemContainer(von) != eltern)
            {
                return;
            }
            int start = eltern.Items.IndexOf(von);
            int ende = eltern.Items.IndexOf(bis);
            if (start > ende)
            {
                int tausch = start;
                start = ende;
                ende = tausch;
            }
            for (int i = start; i <= ende; i++)
            {
                Datensatz datensatz = DatensatzZuKnoten(eltern.Items[i] as TreeViewItem);
                if (datensatz != null && !m_ausgewählteDatensätze.Contains(datensatz))
                {
                    Markieren(datensatz);
                }
            }
        }

        /// <summary>
        /// Callers make sure the data set is not already in the list, because Add here does not
        /// check.
        /// </summary>
        private void Markieren(Datensatz datensatz)
        {
            datensatz.IsMultiselected = true;
            m_ausgewählteDatensätze.Add(datensatz);
            TreeViewItem node;
            if (m_treeChapterNodeDict.TryGetValue(datensatz, out node))
            {
                if (!m_hintergründe.ContainsKey(node))
                {
                    m_hintergründe.Add(node, node.Background);
                }
                node.Background = m_markiert;
            }
        }

        /// <summary>
        /// The background is restored only if Markieren had stored one for this node.
        /// </summary>
        private void Demarkieren(Datensatz datensatz)
        {
            datensatz.IsMultiselected = false;
            m_ausgewählteDatensätze.Remove(datensatz);
            TreeViewItem node;
            if (m_treeChapterNodeDict.TryGetValue(datensatz, out node) && m_hintergründe.ContainsKey(node))
            {
                node.Background = m_hintergründe[node];
                m_hintergründe.Remove(node);
            }
        }

        /// <summary>
        /// Every data set of the open documents loses its flag, not only those in this tree.
        /// </summary>
        private void AlleDemarkieren(IApplication application)
        {
            // Iterates over a copy because Demarkieren removes entries from the list.
            foreach (Datensatz datensatz in new List<Datensatz>(m_ausgewählteDatensätze))
            {
                Demarkieren(datensatz);
            }
            // Without an application, only this tree's own selection is cleared.
            if (application == null)
            {
                return;
            }
            foreach (Dokument dokument in application.Dokumente)
            {
                foreach (Datensatz datensatz in dokument.Datensätze)
                {
                    datensatz.IsMultiselected = false;
                }
            }
        }

        /// <summary>
        /// The node's Tag is checked first; otherwise a linear reverse lookup in the dictionary is
        /// done, which returns null when the matching key is not a Datensatz.
        /// </summary>
        private Datensatz DatensatzZuKnoten(TreeViewItem node)
        {
            if (node == null)
            {
                return null;
            }
            if (node.Tag is Datensatz)
            {
                return (Datensatz)node.Tag;
            }
            foreach (KeyValuePair<object, TreeViewItem> eintrag in m_treeChapterNodeDict)
            {
                if (eintrag.Value == node)
                {
                    return eintrag.Key as Datensatz;
                }
            }
            return null;
        }
    }
}
