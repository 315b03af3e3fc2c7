// Stand-in for the lost generated resources of this library: every icon name the code uses is a
// blank placeholder (an empty SVG), and FENTEMEX a blank icon.
using System.Text;

namespace Calvitro.Gui.Wpf.Controls.Properties
{
    /// <summary>
    /// Every byte[] property below returns the one shared s_blankSvg array, not a copy, so writing
    /// into an array got from one property changes what all of them return.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// An svg root with a 16 by 16 viewBox and no children. SvgDrawingReader.Load turns it into
        /// a transparent 16 x 16 rectangle at 0,0 around an empty group, so the icon keeps its size
        /// but draws nothing.
        /// </summary>
        private static readonly byte[] s_blankSvg = Encoding.UTF8.GetBytes("<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 16 16\"/>");
        /// <summary>
        /// Created on the first read of FENTEMEX and returned on every later read.
        /// </summary>
        private static System.Drawing.Icon s_blankIcon;

        internal static System.Drawing.Icon FENTEMEX
        {
            get
            {
                if (s_blankIcon == null)
                {
                    // GetHicon makes its own icon handle, so the bitmap can be disposed right
                    // after and the icon stays usable.
                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(32, 32))
                    {
                        s_blankIcon = System.Drawing.Icon.FromHandle(bitmap.GetHicon());
                    }
                }
                return s_blankIcon;
            }
        }

        internal static byte[] Abacus => s_blankSvg;

        internal static byte[] Add => s_blankSvg;

        internal static byte[] ArrowDown => s_blankSvg;

        internal static byte[] ArrowLeft => s_blankSvg;

        internal static byte[] ArrowRight => s_blankSvg;

        internal static byte[] ArrowUp => s_blankSvg;

        internal static byte[] Attention => s_blankSvg;

        internal static byte[] Bug => s_blankSvg;

        internal static byte[] CollapseExpandBottom => s_blankSvg;

        internal static byte[] CollapseExpandTop => s_blankSvg;

        internal static byte[] Compute => s_blankSvg;

        internal static byte[] Convert => s_blankSvg;

        internal static byte[] DarkLight => s_blankSvg;

        internal static byte[] Delete => s_blankSvg;

        internal static byte[] DocumentPdf => s_blankSvg;

        internal static byte[] DragToBottom => s_blankSvg;

        internal static byte[] DragToContent => s_blankSvg;

        internal static byte[] DragToLeft => s_blankSvg;

        internal static byte[] DragToRight => s_blankSvg;

        internal static byte[] DragToTop => s_blankSvg;

        internal static byte[] Error => s_blankSvg;

        internal static byte[] Export => s_blankSvg;

        internal static byte[] FENTEMEX_Energie_rot => s_blankSvg;

        internal static byte[] Filter => s_blankSvg;

        internal static byte[] FilterDelete => s_blankSvg;

        internal static byte[] Folder => s_blankSvg;

        internal static byte[] FolderOpen => s_blankSvg;

        internal static byte[] Help => s_blankSvg;

        internal static byte[] Hidden => s_blankSvg;

        internal static byte[] Import => s_blankSvg;

        internal static byte[] Info => s_blankSvg;

        internal static byte[] InsertAbove => s_blankSvg;

        internal static byte[] InsertBelow => s_blankSvg;

        internal static byte[] IntermediateOverlay => s_blankSvg;

        internal static byte[] Link => s_blankSvg;

        internal static byte[] New => s_blankSvg;

        internal static byte[] OpenFile => s_blankSvg;

        internal static byte[] Page => s_blankSvg;

        internal static byte[] PageAdd => s_blankSvg;

        internal static byte[] PageEdit => s_blankSvg;

        internal static byte[] Picture => s_blankSvg;

        internal static byte[] Print => s_blankSvg;

        internal static byte[] Properties => s_blankSvg;

        internal static byte[] Redo => s_blankSvg;

        internal static byte[] Refresh => s_blankSvg;

        internal static byte[] ReplaceText => s_blankSvg;

        internal static byte[] Reset => s_blankSvg;

        internal static byte[] Save => s_blankSvg;

        internal static byte[] SaveAs => s_blankSvg;

        internal static byte[] Search => s_blankSvg;

        internal static byte[] Settings => s_blankSvg;

        internal static byte[] SortAscending => s_blankSvg;

        internal static byte[] SortDelete => s_blankSvg;

        internal static byte[] SortDescending => s_blankSvg;

        internal static byte[] SortSmart => s_blankSvg;

        internal static byte[] Stop => s_blankSvg;

        internal static byte[] Thumbtack => s_blankSvg;

        internal static byte[] TransparentBackground => s_blankSvg;

        internal static byte[] Undo => s_blankSvg;

        internal static byte[] Update => s_blankSvg;

        internal static byte[] Visible => s_blankSvg;

        internal static byte[] Warning => s_blankSvg;

        internal static byte[] Window => s_blankSvg;

        internal static byte[] Zoom => s_blankSvg;

        internal static byte[] ZoomIn => s_blankSvg;

        internal static byte[] ZoomOut => s_blankSvg;
    }
}
