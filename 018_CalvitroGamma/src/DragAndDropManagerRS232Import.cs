using Calvitro.Gui.Wpf.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Calvitro.Gamma
{
    // Drag and Drop App Intern für die RS232 Import Funktion aus der Messanwendung.
    internal class DragAndDropManagerRS232Import
    {
        /// <summary>
        /// Handles dragging selected serial-line traces from the import grid into the tree, which
        /// creates a new document.
        /// </summary>
        private TreeView m_treeView;
        private Point m_mausStartPosition;
        private CalvitroDataGrid2 m_grid;
        private List<Trace> m_rs232AuswahlListe;

        public DragAndDropManagerRS232Import(TreeView treeview, CalvitroDataGrid2 grid, List<Trace> rs232AuswahlListe)
        {
            this.m_treeView = treeview;
            this.m_grid = grid;
            this.m_rs232AuswahlListe = rs232AuswahlListe;
        }
        public void Tree_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // A held left button means a normal tree action such as scrolling. The selection is
            // dropped so no import starts.
            if (e.LeftButton == MouseButtonState.Pressed) { m_rs232AuswahlListe.Clear();  return; }
            //uns interessiert nur die RightMouse befehle. Alle anderen Befehle, wie z.B. die linke Mausbefehle, müssen raus gefiltert werden, da sonst sowohl Scrolling als auch Inport gestartet werden.
            if (m_rs232AuswahlListe.Count > 0)
            {
                // The operator dialog is shown once per import, and its name is written into every
                // selected trace.
                Calvitro.Gamma.Operator o = new Operator();
                o.ShowDialog();
                var doc = new Dokument();
                // Each trace gets its own data set in one new document. The traces are cloned, so
                // the grid's originals are not moved.
                foreach (var trace in m_rs232AuswahlListe) {
                    // wir speichern den Namen des Operators im RS232 Trace.
                    trace.Operator = o.OperatorName;
                    // damit jeder RS232 Messtrace in einem eigenen Datensatz landet, jetzt manuell über eine Schleife
                    var ds = new Datensatz(doc);
                    // RS232 Trace wird geklont und in den Datensatz rein gelegt.
                    ds.Traces.Add(trace.Clone(ds, new System.Collections.Generic.Dictionary<Marker, Marker>()));
                    //Name übertragen. Die RS232 Originale müssen erhalten bleiben. 
                    ds.Name = trace.Name;
                    // wir schieben den Datensatz ins Document.
                    doc.Datensätze.Add(ds);
                }
                // das Document, das alle RS232 einzelstehenden Traces in einem eigenen Datensatz sammelt, wird in die Messanwendung rein gekippt.
                Controller.Instance.DokumentsAdd(doc);
            }
            // The import window is cleared on every move event that gets this far, even when
            // nothing was imported.
            RS232ImportFensterLöschen.Löschen(m_rs232AuswahlListe, m_grid);
        }

        /// <summary>
        /// A drag starts only with the right button and only after the move passes the system
        /// minimum drag distance.
        /// </summary>
        public void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                // The current position is taken relative to the tree, but the start position is
                // taken relative to the grid, so the distance compares two frames.
                Point mausPosition = e.GetPosition(m_treeView);

                if ((System.Math.Abs(mausPosition.X - m_mausStartPosition.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance) ||
                    (System.Math.Abs(mausPosition.Y - m_mausStartPosition.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance))
                {
                    // The data object is empty. The tree side imports from the shared selection
                    // list, not from the dragged data.
                    DragDrop.DoDragDrop(m_treeView, new DataObject(), DragDropEffects.Move);

                }
            }

        }

        public void Grid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stores where the right button went down, as the reference point for the drag
            // threshold.
            m_mausStartPosition = e.GetPosition(m_grid);
        }
        /// <summary>
        /// Rebuilds the shared list from the grid selection. Rows whose tag is not an
        /// RS232TraceContainer are skipped.
        /// </summary>
        public void Grid_SelectionChanged(CalvitroDataGrid2 obj)
        {
            m_rs232AuswahlListe.Clear();
            foreach (var row in m_grid.Selection.Rows)
            {
                //welche RS232 Datensätze sind im Grid angeklickt worden ?
                var cont = row.Tag as RS232TraceContainer;
                if (cont != null)
                {
                    //und in die Liste raus kiepen
                    m_rs232AuswahlListe.Add(cont.Tag as Trace);
                }
            }
        }
    }
}
