/*
 * Tests the R&S .set importer, whose binary file is turned into CSV by the converter that sits
 * beside the plug-in. It covers a reflection file, a spectrum file that yields an analyzer trace,
 * and a file the converter cannot read, which makes the import throw and leaves the document
 * empty.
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
    /// 002: R&S .set, converted to CSV by the converter beside the plug-in (here its stand-in).
    /// </summary>
    public class RsSetTests
    {
        private static IImport Import() => Importer("Calvitro.Gamma.ImportFSH4.plugin", "Calvitro.Gamma.ImportFSH4.Main");

        [Fact]
        public void ReflexionsMessungWirdÜberDenKonverterEingelesen()
        {
            var dokument = new Dokument();
            Assert.True(Importieren(Import(), Kopie("rs_refl.set"), dokument));

            var trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
            // Unlike the other readers, the expected trace name keeps the ".set" extension.
            Assert.Equal("rs_refl.set", trace.Name);
            Assert.Equal(MeasurementModes.Rl, trace.MeasurementMode.Mode);
            Assert.Equal(1000, trace.Start);
            Assert.Equal(2000, trace.End);
            // The scale runs from 0 down to -50 dB.
            Assert.Equal(0, trace.ScaleTop);
            Assert.Equal(-50, trace.ScaleBottom);
            Assert.Equal(3, trace.AnzahlPoints);
            Assert.Equal(Umrechnungen.DBnachGamma(-20.5), trace.GammaPoints.First(), 12);
            Assert.Equal(Umrechnungen.DBnachGamma(-25), trace.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
            Assert.Equal("FSH4", trace.Gerät);
            Assert.Equal("123456", trace.SerialNumber);
            Assert.Equal(0.88, trace.RelativePropagationVelocy, 12);
            var marker = Assert.Single(trace.Markers);
            Assert.Equal("M1", marker.Name);
            Assert.Equal(1, marker.PositionUnChecked);
            var limit = Assert.Single(trace.Limits);
            Assert.Equal(1000, limit.Start);
            Assert.Equal(2000, limit.End);
            Assert.Equal(-15, limit.StartHeight);
        }

        [Fact]
        public void SpektrumMessungWirdAlsAnalyzerKurveEingelesen()
        {
            var dokument = new Dokument();
            Assert.True(Importieren(Import(), Kopie("rs_spectrum.set"), dokument));

            // The analyzer trace replaces the plain one, so it carries the range and the raw points.
            var trace = Assert.IsType<TraceAnlyzer>(Assert.Single(Assert.Single(dokument.Datensätze).Traces));
            Assert.Equal(MeasurementModes.Analyzer, trace.MeasurementMode.Mode);
            Assert.Equal(1000, trace.Start);
            Assert.Equal(2000, trace.End);
            // The spectrum points are compared exactly as written, with no dB to gamma conversion.
            Assert.Equal(new[] { -70.0, -32, -75 }, trace.GammaPoints);
            Assert.Equal(-10, trace.RefLevel);
            Assert.Equal("123456", trace.SerialNumber);
        }

        [Fact]
        public void DateiDieDerKonverterNichtLesenKannGibtKeinenDatensatz()
        {
            string datei = Kopie("rs_refl.set");
            // Overwrites the copy with a few bytes that are not a valid .set file.
            File.WriteAllBytes(datei, new byte[] { 0x52, 0x53, 0x00, 0x01, 0x02, 0xFF });

            // The converter writes no CSV; the importer throws, which the host counts as "not this format".
            var dokument = new Dokument();
            // ThrowsAny accepts any exception type.
            Assert.ThrowsAny<Exception>(() => Importieren(Import(), datei, dokument));
            // Even though the import throws, the document must not keep a partly added dataset.
            Assert.Empty(dokument.Datensätze);
        }
    }
}
