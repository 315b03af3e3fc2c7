namespace AuswertungFürAlleHFmessungen_Plugin
{
    /// <summary>
    /// Markers left out of the segment lengths: the automatic ones whose names are bracketed, such
    /// as "( MAX Kabel )", which the maximum value leaves out as well.
    /// </summary>
    public static class MarkerAusblenden
    {
        public static bool Prüfen(string name)
        {
            return name != null && name.Contains("(") && name.Contains(")");
        }
    }
}
