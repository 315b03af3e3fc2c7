// Stand-in: the icons of this library are lost; every icon is a blank placeholder of 16 x 16.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Zendaza.Icons
{
    /// <summary>
    /// One Drawing per icon name, built on first access and then shared.
    /// </summary>
    public static class ResourcesCached
    {
        /// <summary>
        /// Shared cache keyed by the calling property's name; entries are never removed, so each
        /// name holds one Drawing for the life of the process.
        /// </summary>
        private static readonly Dictionary<string, Drawing> m_dict = new Dictionary<string, Drawing>();

        /// <summary>
        /// CallerMemberName supplies the property name, so AbisZ arrives as "AbisZ"; the first call
        /// builds and stores the drawing, and later calls return the same instance.
        /// </summary>
        private static Drawing Platzhalter([CallerMemberName] string name = "")
        {
            Drawing drawing;
            if (!m_dict.TryGetValue(name, out drawing))
            {
                // A 16 x 16 rectangle filled with a transparent brush and no pen, so it takes up
                // icon space without showing anything.
                drawing = new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(0, 0, 16, 16)));
                // Freezing makes the shared drawing immutable, which lets every caller use the
                // same instance.
                drawing.Freeze();
                m_dict.Add(name, drawing);
            }
            return drawing;
        }

        /// <summary>
        /// Each property below calls Platzhalter without arguments, so each gets its own cache
        /// entry under its own name.
        /// </summary>
        public static Drawing AbisZ => Platzhalter();
        public static Drawing Auswerten => Platzhalter();
        public static Drawing BitmapExportieren => Platzhalter();
        public static Drawing Breite => Platzhalter();
        public static Drawing Checker => Platzhalter();
        public static Drawing Desctop => Platzhalter();
        public static Drawing DieserPC => Platzhalter();
        public static Drawing Document => Platzhalter();
        public static Drawing Export => Platzhalter();
        public static Drawing FFT => Platzhalter();
        public static Drawing FolderLimitClose => Platzhalter();
        public static Drawing FolderLimitOpen => Platzhalter();
        public static Drawing FolderMarkerClose => Platzhalter();
        public static Drawing FolderMarkerOpen => Platzhalter();
        public static Drawing Kopie => Platzhalter();
        public static Drawing Laufwerk => Platzhalter();
        public static Drawing Limit => Platzhalter();
        public static Drawing LimitOff => Platzhalter();
        public static Drawing Marker => Platzhalter();
        public static Drawing MarkerOff => Platzhalter();
        public static Drawing ModusSortieren => Platzhalter();
        public static Drawing NachF2Aufspalten => Platzhalter();
        public static Drawing PDF => Platzhalter();
        public static Drawing Remote => Platzhalter();
        public static Drawing SiteMaster => Platzhalter();
        public static Drawing TreeZuklappen => Platzhalter();
        public static Drawing VorlageAnwenden => Platzhalter();
        public static Drawing Vorlagen => Platzhalter();
    }
}
