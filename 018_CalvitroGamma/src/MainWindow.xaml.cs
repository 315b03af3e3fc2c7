/*
 * Builds the program window around the shared Controller. The constructor wires the controller,
 * plot panel, data tree, property grid and device grid to each other, then restores the dock
 * layout and window size and loads the plug-ins. The current document comes from the tree
 * selection, or else from the plotted data set, and the file and print commands act on it.
 * Controller selection changes are mirrored into the tree and property grid, and a tree selection
 * switches the command stack. Device import runs through a serial port whose events fill the
 * import grid. Closing saves layout and window size only after the document and plug-in checks let
 * it go.
 */
using Calvitro.Gamma.Lizensierung;
using Calvitro.Gui.Wpf.Controls;
using Calvitro.Gui.Wpf.Controls.Docking;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZendazaControls;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The program window: data explorer, plot, properties and device import in a dock panel,
    /// the menus, and the plug-ins.
    /// </summary>
    public partial class MainWindow : CalvitroWindow
    {
        /// <summary>
        /// FensterGrößeSpeichern loads the window position and size from this file name in the
        /// constructor and saves them to it in Window_Closing, so both calls must use the same
        /// name.
        /// </summary>
        private const string FensterDatei = "mainwindow.bin";

        private readonly Controller m_controller;
        private readonly ThemeDark m_systemFarben = new ThemeDark(true);
        private readonly MeinZeichenPanel m_zeichenPanel = new MeinZeichenPanel();
        private readonly TreeViewHandler m_treeViewHandler;
        private readonly DockContenPanelSerialisationParameter m_dockParameter;
        /// <summary>
        /// The drag-and-drop manager built in the constructor gets this same list by reference.
        /// </summary>
        private readonly List<Trace> m_rs232AuswahlListe = new List<Trace>();
        /// <summary>
        /// These are the rows of the device import grid: each loaded trace is appended, and the
        /// whole list is bound to the grid again.
        /// </summary>
        private readonly List<RS232TraceContainer> m_rs232Traces = new List<RS232TraceContainer>();
        private readonly DragAndDropManagerRS232Import m_dragAndDropRS232;
        /// <summary>
        /// This is null until the first connect, and each connect attempt made while no port is
        /// connected replaces it with a new port.
        /// </summary>
        private MySerialPort m_port;

        public MainWindow()
        {
            // The culture is set before InitializeComponent so that the controls it creates are
            // built under the chosen UI culture; an empty setting keeps the current culture.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.Language))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(Properties.Settings.Default.Language);
            }

            InitializeComponent();

            m_controller = Controller.Instance;
            m_controller.SystemFarben = m_systemFarben;
            // These controller handlers are attached before PluginManager.LoadPlugins runs at the
            // end of the constructor.
            m_controller.PluginMenüHinzugefügt += item => pluginMenü.Items.Add(item);
            m_controller.DatensatzÖffnen += DatensatzZeigen;
            m_controller.Selection.Changed += Selection_Changed;

            DockContentPanel.SetDock(m_zeichenPanel, DockPosition.Content);
            DockContentPanel.SetHeaderText(m_zeichenPanel, "Plot");
            // The plot panel goes in at index 1 of the dock panel's children, which puts it after
            // the first child from the XAML.
            dockPanel.Children.Insert(1, m_zeichenPanel);

            // This has to come after InitializeComponent because it needs the datenExplorer
            // control; after it, the plot panel and the tree handler hold references to each
            // other.
            m_treeViewHandler = new TreeViewHandler(datenExplorer, m_systemFarben, m_zeichenPanel);
            m_zeichenPanel.SetTreeViewHandler = m_treeViewHandler;
            m_zeichenPanel.ThemeDarkSetzen(m_systemFarben);
            // Clicking a limit or a marker in the plot selects its node in the tree.
            m_zeichenPanel.LimitClick += limit => m_treeViewHandler.NodeAuswählen(limit);
            m_zeichenPanel.MarkerClick += marker => m_treeViewHandler.NodeAuswählen(marker);

            datenExplorer.SelectedItemChanged += DatenExplorer_SelectedItemChanged;
            datenExplorer.PreviewKeyDown += DatenExplorer_PreviewKeyDown;

            m_dragAndDropRS232 = new DragAndDropManagerRS232Import(datenExplorer, rs232Grid, m_rs232AuswahlListe);
            datenExplorer.PreviewMouseMove += m_dragAndDropRS232.Tree_PreviewMouseMove;
            rs232Grid.PreviewMouseMove += m_dragAndDropRS232.Grid_PreviewMouseMove;
            rs232Grid.PreviewMouseRightButtonDown += m_dragAndDropRS232.Grid_PreviewMouseRightButtonDown;
            rs232Grid.SelectionChanged += m_dragAndDropRS232.Grid_SelectionChanged;

            // This must be created before LayoutLaden, which passes it to dockPanel.SetConfig so
            // that the saved layout is mapped onto these four panels.
            m_dockParameter = new DockContenPanelSerialisationParameter(gerätImport, datenExplorer, propertyGrid, m_zeichenPanel);
            LayoutLaden();

            var fenster = FensterGrößeSpeichern.Laden(m_controller, FensterDatei, 800, 1200, this);
            Width = fenster.Breite;
            Height = fenster.Höhe;
            Top = fenster.Top;
            Left = fenster.Left;

            // The menu entry is enabled only if the file existed when the window was built, and
            // ÄnderungsLog_Click relies on that when it reads the file.
            änderungsLog.IsEnabled = File.Exists(ÄnderungsLogDatei);
            Title = "Mesprove" + (m_controller.IsDemoMode ? " - " + GlobalTranslatorService.Translate("Demoversion") : string.Empty);

            // While the plug-ins load, the status line shows each plug-in's name, and it is
            // cleared once LoadPlugins returns.
            PluginManager.LoadPluginName += name => statusZeile.Text = name;
            PluginManager.LoadPlugins(m_controller);
            statusZeile.Text = string.Empty;
        }

        private static string ÄnderungsLogDatei
        {
            get { return Path.Combine(Mesprove.App.StartupPath, "Änderungslog.txt"); }
        }

        #region Dokument der Auswahl

        private object AusgewähltesObjekt
        {
            // This is null when nothing is selected or when the selected item is not a
            // TreeViewItem.
            get { return (datenExplorer.SelectedItem as TreeViewItem)?.Tag; }
        }

        /// <summary>
        /// The document of the node selected in the tree, else that of the plotted data set.
        /// </summary>
        private Dokument AktuellesDokument
        {
            get
            {
                object tag = AusgewähltesObjekt;
                // For example, a selected Marker node gives the marker's document, while no
                // selection, or a node of another type, falls back to the document of the data set
                // on the plot.
                Dokument dokument = tag as Dokument
                    ?? (tag as Datensatz)?.GetDokument()
                    ?? (tag as Trace)?.GetDokument()
                    ?? (tag as Marker)?.GetDokument()
                    ?? (tag as Limit)?.GetDokument()
                    ?? m_zeichenPanel.DatensatzZeichnen?.GetDokument();
                // The message is shown here, so callers that get null only skip their action and
                // show nothing more.
                if (dokument == null)
                {
                    new MyMessageBox(GlobalTranslatorService.Translate("Bitte ein Dokument auswählen")).ShowDialog();
                }
                return dokument;
            }
        }

        private void DatensatzZeigen(Datensatz datensatz)
        {
            m_zeichenPanel.DatensatzZeichnen = datensatz;
            // the plug-in may have changed the trace drawers of the data set already shown
            m_zeichenPanel.Neuzeichnen();
            // Selecting the data set's node keeps the tree in step with the plot.
            m_treeViewHandler.SelectNodes(new object[] { datensatz });
        }

        #endregion

        #region Baum, Auswahl und Tasten

        private void DatenExplorer_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            AnklickHelfer.Helfer(sender, datenExplorer, m_zeichenPanel, propertyGrid);
            object tag = AusgewähltesObjekt;
            // This is the same chain as AktuellesDokument but without the plot fallback and
            // without a message, so selecting a node outside any document keeps the previous
            // command stack.
            Dokument dokument = tag as Dokument ?? (tag as Datensatz)?.GetDokument() ?? (tag as Trace)?.GetDokument()
                ?? (tag as Marker)?.GetDokument() ?? (tag as Limit)?.GetDokument();
            if (dokument != null)
            {
                commandControl.CommandStack = m_controller.GetCommandStack(dokument);
            }
        }

        private void DatenExplorer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 on a node whose header can edit its name starts renaming, and the key is marked
            // handled so TreeKeyDownHelfer does not see it.
            if (e.Key == Key.F2 && (datenExplorer.SelectedItem as TreeViewItem)?.Header is TreeViewItemEditNameControl editName)
            {
                editName.InitEditMode();
                e.Handled = true;
                return;
            }
            TreeKeyDownHelfer.Do(sender, m_zeichenPanel, e, datenExplorer, m_treeViewHandler, propertyGrid);
        }

        private void Selection_Changed(object sender)
        {
            var auswahl = m_controller.Selection.Cast<object>().ToList();
            m_treeViewHandler.SelectNodes(auswahl);
            // A single item goes in as one object; any other count, including an empty selection,
            // goes in as a list.
            if (auswahl.Count == 1)
                propertyGrid.SetSelectedObject(auswahl[0]);
            else
                propertyGrid.SetSelectedObjects(auswahl);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // F5 to F9 start the plug-in whose menu item carries that shortcut.
            foreach (var item in pluginMenü.Items.OfType<MenuItem>())
            {
                var shortCut = item.Tag as PluginShortCutKontainer;
                // The key name is compared as text, e.g. Key.F6 gives "F6".
                if (shortCut != null && shortCut.ShortCut == e.Key.ToString())
                {
                    shortCut.Starten();
                    e.Handled = true;
                    return;
                }
            }

            // The Ctrl shortcuts are checked only after the plug-in shortcuts, and they call the
            // menu handlers, which accept the KeyEventArgs as RoutedEventArgs.
            switch (StrgÜbersetzer.Do(e))
            {
                case "STRG + O":
                    Öffnen_Click(sender, e);
                    e.Handled = true;
                    return;
                case "STRG + I":
                    Importieren_Click(sender, e);
                    e.Handled = true;
                    return;
                case "STRG + S":
                    Speichern_Click(sender, e);
                    e.Handled = true;
                    return;
            }

            // Only a key that was not taken above reaches the plot panel.
            m_zeichenPanel.KeyDownEventMainWindow(sender, e);
        }

        #endregion

        #region Menü Datei

        private void Öffnen_Click(object sender, RoutedEventArgs e)
        {
            m_controller.OpenDokumente();
        }

        private void Importieren_Click(object sender, RoutedEventArgs e)
        {
            Import.Importieren();
        }

        private void Speichern_Click(object sender, RoutedEventArgs e)
        {
            // When no document can be found, AktuellesDokument has already shown its message; this
            // holds for every handler below that uses it.
            var dokument = AktuellesDokument;
            if (dokument != null)
                m_controller.SaveDokument(dokument);
        }

        private void SpeichernUnter_Click(object sender, RoutedEventArgs e)
        {
            var dokument = AktuellesDokument;
            if (dokument != null)
                m_controller.SaveAsDokument(dokument);
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            var dokument = AktuellesDokument;
            if (dokument != null)
                Export.Exportieren(dokument);
        }

        private void Pdf_Click(object sender, RoutedEventArgs e)
        {
            var dokument = AktuellesDokument;
            // The PDF is made from the document's name and all of its data sets.
            if (dokument != null)
                PdfHelper.CreatePdf(dokument.Name, dokument.Datensätze);
        }

        private void Bild_Click(object sender, RoutedEventArgs e)
        {
            // This exports only the plotted data set, and when nothing is plotted it shows no
            // message and does nothing.
            if (m_zeichenPanel.DatensatzZeichnen != null)
                TraceAlsBitmapExportieren.Do(m_zeichenPanel.DatensatzZeichnen, m_systemFarben);
        }

        /// <summary>
        /// The three print menu items share this method and differ only in the printer they pass.
        /// </summary>
        private void Drucken(PrinterSelection printerSelection)
        {
            var dokument = AktuellesDokument;
            if (dokument != null)
                DokumentPrint.DoDokument(dokument, printerSelection);
        }

        private void DruckenDrucker1_Click(object sender, RoutedEventArgs e)
        {
            Drucken(PrinterSelection.Printer1);
        }

        private void DruckenDrucker2_Click(object sender, RoutedEventArgs e)
        {
            Drucken(PrinterSelection.Printer2);
        }

        private void DruckenStandard_Click(object sender, RoutedEventArgs e)
        {
            Drucken(PrinterSelection.Standard);
        }

        private void Beenden_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Menü Extras und Hilfe

        private void Einstellungen_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks, so the logo reset and the redraw run only after the settings
            // dialog is closed.
            new Einstellungen(m_controller).ShowDialog();
            KurveZeichnenParameterFromSettings.Instance.ResetLogo();
            m_zeichenPanel.Neuzeichnen();
            // icon sizes and mode colours of the data sets; the document nodes keep their unsaved mark
            foreach (Datensatz datensatz in m_controller.GetAllDatensätze().Where(d => d.Traces.Count > 0 && !d.Traces[0].IsVorlage))
            {
                // The filter above skips data sets without traces, so Traces[0] always exists
                // here, and it also skips sets whose first trace is a template.
                DatensatzItemHeaderIconNeuZeichnen.Do(datensatz.Traces[0], datenExplorer, m_treeViewHandler.ChapterNodeDict);
            }
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            // Skip(1) drops the first element of GetCommandLineArgs, the program path, so only the
            // start arguments are passed on.
            Mesprove.App.UpdateMe(false, Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        private void ÄnderungsLog_Click(object sender, RoutedEventArgs e)
        {
            new ÄnderungsLogAnzeigen(File.ReadAllText(ÄnderungsLogDatei)).ShowDialog();
        }

        private void Info_Click(object sender, RoutedEventArgs e)
        {
            new Info().ShowDialog();
        }

        private void Lizenz_Click(object sender, RoutedEventArgs e)
        {
            new Lizens().ShowDialog();
        }

        #endregion

        #region Geräte Import

        private void GerätVerbinden_Click(object sender, RoutedEventArgs e)
        {
            // The import panel is expanded even when a device is already connected.
            DockContentPanel.SetIsCollapsed(gerätImport, false);
            // The early return keeps an open connection from being replaced by a new port.
            if (m_port != null && m_port.IsConnected)
            {
                return;
            }
            // The connect button stays disabled until Port_ConnectionChanged enables it again
            // after a failure, or Gerät_TracesLoadFinished does so after the transfer.
            verbinden.IsEnabled = false;
            statusZeile.Text = GlobalTranslatorService.Translate("Gerät wird gesucht");
            m_port = new MySerialPort();
            m_port.ConnectionChanged += Port_ConnectionChanged;
            m_port.Connect();
        }

        private void Port_ConnectionChanged(object sender, EventArgs e)
        {
            var port = sender as MySerialPort;
            // A missing port, a port that is not connected, or a port without a device all count
            // as no device found.
            if (port == null || !port.IsConnected || port.Gerät == null)
            {
                statusZeile.Text = GlobalTranslatorService.Translate("Kein Gerät gefunden");
                verbinden.IsEnabled = true;
                abbrechen.IsEnabled = false;
                return;
            }
            statusZeile.Text = port.Gerät.Name;
            abbrechen.IsEnabled = true;
            // The handlers are attached before GetTraces so that the events of the transfer reach
            // them.
            port.Gerät.TraceLoaded += Gerät_TraceLoaded;
            port.Gerät.TracesLoadFinished += Gerät_TracesLoadFinished;
            port.Gerät.GetTraces();
        }

        private void Gerät_TraceLoaded(Trace trace)
        {
            m_rs232Traces.Add(new RS232TraceContainer { Tag = trace, Name = trace.Name, Modus = trace.MeasurementModeName, Datum = trace.Zeit });
            // A new binder binds the whole list to the grid each time a trace arrives, and it
            // colours the rows that change.
            var binder = new CalvitroDataGrid2CollectionBinder<RS232TraceContainer>(m_rs232Traces);
            binder.RowChange += (b, rows) => RS232GridHelper.RowEinfärben(rows);
            binder.Excecute(rs232Grid);
        }

        private void Gerät_TracesLoadFinished(object sender, EventArgs e)
        {
            abbrechen.IsEnabled = false;
            verbinden.IsEnabled = true;
            statusZeile.Text = string.Empty;
        }

        private void GerätAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            // This only asks the device's worker to cancel and leaves the buttons as they are.
            if (m_port != null && m_port.Gerät != null)
            {
                m_port.Gerät.Worker.CancelAsync();
            }
        }

        #endregion

        #region Layout und Schließen

        private void LayoutLaden()
        {
            // An empty or blank saved layout leaves the layout from the XAML unchanged.
            string layout = SettingsImArbeitsOrdnerSichern.DocPanelSettingsLaden();
            if (string.IsNullOrWhiteSpace(layout))
            {
                return;
            }
            try
            {
                dockPanel.SetConfig(layout, m_dockParameter);
            }
            catch (Exception)
            {
                // A layout that cannot be read keeps the layout of the window file.
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The loop runs over a copy of the documents. The close is cancelled at the first
            // document for which DokumentBereitsgespeichert returns true, and the remaining
            // documents are not checked.
            foreach (var dokument in m_controller.Dokumente.ToList())
            {
                if (m_controller.DokumentBereitsgespeichert(dokument))
                {
                    e.Cancel = true;
                    return;
                }
            }

            // When the plug-ins refuse to unload, the close is cancelled before anything has been
            // saved.
            if (!PluginManager.UnloadPlugins(true))
            {
                e.Cancel = true;
                return;
            }

            // Layout and window size are written only after both checks have passed, so a
            // cancelled close stores nothing.
            SettingsImArbeitsOrdnerSichern.DockPanelSettingsSpeichern(dockPanel.GetConfig(m_dockParameter));
            FensterGrößeSpeichern.Speichern(this, m_controller, FensterDatei);

            if (m_port != null)
            {
                m_port.Dispose(false);
            }
        }

        #endregion
    }
}
