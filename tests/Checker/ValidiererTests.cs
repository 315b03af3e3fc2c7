/*
 * Builds traces of each measurement kind through Prüflauf, runs them through the checker with a
 * project that switches on one kind of check in its CheckerDaten, and compares the logged items,
 * or the messages filtered per trace by Prüflauf.Meldungen, with the exact expected texts. Some
 * tests call plugin parts directly instead: MessungenAnalysieren.Analyse fills the parameter-entry
 * boxes and EinstreuungOrten.Orten locates spikes. The last two tests load the delivered project
 * file and round-trip projects through a .knd file. The four static projects are shared by all
 * tests, so tests that change project settings build their own.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calvitro.Gamma;
using Calvitro.Logging;
using CheckerKonfigurator;
using NeuronalesNetzwerk;
using Xunit;

namespace Calvitro.Tests.Checker
{
    public class ValidiererTests
    {
        /// <summary>
        /// Starts from the default test project and lets the lambda switch on the one check a test
        /// needs, so each shared project below differs only in that flag.
        /// </summary>
        private static Kundendaten ProjektMit(System.Action<CheckerDaten> prüfen)
        {
            var projekt = Prüflauf.Projekt();
            prüfen(projekt.CheckerDaten);
            return projekt;
        }

        /// <summary>
        /// Built once when the class is first used and shared by every test. No test here changes
        /// them, and that must stay so, or the results would depend on test order.
        /// </summary>
        private static readonly Kundendaten DtfProjekt = ProjektMit(c => c.CheckerDtfTesten = true);
        private static readonly Kundendaten RtlProjekt = ProjektMit(c => c.CheckerRTLTesten = true);
        private static readonly Kundendaten ClProjekt = ProjektMit(c => c.CheckerClTesten = true);
        private static readonly Kundendaten PimProjekt = ProjektMit(c => c.CheckerPimTesten = true);

        [Fact]
        public void RtlMessungZeigtIhrBandInDerParametereingabe()
        {
            var projekt = Prüflauf.Projekt();
            // With the 800 MHz mid limit set to 806, analysing the RTL trace is expected to report
            // both the RTL kind and the 800 MHz band as present.
            projekt.RTLdaten.RtlMultiMitteLimit800MHz = 806;

            var boxen = Checker_Plugin.MessungenAnalysieren.Analyse(new[] { Prüflauf.Rtl() }, projekt);

            Assert.True(boxen.GetRTLvorhanden());
            Assert.True(boxen.Get800MHzVorhanden());
            // The expected mode text ends in a blank, like several messages below; all comparisons
            // are exact, so that blank is part of the contract.
            Assert.Equal("RTL ", Checker_Plugin.MessmodusToString.ToString(Prüflauf.Rtl()));
        }

        [Fact]
        public void DtfMessungSetztDtfInDerParametereingabe()
        {
            var boxen = Checker_Plugin.MessungenAnalysieren.Analyse(new[] { Prüflauf.Dtf() }, Prüflauf.Projekt());

            Assert.True(boxen.GetDTFvorhanden());
        }

        [Fact]
        public void DtfMessungNachVorgabeErgibtKeinenBefund()
        {
            var trace = Prüflauf.Dtf();

            Assert.Empty(Prüflauf.Meldungen(Prüflauf.Prüfen(DtfProjekt, trace), trace));
        }

        [Fact]
        public void DtfMitFalscherStopfrequenzWirdAlsFehlerGemeldet()
        {
            var trace = Prüflauf.Dtf();
            // A stop frequency of 1600 is expected to break the project's DTF frequency rule:
            // exactly one item for this trace carries the message, and it is logged as an error.
            trace.StopFrequency = 1600;

            var items = Prüflauf.Prüfen(DtfProjekt, trace);

            var item = Assert.Single(items, i => i.Category == trace.Name && i.Message == "DTF Falsche Start oder Stopfrequenzen verwendet.");
            Assert.Equal(LogType.Error, item.Type);
        }

        [Fact]
        public void DtfOhneMarkerWirdGemeldet()
        {
            var trace = Prüflauf.Dtf();
            trace.Markers.Clear();

            // The message holds two blanks between "DTF" and "Marker"; the string is compared as
            // it stands.
            Assert.Contains("DTF  Marker fehlen", Prüflauf.Meldungen(Prüflauf.Prüfen(DtfProjekt, trace), trace));
        }

        [Fact]
        public void DtfUeberDemKabellimitWirdGemeldet()
        {
            var trace = Prüflauf.Dtf();
            // Two neighbouring points raised to -35 dB are expected to cross the cable limit and
            // to yield the limit message and nothing else.
            trace.GammaPoints[80] = Umrechnungen.DBnachGamma(-35);
            trace.GammaPoints[81] = Umrechnungen.DBnachGamma(-35);

            Assert.Equal(new[] { "DTF  Limit Überschritten" }, Prüflauf.Meldungen(Prüflauf.Prüfen(DtfProjekt, trace), trace));
        }

        [Fact]
        public void RtlMessungNachVorgabeErgibtKeinenBefund()
        {
            var trace = Prüflauf.Rtl();

            Assert.Empty(Prüflauf.Meldungen(Prüflauf.Prüfen(RtlProjekt, trace), trace));
        }

        [Fact]
        public void RtlUeberDemLimitWirdGemeldet()
        {
            // A limit line at -24 dB is expected to be crossed by the default RTL curve, giving
            // only the limit message.
            var trace = Prüflauf.Rtl(limitHöhe: -24);

            Assert.Equal(new[] { "RTL  Limit Überschritten" }, Prüflauf.Meldungen(Prüflauf.Prüfen(RtlProjekt, trace), trace));
        }

        [Fact]
        public void RtlMitZuWenigPunktenWirdGemeldet()
        {
            // 101 points instead of the default count must give only the point-count message.
            var trace = Prüflauf.Rtl(punkte: 101);

            Assert.Equal(new[] { "RTL Falsche Anzahl Messpunkte." }, Prüflauf.Meldungen(Prüflauf.Prüfen(RtlProjekt, trace), trace));
        }

        [Fact]
        public void ClMessungNachVorgabeErgibtKeinenBefund()
        {
            var trace = Prüflauf.Cl();

            Assert.Empty(Prüflauf.Meldungen(Prüflauf.Prüfen(ClProjekt, trace), trace));
        }

        [Fact]
        public void ClMitFalscherStopfrequenzWirdAlsFehlerGemeldet()
        {
            var trace = Prüflauf.Cl(stopFrequenz: 1000);

            var item = Assert.Single(Prüflauf.Prüfen(ClProjekt, trace), i => i.Category == trace.Name);
            Assert.Equal("CL Falsche Start oder Stopfrequenzen verwendet.", item.Message);
            Assert.Equal(LogType.Error, item.Type);
        }

        [Fact]
        public void ClDieBisZumEndeUeber0dBLiegtWirdGemeldet()
        {
            var trace = Prüflauf.Cl();
            // From index 190 to the end every point is set to a cable loss of +0.5 dB, so the
            // curve stays positive up to its last point.
            for (int i = 190; i < trace.GammaPoints.Count; i++)
            {
                trace.GammaPoints[i] = Umrechnungen.CLnachGamma(0.5);
            }

            Assert.Contains(Prüflauf.Meldungen(Prüflauf.Prüfen(ClProjekt, trace), trace), m => m.EndsWith("Kurve im positiven Bereich."));
        }

        [Fact]
        public void ZweiNaheEinstreuungenWerdenBeideGeortet()
        {
            var trace = Prüflauf.Rtl();
            for (int i = 0; i < trace.GammaPoints.Count; i++)
            {
                // A flat -25 dB curve with two -15 dB spikes five points apart. The expected
                // result 99, 100, 104, 105 means each spike is located at its own index and the
                // one before it, and the close pair is not merged. The list is sorted because its
                // order is not asserted.
                trace.GammaPoints[i] = Umrechnungen.DBnachGamma(i == 100 || i == 105 ? -15 : -25);
            }

            List<int> orte = Checker_Plugin.EinstreuungOrten.Orten(trace, RtlProjekt, new LoggerCollector(false));

            Assert.Equal(new[] { 99, 100, 104, 105 }, orte.OrderBy(i => i).ToArray());
        }

        [Fact]
        public void TransmissionBekommtDieBemerkungUndKeinenBefund()
        {
            var projekt = ProjektMit(c => c.CheckerTransmissionTesten = true);
            // With limits and markers set, the transmission remark from the project is expected to
            // be written onto the trace, and no finding is reported.
            projekt.CheckerParameterDaten.LimitsUndMarkerSetzen = true;
            projekt.CheckerParameterDaten.BemerkungTransmission = "Sektor A";
            var trace = Prüflauf.Transmission();

            Assert.Empty(Prüflauf.Meldungen(Prüflauf.Prüfen(projekt, trace), trace));
            Assert.Equal("Sektor A", trace.Bemerkung);
        }

        [Fact]
        public void PimMessungNachVorgabeErgibtKeinenBefund()
        {
            var trace = Prüflauf.Pim();

            Assert.Empty(Prüflauf.Meldungen(Prüflauf.Prüfen(PimProjekt, trace), trace));
        }

        [Fact]
        public void PimMitFalscherAusgangsleistungWirdGemeldet()
        {
            var trace = Prüflauf.Pim(ausgangsleistung: 40);

            // The expected text ends in a blank and is matched exactly within the trace's
            // messages.
            Assert.Contains("PIM vs. Time Falsche Ausgangsleistung ", Prüflauf.Meldungen(Prüflauf.Prüfen(PimProjekt, trace), trace));
        }

        [Fact]
        public void ZweiGleicheMessungenWerdenAlsDoppeltGemeldet()
        {
            var eins = Prüflauf.Rtl("RTL 1");
            var zwei = Prüflauf.Rtl("RTL 2");
            var anders = Prüflauf.Rtl("RTL 3");
            // Changing one point makes the third trace differ. With an empty project only the two
            // identical traces are each reported as duplicate, and the third gets no message.
            anders.GammaPoints[100] = Umrechnungen.DBnachGamma(-10);

            var items = Prüflauf.Prüfen(new Kundendaten(), eins, zwei, anders);

            Assert.Equal(new[] { "RTL Kurve Doppelt " }, Prüflauf.Meldungen(items, eins));
            Assert.Equal(new[] { "RTL Kurve Doppelt " }, Prüflauf.Meldungen(items, zwei));
            Assert.Empty(Prüflauf.Meldungen(items, anders));
        }

        [Fact]
        public void GeliefertesProjektSetztLimitsUndMarkerUndPrueftAlleMessarten()
        {
            // Loads the delivered project file and uses its first project with limit and marker
            // setting switched on.
            var projekt = KundendatenSerialisierer.IO.KundendatenLaden(Path.Combine(CheckerDatenErzeugen.GelieferteDaten, "Kundendaten.knd"))[0];
            projekt.CheckerParameterDaten.LimitsUndMarkerSetzen = true;
            var traces = new Trace[] { Prüflauf.Dtf(), Prüflauf.Rtl(), Prüflauf.Cl(), Prüflauf.Transmission(), Prüflauf.Pim() };

            var items = Prüflauf.Prüfen(projekt, traces);

            // Every trace but those in TrustMonitor mode must get an item ending in "Unbekanntes
            // Messgerät".
            foreach (var trace in traces.Where(t => t.MeasurementMode.Mode != MeasurementModes.TrustMonitor))
            {
                Assert.Contains(items, i => i.Category == trace.Name && i.Message.EndsWith("Unbekanntes Messgerät"));
            }
            // the PIM vs. time trace is now an IMx trace and leaves the summary
            Assert.Equal(MeasurementModes.PIM_Freq_IMx_DBc, traces[4].MeasurementMode.Mode);
            // Items without a tag form the summary: one entry per measurement kind in this order,
            // and none for PIM, whose trace the check has turned into an IMx trace.
            Assert.Equal(new[] { "Distance To Fault ", "Return Loss ", "Cable Loss ", "Transmission " },
                items.Where(i => i.Tag == null).Select(i => i.Message).ToArray());
        }

        [Fact]
        public void GespeicherteKundendatenKommenGleichZurueck()
        {
            var projekt = Prüflauf.Projekt();
            projekt.Projektdaten.Projektname = "Netz Nord";
            projekt.Projektdaten.ProjektFarbe = System.Drawing.Color.FromArgb(255, 10, 20, 30);
            projekt.RTLdaten.RtlLimitFrequenzen.Add(new RTLlimitFrequenzen { F1 = 791, F2 = 821, Bereich = "800 MHz", AvvJaNein = LimitTyp.avv });
            // A fresh name per run keeps runs from sharing a file; the finally block deletes it
            // even when an assertion fails.
            string datei = Path.Combine(Path.GetTempPath(), "kundendaten_" + System.Guid.NewGuid().ToString("N") + ".knd");
            try
            {
                // Saves two projects, the second a default one, so the count after loading shows
                // that the whole list survives.
                KundendatenSerialisierer.IO.KundendatenSpeichern(new List<Kundendaten> { projekt, new Kundendaten() }, datei);
                var geladen = KundendatenSerialisierer.IO.KundendatenLaden(datei);

                Assert.Equal(2, geladen.Count);
                // The projects are compared through Prüflauf.Bytes, so every field that form holds
                // must come back unchanged; the colour is also compared directly.
                Assert.Equal(Prüflauf.Bytes(projekt), Prüflauf.Bytes(geladen[0]));
                Assert.Equal(System.Drawing.Color.FromArgb(255, 10, 20, 30), geladen[0].Projektdaten.ProjektFarbe);
            }
            finally
            {
                File.Delete(datei);
            }
        }
    }
}
