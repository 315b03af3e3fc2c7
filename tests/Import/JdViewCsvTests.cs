/*
 * Tests the JD Viewer .csv importer on a copied frequency sample. It checks the values read from
 * the file, including DTF settings, the instrument, the user, a marker and a flat limit. A file
 * whose header lacks the return loss column must be refused, leaving the document empty.
 */
using System;
using System.IO;
using System.Linq;
using Calvitro.Gamma;
using Xunit;
using static Calvitro.Tests.Import.ImportTestHelfer;

namespace Calvitro.Tests.Import
{
    /// <summary>
    /// 004: JD Viewer .csv.
    /// </summary>
    public class JdViewCsvTests
    {
        /// <summary>
        /// The type name lies in a different namespace from the assembly name; Importer calls
        /// GetType with throwOnError, so a wrong name throws instead of returning null.
        /// </summary>
        private static IImport Import() => Importer("Calvitro.Gamma.ImportJDViewCsv.plugin", "Calvitro.Gamma.ImportJDSU.Main");

        [Fact]
        public void FrequenzMessungWirdEingelesen()
        {
            var dokument = new Dokument();
            Assert.True(Importieren(Import(), Kopie("jdview_freq.csv"), dokument));

            var datensatz = Assert.Single(dokument.Datensätze);
            var trace = Assert.Single(datensatz.Traces);
            Assert.Equal("jdview_freq", trace.Name);
            // The trace and its dataset both take the file name without its extension.
            Assert.Equal("jdview_freq", datensatz.Name);
            Assert.Equal(MeasurementModes.Frequency, trace.MeasurementMode.Mode);
            Assert.Equal(1000, trace.Start);
            Assert.Equal(2000, trace.End);
            Assert.Equal(3, trace.AnzahlPoints);
            Assert.Equal(Umrechnungen.DBnachGamma(-20.5), trace.GammaPoints.First(), 12);
            Assert.Equal(Umrechnungen.DBnachGamma(-25), trace.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
            Assert.True(trace.Cal);
            Assert.Equal(DTFWindowingModes.Rectangle, trace.DTFWindowingMode);
            Assert.Equal(0.05, trace.CableLoss, 12);
            Assert.Equal("JD724C", trace.Gerät);
            // The reader takes the user from the host's LoginName, which FakeApplication fixes as
            // "Prüfer".
            Assert.Equal("Prüfer", trace.AusgelesenVon);
            var marker = Assert.Single(trace.Markers);
            Assert.Equal("M1", marker.Name);
            Assert.Equal(1, marker.PositionUnChecked);
            var limit = Assert.Single(trace.Limits);
            Assert.True(limit.IsOn);
            Assert.Equal(-15, limit.StartHeight);
            // Start and end height are equal, so the limit is a flat line at -15 dB.
            Assert.Equal(-15, limit.EndHeight);
        }

        [Fact]
        public void DateiOhneMesspunkteWirdAbgelehnt()
        {
            string datei = Kopie("jdview_freq.csv");
            // Only the return loss column heading is removed, so the reader finds no measurement
            // point columns.
            ZeileErsetzen(datei, "Frequency(MHz),Return Loss(dB)", "Frequency(MHz)");

            var dokument = new Dokument();
            Assert.False(Importieren(Import(), datei, dokument));
            Assert.Empty(dokument.Datensätze);
        }
    }
}
