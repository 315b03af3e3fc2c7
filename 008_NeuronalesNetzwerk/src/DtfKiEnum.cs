using System.Windows;

namespace NeuronalesNetzwerk
{
    /// <summary>
    /// Classes returned by the DTF evaluation.
    /// </summary>
    public enum DtfKiEnum
    {
        AVV,
        ANT,
        OffenesEnde,
        Peak,
        Sonstiges,
        DoppelterPeak,
        LoserStecker,
        NichtsGefunden
    }
}
