/*
 * Tests the JD724C/JD725C .csv importer on a copied reflection sample. It checks the range, scale,
 * points, time, serial number, marker and limit read from the file, and that a file without its
 * measurement data section is refused without touching the document.
 */
using System;
using System.Linq;
using Calvitro.Gamma;
using Xunit;
using static Calvitro.Tests.Import.ImportTestHelfer;

namespace Calvitro.Tests.Import
{
    /// <summary>
    /// 011: JDSU JD724C/JD725C .csv.
    /// </summary>
    public class Jd724cCsvTests
    {
        private static IImport Import() => Importer("Calvitro.Gamma.ImportJD724C.plugin", "Calvitro.Gamma.ImportJD724C.Main");

        [Fact]
        public void ReflexionsMessungWirdEingelesen()
        {
            var dokument = new Dokument();
            // Importieren passes the file name without its extension, which is where the expected
            // trace name "jd724c_refl" comes from.
            Assert.True(Importieren(Import(), Kopie("jd724c_refl.csv"), dokument));

            var trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
            Assert.Equal("jd724c_refl", trace.Name);
            Assert.Equal(MeasurementModes.Reflection, trace.MeasurementMode.Mode);
            Assert.Equal(1000, trace.Start);
            Assert.Equal(2000, trace.End);
            // The scale runs from 0 down to -50 dB.
            Assert.Equal(0, trace.ScaleTop);
            Assert.Equal(-50, trace.ScaleBottom);
            Assert.Equal(3, trace.AnzahlPoints);
            Assert.Equal(Umrechnungen.DBnachGamma(-20.5), trace.GammaPoints.First(), 12);
            // The instrument's floor of -60 dB is read as -80 dB.
            Assert.Equal(Umrechnungen.DBnachGamma(-80), trace.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
            // The serial number is compared as text, so its leading zeros must be kept.
            Assert.Equal("0001", trace.SerialNumber);
            var marker = Assert.Single(trace.Markers);
            Assert.Equal("M1", marker.Name);
            Assert.Equal(1, marker.PositionUnChecked);
            var limit = Assert.Single(trace.Limits);
            Assert.True(limit.IsOn);
            Assert.Equal(-15, limit.StartHeight);
        }

        [Fact]
        public void DateiOhneMessdatenWirdAbgelehnt()
        {
            string datei = Kopie("jd724c_refl.csv");
            // Renaming the data section header leaves the reader with no measurement data to find.
            ZeileErsetzen(datei, "<Measurement Data>", "<Setup>");

            var dokument = new Dokument();
            Assert.False(Importieren(Import(), datei, dokument));
            // The document must stay untouched after the refusal.
            Assert.Empty(dokument.Datensätze);
        }
    }
}
