/*
 * Shows a dialog listing every trace from the controller that uses the same measurement mode as
 * the given template trace, leaving out template traces themselves. The constructor fills the grid
 * with one container row per matching trace. Each selection change rebuilds the selected list from
 * the rows' tags. After the dialog closes, the caller reads SelectedTraces, DeleteMarkers and
 * DeleteLimits, and uses DialogResult to tell apply from cancel.
 */
using Calvitro.Gui.Wpf.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calvitro.Gamma
{
    /// <summary>
    /// Interaction logic for DialogTracesAuswählen.xaml
    /// </summary>
    public partial class DialogTracesAuswählen : CalvitroWindow
    {
        private List<Trace> m_selectedTraces = new List<Trace>();

        private Trace m_vorlage;


        public DialogTracesAuswählen(Trace vorlage)
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            dataGrid.SelectionChanged += DataGrid_SelectionChanged;
            dataGrid.SizeChanged += DataGrid_SizeChanged;

            // For EMC and manual measurements the marker-delete box starts unchecked; other modes
            // keep the state the XAML gives it.
            if(vorlage.MeasurementMode.Mode == MeasurementModes.EMC || vorlage.MeasurementMode.Mode == MeasurementModes.Manuelle_Messung)
            {
                markerLöschen.IsChecked = false;
            }

            m_vorlage = vorlage;
            GridFüllen();
        }

        public Trace[] SelectedTraces
        {
            get{ return m_selectedTraces.ToArray(); }
        }

        private void DataGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SpaltenBreiteAnpassen();
        }

        void DataGrid_SelectionChanged(CalvitroDataGrid2 obj)
        {
            // The list is rebuilt from scratch on every change, so it mirrors the current grid
            // selection; rows whose Tag is not a TraceAuswählenContainer are skipped.
            m_selectedTraces.Clear();

            foreach (var row in dataGrid.Selection.Rows)
	        {
                var container = (row.Tag as TraceAuswählenContainer);
                if (container != null)
                {
                    m_selectedTraces.Add(container.Tag as Trace);
                }
	        }
        }

        public bool DeleteMarkers
        {
            get { return markerLöschen.IsChecked.Value; }
        }

        public bool DeleteLimits
        {
            get { return limitsLöschen.IsChecked.Value; }
        }

        private void GridFüllen()
        {
            List<TraceAuswählenContainer> traces = new List<TraceAuswählenContainer>();

            foreach (Trace trace in Controller.Instance.GetAllTraces())
            {
                if (MessungPrüfen(trace))
                {
                    traces.Add(new TraceAuswählenContainer() { Name = trace.Name, Modus = trace.MeasurementModeName, Datum = trace.Zeit, Tag = trace, F1F2 = StartStop(trace) });
                }
            } 


            (new CalvitroDataGrid2CollectionBinder<TraceAuswählenContainer>(traces)).Excecute(dataGrid);
            // Four rows are appended after the bound rows.
            dataGrid.Rows.Add(4);
            SpaltenBreiteAnpassen();
        }

        private bool MessungPrüfen(Trace trace)
        {
            if (trace.IsVorlage) return false;

            // Only traces in the template's measurement mode are offered.
            if(m_vorlage.MeasurementMode.Mode != trace.MeasurementMode.Mode)return false;

            return true;
        }

        private string StartStop(Trace trace)
        {
            // The frequency range is used when start plus stop is non-zero, e.g. 100 and 200 give
            // "100-200"; otherwise Start and End are shown.
            if (trace.StartFrequency + trace.StopFrequency != 0)return trace.StartFrequency +"-"+ trace.StopFrequency;

            return trace.Start +"-"+ trace.End;
        }

        private void SpaltenBreiteAnpassen()
        {
            // A window width of 1022 gives a grid width of 800 and breite1 100, so the columns get
            // 400, 100, 140 and 200, which adds up to 8.4 eighths of the grid width.
            int weite = (int)(this.Width - 222);

            dataGrid.Width = weite;

            int breite1 = (int)(weite / 8);

            dataGrid.Columns[0].Width = breite1 * 4;
            dataGrid.Columns[1].Width = breite1;
            dataGrid.Columns[2].Width = breite1 * 1.4;
            dataGrid.Columns[3].Width = breite1 * 2;
        }

        private void anwenden_Click(object sender, RoutedEventArgs e)
        {            
            // DialogResult true marks apply; abbrechen_Click sets false.
            DialogResult = true;
            Close();
        }

        private void abbrechen_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
