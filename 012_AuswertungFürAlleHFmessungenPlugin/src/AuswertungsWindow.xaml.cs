/*
 * Window that evaluates the high-frequency measurements. The constructor loads the saved settings,
 * collects every trace except RT ones, fills the tree and an empty grid, and then wires the
 * events. Tree clicks and the select-all button lead to Auswerten, which filters the traces by the
 * selected data sets and refills the grid through GridNeuFüllen. The Breite button toggles
 * shortened plot names and rebuilds the tree; a click on a grid row stores it as the bookmark row.
 * The container list, the node dictionary and the selection helper are shared state passed into
 * the helper classes, and the settings are written back when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;
using Calvitro.Gui.Wpf.Controls;
using ZendazaControls;

namespace AuswertungFürAlleHFmessungen_Plugin
{
    /// <summary>
    /// Tree of the measurements (all but RT) beside the report grid. Clicking data sets in the tree
    /// evaluates their traces; a click on a report row makes it the bookmark row.
    /// </summary>
    public partial class AuswertungsWindow : CalvitroWindow
    {
        /// <summary>
        /// The same settings file name is used for loading in the constructor and for saving on
        /// close.
        /// </summary>
        private const string m_dateiName = "auswertungFürAlleHFmessungen.bin";

        private IApplication m_application;
        private IList<Trace> m_traces = new List<Trace>();
        private IList<Trace> m_ausgewählteTraces = new List<Trace>();
        private readonly List<TraceContainer> m_traceContainerListe = new List<TraceContainer>();
        /// <summary>
        /// The same dictionary is handed to MultiSelectTree and to TreeFüllen.Do, so the selection
        /// helper sees the nodes the tree fill registers.
        /// </summary>
        private readonly Dictionary<object, TreeViewItem> m_auswahlNodeDict = new Dictionary<object, TreeViewItem>();
        private MultiSelectTree m_multiSelect;
        private bool m_plotnamenKürzen;
        /// <summary>
        /// Index of the bookmark row in dataGrid.Rows; it is 0 until a row is clicked and is passed
        /// on every refill.
        /// </summary>
        private int m_lesezeichenZeile;

        public AuswertungsWindow(IApplication application)
        {
            m_application = application;
            InitializeComponent();
            Icon = WpfBitMapHelper.ConvertFrameworkElementToBitmapImageIcon(ResourcesHelper.ToFrameworkElement(Zendaza.Icons.ResourcesCached.Auswerten, 17, 17));

            // The settings must load first, because m_plotnamenKürzen is filled here and used by
            // the tree fill below.
            SettingsSpeichern.Laden(m_application, m_dateiName, this, out m_plotnamenKürzen);
            TracesHolen();
            // The selection helper must exist before TreeFüllen.Do, which receives it.
            m_multiSelect = new MultiSelectTree(m_auswahlNodeDict);
            TreeFüllen.Do(this, m_traces, m_application, m_traceContainerListe, m_multiSelect, m_auswahlNodeDict, m_plotnamenKürzen);
            GridHelper.GridMitLeerenEinträgenFüllen(dataGrid, m_traceContainerListe, m_traces, this);

            // Up comes after the tree nodes' PreviewMouseLeftButtonDown, which updates the selection.
            treeView.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(TreeView_PreviewMouseLeftButtonUp);
            dataGrid.CellClicked += new CalvitroDataGrid2.CellMouseEventHandler(DataGrid_CellClicked);
            breite.Click += new RoutedEventHandler(Breite_Click);
            allesMarkieren.Click += new RoutedEventHandler(AllesMarkieren_Click);
            einstellungen.Click += new RoutedEventHandler(Einstellungen_Click);
            this.SizeChanged += new SizeChangedEventHandler(AuswertungsWindow_SizeChanged);
            this.Closed += new EventHandler(AuswertungsWindow_Closed);
        }

        private void TracesHolen()
        {
            foreach (Trace trace in m_application.GetAllTraces())
            {
                // The same traces as Main counts before opening the window.
                if (trace.MeasurementMode.Mode != MeasurementModes.RT)
                    m_traces.Add(trace);
            }
        }

        /// <summary>
        /// Evaluates the traces of the selected data sets, in tree order.
        /// </summary>
        private void Auswerten()
        {
            // A new list is made rather than the old one cleared, so a list already handed out is
            // left unchanged.
            m_ausgewählteTraces = new List<Trace>();
            // With no selection the list stays empty, and the grid is still refilled.
            if (m_multiSelect.AusgewählteDatensätze != null)
            {
                // Iterating m_traces keeps the order of the collected traces; each trace is kept
                // when its data set is among the selected ones.
                foreach (Trace trace in m_traces)
                {
                    if (m_multiSelect.AusgewählteDatensätze.Contains(trace.GetDatensatz()))
                        m_ausgewählteTraces.Add(trace);
                }
            }
            GridNeuFüllen();
        }

        private void GridNeuFüllen()
        {
            GridHelper.GridFüllen(dataGrid, m_traceContainerListe, m_multiSelect, m_application, m_plotnamenKürzen, m_ausgewählteTraces, this, m_lesezeichenZeile);
        }

        private void TreeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Auswerten();
        }

        private void AllesMarkieren_Click(object sender, RoutedEventArgs e)
        {
            // Marking from code does not pass through the tree's mouse-up handler, so the
            // evaluation is started here explicitly.
            m_multiSelect.AlleDatensätzeMarkieren(treeView);
            Auswerten();
        }

        private void Breite_Click(object sender, RoutedEventArgs e)
        {
            // The flag is toggled first, so the tree and the grid are rebuilt with the new name
            // form.
            m_plotnamenKürzen = !m_plotnamenKürzen;
            TreeFüllen.Do(this, m_traces, m_application, m_traceContainerListe, m_multiSelect, m_auswahlNodeDict, m_plotnamenKürzen);
            GridNeuFüllen();
        }

        private void Einstellungen_Click(object sender, RoutedEventArgs e)
        {
            Einstellungen einstellungenFenster = new Einstellungen();
            einstellungenFenster.Owner = this;
            // The settings window is modeless, and every change it reports refills the grid with
            // the current state.
            einstellungenFenster.Changed += new Action(GridNeuFüllen);
            einstellungenFenster.Show();
        }

        private void DataGrid_CellClicked(CalvitroDataGrid2 grid, CalvitroDataGrid2.Cell cell, MouseEventArgs mouseArgs)
        {
            // Clicks that hit no row, such as clicks on a header or on empty space, leave the
            // bookmark unchanged.
            if (cell == null || cell.Row == null)
                return;

            // Only the row index is stored, so the bookmark survives the refill that replaces the
            // rows.
            m_lesezeichenZeile = grid.Rows.IndexOf(cell.Row);
            GridNeuFüllen();
        }

        private void AuswertungsWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridHelper.GridUndFensterGrößeAnpassen(dataGrid, this);
        }

        private void AuswertungsWindow_Closed(object sender, EventArgs e)
        {
            // Writes the current name-shortening flag to the same file that the constructor read
            // it from.
            SettingsSpeichern.Speichern(m_application, m_dateiName, this, m_plotnamenKürzen);
        }
    }
}
