/*
 * Builds small traces in memory from one fixed list of dB values, puts markers on them, and checks
 * what MessungAuswerten.ErzeugeAuswertung and BerichtErstellen.Do make of them: the highest marker
 * value and its position, the bracketed cable marker, the marker rows, the cable segment lengths
 * and the report lines. Each test calls Einstellen first. The constructor switches the thread to
 * the invariant culture so that the expected strings match, and Dispose puts back the culture
 * saved in m_kultur.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using AuswertungFürAlleHFmessungen_Plugin;
using AuswertungFürAlleHFmessungen_Plugin.Properties;
using Calvitro.Gamma;
using Xunit;

namespace Calvitro.Tests.Auswertung
{
    /// <summary>
    /// 012: the evaluation of made traces with markers, and the report built from it. The display
    /// options are the plug-in's global settings, so every test sets all of them.
    /// </summary>
    public class AuswertungTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so this holds the culture from
        /// before the switch.
        /// </summary>
        private readonly CultureInfo m_kultur = Thread.CurrentThread.CurrentCulture;

        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards, so every test runs
        /// under the invariant culture.
        /// </summary>
        public AuswertungTests()
        {
            // The padded values follow the current culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = m_kultur;
        }

        /// <summary>
        /// The four flags that are not parameters are always reset to false. A test that needs one
        /// of them, such as Maxwert, sets it after this call.
        /// </summary>
        private static void Einstellen(bool markerabstände, bool gesamtlänge, bool nurDTFlängen)
        {
            Settings.Default.Maxwert = false;
            Settings.Default.Einzelwerte = false;
            Settings.Default.DTFEinzelwerte = false;
            Settings.Default.Durchnitt_d2 = false;
            Settings.Default.Markerabstände = markerabstände;
            Settings.Default.Gesamtlänge = gesamtlänge;
            Settings.Default.NurDTFLängen = nurDTFlängen;
        }

        /// <summary>
        /// 11 points from 0 to 10 m, one metre apart, with the given values in dB.
        /// </summary>
        private static Trace TraceErzeugen(string name, MeasurementModes modus, params double[] werteDB)
        {
            var dokument = new Dokument();
            var datensatz = new Datensatz(dokument) { Name = name };
            dokument.Datensätze.Add(datensatz);
            // With Start 0, End 10 and the 11 values of s_werte, point i lies at i metres. That is
            // why each expected position equals the marker's index.
            var trace = new Trace(datensatz) { Name = name, Start = 0, End = 10, MeasurementMode = new MeasurementMode(modus) };
            foreach (double wert in werteDB)
            {
                // The points are stored as Γ. The expected dB strings (-12.5 becomes "-12.50")
                // show that the evaluation converts them back.
                trace.GammaPoints.Add(Umrechnungen.DBnachGamma(wert));
            }
            datensatz.Traces.Add(trace);
            return trace;
        }

        /// <summary>
        /// Index to value: 0 → -30, 2 → -20, 3 → -28, 5 → -12.5, 7 → -8 (the highest point), 8 →
        /// -25, 10 → -23.
        /// </summary>
        private static readonly double[] s_werte = { -30, -29, -20, -28, -27, -12.5, -26, -8, -25, -24, -23 };

        private static Trace DtfMitMarkern()
        {
            Trace trace = TraceErzeugen("Kabel1", MeasurementModes.DTF, s_werte);
            // The markers are added out of position order. M3, which is switched off, sits on the
            // same point as the cable marker.
            trace.Markers.Add(new Marker("M2", trace, 5));
            trace.Markers.Add(new Marker("M1", trace, 2));
            trace.Markers.Add(new Marker("( MAX Kabel )", trace, 7));
            trace.Markers.Add(new Marker("M3", trace, 7) { IsOn = false });
            return trace;
        }

        private static Trace DistanceMitMarkern()
        {
            Trace trace = TraceErzeugen("Kabel2", MeasurementModes.Distance, s_werte);
            // Of the unbracketed markers, C at 8 m (-25) beats B (-28) and A (-30). The report
            // line for Kabel2 expects it as Max.
            trace.Markers.Add(new Marker("C", trace, 8));
            trace.Markers.Add(new Marker("A", trace, 0));
            trace.Markers.Add(new Marker("( MAX Kabel )", trace, 10));
            trace.Markers.Add(new Marker("B", trace, 3));
            return trace;
        }

        [Fact]
        public void HöchsterWertKabelmaximumUndMarkerzeilen()
        {
            Einstellen(false, false, false);

            List<MessungAuswerten> auswertung = MessungAuswerten.ErzeugeAuswertung(new List<Trace> { DtfMitMarkern() });

            MessungAuswerten messung = Assert.Single(auswertung);
            Assert.Equal("DTF", messung.Messmodus);
            // The bracketed cable marker (-8) and the switched-off M3 are left out of the maximum.
            Assert.Equal("-12.50", messung.HöchsterWert);
            // Values are padded to six characters, as in "  5.00", " -8.00" and "-12.50".
            Assert.Equal("  5.00", messung.HöchsterWert_position);
            Assert.Equal("dB", messung.HöchsterWertY);
            Assert.Equal(" -8.00 dB   7.00m", messung.HöchsterWertKabel);
            // The rows follow insertion order, not position, and M3 is absent.
            Assert.Equal(new[] { "Marker M2", "Marker M1", "Marker ( MAX Kabel )" }, messung.MarkerDaten.Markername);
            Assert.Equal(new[] { "-12.50", "-20.00", " -8.00" }, messung.MarkerDaten.Messwert);
            Assert.Equal(new[] { "  5.00", "  2.00", "  7.00" }, messung.MarkerDaten.Position);
            // The segment list is empty because Markerabstände and Gesamtlänge are off.
            Assert.Empty(messung.KabelSegment.Teillänge);
        }

        [Fact]
        public void PositionDesHöchstwertsIstDieDesHöchstenMarkers()
        {
            Einstellen(false, false, false);
            // Here M1 is added first. The maximum still comes from M2, so the highest value, not
            // the first marker, decides.
            Trace trace = TraceErzeugen("Kabel4", MeasurementModes.DTF, s_werte);
            trace.Markers.Add(new Marker("M1", trace, 2));
            trace.Markers.Add(new Marker("M2", trace, 5));

            MessungAuswerten messung = MessungAuswerten.ErzeugeAuswertung(new List<Trace> { trace })[0];

            Assert.Equal("-12.50", messung.HöchsterWert);
            Assert.Equal("  5.00", messung.HöchsterWert_position);
        }

        [Fact]
        public void NurKabelmarkerAnLässtDenHöchstwertLeer()
        {
            Einstellen(false, false, false);
            Trace trace = TraceErzeugen("Kabel5", MeasurementModes.DTF, s_werte);
            trace.Markers.Add(new Marker("( MAX Kabel )", trace, 7));

            MessungAuswerten messung = MessungAuswerten.ErzeugeAuswertung(new List<Trace> { trace })[0];

            // With no ordinary marker, the highest value stays empty while the cable value is
            // still filled.
            Assert.Equal(string.Empty, messung.HöchsterWert);
            Assert.Equal(" -8.00 dB   7.00m", messung.HöchsterWertKabel);
        }

        [Fact]
        public void RtlMessungHatIhreBezeichnungUndMarkerzeilen()
        {
            Einstellen(false, false, false);
            Trace trace = TraceErzeugen("Antenne1", MeasurementModes.Rtl, s_werte);
            trace.Markers.Add(new Marker("M1", trace, 5));

            MessungAuswerten messung = MessungAuswerten.ErzeugeAuswertung(new List<Trace> { trace })[0];

            Assert.Equal("RTL", messung.Messmodus);
            Assert.Equal(new[] { "Marker M1" }, messung.MarkerDaten.Markername);
        }

        [Fact]
        public void MaximumAusgeblendetLässtHöchstwerteLeer()
        {
            Einstellen(false, false, false);
            // This is set after Einstellen, so that Einstellen does not reset it. It blanks both
            // maxima but keeps the three marker rows.
            Settings.Default.Maxwert = true;

            MessungAuswerten messung = MessungAuswerten.ErzeugeAuswertung(new List<Trace> { DtfMitMarkern() })[0];

            Assert.Equal(string.Empty, messung.HöchsterWert);
            Assert.Equal(string.Empty, messung.HöchsterWertKabel);
            Assert.Equal(3, messung.MarkerDaten.Markername.Count);
        }

        [Fact]
        public void SegmentlängenZwischenSortiertenMarkernOhneKabelmarker()
        {
            Einstellen(true, true, false);

            MessungAuswerten messung = MessungAuswerten.ErzeugeAuswertung(new List<Trace> { DistanceMitMarkern() })[0];

            // The total is the last marker by position; the bracketed marker is then left out of
            // the segments, which run from the far end towards the start.
            Assert.Equal(new[] { "Ges.Länge : ( MAX Kabel )", "Länge: B-C", "Länge: A-B" }, messung.KabelSegment.Teillänge_Bezeichnung);
            // Sorted positions: A 0, B 3, C 8, cable marker 10. The total is 10, B-C is 8 − 3 = 5,
            // and A-B is 3 − 0 = 3.
            Assert.Equal(new[] { " 10.00", "  5.00", "  3.00" }, messung.KabelSegment.Teillänge);
            Assert.Equal("m", messung.KabelSegment.Maßeinheit);
        }

        [Fact]
        public void DeltaDomainZeigtDenAbstandZumReferenzmarker()
        {
            Einstellen(false, false, false);
            Trace trace = TraceErzeugen("Kabel3", MeasurementModes.Distance, s_werte);
            var a = new Marker("A", trace, 2);
            trace.Markers.Add(a);
            // D shows its distance to its reference marker instead of its own value.
            trace.Markers.Add(new Marker("D", trace, 9) { ReferenceMarker = a, ZeigeWert = WertReferenzMarker.DELTA_DOMAIN });

            MessungAuswerten messung = MessungAuswerten.ErzeugeAuswertung(new List<Trace> { trace })[0];

            Assert.Equal(new[] { "Δ Domain A" }, messung.MarkerDaten.Markername);
            // 9 − 2 = 7 m. Unlike the other values, it is printed without padding.
            Assert.Equal(new[] { "7" }, messung.MarkerDaten.Messwert);
            Assert.Equal("m", messung.MarkerDaten.EinheitX);
        }

        [Fact]
        public void BerichtHatEineZeileJeTraceInDerReihenfolge()
        {
            Einstellen(true, true, false);

            // The report keeps the order of the input list, with one line for each trace.
            List<string> bericht = BerichtErstellen.Do(new List<Trace> { DtfMitMarkern(), DistanceMitMarkern() }, false, null);

            Assert.Equal(2, bericht.Count);
            // The DTF trace carries its mode after the name. The Distance line at the next
            // assertion goes straight from the name to "Max:".
            Assert.StartsWith("Kabel1  DTF  Max: -12.50 dB   5.00 m  ( MAX Kabel ):  -8.00 dB   7.00m"
                + "  Marker M2: -12.50 /   5.00  Marker M1: -20.00 /   2.00  Marker ( MAX Kabel ):  -8.00 /   7.00 [dB / m]", bericht[0]);
            // M1 at 2 m and M2 at 5 m give 3.00 m.
            Assert.EndsWith("Länge: M1-M2   3.00 m", bericht[0]);
            Assert.StartsWith("Kabel2  Max: -25.00 dB   8.00 m  ( MAX Kabel ): -23.00 dB  10.00m", bericht[1]);
            Assert.EndsWith("  Ges.Länge : ( MAX Kabel )  10.00 m  Länge: B-C   5.00 m  Länge: A-B   3.00 m", bericht[1]);
        }

        [Fact]
        public void NurDTFLängenZeigtNurNamenUndLängen()
        {
            Einstellen(true, false, true);

            List<string> bericht = BerichtErstellen.Do(new List<Trace> { DtfMitMarkern(), DistanceMitMarkern() }, false, null);

            // NurDTFLängen leaves only the name and the segment lengths. With Gesamtlänge off,
            // Kabel2 has no total.
            Assert.Equal(new[] { "Kabel1  Länge: M1-M2   3.00 m", "Kabel2  Länge: B-C   5.00 m  Länge: A-B   3.00 m" }, bericht);
        }
    }
}
