/*
 * Fills the evaluation grid with one report line per row and resizes the grid, tree and window to
 * fit. GridFüllen clears the passed container list and the grid rows, asks BerichtErstellen.Do for
 * report strings, wraps each one in a TraceContainer and binds the list to the grid.
 * GridMitLeerenEinträgenFüllen instead binds one blank entry per trace. Both hook Binder_RowChange
 * so each row the binder reports gets recoloured, then call GridUndFensterGrößeAnpassen;
 * GridFüllen also highlights one bookmarked row.
 */
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls;
using ZendazaControls;
using System.Collections.Generic;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    class GridHelper
    {
        public static void GridFüllen(CalvitroDataGrid2 grid, List<TraceContainer> traceContainerListe, MultiSelectTree multiSelect, IApplication application, bool plotnamenKürzen, IList<Trace> m_traces, AuswertungsWindow window, int leszeichenZeile)
        {
            // Both are cleared before the report is built, so a null report leaves an empty grid
            // rather than the previous rows.
            traceContainerListe.Clear();
            grid.Rows.Clear();

            List<string> stringListe = BerichtErstellen.Do(m_traces, plotnamenKürzen, application);
            if (stringListe == null) return;

            foreach (string item in stringListe)
            {
                TraceContainer tr = new TraceContainer
                {
                    Auswertung = item
                };

                traceContainerListe.Add(tr);
            }

            CalvitroDataGrid2CollectionBinder<TraceContainer> binder = new CalvitroDataGrid2CollectionBinder<TraceContainer>(traceContainerListe);
            binder.RowChange += Binder_RowChange;
            binder.Excecute(grid);
            grid.Visibility = System.Windows.Visibility.Visible;
            // Runs after binding, when the grid rows exist to be highlighted.
            Lesezeichen(leszeichenZeile, grid);
            GridUndFensterGrößeAnpassen(grid, window);
        }

        private static void Lesezeichen(int leszeichenZeile, CalvitroDataGrid2 grid)
        {
            // An index outside 0 to Count-1 falls back to the first row; for example, 7 with 5
            // rows highlights row 0. With no rows, the loop does nothing.
            if (leszeichenZeile < 0 || leszeichenZeile > grid.Rows.Count-1) leszeichenZeile = 0;

            for (int i = 0; i < grid.Rows.Count; i++)
            {
                if (i == leszeichenZeile)
                {
                    // White text on black marks the bookmarked row.
                    grid.Rows[i].Format.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
                    grid.Rows[i].Format.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
                }
            }
        }

        static void Binder_RowChange(CalvitroDataGrid2CollectionBinder binder, IEnumerable<CalvitroDataGrid2.Row> rows)
        {
            RowEinfärben(rows);
        }

        public static void RowEinfärben(IEnumerable<CalvitroDataGrid2.Row> rows)
        {
            foreach (CalvitroDataGrid2.Row row in rows)
            {
                row.Format.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(190, 190, 190));
                // The background comes from the host application, so Main.Load must have stored it
                // before any row is coloured.
                row.Format.Background = Main.Application.HintergundfarbeSetzen();
            }
        }

        public static void GridMitLeerenEinträgenFüllen(CalvitroDataGrid2 grid, List<TraceContainer> traceContainerListe, IList<Trace> traces, AuswertungsWindow window)
        {
            for (int i = 0; i < traces.Count; i++)
            {
                TraceContainer tr = new TraceContainer
                {
                    Auswertung = " "
                };

                traceContainerListe.Add(tr);
            }

            CalvitroDataGrid2CollectionBinder<TraceContainer> binder = new CalvitroDataGrid2CollectionBinder<TraceContainer>(traceContainerListe);
            binder.RowChange += Binder_RowChange;
            binder.Excecute(grid);
            grid.Visibility = System.Windows.Visibility.Visible;
            GridUndFensterGrößeAnpassen(grid, window);
        }

        public static void GridUndFensterGrößeAnpassen(CalvitroDataGrid2 dataGrid, AuswertungsWindow window)
        {
            // Dataspalte wieder auf ihre Ursprüngliche Länge bringen
            foreach (CalvitroDataGrid2.Column column in dataGrid.Columns)
            {
                column.Width = window.Width - window.treeView.Width;
            }

            if (window.gridPanel.Width < 100) window.gridPanel.Width = 100;
            try
            {
                // If window minus tree minus 25 is negative, WPF rejects the width with an
                // exception and the panel falls back to 100.
                window.gridPanel.Width = window.Width - window.treeView.Width - 25;
            }
            catch
            {
                window.gridPanel.Width = 100;
            }
            
            // The window is kept at least 450 by 160; the tree container and tree are then 41 and
            // 80 below its height, so a height of 160 gives 119 and 80.
            if (window.Height < 160) window.Height = 160;
            if (window.Width < 450) window.Width = 450;
            window.treeContainer.Height = window.Height - 41;
            window.treeView.Height = window.Height - 80;
        }
    }
}
