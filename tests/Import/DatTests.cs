/*
 * Tests the .dat importer against a copied sample file. The first test checks every field read
 * from it. The second edits the copy so that the same reader takes it as a length (DTF)
 * measurement. The third changes the version in the first line, and the reader must then refuse
 * the file and leave the document empty.
 */
using System;
using System.Linq;
using Calvitro.Gamma;
using Xunit;
using static Calvitro.Tests.Import.ImportTestHelfer;

namespace Calvitro.Tests.Import
{
    /// <summary>
    /// 016: .dat, recognised by its first line.
    /// </summary>
    public class DatTests
    {
        /// <summary>
        /// A new plug-in and FakeApplication are made on each call, so tests share no importer
        /// state.
        /// </summary>
        private static IImport Import() => Importer("Calvitro.Gamma.ImportDAT.plugin", "Calvitro.Gamma.Import_DAT.Main");

        [Fact]
        public void Graph39DateiWirdEingelesen()
        {
            var dokument = new Dokument();
            // Kopie gives each test its own copy, so edits in the other tests never reach this
            // file.
            Assert.True(Importieren(Import(), Kopie("graph39_rl.dat"), dokument));

            var datensatz = Assert.Single(dokument.Datensätze);
            var trace = Assert.Single(datensatz.Traces);
            // Both names are "Antenne 1", taken from the file's content and not from the file name
            // graph39_rl.
            Assert.Equal("Antenne 1", trace.Name);
            Assert.Equal("Antenne 1", datensatz.Name);
            Assert.Equal(MeasurementModes.S11OpenShortLoad, trace.MeasurementMode.Mode);
            Assert.Equal(1000, trace.Start);
            Assert.Equal(2000, trace.End);
            Assert.Equal(-50, trace.ScaleBottom);
            Assert.Equal(3, trace.AnzahlPoints);
            // The expected gamma comes from the dB value through the same conversion, compared to
            // 12 decimal places.
            Assert.Equal(Umrechnungen.DBnachGamma(-20.5), trace.GammaPoints.First(), 12);
            Assert.Equal(Umrechnungen.DBnachGamma(-25), trace.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
            Assert.Equal("S331D", trace.Gerät);
            Assert.True(trace.Cal);
            Assert.Equal(6, trace.OutputPower);
            var marker = Assert.Single(trace.Markers);
            Assert.Equal(1, marker.PositionUnChecked);
            var limit = Assert.Single(trace.Limits);
            Assert.True(limit.IsOn);
            Assert.Equal(-15, limit.StartHeight);
        }

        [Fact]
        public void OpenShortIstEineLängenmessung()
        {
            string datei = Kopie("graph39_rl.dat");
            // Together these edits switch the measurement to open-short and its range to 0..30.
            // The asserts below expect that range as a length in metres, not as frequencies.
            ZeileErsetzen(datei, "12:01:04\r\n\r\n0,0", "12:01:04\r\n\r\n1,0");
            ZeileErsetzen(datei, "0,-50\r\n0,0", "0,-50\r\n0,30");
            // DTF settings: cable loss and windowing (line 21), propagation velocity (line 27).
            ZeileErsetzen(datei, "1\r\n\r\n\r\n\r\nPOWER", "1\r\n0,0,0.05,1\r\n\r\n\r\nPOWER");
            ZeileErsetzen(datei, "POWER,6\r\n\r\n\r\n\r\n1,-15", "POWER,6\r\n\r\n\r\n0,0,0,0,0.8\r\n1,-15");

            var dokument = new Dokument();
            Assert.True(Importieren(Import(), datei, dokument));

            var trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
            Assert.Equal(MeasurementModes.OpenShort, trace.MeasurementMode.Mode);
            Assert.False(trace.MeasurementMode.IsFrequency);
            Assert.Equal("m", trace.MeasurementMode.EinheitX);
            Assert.Equal(0, trace.Start);
            Assert.Equal(30, trace.End);
        }

        [Fact]
        public void UnbekannteVersionWirdNichtEingelesen()
        {
            string datei = Kopie("graph39_rl.dat");
            // Only the version text in the header changes, so the rejection is caused by the
            // version alone.
            ZeileErsetzen(datei, "GRAPH 3.9", "GRAPH 2.0");

            var dokument = new Dokument();
            Assert.False(Importieren(Import(), datei, dokument));
            // A refused file must leave nothing half-added in the document.
            Assert.Empty(dokument.Datensätze);
        }
    }
}
