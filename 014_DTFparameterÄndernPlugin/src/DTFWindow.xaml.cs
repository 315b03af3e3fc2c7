/*
 * Lists the TDR traces in a tree and lets the user select one or several of them, then rewrites
 * their cable loss and velocity factor. The constructor restores the saved window settings and the
 * name-shortening flag, collects the traces, fills the tree and wires the handlers. Selecting an
 * item fills the inputs and shows the trace in the drawing panel. Ausführen applies the entered
 * values either to the multi-selected records or to the single clicked trace. Closing the window
 * stores the shortening flag together with the window size.
 */
namespace DTFparameterÄndern_Plugin
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ZendazaControls;
    using Calvitro.Gamma;
    using Calvitro.Gamma.Drawings;
    using Calvitro.Gui.Wpf.Controls;
    using ResourcesCached = Zendaza.Icons.ResourcesCached;
    using static System.DateTime;

    public partial class DTFWindow : CalvitroWindow
    {
        /// <summary>
        /// Static, so each newly opened window overwrites the value for all instances.
        /// </summary>
        private static Calvitro.Gamma.IApplication m_application;
        private IList<Trace> m_traces = new List<Trace>();
        private Limits m_limits = new Limits();
        private EingabeBoxMitBinding m_textBoxEingabe = new EingabeBoxMitBinding();
        private MultiSelectTree m_multiSelect;

        /// <summary>
        /// These start values are shown in the inputs on open. Return in an input replaces them,
        /// and Ausführen sets them again from the input text.
        /// </summary>
        private double m_dBproMeterNeu = 0.101;
        private double m_verkFaktorNeu = 0.88;

        /// <summary>
        /// Holds the trace picked by a plain click. It is null after a Ctrl or Shift click and is
        /// used only when no records are multi-selected.
        /// </summary>
        private Trace m_einzeTrace;
        /// <summary>
        /// Maps each Datensatz to its tree item and is filled by TreeFüllen.Do. It must be cleared
        /// before a refill because Dictionary.Add throws on a key that is already present.
        /// </summary>
        private readonly Dictionary<object, TreeViewItem> m_auswahlNodeDict = new Dictionary<object, TreeViewItem>();

        private Calvitro.Gamma.ThemeDark m_themeDark = new Calvitro.Gamma.ThemeDark(true);

        private bool m_plotnamenKürzen = false;

        public DTFWindow(Calvitro.Gamma.IApplication application)
        {
            m_application = application;
            InitializeComponent();
            Icon = Calvitro.Gamma.Drawings.WpfBitMapHelper.ConvertFrameworkElementToBitmapImageIcon(Calvitro.Gui.Wpf.Controls.ResourcesHelper.ToFrameworkElement(ResourcesCached.FFT, 17, 17));

            dbEingabe.Text = m_dBproMeterNeu.ToString();
            verkEingabe.Text = m_verkFaktorNeu.ToString();

            // Restores the saved settings from this file into the window, with 625 and 860 as the
            // fallback sizes. SonstigeDaten carries the PlotnamenContainer written on close.
            ZendazaControls.FensterGrößeSpeichern.SettingsContainer cont = ZendazaControls.FensterGrößeSpeichern.Laden(m_application, "settingsDTFparameter.bin", 625, 860, this);

            // When nothing extra was stored, the flag keeps its default of false.
            if (cont.SonstigeDaten != null)
                m_plotnamenKürzen = (cont.SonstigeDaten as PlotnamenContainer).PlotnamenKürzen;

            this.SizeChanged += new SizeChangedEventHandler(DTFWindow_SizeChanged);
            this.Closed += new EventHandler(DTFWindow_Closed);
            // Must run before TreeFüllen.Do, because the tree is built from m_traces.
            // m_multiSelect must also exist by then, since it is passed in.
            TracesHolen();
            m_multiSelect = new ZendazaControls.MultiSelectTree(m_auswahlNodeDict);

            TreeFüllen.Do(this, m_traces, m_application, m_multiSelect, m_auswahlNodeDict, m_plotnamenKürzen);
            treeView.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(TreeView_SelectedItemChanged);

            zeichenPanel.Limits = m_limits;

            // All three inputs share one input filter.
            limitEingabe.PreviewTextInput += new TextCompositionEventHandler(LimitEingabe_PreviewTextInput);
            dbEingabe.PreviewTextInput += new TextCompositionEventHandler(LimitEingabe_PreviewTextInput);
            verkEingabe.PreviewTextInput += new TextCompositionEventHandler(LimitEingabe_PreviewTextInput);

            allesMarkieren.MouseDown += new MouseButtonEventHandler(AllesMarkieren_Click);
            ausführen.Click += new RoutedEventHandler(Ausführen_Click);
            breite.MouseDown += new System.Windows.Input.MouseButtonEventHandler(Breite_MouseDown);

            limitEingabe.KeyDown += new KeyEventHandler(LimitEingabe_KeyDown);
            dbEingabe.KeyDown += new KeyEventHandler(DbEingabe_KeyDown);
            verkEingabe.KeyDown += new KeyEventHandler(VerkEingabe_KeyDown);

            checkBoxLimitAlarm.Click += new RoutedEventHandler(CheckBoxLimitAlarm_Click);
            checkBoxDB.Click += new RoutedEventHandler(CheckBoxDB_Click);
        }

        private void AllesMarkieren_Click(object sender, RoutedEventArgs e)
        {
            m_multiSelect.AlleDatensätzeMarkieren(treeView);
        }

        /// <summary>
        /// Toggles short names and rebuilds the tree. Both the items and the dictionary are cleared
        /// first because Do adds everything again.
        /// </summary>
        private void Breite_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            m_plotnamenKürzen = !m_plotnamenKürzen;

            treeView.Items.Clear();
            m_auswahlNodeDict.Clear();

            TreeFüllen.Do(this, m_traces, m_application, m_multiSelect, m_auswahlNodeDict, m_plotnamenKürzen);
        }

        /// <summary>
        /// The factor changes only on Return with parseable text; otherwise the previous value
        /// stays.
        /// </summary>
        private void VerkEingabe_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && double.TryParse(verkEingabe.Text, out double wert))
            {
                m_verkFaktorNeu = wert;
            }
        }

        private void DbEingabe_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && double.TryParse(dbEingabe.Text, out double wert))
            {
                m_dBproMeterNeu = wert;
            }
        }


        private void CheckBoxDB_Click(object sender, RoutedEventArgs e)
        {
            // Switches the panel's unit flag; the panel setter does not redraw, so Refresh
            // follows.
            zeichenPanel.EinheitMeter = checkBoxDB.IsChecked.Value;
            zeichenPanel.Refresh();
        }

        private void CheckBoxLimitAlarm_Click(object sender, RoutedEventArgs e)
        {
            m_limits.Limitalarm = checkBoxLimitAlarm.IsChecked.Value;
            zeichenPanel.Refresh();
        }

        private void LimitEingabe_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && double.TryParse(limitEingabe.Text, out double wert))
            {
                m_limits.Limit1 = wert;
                zeichenPanel.Refresh();
            }
        }

        /// <summary>
        /// For each trace, the old loss slope is removed using the current CableLoss and the new
        /// slope is added, both on the old End. Then the length is brought to factor 1 and on to
        /// the new factor. For example, End 11 at 0.8 becomes 13.75, and then 12.1 at 0.88.
        /// CableLoss must still be the old value when KurveAuf0setzen runs.
        /// </summary>
        private void Ausführen_Click(object sender, RoutedEventArgs e)
        {
            // Text that is not a number, such as a lone separator, is ignored below as well.
            if (dbEingabe.Text == "" || verkEingabe.Text == "")
                return;

            if (m_multiSelect.AusgewählteDatensätze == null)
                return;

            if (!double.TryParse(dbEingabe.Text, out double dbWert) || !double.TryParse(verkEingabe.Text, out double verkWert))
                return;

            m_dBproMeterNeu = dbWert;
            m_verkFaktorNeu = verkWert;

            IList<Trace> alleTraces = new List<Trace>();
            foreach (Datensatz ds in m_multiSelect.AusgewählteDatensätze)
            {
                // Only the first trace of each selected record is changed.
                alleTraces.Add(ds.Traces[0]);
            }

            // The single clicked trace is used only when no records are multi-selected.
            if (m_einzeTrace != null && alleTraces.Count == 0)
                alleTraces.Add(m_einzeTrace);

            foreach (Calvitro.Gamma.Trace trace in alleTraces)
            {
                KurvenParameterÄndern.KurveAuf0setzen(trace, trace.CableLoss);
                KurvenParameterÄndern.KurveNeuBerechnen(trace, m_dBproMeterNeu);
                trace.CableLoss = m_dBproMeterNeu;

                trace.End = KurvenParameterÄndern.VerkürzungsfaktorAuf1setzen(trace.End, trace.RelativePropagationVelocy);
                trace.End = KurvenParameterÄndern.Verkürzungsfaktor1nachNeu(trace.End, m_verkFaktorNeu);
                trace.RelativePropagationVelocy = m_verkFaktorNeu;
                m_application.SetUnsaved(trace.GetDokument());

                // Each assignment redraws, so the panel ends up showing the last trace.
                zeichenPanel.TraceZeichnen = trace;

                TraceParameterAnzeigen(trace);
            }
        }

        private void LimitEingabe_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            m_textBoxEingabe.EingabeBox_PreviewTextInput(sender, e);
        }

        /// <summary>
        /// Any selection shows the trace and its values in the inputs. A plain click also drops the
        /// multi-selection and makes this trace the single target, while Ctrl or Shift leaves the
        /// multi-selection to ZendazaControls.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem tvi = e.NewValue as TreeViewItem;

            if (tvi == null)
                return;

            Datensatz selectedDatensatz = tvi.Tag as Datensatz;

            if (selectedDatensatz == null)
                return;

            Trace t = selectedDatensatz.Traces[0];

            dbEingabe.Text = t.CableLoss.ToString();
            verkEingabe.Text = t.RelativePropagationVelocy.ToString();

            zeichenPanel.TraceZeichnen = t;

            // The modifiers are read at the moment the selection changes, not from the event.
            bool ctrlHeld = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
            bool shiftHeld = Keyboard.Modifiers.HasFlag(ModifierKeys.Shift);

            if (!ctrlHeld && !shiftHeld)
            {
                m_multiSelect.AusgewählteItemsClear();
                ItemBackroundFarbeZurücksetzen();

                m_einzeTrace = t;
                TraceParameterAnzeigen(t);
            }
            else
                m_einzeTrace = null;
        }
        private void TraceParameterAnzeigen(Trace trace)
        {
            labelDbm.Content = "dB/m " + trace.CableLoss.ToString();
            labelVerkürzungsFaktor.Content = "Verk  " + trace.RelativePropagationVelocy.ToString();
            labelF1.Content = "F1     " + trace.StartFrequency.ToString();
            labelF2.Content = "F2     " + trace.StopFrequency.ToString();
        }

        /// <summary>
        /// Walks the top-level items, each tagged with a Datensatz by TreeFüllen. It clears the
        /// multi-select flag and restores the theme background only on those that were marked.
        /// </summary>
        private void ItemBackroundFarbeZurücksetzen()
        {
            foreach (TreeViewItem item in treeView.Items)
            {
                if ((item.Tag as Datensatz).IsMultiselected)
                {
                    (item.Tag as Datensatz).IsMultiselected = false;
                    TreeViewItem tviBackroundFarbeÄndern = m_auswahlNodeDict[item.Tag as Datensatz];
                    tviBackroundFarbeÄndern.Background = Calvitro.Gamma.Drawings.WpfBitMapHelper.ColorBrushErzeugen(m_themeDark.TreeViewItemBackround);
                }
            }
        }
        /// <summary>
        /// Saves the shortening flag with the window settings under the same file name that the
        /// constructor loads.
        /// </summary>
        private void DTFWindow_Closed(object sender, EventArgs e)
        {
            PlotnamenContainer cont = new PlotnamenContainer(m_plotnamenKürzen);
            ZendazaControls.FensterGrößeSpeichern.Speichern(this, cont, m_application, "settingsDTFparameter.bin");
        }

        /// <summary>
        /// Reads through Main.Application rather than m_application. If that is null, the list
        /// stays empty and so does the tree.
        /// </summary>
        private void TracesHolen()
        {
            if (Main.Application == null)
                return;

            foreach (Trace trace in Main.Application.GetAllTraces())
            {
                if (trace.MeasurementMode.Mode == MeasurementModes.TDR)
                    m_traces.Add(trace);
            }
        }

        /// <summary>
        /// No layout is applied while the window is maximized.
        /// </summary>
        private void DTFWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowState.ToString() == "Maximized")
                return;

            AutoSize.Size(this);
        }
    }
}
