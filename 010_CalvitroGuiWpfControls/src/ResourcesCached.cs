/*
 * Exposes a fixed set of icons as static Drawing properties, each built from a resource by
 * ResourcesHelper.CreateSvg. Every getter goes through AddToDict, which keys one shared static
 * dictionary by the calling property's name and hands GetOrCreateAndAdd a factory, so the SVG is
 * parsed only when that factory is invoked and never on a plain property read. The property name
 * and the dictionary key are the same string, so renaming a property also renames its entry.
 * Adding an icon needs only one more property in the same two-line form.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Calvitro.Gui.Wpf.Controls
{
    /// <summary>
    /// Static, so it cannot be instantiated; all of its state lives in m_dict.
    /// </summary>
    public static class ResourcesCached
    {
        /// <summary>
        /// Shared by every property of the class and keyed by property name. Being static, its
        /// entries stay for the life of the process and are seen by every caller. Values are held
        /// as object and cast back to their type in AddToDict.
        /// </summary>
        private static readonly Dictionary<string, object> m_dict =
            new Dictionary<string, object>();

        /// <summary>
        /// The compiler fills name with the calling member's name, so a getter such as Abacus
        /// passes the key "Abacus" without writing it out. The empty default is used only when
        /// nothing fills it.
        /// </summary>
        private static T AddToDict<T>(Func<T> createCallback,
            [CallerMemberName] string name = "")
        {
            // The factory is wrapped in a lambda returning object so it fits the dictionary's
            // value type. The cast back to T throws InvalidCastException if the value under that
            // key is not a T; every property here asks for Drawing, so keys and types line up.
            return (T)m_dict.GetOrCreateAndAdd(name, () => createCallback());
        }

        /// <summary>
        /// Pattern for every property below: the getter runs on each read, but the SVG is parsed
        /// only inside the lambda handed to AddToDict. Reading Abacus passes the key "Abacus" and a
        /// factory that calls ResourcesHelper.CreateSvg on the Abacus resource.
        /// </summary>
        public static Drawing Abacus => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Abacus));

        public static Drawing Add => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Add));

        public static Drawing ArrowDown => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.ArrowDown));

        public static Drawing ArrowLeft => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.ArrowLeft));

        public static Drawing ArrowRight => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.ArrowRight));

        public static Drawing ArrowUp => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.ArrowUp));

        public static Drawing Attention => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Attention));

        public static Drawing Bug => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Bug));

        public static Drawing CollapseExpandBottom => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.CollapseExpandBottom));

        public static Drawing CollapseExpandTop => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.CollapseExpandTop));

        public static Drawing Compute => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Compute));

        /// <summary>
        /// Inside this class an unqualified Convert names this property, so System.Convert has to
        /// be written out in full here.
        /// </summary>
        public static Drawing Convert => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Convert));

        public static Drawing DarkLight => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.DarkLight));

        public static Drawing DocumentPdf => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.DocumentPdf));

        public static Drawing DragToBottom => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.DragToBottom));

        public static Drawing DragToContent => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.DragToContent));

        public static Drawing DragToLeft => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.DragToLeft));

        public static Drawing DragToRight => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.DragToRight));

        public static Drawing DragToTop => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.DragToTop));

        public static Drawing FENTEMEX_Energie_rot => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.FENTEMEX_Energie_rot));

        public static Drawing Error => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Error));

        public static Drawing Export => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Export));

        public static Drawing Filter => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Filter));

        public static Drawing FilterDelete => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.FilterDelete));

        public static Drawing Folder => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Folder));

        public static Drawing FolderOpen => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.FolderOpen));

        public static Drawing Delete => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Delete));

        public static Drawing Help => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Help));

        public static Drawing Hidden => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Hidden));

        public static Drawing Import => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Import));

        public static Drawing Info => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Info));

        public static Drawing InsertAbove => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.InsertAbove));

        public static Drawing InsertBelow => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.InsertBelow));

        public static Drawing IntermediateOverlay => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.IntermediateOverlay));

        public static Drawing Link => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Link));

        public static Drawing New => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.New));

        public static Drawing OpenFile => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.OpenFile));

        public static Drawing Page => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Page));

        public static Drawing PageAdd => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.PageAdd));

        public static Drawing PageEdit => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.PageEdit));

        public static Drawing Picture => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Picture));

        public static Drawing Print => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Print));

        /// <summary>
        /// The key comes from the property name, so this entry is stored as "PropertiesIcon" while
        /// its data comes from the resource named Properties. A property named Properties would
        /// hide the Properties namespace that every factory in this class uses to reach its
        /// resource.
        /// </summary>
        public static Drawing PropertiesIcon => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Properties));

        public static Drawing Redo => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Redo));

        public static Drawing Refresh => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Refresh));

        public static Drawing ReplaceText => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.ReplaceText));

        public static Drawing Reset => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Reset));

        public static Drawing Save => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Save));

        public static Drawing SaveAs => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.SaveAs));

        public static Drawing Search => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Search));

        public static Drawing Settings => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Settings));

        public static Drawing SortAscending => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.SortAscending));

        public static Drawing SortDelete => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.SortDelete));

        public static Drawing SortDescending => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.SortDescending));

        public static Drawing SortSmart => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.SortSmart));

        public static Drawing Stop => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Stop));

        public static Drawing Thumbtack => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Thumbtack));

        public static Drawing TransparentBackground => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.TransparentBackground));

        public static Drawing Undo => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Undo));

        public static Drawing Update => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Update));

        public static Drawing Visible => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Visible));

        public static Drawing Warning => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Warning));

        public static Drawing Window => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Window));

        public static Drawing Zoom => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.Zoom));

        public static Drawing ZoomIn => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.ZoomIn));

        /// <summary>
        /// The last icon follows the same form. A resource becomes reachable here only once it has
        /// a property of its own, since the property name is the only source of its key.
        /// </summary>
        public static Drawing ZoomOut => AddToDict(
            () => ResourcesHelper.CreateSvg(Properties.Resources.ZoomOut));
    }
}
