/*
 * Walks a window's or user control's logical tree and sets brushes from the palette by element
 * kind: buttons, text and combo boxes, trees and lists, other controls, and text blocks. The two
 * public methods colour their own background and foreground first and then start the recursive
 * walk from the given root with a fresh visited set.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;

namespace ZendazaControls
{
    /// <summary>
    /// Colours a window or user control and all elements in it with the palette.
    /// </summary>
    public static class FernsterFärben
    {
        public static void KomplettesFensterFärben(Window fenster, DependencyObject wurzel, ThemeDark farben)
        {
            fenster.Background = farben.FensterHintergrundFarbe.ColorBrushErzeugen();
            fenster.Foreground = farben.SchriftFarbe.ColorBrushErzeugen();
            // The root can differ from the window, so only that subtree is recoloured.
            ElementeFärben(wurzel, farben, new HashSet<DependencyObject>());
        }

        public static void UserControlFärben(UserControl control, DependencyObject wurzel, ThemeDark farben)
        {
            control.Background = farben.FensterHintergrundFarbe.ColorBrushErzeugen();
            control.Foreground = farben.SchriftFarbe.ColorBrushErzeugen();
            ElementeFärben(wurzel, farben, new HashSet<DependencyObject>());
        }

        /// <summary>
        /// Each element is visited at most once, because gesehen.Add returns false for an element
        /// already seen.
        /// </summary>
        private static void ElementeFärben(DependencyObject element, ThemeDark farben, HashSet<DependencyObject> gesehen)
        {
            // Children that are not DependencyObjects, such as plain strings, arrive here as null
            // and end the branch.
            if (element == null || !gesehen.Add(element))
            {
                return;
            }

            // CheckBox and RadioButton also derive from ButtonBase; they are excluded here and
            // fall through to the Control branch, which sets only their foreground.
            if (element is ButtonBase && !(element is CheckBox) && !(element is RadioButton))
            {
                ((Control)element).Background = farben.ButtonHintergrundFarbe.ColorBrushErzeugen();
                ((Control)element).Foreground = farben.SchriftFarbe.ColorBrushErzeugen();
            }
            else if (element is TextBox || element is ComboBox)
            {
                ((Control)element).Background = farben.TextBoxHintergrundfarbe.ColorBrushErzeugen();
                ((Control)element).Foreground = farben.SchriftFarbe.ColorBrushErzeugen();
            }
            else if (element is TreeView || element is ListBox)
            {
                ((Control)element).Background = farben.FensterHintergrundFarbe.ColorBrushErzeugen();
                ((Control)element).Foreground = farben.SchriftFarbe.ColorBrushErzeugen();
            }
            else if (element is Control)
            {
                ((Control)element).Foreground = farben.SchriftFarbe.ColorBrushErzeugen();
            }
            else if (element is TextBlock)
            {
                ((TextBlock)element).Foreground = farben.SchriftFarbe.ColorBrushErzeugen();
            }

            // Only the logical tree is walked, so parts created by control templates are not
            // reached.
            foreach (object kind in LogicalTreeHelper.GetChildren(element))
            {
                ElementeFärben(kind as DependencyObject, farben, gesehen);
            }
        }
    }
}
