/*
 * Declares eight result classes, numbered 0 to 7 in order, plus alias names that reuse those
 * numbers, so an alias compares equal to its target.
 */
using System.Windows;

namespace NeuronalesNetzwerk
{
    public enum DtfKiEnum
    {
        AVV,
        ANT,
        OffenesEnde,
        Peak,
        Sonstiges,
        DoppelterPeak,
        LoserStecker,
        NichtsGefunden,

        // Namen, unter denen der Checker dieselben Klassen liest
        Später = AVV,
        Früher = ANT,
        ShortCircuit = OffenesEnde,
        Abschloss = Peak,
        Kabeldefekt = Sonstiges,
        LooseConnection = LoserStecker,
        DetectNothing = NichtsGefunden,
        nichts = NichtsGefunden
    }
}
