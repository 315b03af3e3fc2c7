using ZendazaControls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calvitro.Gamma
{
    static class MoveItems
    {
        /// <summary>
        /// Ändert die Reihenfolge des Datensatzes oder der Datensätze, wenn mehrere Datensätze gleichzeitig verschoben werden
        /// </summary>
        /// <param name="upDownEnum"> Beschreibt, in welche Richtung die Datensätze verschoben werden sollen</param>
        /// <param name="multiSelectTree"> Instanz vom MultiSelectTree, die Wichtige Daten beihaltet, das auch an den DatenSätzen schon extra bearbeitet wird</param>
        public static void Verschieben(UpDownEnum.UpDown upDownEnum, MultiSelectTree multiSelectTree)
        {

            // Moves data sets one step up or down; a move that would pass the list bounds stops
            // every remaining move.
            Dictionary<object, System.Windows.Controls.TreeViewItem> treeChapterNodeDict = multiSelectTree.m_treeChapterNodeDict;
            Dokument dokument = multiSelectTree.GetDokument;
            List<Datensatz> ausgewählteDatensätze = multiSelectTree.AusgewählteDatensätze;

            DatensatzCollection datensätzeInDocument = dokument.Datensätze;


            // Moving down handles the lowest item first, moving up the highest first, so
            // neighbouring selected sets do not swap with each other. Example: selected at 2 and
            // 3, moving down, 3 goes to 4 before 2 goes to 3.
            List<Datensatz> sortierteListe = DatensatzListeSortieren(ausgewählteDatensätze, datensätzeInDocument, upDownEnum);
            Datensatz tmpDatensatz = new Datensatz(dokument);
            foreach (var item in sortierteListe)
            {

                int index_of_old = DatensatzIndex(item, datensätzeInDocument);
                int index_of_new;
                if (upDownEnum == UpDownEnum.UpDown.Down)
                {
                    index_of_new = index_of_old + 1;
                }
                else
                {
                    index_of_new = index_of_old - 1;
                }
                // The whole loop returns here, so the focus step at the end is skipped as well.
                if ((index_of_new <= -1) || (index_of_new >= datensätzeInDocument.Count))
                {
                    return;
                }

                Datensatz tmpCopy;
                tmpCopy = datensätzeInDocument[index_of_old];
                datensätzeInDocument.RemoveAt(index_of_old);
                // The moved data set is replaced by a clone, so references to the old object, the
                // selection included, no longer match the list.
                Datensatz copyim = tmpCopy.Clone(dokument);
                datensätzeInDocument.Insert(index_of_new, copyim);
                tmpDatensatz = copyim;
            }
            // Focus goes to the last moved clone, and only if the tree already has a node for it.
            if (treeChapterNodeDict.ContainsKey(tmpDatensatz))
            {
                treeChapterNodeDict[tmpDatensatz].Focus();
            }
        }

        /// <summary>
        /// Ermittelt die Position des Datensatzes in der Datensatzliste anhand seines Namens, wird gebraucht bei mehreren ausgewählten Datensätzen, um die einzelnen Datensätze zu positionieren
        /// </summary>
        /// <param name="datensatz"> Datensatz, der verschoben wird </param>
        /// <param name="datensatzliste"> Datensatzliste die alle Datensätze enthält, die im Baum sind</param>
        /// <returns> gibt die Position des Datensatzes in der Liste wider, -1 wenn er nicht enthalten ist</returns>
        private static int DatensatzIndex(Datensatz datensatz, DatensatzCollection datensatzliste)
        {
            for (int i = 0; i < datensatzliste.Count; i++)
            {
                // Matches by Name, so with duplicate names the first match is returned.
                if (datensatzliste[i].Name == datensatz.Name)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// ändert je nach Richtung die Reihenfolge ausgesuchten Datensätze, je nach Position im horizontalen Baum und Position im Datensatz, diese liste beihaltet die Reihenfolge, wie sie im Baum sind, nicht wie sie im Datensatz stehen
        /// </summary>
        /// <param name="datensatzListe"> liste mit den ausgesuchten Datensatz</param>
        /// <param name="datensätzeTree"> Datensatzliste im Datensatz, die die wirkliche Reihenfolge im Datensatz wider gibt</param>
        /// <param name="richtung"> Richtung, in die die Datensätze verschoben werden sollen</param>
        /// <returns> Liste mit den Datensätzen, die nach ihrer Reiehnfolge sortiert sind</returns>
        private static List<Datensatz> DatensatzListeSortieren(List<Datensatz> datensatzListe, DatensatzCollection datensätzeTree, UpDownEnum.UpDown richtung)
        {
            List<SortierKontainer> tmpListe = new List<SortierKontainer>();
            foreach (var item in datensatzListe)
            {
                int index = DatensatzIndex(item, datensätzeTree);
                tmpListe.Add(new SortierKontainer(item, index));
            }
            List<SortierKontainer> orderedList = new List<SortierKontainer>();


            // Items not in the list get index -1 and sort first going up and last going down.
            if (richtung == UpDownEnum.UpDown.Up)
            {
                orderedList = tmpListe.OrderBy(SortierKontainer => SortierKontainer.Index).ToList();
            }
            else
            {
                orderedList = tmpListe.OrderByDescending(SortierKontainer => SortierKontainer.Index).ToList();
            }
            List<Datensatz> datensatzListeSortiert = new List<Datensatz>();
            foreach (var item in orderedList)
            {
                datensatzListeSortiert.Add(item.DatenSatz);
            }
            return datensatzListeSortiert;
        }

    }
    class SortierKontainer
    {
        private int m_index;
        private Datensatz m_datensatz;

        public SortierKontainer(Datensatz datensatz, int index)
        {
            m_datensatz = datensatz;
            m_index = index;
        }

        public Datensatz DatenSatz { get { return m_datensatz; } }
        public int Index { get { return m_index; } }
    }
    /// <summary>
    /// hilfsklasse, um aussagekräftige Aussage in Methoden zu überreichen
    /// </summary>
    class UpDownEnum
    {
        public enum UpDown { Up, Down }
    }
}
