/*
 * Acts as the single application object for the program and its plug-ins, created lazily through
 * Instance. Document lists, undo stacks, unsaved marks and file formats are passed on to the
 * shared DokumentVerwaltung, and the Controller adds the dialogs around them. Opening runs
 * OpenDokumente and then OpenDokument for each file. Saving runs SaveDokument, then SaveAsDokument
 * when no usable path exists, and finally Speichern. Importers and exporters go into the static
 * lists of Import and Export and trace drawers into a map keyed by trace, while plug-in menus and
 * data sets to show leave through events the main window handles.
 */
using Calvitro.Collections;
using Calvitro.CommandStacking;
using Calvitro.Gamma.ControlCenter;
using Calvitro.Gamma.Lizensierung;
using Calvitro.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using ZendazaControls;
using Forms = System.Windows.Forms;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The core of the main program and the IApplication of the plug-ins: documents and their
    /// undo stacks (DokumentVerwaltung), importers, exporters, file formats, trace drawers, the
    /// selection, the licence state and the settings the plug-ins read.
    /// </summary>
    internal delegate void PluginMenüEventHandler(MenuItem menuItem);

    internal class Controller : IApplication
    {
        /// <summary>
        /// Set through the internal setter or created on the first read of Instance; whoever reads
        /// Instance before it is set gets a plain Controller, and that object stays.
        /// </summary>
        private static Controller m_instance;

        /// <summary>
        /// The same singleton other code gets from DokumentVerwaltung.Instance, so documents added
        /// there show up here as well.
        /// </summary>
        private readonly DokumentVerwaltung m_dokumentVerwaltung = DokumentVerwaltung.Instance;
        private readonly ApplicationSelection m_selection = new ApplicationSelection();
        /// <summary>
        /// Its LoginName is passed as the user whenever a document is saved.
        /// </summary>
        private readonly IUser m_user = new UserDummy();
        /// <summary>
        /// The licence is checked once, when the Controller is built; IsDemoMode, IsSaleVersion,
        /// ExpiryDate and LicenceHasInfo all answer from this result.
        /// </summary>
        private readonly Lizenz m_lizenz = Lizenz.Prüfen();
        /// <summary>
        /// One drawer per trace; registering another drawer for the same trace replaces the old
        /// one.
        /// </summary>
        private readonly Dictionary<Trace, ITraceDrawer> m_traceDrawer = new Dictionary<Trace, ITraceDrawer>();
        private readonly PrintHelper m_printHelper = new PrintHelper();

        /// <summary>
        /// Raised when a plug-in hands over its menu item; the main window puts it into its plug-in menu.
        /// </summary>
        public event PluginMenüEventHandler PluginMenüHinzugefügt;

        /// <summary>
        /// Raised when a plug-in asks to show a data set; the main window draws it.
        /// </summary>
        public event Action<Datensatz> DatensatzÖffnen;

        public static Controller Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new Controller();
                }
                return m_instance;
            }
            internal set { m_instance = value; }
        }

        /// <summary>
        /// Protected, so objects come only from Instance or from a subclass.
        /// </summary>
        protected Controller()
        {
        }

        /// <summary>
        /// The colours of the program window, for the tree and grid backgrounds.
        /// </summary>
        public ThemeDark SystemFarben { get; set; } = new ThemeDark(true);

        #region Lizenz

        public bool IsDemoMode
        {
            get { return m_lizenz.IsDemoMode; }
        }

        public bool IsSaleVersion
        {
            get { return m_lizenz.IsSaleVersion; }
        }

        public DateTime? ExpiryDate
        {
            get { return m_lizenz.ExpiryDate; }
        }

        public bool LicenceHasInfo(string info)
        {
            return m_lizenz.LicenceHasInfo(info);
        }

        #endregion

        #region Dokumente

        public IEnumerableWithEvents<Dokument> Dokumente
        {
            get { return m_dokumentVerwaltung.Dokumente; }
        }

        /// <summary>
        /// While true, DokumentAlsUngespeichertMarkieren and SetUnsaved change nothing.
        /// </summary>
        public bool UngespeichertLöschenMarkierenEventSperren
        {
            get { return m_dokumentVerwaltung.UngespeichertLöschenMarkierenEventSperren; }
            set { m_dokumentVerwaltung.UngespeichertLöschenMarkierenEventSperren = value; }
        }

        public void DokumentsAdd(Dokument dokument)
        {
            m_dokumentVerwaltung.DokumentsAdd(dokument);
        }

        public bool DokumentsContains(Dokument dokument)
        {
            return m_dokumentVerwaltung.DokumentsContains(dokument);
        }

        public void DokumentsRemove(Dokument dokument)
        {
            // Closes without asking, so unsaved changes are dropped.
            DokumentsRemove(dokument, false);
        }

        /// <summary>
        /// With nachfragen, an unsaved document is first offered for saving and stays open when
        /// the user cancels.
        /// </summary>
        public void DokumentsRemove(Dokument dokument, bool nachfragen)
        {
            // A true answer means the user cancelled or saving did not succeed, so the document
            // stays open.
            if (nachfragen && DokumentBereitsgespeichert(dokument))
            {
                return;
            }
            m_dokumentVerwaltung.DokumentsRemove(dokument);
        }

        public ICommandStack GetCommandStack(Dokument dokument)
        {
            // A null document gets a throwaway dummy stack; any other document gets its own stack,
            // created on first request and dropped when the document is removed.
            return m_dokumentVerwaltung.GetCommandStack(dokument);
        }

        public IEnumerable<Datensatz> GetAllDatensätze()
        {
            return m_dokumentVerwaltung.GetAllDatensätze();
        }

        public IEnumerable<Trace> GetAllTraces()
        {
            return m_dokumentVerwaltung.GetAllTraces();
        }

        public List<Trace> MessModusSortieren(List<Trace> traces)
        {
            return m_dokumentVerwaltung.MessModusSortieren(traces);
        }

        public void DokumentAlsUngespeichertMarkieren(object item)
        {
            m_dokumentVerwaltung.DokumentAlsUngespeichertMarkieren(item);
        }

        public void SetUnsaved(Dokument dokument)
        {
            // Same as DokumentAlsUngespeichertMarkieren, restricted to a Dokument.
            m_dokumentVerwaltung.DokumentAlsUngespeichertMarkieren(dokument);
        }

        public void DokumentUngespeichertMarkierenAufheben(Dokument dokument)
        {
            m_dokumentVerwaltung.DokumentUngespeichertMarkierenAufheben(dokument);
        }

        /// <summary>
        /// Asks before a document with unsaved changes is closed: Yes saves it, No drops the
        /// changes. True means the document must stay open (cancelled, or not saved).
        /// </summary>
        public bool DokumentBereitsgespeichert(Dokument dokument)
        {
            // Null or already saved documents close without any dialog.
            if (dokument == null || !dokument.DokumentNichtGespeichert)
            {
                return false;
            }
            var antwort = Forms.MessageBox.Show(
                string.Format(GlobalTranslatorService.Translate("Das Dokument {0} ist nicht gespeichert. Speichern?"), dokument.Name),
                GlobalTranslatorService.Translate("Dokument schließen"),
                Forms.MessageBoxButtons.YesNoCancel);
            if (antwort == Forms.DialogResult.Cancel)
            {
                return true;
            }
            if (antwort == Forms.DialogResult.Yes)
            {
                // Saving can still leave the mark set, for example when the Save As dialog is
                // cancelled or the format reports an error; the returned true then keeps the
                // document open.
                SaveDokument(dokument);
                return dokument.DokumentNichtGespeichert;
            }
            // No: false is returned, so the document closes and its changes are lost.
            return false;
        }

        #endregion

        #region Öffnen und Speichern

        public void RegisterDatenIORespository(IDataIORespository respository)
        {
            m_dokumentVerwaltung.RegisterDatenIORespository(respository);
        }

        public Dokument OpenDokument(string storageInfo, bool vorlage, ILogger logger)
        {
            return m_dokumentVerwaltung.OpenDokument(storageInfo, vorlage, logger);
        }

        /// <summary>
        /// Asks for files of every registered format and opens them; what failed is shown at the end.
        /// </summary>
        public void OpenDokumente()
        {
            // Collects the extensions of normal files and templates from all formats, in format
            // order, as "*.ext"; ".abc" and "abc" both become "*.abc", and Distinct keeps that
            // entry once.
            var filter = m_dokumentVerwaltung.Respositories
                .SelectMany(r => r.GetFileExtentions(false).Concat(r.GetFileExtentions(true)))
                .Select(f => "*." + f.Extension.TrimStart('.'))
                .Distinct()
                .ToArray();

            OpenFile fileDialog = new OpenFile();
            fileDialog.Filter = filter;
            fileDialog.PfadMitDateinameFürSettingsSpeicherung = Properties.Settings.Default.LetzterOpenSavePfad;
            fileDialog.ShowDialog();
            // Cancel leaves the remembered path unchanged and opens nothing.
            if (fileDialog.DialogResult != true)
                return;

            Properties.Settings.Default.LetzterOpenSavePfad = fileDialog.PfadMitDateinameFürSettingsSpeicherung;
            Properties.Settings.Default.Save();

            // One collector serves all files, so one failure does not stop the others and all
            // messages are shown together at the end.
            var logger = new LoggerCollector(false);
            foreach (string datei in fileDialog.Dateinamen)
            {
                string pfad = System.IO.Path.Combine(fileDialog.Pfad, datei);
                // Whether a file is a template depends on its extension: it counts as one only
                // when no format claims that extension for normal files.
                OpenDokument(pfad, m_dokumentVerwaltung.IstVorlage(pfad), logger);
            }
            string fehler = string.Join(Environment.NewLine, logger.PlayItems().Select(i => i.Message));
            // The dialog appears only when the joined message text is not empty.
            if (fehler.Length > 0)
            {
                new MyMessageBox(fehler).ShowDialog();
            }
        }

        /// <summary>
        /// Saves where the document is stored when its format can save, else asks for a name.
        /// </summary>
        public void SaveDokument(Dokument dokument)
        {
            // Save As is used when no saving format matches the stored extension, or when
            // StorageInfo is not an absolute path, as with a document never saved to a file.
            if (m_dokumentVerwaltung.GetSaveRespository(dokument.StorageInfo) == null || !System.IO.Path.IsPathRooted(dokument.StorageInfo))
            {
                SaveAsDokument(dokument);
                return;
            }
            Speichern(dokument, dokument.StorageInfo);
        }

        public void SaveAsDokument(Dokument dokument)
        {
            // Only formats that can save, and only their normal (non-template) extensions; the
            // first of these becomes the dialog's default extension.
            var filter = m_dokumentVerwaltung.Respositories
                .Where(r => r.SupportSaving)
                .SelectMany(r => r.GetFileExtentions(false))
                .Select(f => "*." + f.Extension.TrimStart('.'))
                .ToArray();

            SaveFile fileDialog = new SaveFile();
            fileDialog.Filter = filter;
            fileDialog.DateiEndung = filter.FirstOrDefault();
            // A named document starts the dialog in the last folder with its name filled in; an
            // unnamed one starts at the last path itself.
            fileDialog.PfadMitDateinameFürSettingsSpeicherung = string.IsNullOrEmpty(dokument.Name)
                ? Properties.Settings.Default.LetzterOpenSavePfad
                : System.IO.Path.Combine(DateiDialogOrdner(), dokument.Name);
            fileDialog.ShowDialog();
            if (fileDialog.DialogResult != true)
                return;

            Properties.Settings.Default.LetzterOpenSavePfad = fileDialog.PfadMitDateinameFürSettingsSpeicherung;
            Properties.Settings.Default.Save();

            // Speichern chooses the format again, from the extension of the chosen path.
            Speichern(dokument, fileDialog.Pfad);
        }

        private static string DateiDialogOrdner()
        {
            string pfad = Properties.Settings.Default.LetzterOpenSavePfad;
            if (string.IsNullOrEmpty(pfad))
                return string.Empty;
            // The setting may hold a folder or a file path. An existing folder is used as it is;
            // otherwise its directory part is used, so C:\x\y.abc gives C:\x. An unset value gives
            // an empty string, so Path.Combine yields the bare name.
            return System.IO.Directory.Exists(pfad) ? pfad : System.IO.Path.GetDirectoryName(pfad);
        }

        private void Speichern(Dokument dokument, string fileName)
        {
            string message;
            // On failure the format's message is shown, and the document stays marked unsaved.
            if (!m_dokumentVerwaltung.Speichern(dokument, fileName, User.LoginName, out message))
            {
                new MyMessageBox(GlobalTranslatorService.Translate("Speichern fehlgeschlagen") + ":\n" + message).ShowDialog();
            }
        }

        #endregion

        #region Registrierung

        public void RegisterImport(IImport import)
        {
            // Registering the same object twice has no effect; the lists are static, so they are
            // shared by every Controller object.
            if (!Import.Importe.Contains(import))
                Import.Importe.Add(import);
        }

        public void UnregisterImport(IImport import)
        {
            Import.Importe.Remove(import);
        }

        public void RegisterExport(IExport export)
        {
            if (!Export.Exporte.Contains(export))
                Export.Exporte.Add(export);
        }

        public void UnregisterExport(IExport export)
        {
            Export.Exporte.Remove(export);
        }

        public void RegisterTraceDrawer(ITraceDrawer drawer)
        {
            // drawer.Trace must not be null, because a Dictionary key cannot be null.
            m_traceDrawer[drawer.Trace] = drawer;
        }

        public void RemoveTraceDrawer(Trace trace)
        {
            m_traceDrawer.Remove(trace);
        }

        /// <summary>
        /// The drawer a plug-in registered for the trace, or null.
        /// </summary>
        public ITraceDrawer GetTraceDrawer(Trace trace)
        {
            ITraceDrawer drawer;
            // The null check is needed because TryGetValue throws for a null key.
            return trace != null && m_traceDrawer.TryGetValue(trace, out drawer) ? drawer : null;
        }

        public void MenuPlugins(MenuItem menuItem)
        {
            // With no subscriber the menu item is dropped without notice.
            PluginMenüHinzugefügt?.Invoke(menuItem);
        }

        public void OpenTrace(Datensatz datensatz)
        {
            // With no subscriber the data set is not shown.
            DatensatzÖffnen?.Invoke(datensatz);
        }

        #endregion

        #region Einstellungen

        public IUser User
        {
            get { return m_user; }
        }

        public IApplicationSelection Selection
        {
            get { return m_selection; }
        }

        public bool ExportImmerHell
        {
            // Read from the settings on every access, so a changed setting takes effect at once.
            get { return Properties.Settings.Default.ExportImmerHell; }
        }

        public bool DeltaABS
        {
            get { return Properties.Settings.Default.DeltaABS; }
        }

        public int GetTraceIconGröße()
        {
            return Properties.Settings.Default.TraceIconGröße;
        }

        public SolidColorBrush ModusFarbeSetzen(Trace trace)
        {
            // The brush colour follows the trace's measurement mode as MessModusFarben maps it.
            return Drawings.WpfBitMapHelper.ColorBrushErzeugen(MessModusFarben.Farbe(trace));
        }

        public Brush HintergundfarbeSetzen()
        {
            return Drawings.WpfBitMapHelper.ColorBrushErzeugen(SystemFarben.TreeViewItemBackround);
        }

        public IKurveZeichnenParameter KurveZeichnenParamaterFromSettings()
        {
            return KurveZeichnenParameterFromSettings.Instance;
        }

        public string LocalPath()
        {
            return PfadLocalApplicationData.PfadApplicationData();
        }

        public string GetEindeutigenDateinamen(string folder, string name, string extension)
        {
            return Export.GetEindeutigenNamen(folder, name, extension);
        }

        /// <summary>
        /// Printer1 and Printer2 print on the printers named in the settings (the dialog opens if
        /// that printer is not valid); Standard always asks.
        /// </summary>
        public void Print(IEnumerable<Datensatz> datensätze, string dokumentName, PrinterSelection printerSelection, ThemeDark systemFarben)
        {
            switch (printerSelection)
            {
                case PrinterSelection.Printer1:
                    m_printHelper.Print(datensätze, dokumentName, Properties.Settings.Default.Printer1, false, systemFarben);
                    break;
                case PrinterSelection.Printer2:
                    m_printHelper.Print(datensätze, dokumentName, Properties.Settings.Default.Printer2, false, systemFarben);
                    break;
                default:
                    // Standard, and any other value, asks through the dialog, while the Printer1
                    // setting is still passed along.
                    m_printHelper.Print(datensätze, dokumentName, Properties.Settings.Default.Printer1, true, systemFarben);
                    break;
            }
        }

        #endregion
    }
}
