/*
 * Checks how the length of the beginning shared by all names is found, either over trace names
 * (InTrace) or over dataset names (InDatensatz), and how PlotnamenKürzen then drops that many
 * characters for display. DokumentMitTraces builds one dataset per name holding a single trace of
 * the same name, so both methods see the same list. The cases cover a shared beginning, no shared
 * beginning, a single name, and a name that is nothing but the shared part.
 */
using System.Collections.Generic;
using Calvitro.Gamma;
using Xunit;
using ZendazaControls;

namespace Calvitro.Tests.Zendaza
{
    public class PlotnamenKürzenTests
    {
        private static Dokument DokumentMitTraces(params string[] namen)
        {
            var dokument = new Dokument();
            foreach (string name in namen)
            {
                // Dataset and trace get the same name so InTrace and InDatensatz compare identical
                // inputs.
                var datensatz = new Datensatz(dokument) { Name = name };
                datensatz.Traces.Add(new Trace(datensatz) { Name = name });
                dokument.Datensätze.Add(datensatz);
            }
            return dokument;
        }

        /// <summary>
        /// As 018 shows them: "..." and the name without the part all names share.
        /// </summary>
        private static List<string> Angezeigt(Dokument dokument, int länge)
        {
            var namen = new List<string>();
            foreach (Datensatz datensatz in dokument.Datensätze)
            {
                foreach (Trace trace in datensatz.Traces)
                {
                    // The expected values below show "..." even when nothing was cut.
                    namen.Add("..." + KleinsteGemeinsameZeichenLängeInNamenFinden.PlotnamenKürzen(trace.Name, länge));
                }
            }
            return namen;
        }

        [Fact]
        public void NamenMitGemeinsamemAnfangVerlierenIhn()
        {
            Dokument dokument = DokumentMitTraces("Mast 12 Sektor A RL", "Mast 12 Sektor B RL", "Mast 12 Sektor C DTF");

            int länge = KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(dokument);

            // "Mast 12 Sektor " is 15 characters, trailing space included; the names first differ
            // at A, B and C.
            Assert.Equal("Mast 12 Sektor ".Length, länge);
            Assert.Equal(new[] { "...A RL", "...B RL", "...C DTF" }, Angezeigt(dokument, länge));
        }

        [Fact]
        public void DatensatzNamenWerdenEbensoVerglichen()
        {
            Dokument dokument = DokumentMitTraces("Kabel 1", "Kabel 2", "Kabel 10");

            // "Kabel 1" and "Kabel 10" share seven characters, but "Kabel 2" cuts the shared part
            // to "Kabel " (6), so the result is the shortest shared beginning across all names.
            Assert.Equal("Kabel ".Length, KleinsteGemeinsameZeichenLängeInNamenFinden.InDatensatz(dokument));
        }

        [Fact]
        public void KurzeNamenBleibenGanz()
        {
            Dokument ohneGemeinsamkeit = DokumentMitTraces("A1", "B2");
            // The names differ at their first character, so the length is 0, and a length of 0
            // leaves every name unchanged.
            Assert.Equal(0, KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(ohneGemeinsamkeit));
            Assert.Equal(new[] { "...A1", "...B2" }, Angezeigt(ohneGemeinsamkeit, 0));

            // A name that is nothing but the common part would become empty: it stays whole.
            Dokument einerIstDerAnfang = DokumentMitTraces("Mast", "Mast 2");
            int länge = KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(einerIstDerAnfang);
            Assert.Equal(4, länge);
            // "Mast" is exactly 4 characters and would be cut to nothing, so it stays whole; "Mast
            // 2" loses four characters and keeps its leading space.
            Assert.Equal(new[] { "...Mast", "... 2" }, Angezeigt(einerIstDerAnfang, länge));
        }

        [Fact]
        public void EinEinzelnerNameBleibtGanz()
        {
            Dokument dokument = DokumentMitTraces("Mast 12 Sektor A RL");

            int länge = KleinsteGemeinsameZeichenLängeInNamenFinden.InTrace(dokument);

            // With one name there is nothing to compare against, so the length is 0 and the name
            // is shown whole.
            Assert.Equal(0, länge);
            Assert.Equal(new[] { "...Mast 12 Sektor A RL" }, Angezeigt(dokument, länge));
        }
    }
}
