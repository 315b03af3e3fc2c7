/*
 * A window that edits a Kundendaten in place. For each part it builds a collapsible group whose
 * rows come from reflection over that part's public properties. EditorErzeugen picks a control by
 * property type and binds it straight to the part object, so every edit lands in the given project
 * at once. Closing the window undoes nothing. The OK button only sets DialogResult; callers that
 * need to discard edits must work on a copy.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Calvitro;
using Calvitro.Gui.Wpf.Controls;

namespace CheckerKonfigurator
{
    /// <summary>
    /// Bearbeitet ein Kundenprojekt: je Teil (Projekt, Checker, RTL, DTF, CL, PIM, Time Base, Geräte) eine
    /// aufklappbare Gruppe mit einer Zeile je Wert und einer Tabelle je Liste. Die Änderungen gehen direkt in das
    /// übergebene Projekt.
    /// </summary>
    public class KonfiguratorFenster : CalvitroWindow
    {
        private readonly Kundendaten m_kundenDaten;

        public Kundendaten KundenDaten => m_kundenDaten;

        /// <summary>
        /// The window keeps only this reference. All editors are bound to sub-objects of it, so the
        /// caller sees changes through the same instance.
        /// </summary>
        public KonfiguratorFenster(Kundendaten kundenDaten)
        {
            m_kundenDaten = kundenDaten;
            Title = GlobalTranslatorService.Translate("Projekt konfigurieren", "", "de");
            Width = 560;
            Height = 700;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Group order here fixes the display order. Each part is read once, so a part replaced
            // later would not be shown.
            var panel = new StackPanel { Margin = new Thickness(5) };
            panel.Children.Add(TeilErzeugen("Projekt", m_kundenDaten.Projektdaten));
            panel.Children.Add(TeilErzeugen("Checker", m_kundenDaten.CheckerDaten));
            panel.Children.Add(TeilErzeugen("RTL", m_kundenDaten.RTLdaten));
            panel.Children.Add(TeilErzeugen("DTF", m_kundenDaten.DTFdaten));
            panel.Children.Add(TeilErzeugen("CL", m_kundenDaten.CLdaten));
            panel.Children.Add(TeilErzeugen("PIM", m_kundenDaten.Pimdaten));
            panel.Children.Add(TeilErzeugen("Time Base", m_kundenDaten.TimeBasedaten));
            panel.Children.Add(TeilErzeugen("Geräte", m_kundenDaten.GeräteListe));

            var ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true. IsDefault also lets Enter trigger it.
            ok.Click += (sender, e) => { DialogResult = true; };

            var dock = new DockPanel();
            // The button is docked before the ScrollViewer is added, so the ScrollViewer, as the
            // last child, fills the rest and only the groups scroll.
            DockPanel.SetDock(ok, Dock.Bottom);
            dock.Children.Add(ok);
            dock.Children.Add(new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = dock;
        }

        /// <summary>
        /// Two columns: an auto-sized label and a star-sized editor. Rows follow the order in which
        /// GetProperties returns the properties.
        /// </summary>
        private FrameworkElement TeilErzeugen(string titel, object teil)
        {
            var grid = new Grid { Margin = new Thickness(5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            foreach (PropertyInfo eigenschaft in teil.GetType().GetProperties())
            {
                FrameworkElement editor = EditorErzeugen(teil, eigenschaft);
                if (editor == null)
                    continue;

                // Reading the count before adding gives the new row's index, so the first property
                // lands in row 0.
                int zeile = grid.RowDefinitions.Count;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var name = new Label { Content = GlobalTranslatorService.Translate(eigenschaft.Name, "", "de") };
                Grid.SetRow(name, zeile);
                Grid.SetRow(editor, zeile);
                Grid.SetColumn(editor, 1);
                editor.Margin = new Thickness(2);
                grid.Children.Add(name);
                grid.Children.Add(editor);
            }

            return new Expander { Header = GlobalTranslatorService.Translate(titel, "", "de"), Content = grid };
        }

        /// <summary>
        /// The checks run in order and the first match wins. String is not an IList, so it reaches
        /// the text box, while arrays and lists become tables.
        /// </summary>
        private static FrameworkElement EditorErzeugen(object teil, PropertyInfo eigenschaft)
        {
            Type typ = eigenschaft.PropertyType;
            // This two-way binding serves the check box, combo box and text box. TextBox.Text
            // writes back on lost focus, and text that does not convert to the property type
            // leaves the source unchanged.
            var bindung = new Binding(eigenschaft.Name) { Source = teil, Mode = BindingMode.TwoWay };

            if (typ == typeof(bool))
            {
                var box = new CheckBox { VerticalAlignment = VerticalAlignment.Center };
                box.SetBinding(CheckBox.IsCheckedProperty, bindung);
                return box;
            }
            if (typ.IsEnum)
            {
                var auswahl = new ComboBox { ItemsSource = Enum.GetValues(typ) };
                auswahl.SetBinding(ComboBox.SelectedItemProperty, bindung);
                return auswahl;
            }
            if (typ == typeof(System.Drawing.Color))
            {
                // Farbe als Text, z. B. "Black" oder "#FF8000"
                var farbe = new TextBox { Text = System.Drawing.ColorTranslator.ToHtml((System.Drawing.Color)eigenschaft.GetValue(teil)) };
                farbe.LostFocus += (sender, e) =>
                {
                    try
                    {
                        // FromHtml throws on unreadable text. The catch then shows the stored
                        // colour again, so the box never holds a value the object lacks.
                        eigenschaft.SetValue(teil, System.Drawing.ColorTranslator.FromHtml(farbe.Text));
                    }
                    catch (Exception)
                    {
                        farbe.Text = System.Drawing.ColorTranslator.ToHtml((System.Drawing.Color)eigenschaft.GetValue(teil));
                    }
                };
                return farbe;
            }
            if (typeof(IList).IsAssignableFrom(typ))
            {
                var tabelle = new DataGrid { AutoGenerateColumns = true, CanUserAddRows = true, CanUserDeleteRows = true, MinHeight = 60 };
                // The list is bound, not replaced, so rows added or deleted in the grid change the
                // list object inside the part itself.
                tabelle.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(eigenschaft.Name) { Source = teil });
                return tabelle;
            }

            var text = new TextBox();
            text.SetBinding(TextBox.TextProperty, bindung);
            return text;
        }
    }
}
