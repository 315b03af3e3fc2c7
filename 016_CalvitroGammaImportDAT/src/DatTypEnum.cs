namespace Calvitro.Gamma.Import_DAT
{
    /// <summary>
    /// The .dat versions, by the first line of the file ("GRAPH 3.9", "GRAPH 4.1", "GRAPH 5.0", ...).
    /// </summary>
    public static class DatTypEnum
    {
        public enum Dattyp
        {
            Unbekannt,
            Graph3x,
            Graph41,
            Graph50,
            Graph57,
            Graph60
        }
    }
}
