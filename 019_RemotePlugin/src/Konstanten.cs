namespace Remote_Plugin
{
    /// <summary>
    /// Base size that the panel offsets in KurvenZeichenOffsets are measured against.
    /// </summary>
    public static class Konstanten
    {
        public const int Breit = 1031;
        /// <summary>
        /// The offsets shrink this base size when drawing curves.
        /// </summary>
        public const int Hoch = 749;
    }

    /// <summary>
    /// Die Klasse definiert Offsets für das Zeichnen von Kurven und Achsen.
    /// </summary>
    internal static class KurvenZeichenOffsets
    {
        // Vertikaler Offset für die Y-Achse
        public const int ZeichenOffsetXAchse = 50;

        // Höhe nachkommen im verhältnis der Normalgröße
        public const int PanelHeightOffset = -40;

        // Länge nachkommen im verhälltnis der Normalgröße
        public const int PanelWidthOffset = -70;
    }
}
