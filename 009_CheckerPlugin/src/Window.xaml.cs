/*
 * Main checker window. It loads the traces and the saved customer projects, shows one button for
 * each visible project and, on a click, asks for parameters, runs the evaluation, writes metadata
 * into the traces, opens a non-modal result tree and closes itself. If no projects can be loaded,
 * a single black "Leer" project is created so there is always a button. The configure button hands
 * the same project list to the editor and rebuilds the buttons from what it returns. The info
 * button shows the stored checker results, and the save button writes the list to disk.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls.Logging;
using Calvitro.Logging;
using System.Windows.Media;
using Calvitro.Gamma.Drawings;
using Calvitro.Gui.Wpf.Controls;
using ZendazaControls;

namespace Checker_Plugin
{
    /// <summary>
    /// Interaction logic for Window.xaml
    /// </summary>
    public partial class Window : CalvitroWindow
    {
        IApplication m_application;

        // tatsächlicher trace des Haupt-Drawers muss bei RTL Multi nicht der erste sein 
        ITraceDrawer m_currentDrawer;

        
        /// <summary>
        /// Filled once in the constructor; the same traces are used for parameter input,
        /// evaluation, metadata writing and the info view.
        /// </summary>
        List<Trace> m_traces = new List<Trace>();
        
        List<Kundendaten> m_kundendaten = new List<Kundendaten>();

        // Projektzähler

        int m_projektzähler = 1;

        public Window(IApplication application)
        {
            InitializeComponent();
            this.Icon = WpfBitMapHelper.ConvertFrameworkElementToBitmapImageIcon(ResourcesHelper.ToFrameworkElement(Zendaza.Icons.ResourcesCached.Checker,17,17));
            m_application = application;

            // Die Fenster einstellungen

            var container = FensterGrößeSpeichern.Laden(m_application, "Checker.bin", 395, 290, this);

            Height = 395;
            Width = 260;
            ResizeMode = System.Windows.ResizeMode.NoResize;


            m_traces = TracesHolen.Do();

            // Neue Buttons von Info Konfiguration Speichern 


            info.MouseDown += Info_MouseDown;

            konfigurieren.MouseDown += Konfigurieren_MouseDown;
            speichern.MouseDown += Speichern_MouseDown;



            // Projektdaten Holen

            m_kundendaten = KundenDatenLadenUndSpeichern.KundenDatenLaden();


            // Covers both a null result and an empty list.
            if (m_kundendaten == null || m_kundendaten.Count == 0)
                KundendatenNull();


            ProjektKnöpfeErstellen(m_kundendaten);



            this.Closed += Window_Closed;
        }

        private void Speichern_MouseDown(object sender, MouseButtonEventArgs e)
        {
            KundenDatenLadenUndSpeichern.KundenDatenSpeichern(m_kundendaten);
            var msgbox = new MyMessageBox(GlobalTranslatorService.Translate("Kundendaten gespeichert", "", "de"));
            msgbox.ShowDialog();
        }

        /// <summary>
        /// Replaces the field with a fresh list holding one visible placeholder project; it reaches
        /// the file only if the user presses save.
        /// </summary>
        private void KundendatenNull()
        {
            m_kundendaten = new List<Kundendaten>();
            var k = new Kundendaten();
            k.Projektdaten.Projektname = GlobalTranslatorService.Translate("Leer", "", "de");
            k.Projektdaten.ProjektFarbe = System.Drawing.Color.Black;
            k.Projektdaten.ProjektAnzeigen = true;
            m_kundendaten.Add(k);
        }

        /// <summary>
        /// Unlike the editor's buttons, these get no context menu; a click starts the check for
        /// that project.
        /// </summary>
        private void ProjektKnöpfeErstellen(List<Kundendaten> kundendaten)
        {
            foreach(var kunde in kundendaten)
            {
                if (!kunde.Projektdaten.ProjektAnzeigen)
                {
                    continue;
                }

                var buttonMain = new Button();
                buttonMain.Tag = kunde;
                buttonMain.Content = kunde.Projektdaten.Projektname;
                buttonMain.Background = WpfBitMapHelper.ColorBrushErzeugen(kunde.Projektdaten.ProjektFarbe);
                buttonMain.Click += Button_Click;
                buttonMain.Margin = new Thickness(5);
                buttonMain.Width = 200;
                buttonMain.Height = 30;
                knopfPanel.Children.Add(buttonMain);
            }
        }

        private void Button_Click(object sender,RoutedEventArgs e)
        {
            var button = sender as Button;

            var kunde = button.Tag as Kundendaten;

            var parameterEingabe = new ParameterEingabe(kunde,m_traces);

            parameterEingabe.ShowDialog();

            // Stops here when the dialog reports false, so nothing is evaluated or written.
            if (parameterEingabe.DialogResult == false)
                return;

            // Evaluation runs before metadata is written, and the logger it returns feeds the
            // result tree.
            var logger = AuswertungStarten.Do(kunde, m_traces);

            // schreibt über icon checker plugin ausgeführt in welchem trace abwelches parameter
             

            MetaDatenSchreiben.Do(kunde, m_traces, m_application);

            var dialogLogger = new DialogLoggerTreeview(logger);
            dialogLogger.FontFamily = new FontFamily("Consolas");

            dialogLogger.ItemSelected += DialogLogger_ItemSelected;

            // Shown non-modally; its ItemSelected handler still runs after this window closes,
            // because the dialog holds the delegate bound to this instance.
            dialogLogger.Show();

            this.Close();
        }
        /// <summary>
        /// Keeps at most one drawer registered, removing the previous one first. Trace tags only
        /// open their data set. The first drawer tag is registered, opened and selected, and any
        /// tags after it are ignored.
        /// </summary>
        private void DialogLogger_ItemSelected(IEnumerable<object> tags)
        {
            // remove selected drawer if its not null
            if (m_currentDrawer != null)
            {
                m_application.RemoveTraceDrawer(m_currentDrawer.Trace);
                m_currentDrawer = null;
            }

            foreach (var item in tags)
            {
                // falls trace selektiert wird statt drawer
                if (item is Trace)
                {
                    var trace = item as Trace;
                    m_application.OpenTrace(trace.GetDatensatz());
                }
                else if (item is ITraceDrawer)
                {
                    // remember drawer
                    m_currentDrawer = item as ITraceDrawer;

                    // In MESprove beide anzeigen, da die Frequency Kurve auch von interesse 
                    m_application.RegisterTraceDrawer(m_currentDrawer);


                    m_application.OpenTrace(m_currentDrawer.Trace.GetDatensatz());
                    m_application.Selection.Set(m_currentDrawer.Trace);
                    // return command for trace drawer to only select one tag
                    return;

                }
                    

            }
            
        }

        private void Konfigurieren_MouseDown(object sender,MouseButtonEventArgs e)
        {
            // Passes the live list, not a copy, so the editor changes it directly.
            var kundenDatenEditieren = new KundenDatenEditieren(m_kundendaten,m_projektzähler);

            kundenDatenEditieren.ShowDialog();

            // Clearing is fine even though the editor shares this list, because
            // KundenDatenAuslesen reads the buttons' Tags; projects hidden in the editor have no
            // button and so drop out here.
            m_kundendaten.Clear();
            foreach (var item in kundenDatenEditieren.KundenDatenAuslesen())
            {
                m_kundendaten.Add(item);
            }

            // receive projectzähler
            m_projektzähler = kundenDatenEditieren.ProjektZähler;

            knopfPanel.Children.Clear();
            ProjektKnöpfeErstellen(m_kundendaten);
        }

        private void Info_MouseDown(object sender,MouseButtonEventArgs e)
        {
            var metaDatenAnzeigen = new MetaDatenAnzeigen(m_traces);

            metaDatenAnzeigen.ShowDialog();
           
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Stores the current size under Checker.bin, the same name used when loading.
            FensterGrößeSpeichern.Speichern(this, m_application, "Checker.bin");
        }
    }
}
