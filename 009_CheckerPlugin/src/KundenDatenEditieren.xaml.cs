/*
 * Lets the user manage the customer project records as a panel of buttons, one for each shown
 * project, with each button carrying its Kundendaten in Tag. Adding, copying and deleting change
 * the panel and the list together. Configuring and moving a project up or down change the list and
 * then rebuild the whole panel from it. The list passed in is the caller's own instance, so every
 * change lands there directly. After the dialog closes, the caller reads the final set back
 * through KundenDatenAuslesen and the updated counter through ProjektZähler.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CheckerKonfigurator;
using Calvitro;
using Calvitro.Gamma.Drawings;
using Calvitro.Gui.Wpf.Controls;

namespace Checker_Plugin
{
    /// <summary>
    /// Interaction logic for KundenDatenEditieren.xaml
    /// </summary>
    public partial class KundenDatenEditieren : CalvitroWindow
    {
        // Projektzähler für default Name
        private int m_projektZähler;

        /// <summary>
        /// This is the same List object the caller passed in, not a copy, so Add, RemoveAt and
        /// reordering here change the caller's list.
        /// </summary>
        private List<Kundendaten> m_kundenDaten;

        /// <summary>
        /// The caller reads this after the dialog closes, so that new projects keep their numbering
        /// from where this dialog left off.
        /// </summary>
        public int ProjektZähler => m_projektZähler;

        /// <summary>
        /// Buttons are built from the list right away, so the list must not be null; projektzähler
        /// is the number the next new project will get.
        /// </summary>
        public KundenDatenEditieren(List<Kundendaten> kundenDaten,int projektzähler)
        {
            InitializeComponent();
            m_kundenDaten = kundenDaten;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            m_projektZähler = projektzähler;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            ProjektKnöpfeErstellen(m_kundenDaten);

            // add-Button
            add.MouseDown += Add_MouseDown;

            // minimize Fenster im Mode: Hauptfenster ist Null
            this.SizeChanged += Window_SizeChanged;
        }

        /// <summary>
        /// Whenever the size changes, for example on maximizing, the window is put back into Normal
        /// state; together with NoResize this keeps it at its layout size.
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Normal;
        }

        /// <summary>
        /// Creates a visible project whose name comes from the counter: with counter 3, the text
        /// "Neues Projekt 3" is passed to the translator. Its button and list entry are then
        /// appended, and the counter is raised afterwards, so the next project gets 4.
        /// </summary>
        private void Add_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Kundendaten Instanz Erzeugen 

            var kundenDaten = new Kundendaten();
            kundenDaten.Projektdaten.ProjektAnzeigen = true;
            kundenDaten.Projektdaten.Projektname = GlobalTranslatorService.Translate("Neues Projekt " + m_projektZähler.ToString(), "", "de");
            ButtonHinzufügen(kundenDaten);

            m_kundenDaten.Add(kundenDaten);
            m_projektZähler++;
        }

        /// <summary>
        /// Adds a button for each record whose ProjektAnzeigen is true, in list order; hidden
        /// records stay in the list but get no button.
        /// </summary>
        private void ProjektKnöpfeErstellen(List<Kundendaten> kundendaten)
        {
            foreach(var kunde in kundendaten)
            {
                if (!kunde.Projektdaten.ProjektAnzeigen)
                {
                    continue;
                }

                ButtonHinzufügen(kunde);
            }
        }

        /// <summary>
        /// The record is kept in Tag so the click and context-menu handlers can find it again; the
        /// label and background come from its project name and colour.
        /// </summary>
        private void ButtonHinzufügen(Kundendaten kunde)
        {
            
            var buttonMain = new Button();

            buttonMain.Tag = kunde;
            buttonMain.Content = kunde.Projektdaten.Projektname;
            buttonMain.Background = WpfBitMapHelper.ColorBrushErzeugen(kunde.Projektdaten.ProjektFarbe);
            buttonMain.Click += Button_Click;
            buttonMain.Margin = new Thickness(5);
            buttonMain.Width = 200;
            buttonMain.Height = 30;

            // Nachdem der Button erstellt wurde  knopf Panel anhängen 
            ContextMenuAnButton(buttonMain);

            // Appended at the end, so the panel keeps the order in which buttons were added.
            knopfPanel.Children.Add(buttonMain);
        }

        /// <summary>
        /// Opens the configurator modally for the clicked record, looks up the record it returns in
        /// the list and writes it back at that position, then rebuilds all buttons so changed
        /// names, colours and visibility show.
        /// </summary>
        private void Button_Click(object sender,RoutedEventArgs e)
        {
            var button = sender as Button;

            var kunde = button.Tag as Kundendaten;

            var konfiguratorFenster = new KonfiguratorFenster(kunde);

            konfiguratorFenster.ShowDialog();

            var kundenDaten = konfiguratorFenster.KundenDaten;

            var index = m_kundenDaten.IndexOf(kundenDaten);

            m_kundenDaten[index] = kundenDaten;

            // Knopf Panel leeren und neubefüllen
            knopfPanel.Children.Clear();
            ProjektKnöpfeErstellen(m_kundenDaten);
        }

        /// <summary>
        /// Yields the Tag of each button in panel order, so only records that have a button are
        /// returned; it is lazy and reads the panel, not m_kundenDaten, when enumerated.
        /// </summary>
        public IEnumerable<Kundendaten> KundenDatenAuslesen()
        {
            foreach(var button in knopfPanel.Children)
            {
                yield return (button as Button).Tag as Kundendaten;
            }
        }

        /// <summary>
        /// Every menu item carries the button's record in its own Tag, because the click handlers
        /// receive the menu item, not the button, as sender.
        /// </summary>
        private void ContextMenuAnButton(Button button)
        {
            var contextMenu = new ContextMenu();

            // MenuItems 
            var kopieren = new MenuItem();
            kopieren.Header = GlobalTranslatorService.Translate("Kopieren", "", "de");
            kopieren.Click += Kopieren_Click;
            kopieren.Icon = ResourcesHelper.ToFrameworkElement(Zendaza.Icons.ResourcesCached.Kopie,17,17);
            kopieren.Tag = button.Tag;

            var löschen = new MenuItem();
            löschen.Header = GlobalTranslatorService.Translate("Löschen", "", "de");
            löschen.Click += Löschen_Click;
            löschen.Icon = ResourcesHelper.ToFrameworkElement(Calvitro.Gui.Wpf.Controls.ResourcesCached.Delete,17,17);
            löschen.Tag = button.Tag;


            var hoch = new MenuItem();
            hoch.Header = GlobalTranslatorService.Translate("Nach oben schieben", "", "de");
            hoch.Click += Rauf_Click;
            hoch.Icon = ResourcesHelper.ToFrameworkElement(Calvitro.Gui.Wpf.Controls.ResourcesCached.ArrowUp, 17, 17);
            hoch.Tag = button.Tag;

            var runter = new MenuItem();
            runter.Header = GlobalTranslatorService.Translate("Nach unten schieben", "", "de");
            runter.Click += Runter_Click;
            runter.Icon = ResourcesHelper.ToFrameworkElement(Calvitro.Gui.Wpf.Controls.ResourcesCached.ArrowDown, 17, 17);
            runter.Tag = button.Tag;

            // --
            contextMenu.Items.Add(kopieren);
            contextMenu.Items.Add(löschen);
            contextMenu.Items.Add(hoch);
            contextMenu.Items.Add(runter);

            button.ContextMenu = contextMenu;
        }

        /// <summary>
        /// Moves the record one place later in the full list, hidden records included, then
        /// rebuilds the panel; if the neighbour is hidden, the visible order stays the same.
        /// </summary>
        private void Runter_Click(object sender,RoutedEventArgs e)
        {
            var kunde = (sender as MenuItem).Tag as Kundendaten;

            var index = m_kundenDaten.IndexOf(kunde);

            MoveDown(m_kundenDaten, index);

            knopfPanel.Children.Clear();
            ProjektKnöpfeErstellen(m_kundenDaten);
        }
        /// <summary>
        /// Same as Runter_Click, but moves the record one place earlier.
        /// </summary>
        private void Rauf_Click(object sender, RoutedEventArgs e)
        {
            var kunde = (sender as MenuItem).Tag as Kundendaten;

            var index = m_kundenDaten.IndexOf(kunde);

            MoveUp(m_kundenDaten, index);

            knopfPanel.Children.Clear();
            ProjektKnöpfeErstellen(m_kundenDaten);
        }

        /// <summary>
        /// Swaps the item with its predecessor. Index 0, a negative index (IndexOf found nothing)
        /// or an index at or beyond Count leaves the list unchanged. Example: [A,B,C] with index 2
        /// becomes [A,C,B].
        /// </summary>
        static void MoveUp<T>(List<T> list, int index)
        {
            if (index > 0 && index < list.Count)
            {
                T item = list[index];
                list.RemoveAt(index); // Remove the item from its current location
                list.Insert(index - 1, item); // Insert the item at its new location
            }
        }
        /// <summary>
        /// Swaps the item with its successor; the last index or a negative one does nothing.
        /// Example: [A,B,C] with index 0 becomes [B,A,C].
        /// </summary>
        static void MoveDown<T>(List<T> list, int index)
        {
            if (index >= 0 && index < list.Count - 1)
            {
                T item = list[index];
                list.RemoveAt(index);
                list.Insert(index + 1, item);
            }
        }

        /// <summary>
        /// Removes the first button whose Tag matches the menu item's record, then removes the
        /// record from the list; the panel is not rebuilt, so the other buttons keep their places.
        /// </summary>
        private void Löschen_Click(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < knopfPanel.Children.Count; i++)
            {
                if ((sender as MenuItem).Tag as Kundendaten == (knopfPanel.Children[i] as Button).Tag as Kundendaten)
                {
                    knopfPanel.Children.RemoveAt(i);
                    break;
                }
            }
            m_kundenDaten.RemoveAt(m_kundenDaten.IndexOf((sender as MenuItem).Tag as Kundendaten));
        }

        private void Kopieren_Click(object sender, RoutedEventArgs e)
        {
            // Clonen is called on the record with the record itself as the argument.
            var kundenDaten = ((sender as MenuItem).Tag as Kundendaten).Clonen(((sender as MenuItem).Tag as Kundendaten));

            // The translated "Kopie von " prefix is put before the copied name.
            kundenDaten.Projektdaten.Projektname = GlobalTranslatorService.Translate("Kopie von ", "", "de") + kundenDaten.Projektdaten.Projektname;

            // The copy goes to the end of both the panel and the list, keeping the two in the same
            // order.
            ButtonHinzufügen(kundenDaten);
            m_kundenDaten.Add(kundenDaten);
        }
    }
}
