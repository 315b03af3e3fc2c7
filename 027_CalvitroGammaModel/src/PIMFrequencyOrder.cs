namespace Calvitro.Gamma
{
    /// <summary>
    /// Ordnung des gemessenen Intermodulationsprodukts. Aliase: Third = Von3 = _3rd, Fifth = Fith = Von5 = _5th,
    /// Seventh = Von7 = _7th.
    /// </summary>
    public enum PIMFrequencyOrder
    {
        Third = 0,
        Fifth = 1,
        Seventh = 2,

        Von3 = Third,
        _3rd = Third,
        Fith = Fifth,
        Von5 = Fifth,
        _5th = Fifth,
        Von7 = Seventh,
        _7th = Seventh,
    }
}
