/*
 * Nests an enum of seven classes with explicit values 0 to 6 inside a class, so it is named
 * RtlKIEnum.RTLKiEnum; the alias names reuse those values.
 */
namespace NeuronalesNetzwerk
{
    public class RtlKIEnum
    {
        public enum RTLKiEnum
        {
            Antenne = 0,
            AVV = 1,
            AVVulDef = 2,
            AVVdlDef = 3,
            Kurzschluss = 4,
            Unbenutz1 = 5,
            Unbenutzt2 = 6,

            // Namen, unter denen der Checker dieselben Klassen liest
            Normal = Antenne,
            ant = Antenne,
            avv = AVV,
            AVVuplink = AVVulDef,
            AVVdownlink = AVVdlDef,
            KeinLimit = Kurzschluss,

        }
    }
}
