/*
 * Provides a fixed-size modal WPF dialog for choosing a folder or file and a file name, with a
 * load mode that skips overwrite prompts. A tree shows either every drive plus the desktop, or one
 * typed root folder. Expanding a node lists its subfolders and the files matching the filter
 * patterns, and selecting a node stores its path, which ok_Click combines with the name field and
 * the extension box into the final path that Pfad returns. A WMI watcher rebuilds the drive view
 * when disk drives change, and a FileSystemWatcher on the most recently expanded folder rebuilds
 * the tree when that folder changes; both raise events off the UI thread and are marshalled
 * through the Dispatcher. Setting Filter, DateiEndung or the settings path rebuilds the tree at
 * once.
 */
using System; 
using System.Drawing; 
using System.IO; 
using System.Linq; 
using System.Management; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Input; 
using System.Windows.Media; 
using Calvitro; 
using Calvitro.Gamma; 
using Calvitro.Gui.Wpf.Controls; 
using Zendaza.Icons; 
using ZendazaControls; 

namespace Remote_Plugin
{
    /// <summary>
    /// Interaktionslogik für HDDFile.xaml
    /// </summary>
    public partial class HDDFile : CalvitroWindow, ICalIO
    {
        /// <summary>
        /// Node last selected, or the single root node built for a typed folder; its Tag is what
        /// SelectedPath returns.
        /// </summary>
        private TreeViewItem m_aktuelleNode = new TreeViewItem();
        /// <summary>
        /// Empty means InitTree shows the drive and desktop view; any other value makes it build
        /// one node for that folder.
        /// </summary>
        private string m_rootFolder = string.Empty;
        /// <summary>
        /// Path of the selected tree node, empty for the top node of the drive view; ok_Click
        /// replaces it with the composed target path, which Pfad then returns.
        /// </summary>
        private string m_ausgewählterPfad = "";
        /// <summary>
        /// Search patterns passed to Directory.GetFiles; the first one also fills the extension
        /// box, whose text minus its first character is the extension appended in ok_Click.
        /// </summary>
        private string[] m_filterArray = { "*" };
        /// <summary>
        /// Replaced on every folder expansion, so only the most recently expanded folder is
        /// watched.
        /// </summary>
        private FileSystemWatcher m_watcher = new FileSystemWatcher();

        /// <summary>
        /// Erstellt ein HDDFile
        /// </summary>
        /// <param name="systemFarben"></param>
        public HDDFile(ThemeDark systemFarben)
        {
            InitializeComponent();
            // Assigned before InitTree below, since every tree node takes its font colour from
            // this theme.
            m_systemFarben = systemFarben;
            this.ContentRendered += Export_ContentRendered;
            dateiName.Init(tastatur);
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;
            ok.IsEnabled = false;
            // With m_rootFolder still empty this builds the drive view and, through RootWatcher,
            // creates m_rootWatcher, which Watcher stops on every expansion and so relies on
            // existing from here on.
            InitTree();
            dateiName.KeyDown += DateiName_KeyDown;
            zurück.IsEnabled = false;
            treeView.MouseDown += TreeView_MouseDown;
            SizeChanged += SaveFile_SizeChanged;
            dateiName.TextChanged += DateiName_TextChanged;
        }
        private void DateiName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Enables OK from the name text alone, without checking a path; ok_Click itself
            // returns when no usable path is selected.
            if (dateiName.Text != "")
            {
                ok.IsEnabled = true;
                return;
            }
            ok.IsEnabled = false;
        }
        /// <summary>
        /// WMI subscription for disk drive changes; recreated by RootWatcher each time the drive
        /// view is built and stopped when a folder is expanded.
        /// </summary>
        ManagementEventWatcher m_rootWatcher;
        /// <summary>
        /// Gibt den Dialogresoult zurück
        /// </summary>
        public bool GetDialogResoult()
        {
            // Meant to be read after the dialog has closed; the cast throws
            // InvalidOperationException while DialogResult is still null, as it is before closing.
            return (bool)DialogResult;
        }
        /// <summary>
        /// True puts the dialog in load mode: ok_Click and TreeView_MouseDown then skip the
        /// overwrite prompt for an existing file.
        /// </summary>
        bool m_loadJaNein;

        public bool LoadJaNein
        {
            get { return m_loadJaNein; }
            set { m_loadJaNein = value; }

        }

        /// <summary>
        /// Theme for nodes and window; FarbeSetzen can replace it, and nodes built afterwards use
        /// its font colour.
        /// </summary>
        ThemeDark m_systemFarben;
        /// <summary>
        /// colors the Windows when content rendering
        /// </summary>
        private void Export_ContentRendered(object sender, EventArgs e)
        {
            // Colours the tastatur control and then every control of the window with the theme
            // held at that moment.
            tastatur.FensterFärben(m_systemFarben);
            ZendazaControls.FernsterFärben.KomplettesFensterFärben(this, this, m_systemFarben);
        }

        /// <summary>
        /// Hinterlegt das Fenster immer bei Größen änderung mit einer Gleichen Größe
        /// </summary>
        private void SaveFile_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Pins the window to 880 by 700; setting a dimension raises SizeChanged again, but
            // that call finds both values equal and changes nothing, so it does not loop.
            if (Height != 700)
            {
                Height = 700;
            }
            if (Width != 880)
            {
                Width = 880;
            }
        }

        /// <summary>
        /// Läd die Endungen der Datein in die CobBoBox
        /// </summary>
        private void DateiKürzelInComboBoxLaden()
        {
            // An empty filter array leaves the box text unchanged.
            if (m_filterArray.Length == 0) return;

            // Each pattern overwrites the text in turn and nothing is added to an item list, so
            // only the first pattern stays visible after the line below.
            foreach (string item in m_filterArray)
            {
                kürzel.Text = item.ToString();
            }
            kürzel.Text = m_filterArray[0];
        }

        /// <summary>
        /// prüft das OK Button bei änederung des DateiNamen 
        /// Textfeldes auf Enable or Disable und OK Button Click bei Enter
        /// </summary>
        private void DateiName_KeyDown(object sender, KeyEventArgs e)
        {
            // OK needs both a name and a selected path here, while the TextChanged handler sets
            // the same button from the name alone, so whichever handler runs last decides its
            // state.
            if (dateiName.Text.Length > 0 && m_ausgewählterPfad != "")
            {
                ok.IsEnabled = true;
            }
            else
            {
                ok.IsEnabled = false;
            }
            // Enter acts as the OK button; ok_Click ignores its arguments, so null is passed for
            // both.
            if (e.Key == Key.Return && ok.IsEnabled)
            {
                ok_Click(null, null);
            }
        }


        /// <summary>
        /// setzen/geben die Datei Endung
        /// </summary>
        public string DateiEndung
        {
            get { return kürzel.Text; }
            set
            {
                kürzel.Text = value;
                // An empty or null value falls back to the first filter pattern when there is one.
                if (m_filterArray.Length != 0)
                {
                    if (kürzel.Text == "")
                    {
                        kürzel.Text = m_filterArray[0];
                    }
                }
                if (m_filterArray.Length != 0)
                {
                    if (kürzel.Text == null)
                    {
                        kürzel.Text = m_filterArray[0];
                    }
                }
                // The rebuilt tree still lists files by m_filterArray, not by this text; the text
                // only supplies the extension ok_Click appends.
                InitTree();
            }
        }

        /// <summary>
        /// gibt den Pfad zurück der Als letztens geändert wurde
        /// temporär Notlösung
        /// </summary>
        public string SelectedPath
        {
            get
            {
                // Null until a node is selected or a typed root folder builds its node, because
                // the initial TreeViewItem has no Tag.
                return m_aktuelleNode.Tag as string;
            }
        }

        public string Description
        {
            get { return string.Empty; }
        }


        /// <summary>
        /// Setzen/gibt den Datei{}Namen
        /// </summary>
        public string DateiName
        {
            get { return dateiName.Text; }
            set
            {
                dateiName.Text = value;
                // Enables OK without checking the path; ok_Click still returns when none is
                // selected.
                ok.IsEnabled = true;
            }
        }

        /// <summary>
        /// setzen/gibt den Pfad zum Ziel
        /// </summary>
        public string Pfad
        {
            get
            {
                // Before OK this is the selected node's path; after ok_Click it is the full target
                // path with name and extension.
                return m_ausgewählterPfad;
            }
        }

        public string GetFilename()
        {
            // Returns the same value as Pfad.
            return Pfad;
        }

        /// <summary>
        /// setzen/gibt den Rückgabewert des Pfades incl. Dateinamen der Einstellungen speicherung
        /// </summary>
        public string PfadMitDateinameFürSettingsSpeicherung
        {
            get { return m_ausgewählterPfad; }
            set
            {
                // The value becomes path box text, selected path and tree root in one go. An
                // existing folder such as "C:\Daten" rebuilds the tree with one node for it. A
                // path that is no existing folder, such as a file, returns early and skips both
                // button updates below. An empty value leaves the selected path unchanged.
                textBox.Text = value;
                if (textBox.Text != "")
                {
                    try
                    {
                        m_ausgewählterPfad = textBox.Text;
                        textBox.Text = m_ausgewählterPfad;
                        m_rootFolder = textBox.Text;
                        if (m_rootFolder == "")
                        {
                            InitTree();
                        }
                        if (!Directory.Exists(m_rootFolder))
                        {
                            return;
                        }
                        InitTree();
                    }
                    catch (Exception) { }
                }
                // Only reached for an empty value, an existing folder, or when the block above
                // threw.
                OKknopfPrüfen();
                ZurückEnabeln();
            }
        }

        /// <summary>
        /// Gibt den Pfad des Ziels zurück
        /// </summary>
        public string PfadRückgabeFürSettingsSpeicherung()
        {
            return PfadMitDateinameFürSettingsSpeicherung;
        }

        /// <summary>
        /// setzen/geben die Root Daten des Treeview
        /// </summary>
        public string RootFolder
        {
            get { return m_rootFolder; }
            set
            {
                // Only stores the value; the tree keeps its current view until InitTree runs, for
                // example through another setter or Enter in the path box.
                m_rootFolder = value;
            }
        }

        /// <summary>
        ///  Liest die DatenEndung(en) und Übergibt sie an die ComboBox
        /// </summary>
        public string[] Filter
        {
            set
            {
                // Example: {"*.cal", "*.txt"} shows "*.cal" in the extension box, makes ok_Click
                // append ".cal" and lists both kinds of file under expanded folders. An empty
                // array leaves the box text as it was and lists no files.
                m_filterArray = value;
                DateiKürzelInComboBoxLaden();
                if (m_filterArray.Length != 0)
                {
                    kürzel.Text = m_filterArray[0];
                }
                InitTree();
            }
        }

        public void Endung(string[] endung)
        {
            // Same as assigning the Filter property, including the tree rebuild.
            Filter = endung;
        }

        /// <summary>
        /// setzen/geben den Rootordner des Trees.
        /// Eigene Lösung und testen zwecken!!!
        /// </summary>
        private void InitTree()
        {
            // Clearing disables OK because the selected node is gone; OnWatcherChanged re-enables
            // it afterwards through OKknopfPrüfen.
            treeView.Items.Clear();
            ok.IsEnabled = false;
           
            //---------root TreeView Node---------------------------------------
            TreeViewItem rootNode = WpfTreeHelper.SVGItemErzeugen(null, GlobalTranslatorService.Translate("Dieser PC"), Zendaza.Icons.ResourcesCached.DieserPC, m_systemFarben.SchriftFarbe);
            // The empty tag makes selecting this top node clear the selected path, which keeps OK
            // disabled and makes ok_Click return.
            rootNode.Tag = "";
            //root laufwerke ermitteln
            DriveInfo[] drivesArray;
            drivesArray = DriveInfo.GetDrives();

            if (m_rootFolder == string.Empty)
            {
                // The drive view restarts the WMI watcher, which Watcher stops whenever a folder
                // is expanded.
                RootWatcher();


                foreach (var drive in drivesArray)
                {
                    // A drive that is not ready throws when its volume label is read, so it is
                    // left out of the list.
                    try
                    {
                        TreeViewItem laufwerk = WpfTreeHelper.SVGItemErzeugen(null, drive.Name + " " + drive.VolumeLabel, Zendaza.Icons.ResourcesCached.Laufwerk, m_systemFarben.SchriftFarbe);
                        // Drive tags are roots like "C:\", at most four characters, which is how
                        // RootNode_Collapsed and Laufwerk_Expanded tell drives from folders.
                        laufwerk.Tag = drive.Name;
                        laufwerk.Expanded += Laufwerk_Expanded;
                        laufwerk.Collapsed += RootNode_Collapsed;
                        rootNode.Items.Add(laufwerk);
                    }
                    catch (Exception) { }
                }

                //desktop TreeView Node-------------------------------------------
                try
                {
                    string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    TreeViewItem desktop = WpfTreeHelper.SVGItemErzeugen(null, GlobalTranslatorService.Translate("Desktop"), Zendaza.Icons.ResourcesCached.Desctop, m_systemFarben.SchriftFarbe);
                    // The desktop is recognised elsewhere only by its tag ending in "Desktop", so
                    // it keeps its icon and children when collapsed.
                    desktop.Tag = desktopPath;
                    desktop.Expanded += Laufwerk_Expanded;
                    desktop.Collapsed += RootNode_Collapsed;
                    rootNode.Items.Add(desktop);

                }
                catch { }

                treeView.Items.Add(rootNode);
                //desktop TreeView Node===============================================
                rootNode.IsExpanded = true;
                //---------root TreeView Node======================================
                return;
            }
            // TreeView Trim
            try
            {
                TreeViewItem nodePath = new TreeViewItem();
                // Four characters or fewer counts as a drive root, so "c:\" is shown as "C:\" with
                // the drive icon; longer paths show their last folder name, e.g.
                // "C:\Daten\Messung" as "Messung".
                if (m_rootFolder.Length <= 4)
                {

                    nodePath = WpfTreeHelper.SVGItemErzeugen(null, m_rootFolder.ToUpper(), Zendaza.Icons.ResourcesCached.Laufwerk, m_systemFarben.SchriftFarbe);
                }
                else
                {
                    nodePath = WpfTreeHelper.SVGItemErzeugen(null, Path.GetFileName(m_rootFolder), Calvitro.Gui.Wpf.Controls.ResourcesCached.Folder, m_systemFarben.SchriftFarbe);
                }
                nodePath.Tag = m_rootFolder;
                nodePath.Expanded += ManuelleEingabeNode_Expanded;
                nodePath.Collapsed += RootNode_Collapsed;
                nodePath.IsExpanded = true;
                nodePath.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(m_systemFarben.SchriftFarbe.R, m_systemFarben.SchriftFarbe.G, m_systemFarben.SchriftFarbe.B));
                treeView.Items.Add(nodePath);

                // Makes SelectedPath return the typed root folder until another node is selected.
                m_aktuelleNode = nodePath;
                ManuelleEingabeNode_Expanded(nodePath, null);
            }
            catch (Exception) { }
        }

        private void RootWatcher()
        {
            //Usb Disk beim Erinschieben und rausziehen erkennnen
            var query = new WqlEventQuery("__InstanceOperationEvent", new TimeSpan(0, 0, 1), "TargetInstance ISA 'Win32_DiskDrive'");
            // Any previous subscription is stopped, unhooked and disposed first, so repeated
            // rebuilds of the drive view leave one active subscription.
            if (m_rootWatcher != null)
            {
                m_rootWatcher.Stop();
                m_rootWatcher.EventArrived -= OnDriveChanged;
                m_rootWatcher.Dispose();
            }
            // __InstanceOperationEvent covers creation, deletion and modification of
            // Win32_DiskDrive instances, polled at the one-second interval set in the query.
            m_rootWatcher = new ManagementEventWatcher(query);
            m_rootWatcher.EventArrived += OnDriveChanged;
            m_rootWatcher.Start();
        }

 
        /// <summary>
        /// bei änderung der laufwerkssituation wird der Tree neu geladen
        /// </summary>
        private void OnDriveChanged(object sender, System.Management.EventArrivedEventArgs e)
        {
            // WMI raises EventArrived on a worker thread, so the rebuild is marshalled to the UI
            // thread; Invoke blocks that thread until InitTree has finished.
            Dispatcher.Invoke(() =>
            {
               InitTree();
            });
            return;
        }
        /// <summary>
        /// reinigt die laufwerke nach dem schließen
        /// </summary>
        private void RootNode_Collapsed(object sender, RoutedEventArgs e)
        {
            // Collapsed bubbles up the tree; marking it handled keeps the ancestors' handlers from
            // also running and clearing their own children.
            e.Handled = true;
            TreeViewItem node = sender as TreeViewItem;
            string nodeName = node.Tag.ToString();
            //this is a drive
            if (nodeName.Length <= 4)
            {
                return;
            }
            if (nodeName.EndsWith("Desktop"))
            {
                return;
            }
            WpfTreeHelper.ItemSVGIconÄndern(Calvitro.Gui.Wpf.Controls.ResourcesCached.Folder, node, m_systemFarben.SchriftFarbe);
            node.Items.Clear();
        }

        /// <summary>
        /// prüft beim manuellem Pfad eingeben
        /// </summary>
        private void ManuelleEingabeNode_Expanded(object sender, RoutedEventArgs e)
        {
            // Returns for a null event argument, which InitTree passes when calling this directly.
            if (e == null) return;
            // Handled stops the bubbling Expanded event from reaching ancestor nodes, whose
            // handlers would otherwise reload them.
            e.Handled = true;
            TreeViewItem node = new TreeViewItem();

            node = sender as TreeViewItem;
            // A node without children is first filled with its folders and files by
            // Laufwerk_Expanded, which also points the file watcher at it.
            if (node.Items.Count == 0)
            {
                Laufwerk_Expanded(node, null);
            }

            string nodeName = node.Tag.ToString();
            // Trimming backslashes makes "C:\" length 2, so drive roots keep their icon while
            // folders get the open-folder icon.
            if (nodeName.Trim('\\').Length > 2 && !nodeName.EndsWith("Desktop"))
            {
                WpfTreeHelper.ItemSVGIconÄndern(Calvitro.Gui.Wpf.Controls.ResourcesCached.FolderOpen, node, m_systemFarben.SchriftFarbe);
            }
            // Looks one level ahead: every child still without children gets its subfolders added.
            // File children make GetDirectories throw and are skipped by the catch, as are folders
            // that cannot be read.
            for (int i = 0; i < node.Items.Count; i++)
            {
                if ((node.Items[i] as TreeViewItem).Items.Count <= 0 && (node.Items[i] as TreeViewItem).Tag != null)
                {
                    try
                    {
                        string[] dirArray = Directory.GetDirectories((node.Items[i] as TreeViewItem).Tag as string);
                        foreach (var item in dirArray)
                        {

                            //für den pfad
                            TreeViewItem temp2 = WpfTreeHelper.SVGItemErzeugen(null, Path.GetFileName(item), Calvitro.Gui.Wpf.Controls.ResourcesCached.Folder, m_systemFarben.SchriftFarbe);
                            temp2.Tag = item;
                            // These grandchildren use this handler again, so expanding one fills
                            // it and repeats the look-ahead one level deeper.
                            temp2.Expanded += ManuelleEingabeNode_Expanded;
                            temp2.Collapsed += RootNode_Collapsed;
                            (node.Items[i] as TreeViewItem).Items.Add(temp2);
                            temp2.IsExpanded = false;
                            (node.Items[i] as TreeViewItem).IsExpanded = false;
                            //für den pfad
                        }
                    }
                    catch { }
                }

            }
        }
        
        /// <summary>
        /// übergibt die TreeView Items
        /// </summary>
        private void Laufwerk_Expanded(object sender, RoutedEventArgs e)
        {
            // e is null when called from ManuelleEingabeNode_Expanded; otherwise Handled keeps
            // ancestors' Expanded handlers from reloading them.
            if (e != null)
            {
                e.Handled = true;
            }

            TreeViewItem node = sender as TreeViewItem;
            // Watches this folder from now on and stops the drive watcher; an empty tag makes
            // setting the watcher path throw, which Watcher catches.
            Watcher(node.Tag as string);
            string nodeName = node.Tag.ToString();
            // Tags longer than four characters are folders, not drive roots like "C:\", and get
            // the open-folder icon.
            if (nodeName.Length > 4 && !nodeName.EndsWith("Desktop"))
            {
                WpfTreeHelper.ItemSVGIconÄndern(Calvitro.Gui.Wpf.Controls.ResourcesCached.FolderOpen, node, m_systemFarben.SchriftFarbe);
            }
            // An empty tag has no folder to list, so the node keeps its children.
            if (node.Tag == null || node.Tag.ToString() == "")
            {
                return;
            }
            // Existing children are replaced, so expanding again re-reads the disk. Folders come
            // first, then files for each filter pattern, so {"*"} lists every file. Any exception,
            // e.g. access denied, ends the listing there and keeps what was already added.
            node.Items.Clear();
            try
            {
                //----------Ordner erstellen
                string[] dirArray = Directory.GetDirectories(nodeName);
                foreach (var item in dirArray)
                {
                    TreeViewItem temp2 = WpfTreeHelper.SVGItemErzeugen(null, Path.GetFileName(item), Calvitro.Gui.Wpf.Controls.ResourcesCached.Folder, m_systemFarben.SchriftFarbe);
                    temp2.Tag = item;
                    temp2.Expanded += Laufwerk_Expanded;
                    temp2.Collapsed += RootNode_Collapsed;
                    temp2.IsExpanded = false;
                    node.Items.Add(temp2);
                }
                //----------Dateien erstellen
                foreach (var item in m_filterArray)
                {
                    string[] filesArray = Directory.GetFiles(nodeName, item, SearchOption.TopDirectoryOnly);
                    foreach (var file in filesArray)
                    {
                        // The shell icon associated with each file is scaled to 22 by 22 pixels
                        // for its item.
                        System.Drawing.Bitmap bitmap = new Bitmap(System.Drawing.Icon.ExtractAssociatedIcon(file).ToBitmap(), 22, 22);

                        //für die Datein
                        TreeViewItem temp1 = WpfTreeHelper.BitMapItemErzeugen(null, Path.GetFileName(file), bitmap, m_systemFarben.SchriftFarbe);

                        // Files get no Expanded handler and no children; their tag is the full
                        // file path, which selection copies into the selected path.
                        temp1.Tag = file;
                        temp1.IsExpanded = false;
                        temp1.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(m_systemFarben.SchriftFarbe.R, m_systemFarben.SchriftFarbe.G, m_systemFarben.SchriftFarbe.B));
                        node.Items.Add(temp1);
                        //für die Datein
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Watcher of the treeview changes 
        /// used for reload treeview changes
        /// settings the watcher trough in the treeview and change the datasource by the watcher event
        /// </summary>
        /// <param name="pfad"></param>
        private void Watcher(string pfad)
        {
            // The drive watcher is stopped and unhooked but not disposed; it stays idle until
            // InitTree builds the drive view again and RootWatcher replaces it.
            m_rootWatcher.Stop();
            m_rootWatcher.EventArrived-= OnDriveChanged;
           
            // The old folder watcher is unhooked so its events no longer rebuild the tree, then
            // replaced by a new one.
            m_watcher.Changed -= OnWatcherChanged;
            m_watcher.Created -= OnWatcherChanged;
            m_watcher.Deleted -= OnWatcherChanged;
            m_watcher.Renamed -= OnWatcherChanged;

            m_watcher = new FileSystemWatcher();
                
                // Reports creation, deletion and renaming of file and folder names and writes in
                // this one folder; IncludeSubdirectories keeps its default of false.
                m_watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
                
                m_watcher.Changed += OnWatcherChanged;
                m_watcher.Created += OnWatcherChanged;
                m_watcher.Deleted += OnWatcherChanged;
                m_watcher.Renamed += OnWatcherChanged;

          
                try
                {
                    // A missing or invalid folder makes setting Path throw; the new watcher then
                    // raises no events.
                    m_watcher.Path = pfad;
                    m_watcher.EnableRaisingEvents = true;
                }
                catch { }
       
        }
  

        /// <summary>
        /// bei einer Änderung in der Treeview wird der Tree neu geladen
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnWatcherChanged(object source, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises its events on a worker thread, so the rebuild runs on the
            // UI thread through Dispatcher.Invoke.
            Dispatcher.Invoke(() =>
            {
                // The tree is re-rooted at the selected folder, or at the folder of a selected
                // file: "C:\Daten\a.cal" gives "C:\Daten", "C:\Daten" stays as it is, and an empty
                // selection returns to the drive view.
                m_rootFolder = (m_ausgewählterPfad == "" || Directory.Exists(m_ausgewählterPfad)) ? m_ausgewählterPfad : Path.GetDirectoryName(m_ausgewählterPfad);

                textBox.Text = m_rootFolder;
                ZurückEnabeln();
                // InitTree disables OK, so OKknopfPrüfen runs after it to enable it again when a
                // name and a path are set.
                InitTree();
                OKknopfPrüfen();
                });
            return;
        }

        /// <summary>
        /// gibt den Pfad inkl, Datein das über die SelectedItemChangeEvent zurück
        /// </summary>
        private void TreeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // wenn die Datei vorhanden ist kann sie nicht überschribe werden
            if (File.Exists(m_ausgewählterPfad) && m_loadJaNein == false)
            {
                // With an existing file selected and not in load mode, any mouse press on the tree
                // asks before returning that file. Yes closes with DialogResult true and the
                // file's own path as Pfad, without the name field or extension; No leaves the
                // dialog open and the path box unchanged.
                var calsave_nachfragen = new ÜberspeichernJaNein();
                calsave_nachfragen.MyFontSize(20);
                calsave_nachfragen.FarbeFestlegen= m_systemFarben;
                calsave_nachfragen.ShowDialog();
                if (calsave_nachfragen.DialogResult == false)
                {
                    return;
                }
                m_rootWatcher.Dispose();
                m_watcher.Dispose();
                DialogResult = true;
                Close();
            }
            // Otherwise the path box shows the selected path and the back button follows it.
            textBox.Text = m_ausgewählterPfad;
            ZurückEnabeln();
        }

        /// <summary>
        ///  behandelt den Event SelectedItenChangeEvent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem node = e.NewValue as TreeViewItem;
            try
            {
                // NewValue can be null, as when the selected item is removed from the tree.
                if (node == null) return;
            }
            catch { return; }

            m_aktuelleNode = node;
            m_aktuelleNode.Tag = node.Tag.ToString();

            // The tag becomes the selected path: a drive root, a folder, the desktop, a file, or
            // empty for the top node of the drive view.
            m_ausgewählterPfad = node.Tag.ToString();

            string name = Path.GetFileNameWithoutExtension(m_ausgewählterPfad);

            // A selected file copies its name, without extension, into the name field. Any path
            // with an extension that is no folder counts as a file.
            if (Path.GetExtension(m_ausgewählterPfad) != "" && !Directory.Exists(m_ausgewählterPfad))
            {
                // Example: selecting "C:\Daten\Messung1.cal" puts "Messung1" in the name field,
                // while an existing folder such as "C:\v1.2" is still handled as a folder.
                dateiName.Text = name;
                ok.IsEnabled = true;
                return;
            }
            // For a folder, OK follows OKknopfPrüfen: enabled when the name field is filled,
            // otherwise disabled here.
            if (OKknopfPrüfen()) return;
            ok.IsEnabled = false;

        }

        /// <summary>
        /// Prüft nach dem Ok-Knopf Betätigung
        /// </summary>
        private bool OKknopfPrüfen()
        {
            // Only ever enables the button; callers disable it themselves when this returns false.
            if (dateiName.Text != "" && m_ausgewählterPfad != "")
            {
                ok.IsEnabled = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ok Button 
        /// </summary>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // A drive root such as "C:\" has no file name part, so OK does nothing for it, just as
            // when nothing is selected.
            if (Path.GetFileNameWithoutExtension(m_ausgewählterPfad) == "" || m_ausgewählterPfad == "") return;

            string zielPfad;
            if (Directory.Exists(m_ausgewählterPfad) || (!File.Exists(m_ausgewählterPfad) && System.IO.Path.GetExtension(m_ausgewählterPfad) == ""))
            {
                // The folder branch treats an existing folder, or a path without an extension that
                // is no file, as a folder. Substring(1)
                // drops the leading '*' of the filter, so "C:\Daten" with name "Messung1" and
                // filter "*.cal" gives "C:\Daten\Messung1.cal". With the default filter "*", no
                // extension is added.
                zielPfad = m_ausgewählterPfad + Path.DirectorySeparatorChar + dateiName.Text + kürzel.Text.Substring(1);
            }
            else
            {
                // A selected file, or a path with an extension that does not exist, is replaced by
                // its folder: "C:\Daten\a.cal" with name "b" and filter "*.cal" gives
                // "C:\Daten\b.cal".
                var strings = System.IO.Path.GetDirectoryName(m_ausgewählterPfad);
                zielPfad = strings + Path.DirectorySeparatorChar + dateiName.Text + kürzel.Text.Substring(1);
            }

            // wenn die Datei vorhanden ist kan sie nicht überschribe werden
            //wenn Load gedrückt ist, darf die Datei vorhanden sein, also nicht abfragen!
            if ((!m_loadJaNein) && (File.Exists(zielPfad)))
            {
                ÜberspeichernJaNein calsave_nachfragen = new ÜberspeichernJaNein();
                calsave_nachfragen.FarbeFestlegen = m_systemFarben;
                calsave_nachfragen.MyFontSize(20);
                calsave_nachfragen.ShowDialog();
                if (calsave_nachfragen.DialogResult == false)
                {
                    return;
                }
               
            }
            // Pfad and GetFilename return this composed path from now on.
            m_ausgewählterPfad = zielPfad;
            // Both watchers are released before the window closes with a result, so no further
            // events rebuild the tree.
            m_rootWatcher.Dispose();
            m_watcher.Dispose();
            DialogResult = true;
            Close();
        }

        //cancel button clicked
        private void abbrechen_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog then returns false, and Pfad keeps whatever path was selected last.
            DialogResult = false;
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Dispose alone does not end the WMI subscription, so the drive watcher is stopped
            // first.
            if (m_rootWatcher != null)
            {
                m_rootWatcher.Stop();
                m_rootWatcher.EventArrived -= OnDriveChanged;
                m_rootWatcher.Dispose();
            }
            m_watcher.Dispose();
            base.OnClosed(e);
        }
        // Checks if Data is Entered and updates TreeView, Backbutton
        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e == null) return;

            // Enter re-roots the tree at the typed folder. Empty text shows the drive view and
            // text that is no existing folder leaves the tree unchanged; both cases return before
            // the back button is updated, while an existing folder is rebuilt and falls through.
            if (e.Key == Key.Return)
            {
                m_rootFolder = textBox.Text;
                if (m_rootFolder == "")
                {
                    InitTree();
                }
                if (!Directory.Exists(m_rootFolder))
                {
                    return;
                }
                InitTree();
            }
            ZurückEnabeln();
        }

        /// <summary>
        /// gibt den Pfad um eine Ordnerebene zurück
        /// </summary>
        private void zurück_Click(object sender, RoutedEventArgs e)
        {
            // Splitting on the separator gives the levels: "C:\Daten\Messung" becomes "C:\Daten",
            // "C:\Daten" becomes "C:" and then "C:\", and "C:\" itself, split as "C:" and "",
            // clears the box and returns to the drive view.
            string[] strEingabe = textBox.Text.Split(Path.DirectorySeparatorChar);
            if (strEingabe.Length == 2 && strEingabe[1] == "")
            {
                textBox.Text = "";
                m_rootFolder = textBox.Text;
                InitTree();
                return;
            }
            if (strEingabe.Length != 0)
            {
                string output = string.Join(Path.DirectorySeparatorChar.ToString(), strEingabe, 0, strEingabe.Length - 1);
                // A two-character result is a bare drive letter such as "C:", which needs the
                // separator to name that drive's root.
                if (output.Length == 2)
                {
                    output = output + Path.DirectorySeparatorChar;
                }
                textBox.Text = output;
                m_rootFolder = textBox.Text;
                InitTree();
            }
            ZurückEnabeln();
        }


        /// <summary>
        /// Set the Zurück button Enable or Disable
        /// </summary>
        private void ZurückEnabeln()
        {
            // The back button is usable whenever the path box holds any text, whether or not it
            // names a folder.
            if (textBox.Text.Length > 0)
            {
                zurück.IsEnabled = true;

                return;
            }
            zurück.IsEnabled = false;
        }

        #region ICalIO Member

        void ICalIO.ShowDialog()
        {
            // Opens the window modally and returns once it is closed; GetDialogResoult reads the
            // outcome afterwards.
            base.ShowDialog();
        }

        public void MessmodusSetzen(bool recal, Data data)
        {

        }
        public void FarbeSetzen(ThemeDark systemFarben)
        {
            // Only stores the theme; controls coloured earlier keep their colours until colouring
            // or a tree rebuild runs again.
            m_systemFarben = systemFarben;
        }
        #endregion
    }
}
