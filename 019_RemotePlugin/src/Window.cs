/*
 * Hosts the main window of a remote measuring-device plugin. It asks for a device type in a modal
 * dialog, creates a BackgroundService for that type and routes the service's events (measurement
 * points, calibration status, init answers, close and abort) into the shared Data object and
 * helper classes that redraw the display panel. m_data, m_markerLimit, m_messkurven and the theme
 * object m_systemFarben are shared by reference with many helpers. The constructor restores saved
 * settings and then runs Start before building the mode and click-event objects, which capture the
 * service and device type as they stand at that moment. Closing the window saves the dark-mode
 * flag, function keys and window size, then ends the service session.
 */
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;
using Calvitro.Gui.Wpf.Controls;
using ResourcesCached = Zendaza.Icons.ResourcesCached;
using ZendazaControls;
using System;
using System.Windows;
using System.Windows.Input;

namespace Remote_Plugin
{
    public partial class Window : CalvitroWindow
    {
        private IApplication m_application;

        /// <summary>
        /// Set as the window's DataContext and handed to every helper, so background-service
        /// callbacks and click handlers all write into this one instance.
        /// </summary>
        public Data m_data { get; set; }

        /// <summary>
        /// Replaced rather than modified when the theme changes, so every object holding the
        /// previous instance has to be given the new one.
        /// </summary>
        private ThemeDark m_systemFarben = new ThemeDark();

        /// <summary>
        /// Stays null until Start creates it, and is set back to null by DisposeBackgroundService.
        /// </summary>
        private BackgroundService m_backgroundService;

        /// <summary>
        /// Holds the type chosen in the selection dialog; Undefiniert means no device was picked.
        /// </summary>
        public MessgeräteTyp.BenutztesGerät m_messgeräteTypEnum;

        private ExportMessungenZähler m_exportZähler = new ExportMessungenZähler();

        private ExportDaten m_exportDaten = new ExportDaten();

        private MarkerLimit m_markerLimit = new MarkerLimit();

        private Uhr m_uhr = new Uhr();

        private AnzeigeStatus m_anzeigeBoolwerte = new AnzeigeStatus();

        private readonly MessPlotZeichnen m_kurveZeichnen = new MessPlotZeichnen();

        /// <summary>
        /// Shown non-modally in Start and closed when the first read result arrives, when the close
        /// event completes, or when this window closes.
        /// </summary>
        private MessgerätSuchen m_messgeräteSuchenFenster;

        private Messkurven m_messkurven = new Messkurven();

        /// <summary>
        /// Replaced in Window_Loaded by the table that RtlKundentabelleLaden loads.
        /// </summary>
        public RtlTabelle m_rtlKundenDatenTabelle = new RtlTabelle();

        private KalibrierenAsync m_kalibrieren;

        public Backup m_settingsBackup = new Backup();

        private MessModiClickEvents m_messModusClickEvents;

        private TextBoxClickEvents m_tastaturClickEvents;

        private SchnellÜbersetzer m_schnellÜbersetzer = new SchnellÜbersetzer();

        private MarkerClickEvents m_markerClickEvents;

        private LimitClickEvent m_limitClickEvents;

        /// <summary>
        /// Each export returns a path that is stored here and passed to the next export, so the
        /// last path is kept for the session.
        /// </summary>
        private string m_backuppfad = "";

        private MaussteuerungPanel m_mausSteuerung;

        public Window(IApplication application)
        {
            InitializeComponent();
            // Dark theme is the default; it is replaced below only when the saved settings hold a
            // SystemSettingsContainer.
            m_systemFarben = new ThemeDark(true);

            m_data = new Data();
            this.DataContext = m_data;

            m_schnellÜbersetzer.Init();
            this.Icon = WpfBitMapHelper.ConvertFrameworkElementToBitmapImageIcon(Calvitro.Gui.Wpf.Controls.ResourcesHelper.ToFrameworkElement(ResourcesCached.Remote, 17, 17));

            m_application = application;
            FensterGrößeSpeichern.SettingsContainer container = FensterGrößeSpeichern.Laden(m_application, "Remote.bin", 890, 1104, this);
            // The `as` cast yields null when SonstigeDaten is of another type, so Laden can
            // receive null here, while the theme below is read only when the type matches.
            FunktionsTastenSpeicherManager.Laden((container.SonstigeDaten as SystemSettingsContainer));
            if (container.SonstigeDaten is SystemSettingsContainer)
            {
                m_systemFarben = new ThemeDark((container.SonstigeDaten as SystemSettingsContainer).DarkMode);
            }

            this.Loaded += Window_Loaded;
            Closed += Window_Closed;
            SizeChanged += Window_SizeChanged;

            // Must run before the mode selection and the click-event objects below, because they
            // receive m_backgroundService and m_messgeräteTypEnum as Start leaves them.
            Start();
            // The backup is initialised from m_data before the mode is forced to DTF.
            m_settingsBackup.Initialisieren(m_data);
            m_data.Enums.MessModus = MessmodusEnums.Modus.DTF;
            MessModi.auswählen(this, m_data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, MessmodusEnums.Modus.DTF, m_systemFarben);
            MessmodusAuswahl.ModusName(this, m_data.Enums, new ThemeDark(true));

            // Called once with null arguments to apply the minimum size and panel layout; the
            // handler reads neither argument.
            Window_SizeChanged(null, null);

            // Each click-event object receives the current theme; farbeÄndern_Click pushes later
            // theme instances to them.
            m_messModusClickEvents = new MessModiClickEvents(m_data, m_markerLimit, m_systemFarben, this, m_messgeräteTypEnum, m_backgroundService, m_settingsBackup);
            m_messModusClickEvents.ClickEventsInit();

            m_tastaturClickEvents = new TextBoxClickEvents(m_data, m_markerLimit, m_systemFarben, this, m_messgeräteTypEnum, m_backgroundService);
            m_tastaturClickEvents.ClickEventsInit();

            m_markerClickEvents = new MarkerClickEvents(m_data, m_markerLimit, this);
            m_markerClickEvents.ClickEventsInit();

            m_limitClickEvents = new LimitClickEvent(m_data, m_markerLimit, m_systemFarben, this, m_messgeräteTypEnum);
            m_limitClickEvents.ClickEventsInit();

            m_mausSteuerung = new MaussteuerungPanel(this);
            // Preview is the tunnelling event, so the panel sees mouse-down before child elements
            // can handle it.
            AnzeigePanel.PreviewMouseDown += AnzeigePanel_PreviewMouseDown;
        }

        private void AnzeigePanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // Only left clicks are forwarded, together with the active curve, to the
                // mouse-control panel.
                m_mausSteuerung.MouseDown(e, this, m_messkurven.KurveAktiv, m_markerLimit, m_data);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
            ModusKnöpfeStartfarbe.Einfärben(this, m_systemFarben, m_data);
            RtlKundentabelleLaden rtlDatenTable = new RtlKundentabelleLaden();
            // Replaces the empty table created at field initialisation.
            m_rtlKundenDatenTabelle = rtlDatenTable.WerteLaden();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the window at its minimum size: a window dragged to 1000 wide is set back to
            // 1204.
            if (Width < 1204)
            {
                Width = 1204;
            }

            if (Height < 946)
            {
                Height = 946;
            }

            // The display panel takes the width left beside the parameter box: a width of 1204
            // with a 300-wide box gives 1204 - 300 - 14 = 890.
            AnzeigePanel.Width = Width - ParametergroupBox.ActualWidth - 14;
            // Likewise for height: 946 with a 56-high export area gives 946 - 56 - 90 = 800.
            AnzeigePanel.Height = Height - messungExport.ActualHeight - 90;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The search window is separate and non-modal, so it is closed here rather than left
            // open after the main window.
            if (m_messgeräteSuchenFenster != null && m_messgeräteSuchenFenster.IsVisible)
            {
                m_messgeräteSuchenFenster.Close();
            }

            // Only the dark-mode flag goes into the container, which is saved along with the
            // function keys and the window size.
            SystemSettingsContainer systemSettingsContainer = new SystemSettingsContainer(m_systemFarben.IsDarkMode);
            FunktionsTastenSpeicherManager.Speichern(systemSettingsContainer);
            FensterGrößeSpeichern.Speichern(this, systemSettingsContainer, m_application, "Remote.bin");
            // Null-conditional because Start returns without creating a service when no device was
            // chosen.
            m_backgroundService?.SessionClose();
        }

        private void Start()
        {
            Geräteauswahl gerät = new Geräteauswahl(m_systemFarben);
            // Blocks until the selection dialog closes; its Gerät property then holds the choice.
            gerät.ShowDialog();
            m_messgeräteTypEnum = gerät.Gerät;

            if (m_messgeräteTypEnum == MessgeräteTyp.BenutztesGerät.Undefiniert)
            {
                // Leaves m_backgroundService null; later handlers that use it rely on the window
                // closing here.
                Close();
                return;
            }

            // Releases any earlier service before a new one is created for the chosen type.
            DisposeBackgroundService();
            m_backgroundService = new BackgroundService(m_messgeräteTypEnum);
            m_backgroundService.BitteWarten = false;
            m_backgroundService.SetParameterAsync(m_data);

            // Handlers are attached before InitAsync and StartAsync, so the service's results are
            // delivered to these methods.
            m_backgroundService.MesspunkteAuslesen += BackgroundServiceReadCompleted;
            m_backgroundService.KalStatusKomplett += BackgroundServiceCalStatusCompleted;
            m_backgroundService.InitKomplett += BackgroundServiceInitCompleted;
            m_backgroundService.CloseKomplett += BackgroundServiceCloseCompleted;
            m_backgroundService.InitAbbruch += BackgroundServiceInitAbbruch;
            m_backgroundService.CalKomplettGelesen += BackgroundServiceCalReadCompleted;
            m_backgroundService.KalibrierungFertig += BackgroundServiceKalibrierungFertig;

            // Init, abort and start are issued in this order without waiting; their outcomes come
            // back through the events above.
            m_backgroundService.InitAsync();
            m_backgroundService.AbbruchAsync();
            m_backgroundService.StartAsync();

            m_messgeräteSuchenFenster = new MessgerätSuchen(m_systemFarben);
            m_messgeräteSuchenFenster.SetGerätetyp(m_messgeräteTypEnum);
            m_messgeräteSuchenFenster.Show();
            // The calibration helper is bound to this service instance, so it is created only
            // after the service exists.
            m_kalibrieren = new KalibrierenAsync(m_backgroundService, m_systemFarben);
        }

        /// <summary>
        /// Detaches the read handler, disposes the service and clears the field, so a second call
        /// returns at the null check.
        /// </summary>
        public void DisposeBackgroundService()
        {
            if (m_backgroundService == null)
            {
                return;
            }

            m_backgroundService.MesspunkteAuslesen -= BackgroundServiceReadCompleted;
            m_backgroundService.Dispose();
            m_backgroundService = null;
        }

        private void BackgroundServiceReadCompleted(BackgroundService.MesspunkteAusgelesenErgebnis result)
        {
            // The first read result ends the search phase by closing the search window if it is
            // still loaded.
            if (m_messgeräteSuchenFenster.IsLoaded)
            {
                m_messgeräteSuchenFenster.Close();
            }

            // Null or empty point arrays are dropped before anything is assigned, so the curve and
            // point count keep their previous state.
            if (result.Messpunkte == null)
            {
                return;
            }
            if (result.Messpunkte.Length == 0)
            {
                return;
            }

            MesskurveReadCompleted.Zuweisen(this, m_messkurven, m_data, result, m_schnellÜbersetzer, m_uhr, m_anzeigeBoolwerte, m_markerLimit);
            labelMesspunkte.Content = m_messkurven.KurveAktiv.Length.ToString();

            KurveZeichnen();
            // Each completed read triggers a calibration-status query, answered through
            // KalStatusKomplett in BackgroundServiceCalStatusCompleted.
            m_backgroundService.KalStatusAbfragenAsync();
        }

        private void KurveZeichnen()
        {
            AnzeigePanel.AnzeigePanelRefresh(m_schnellÜbersetzer, m_rtlKundenDatenTabelle, m_data, this, m_kurveZeichnen, m_markerLimit, m_anzeigeBoolwerte, m_backgroundService, m_exportZähler, m_messkurven, m_systemFarben);
        }

        private void BackgroundServiceCalStatusCompleted(Data data)
        {
            // Only KalOn is taken from the reported data; the current F1 and F2 are kept as the
            // F1alt and F2alt values.
            m_data.KalOn = data.KalOn;

            m_data.F1alt = m_data.F1;
            m_data.F2alt = m_data.F2;
            // Clearing BitteWarten lets stopButton_Click act again.
            m_backgroundService.BitteWarten = false;

            InvalidateVisual();
        }

        public void MessparameterSetzen(MessgeräteTyp.BenutztesGerät messgeräteTypEnum)
        {
            // In Transmission mode F2 is then clamped to the device's transmission limit: F2 6000
            // with a limit of 4000 becomes 4000.
            Messparameter.MessparameterSetzen(m_data, m_markerLimit, this, m_backgroundService, messgeräteTypEnum);

            if (m_data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
            {
                if (m_data.F2 > m_data.Messgerät.F2Transmission)
                {
                    m_data.F2 = m_data.Messgerät.F2Transmission;
                }
            }
        }

        public void MarkerAktualisieren()
        {
            MarkerHelfer.MarkerAktualisieren(m_markerLimit, m_data, this, m_data.Enums);
        }

        /// <summary>
        /// Assigns device parameters and the serial number from the init answer per device type;
        /// other types skip the switch and go straight to the mode setup below.
        /// </summary>
        private void BackgroundServiceInitCompleted(string antwort)
        {
            switch (m_messgeräteTypEnum)
            {
                case MessgeräteTyp.BenutztesGerät.MS46121:

                    // For this type a server process must be running; otherwise a message is
                    // shown, the window closes and the rest of the setup is skipped.
                    if (!AnritsuIVIserverAbfrage.AnritsuIVIserverGestartet("IVI_server"))
                    {
                        MyMessageBox idInfo2 = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("ACHTUNG IVI Server nicht gestartet", "", "de"))
                        { FarbeFestlegen = m_systemFarben };
                        idInfo2.MyFontSize(20);
                        idInfo2.ShowDialog();
                        Close();
                        return;
                    }
                    MessgeräteParameterZuweisen.MS46121AB(m_data, antwort);
                    SerienNummerRauspulen.Rauspulen(antwort, m_data, this);
                    break;

                case MessgeräteTyp.BenutztesGerät.Simulator:
                    MessgeräteParameterZuweisen.Simulator(m_data);
                    SerienNummerRauspulen.Rauspulen(antwort, m_data, this);
                    break;

                case MessgeräteTyp.BenutztesGerät.S331E:
                    MessgeräteParameterZuweisen.S331E(m_data);
                    SerienNummerRauspulen.Rauspulen(antwort, m_data, this);
                    S331EoptionenAusbelenden.Do(this, m_messgeräteTypEnum);
                    break;
            }

            // A calibration result is built from the current data so the parameter visibility and
            // the mode can be applied from it.
            KalibrierErgebnis calDaten = new KalibrierErgebnis(m_data, m_markerLimit);
            ParameterEinAusblenden.Do(this, calDaten.data, m_messgeräteTypEnum);
            MessModi.auswählen(this, calDaten.data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, calDaten.data.Enums.MessModus, m_systemFarben);

            // With exactly one device of this type, the transmission-mode button is hidden.
            if (m_data.Messgerät.AnzahlMessgeräte == 1 && m_messgeräteTypEnum == MessgeräteTyp.BenutztesGerät.MS46121)
            {
                transModusButton.Visibility = Visibility.Hidden;
            }
        }

        private void BackgroundServiceCloseCompleted()
        {
            if (m_messgeräteSuchenFenster != null)
            {
                m_messgeräteSuchenFenster.Close();
            }

            // Polls every 20 ms while the service reports its loop still running, blocking the
            // calling thread until it stops, and only then disposes the service.
            while (m_backgroundService.AsynSchleife())
            {
                System.Threading.Thread.Sleep(20);
            }

            DisposeBackgroundService();
            Close();
        }

        private void BackgroundServiceInitAbbruch(bool obj)
        {
            // A false flag is ignored; only true shows the message and closes the window.
            if (!obj)
            {
                return;
            }

            MyMessageBox msgBox2 = new MyMessageBox(Calvitro.GlobalTranslatorService.Translate("Gerät nicht gefunden, die Anwendung wird geschlossen", "", "de"));
            msgBox2.MyFontSize(20);
            msgBox2.FarbeFestlegen = m_systemFarben;
            msgBox2.ShowDialog();
            Close();
        }

        private void BackgroundServiceCalReadCompleted(KalibrierErgebnis kalDaten)
        {
            // Visibility and mode are set from the read calibration data before its values are
            // copied into m_data.
            ParameterEinAusblenden.Do(this, kalDaten.data, m_messgeräteTypEnum);
            MessModi.auswählen(this, kalDaten.data, m_markerLimit, m_settingsBackup, m_backgroundService, m_messgeräteTypEnum, kalDaten.data.Enums.MessModus, m_systemFarben);
            KalWerteÜbertragen.Do(m_data, m_markerLimit, kalDaten, m_backgroundService);
        }

        private void BackgroundServiceKalibrierungFertig(bool obj)
        {
            // Records the current range as the calibrated one and marks calibration as active.
            m_data.F1alt = m_data.F1;
            m_data.F2alt = m_data.F2;
            m_data.KalOn = true;
        }

        public void MarkerUndPanelBeschriftung()
        {
            MarkerHelfer.MarkerBeschriftung(m_anzeigeBoolwerte, m_data, this, m_messkurven, m_markerLimit, m_schnellÜbersetzer);
        }

        private void startCalButton_Click(object sender, RoutedEventArgs e)
        {
            KalibrierungStarten.Starten(m_data, m_settingsBackup, m_kalibrieren, m_backgroundService);
        }

        private void guiSchützen_Click(object sender, RoutedEventArgs e)
        {
            GUIschützen.Schützen(this);
        }

        private void farbeÄndern_Click(object sender, RoutedEventArgs e)
        {
            // A new instance with the inverted flag; every holder of the old theme is updated
            // below, then the curve is redrawn.
            m_systemFarben = new ThemeDark(!m_systemFarben.IsDarkMode);

            FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
            ModusKnöpfeStartfarbe.Einfärben(this, m_systemFarben, m_data);
            m_messModusClickEvents.Systemfarben = m_systemFarben;
            m_tastaturClickEvents.FarbeÄndern = m_systemFarben;
            m_kalibrieren.Systemfarben = m_systemFarben;
            m_limitClickEvents.FarbeSetzen = m_systemFarben;
            KurveZeichnen();
        }

        private void zentrierenButton_Click(object sender, RoutedEventArgs e)
        {
            MarkerHelfer.MarkerMaxPeak(m_data, m_markerLimit, m_messkurven);
        }

        private void talButton_Click(object sender, RoutedEventArgs e)
        {
            BergTalMarker.Tal(m_data, m_markerLimit, m_messkurven, m_anzeigeBoolwerte.Hold);
        }

        private void bergButton_Click(object sender, RoutedEventArgs e)
        {
            BergTalMarker.Berg(m_data, m_markerLimit, m_messkurven, m_anzeigeBoolwerte.Hold);
        }

        private void infoButton_Click(object sender, RoutedEventArgs e)
        {
            MarkerHelfer.MarkerInfo(m_anzeigeBoolwerte, m_exportZähler, m_markerLimit, this);
        }

        private void stopButton_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while the service is waiting; otherwise Hold switches the display hold state
            // and the panel is redrawn.
            if (m_backgroundService.BitteWarten)
            {
                return;
            }

            Hold.Setzen(this, m_anzeigeBoolwerte);
            AnzeigePanel.InvalidateVisual();
        }

        private void exportButton_Click(object sender, RoutedEventArgs e)
        {
            // The returned path is kept for the next export.
            m_backuppfad = Exportieren.MessungExport(m_backgroundService, m_anzeigeBoolwerte, m_data, m_exportZähler, m_exportDaten, m_markerLimit, m_messkurven, m_systemFarben, m_backuppfad);
        }

        private void speichernCalButton_Click(object sender, RoutedEventArgs e)
        {
            KalibrierungLadenSpeichern.Speichern(m_data, m_messgeräteTypEnum, m_backgroundService, m_markerLimit, m_systemFarben);
        }

        private void ladenCalButton_Click(object sender, RoutedEventArgs e)
        {
            KalibrierungLadenSpeichern.Laden(m_data, m_messgeräteTypEnum, m_backgroundService, m_systemFarben);
        }
    }
}
