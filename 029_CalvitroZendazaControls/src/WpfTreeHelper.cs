/*
 * Creates TreeViewItem objects whose Header is a horizontal StackPanel holding an Image followed
 * by a TextBlock, with the given object in Tag. The change methods depend on that layout: they
 * find the icon as the panel's first child and the text blocks among its children. SetSelection
 * selects the first given item and brings it into view.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;

namespace ZendazaControls
{
    /// <summary>
    /// Builds tree items whose header is an icon followed by a text, and changes their icon.
    /// </summary>
    public static class WpfTreeHelper
    {
        /// <summary>
        /// Width and height of vector icons in device-independent units.
        /// </summary>
        private const int IconGröße = 16;

        public static TreeViewItem SVGItemErzeugen(object tag, string text, Drawing icon)
        {
            // The image keeps its 16 x 16 size even with no icon, so texts stay aligned.
            Image bild = new Image() { Width = IconGröße, Height = IconGröße };
            if (icon != null)
            {
                bild.Source = new DrawingImage(icon);
            }
            return ItemErzeugen(tag, text, bild, null);
        }

        public static TreeViewItem SVGItemErzeugen(object tag, string text, Drawing icon, System.Drawing.Color schriftFarbe)
        {
            Image bild = new Image() { Width = IconGröße, Height = IconGröße };
            if (icon != null)
            {
                bild.Source = new DrawingImage(icon);
            }
            // Unlike the overload above, this one sets a text colour; without it the text block
            // inherits the tree's foreground.
            return ItemErzeugen(tag, text, bild, schriftFarbe.ColorBrushErzeugen());
        }

        public static TreeViewItem BitMapItemErzeugen(Datensatz datensatz, string text, System.Drawing.Bitmap bitmap, System.Drawing.Color schriftFarbe)
        {
            // The image takes the bitmap's pixel width and height instead of the fixed icon size.
            Image bild = new Image() { Width = bitmap.Width, Height = bitmap.Height, Source = WpfBitMapHelper.BitMapToBitmapSource(bitmap) };
            return ItemErzeugen(datensatz, text, bild, schriftFarbe.ColorBrushErzeugen());
        }

        /// <summary>
        /// A null icon clears the image; headers without the expected layout are left unchanged.
        /// </summary>
        public static void ItemSVGIconÄndern(this TreeViewItem item, Drawing icon)
        {
            Image bild = IconSuchen(item);
            if (bild != null)
            {
                bild.Source = icon == null ? null : new DrawingImage(icon);
            }
        }

        /// <summary>
        /// Also recolours every TextBlock in the header.
        /// </summary>
        public static void ItemSVGIconÄndern(Drawing icon, TreeViewItem item, System.Drawing.Color schriftFarbe)
        {
            item.ItemSVGIconÄndern(icon);
            StackPanel panel = item.Header as StackPanel;
            if (panel != null)
            {
                foreach (object kind in panel.Children)
                {
                    if (kind is TextBlock)
                    {
                        ((TextBlock)kind).Foreground = schriftFarbe.ColorBrushErzeugen();
                    }
                }
            }
        }

        /// <summary>
        /// A TreeView selects one item only: the first given item is selected and brought into view.
        /// </summary>
        public static void SetSelection(this TreeView treeView, IList<TreeViewItem> items)
        {
            // Null or empty lists are ignored; items after the first are not selected.
            if (items == null || items.Count == 0)
            {
                return;
            }
            TreeViewItem item = items[0];
            item.IsSelected = true;
            item.BringIntoView();
        }

        /// <summary>
        /// The image must stay at index 0 because IconSuchen reads it from there.
        /// </summary>
        private static TreeViewItem ItemErzeugen(object tag, string text, Image bild, Brush schriftFarbe)
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Horizontal };
            panel.Children.Add(bild);
            TextBlock textBlock = new TextBlock() { Text = text, Margin = new Thickness(3, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            if (schriftFarbe != null)
            {
                textBlock.Foreground = schriftFarbe;
            }
            panel.Children.Add(textBlock);

            return new TreeViewItem() { Header = panel, Tag = tag };
        }

        /// <summary>
        /// Returns null when the header was replaced or its first child is not an Image.
        /// </summary>
        private static Image IconSuchen(TreeViewItem item)
        {
            StackPanel panel = item.Header as StackPanel;
            if (panel == null || panel.Children.Count == 0)
            {
                return null;
            }
            return panel.Children[0] as Image;
        }
    }
}
