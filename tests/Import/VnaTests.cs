/*
 * Tests the .vna importer on its three readers: the VNA Master DTF file, a combined DTF plus RL
 * file that yields two datasets, and an S331E file. An unknown MODEL must be refused. Every sample
 * is copied, optionally edited, and stamped with a checksum before import, because an edit changes
 * the text and would otherwise no longer fit the stamp.
 */
using System;
using System.Linq;
using Calvitro.Gamma;
using Prüfsumme;
using Xunit;
using static Calvitro.Tests.Import.ImportTestHelfer;

namespace Calvitro.Tests.Import
{
    /// <summary>
    /// 005: Anritsu .vna, the three readers chosen by FILE_MODE and MODEL.
    /// </summary>
    public class VnaTests
    {
        /// <summary>
        /// As in the other import tests, a new plug-in and host are made on each call.
        /// </summary>
        private static IImport Import() => Importer("Calvitro.Gamma.ImportVNA.plugin", "Calvitro.Gamma.ImportVNA.Main");

        /// <summary>
        /// A copy of the data file with its checksum written, as the instrument writes it.
        /// </summary>
        private static string Gestempelt(string name, string alt = null, string neu = null)
        {
            // Gives each test its own copy of the sample, so edits never reach the shared sample.
            string datei = Kopie(name);
            if (alt != null)
            {
                // ZeileErsetzen throws if the text to replace is missing, so an edit that no
                // longer matches the sample fails loudly.
                ZeileErsetzen(datei, alt, neu);
            }
            // The stamp is written after the edit, so it matches the final text; ChecksummeTests
            // shows that a change without a new stamp fails the check.
            Checksumme.ChecksummeInDateiErstellen(datei);
            return datei;
        }

        [Fact]
        public void VnaMasterDtfWirdEingelesen()
        {
            var dokument = new Dokument();
            Assert.True(Importieren(Import(), Gestempelt("vnamaster_dtf.vna"), dokument));

            var trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
            Assert.Equal("vnamaster_dtf", trace.Name);
            Assert.Equal(MeasurementModes.DTF, trace.MeasurementMode.Mode);
            Assert.Equal(0, trace.Start);
            Assert.Equal(50, trace.End);
            Assert.Equal(-50, trace.ScaleBottom);
            Assert.Equal(3, trace.AnzahlPoints);
            // The gamma values are compared as plain numbers, with no dB conversion in the
            // expectation.
            Assert.Equal(0.25, trace.GammaPoints.First(), 12);
            Assert.Equal(0.05, trace.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
            Assert.Equal("VNA Master", trace.Gerät);
            Assert.Equal(0.66, trace.RelativePropagationVelocy, 12);
            var limit = Assert.Single(trace.Limits);
            Assert.True(limit.IsOn);
            // The limit is stored over 10..40 within the 0..50 distance range; the OhneCheck
            // properties are the ones read.
            Assert.Equal(10, limit.StartOhneCheck);
            Assert.Equal(40, limit.EndOhneCheck);
            Assert.Equal(-15, limit.StartHeight);
        }

        [Fact]
        public void VnaMasterMitKurzerKonfigurationszeileWirdEingelesen()
        {
            var dokument = new Dokument();
            // Adds a LIMIT_FLAG line right after <APP_CONFIG>. The reader must still find the same
            // 3 points and the same limit end of 40 as in the unedited file.
            Assert.True(Importieren(Import(), Gestempelt("vnamaster_dtf.vna", "<APP_CONFIG>\r\n", "<APP_CONFIG>\r\nLIMIT_FLAG=4\r\n"), dokument));

            var trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
            Assert.Equal(3, trace.AnzahlPoints);
            Assert.Equal(40, Assert.Single(trace.Limits).EndOhneCheck);
        }

        [Fact]
        public void DtfPlusRlGibtZweiDatensätzeMitMarkerUndLimit()
        {
            var dokument = new Dokument();
            Assert.True(Importieren(Import(), Gestempelt("dtfrl.vna"), dokument));

            // One file gives two datasets: index 0 is the DTF part and index 1 the RL part.
            Assert.Equal(2, dokument.Datensätze.Count);
            var dtf = Assert.Single(dokument.Datensätze[0].Traces);
            var rtl = Assert.Single(dokument.Datensätze[1].Traces);
            // Each dataset name is the file name followed by " DTF" or " RTL".
            Assert.Equal("dtfrl DTF", dokument.Datensätze[0].Name);
            Assert.Equal("dtfrl RTL", dokument.Datensätze[1].Name);

            Assert.Equal(MeasurementModes.DTF_RL, dtf.MeasurementMode.Mode);
            Assert.Equal(0, dtf.Start);
            Assert.Equal(50, dtf.End);
            // The DTF part has its own scale floor of -60 and Hamming windowing.
            Assert.Equal(-60, dtf.ScaleBottom);
            Assert.Equal(DTFWindowingModes.Hamming, dtf.DTFWindowingMode);
            Assert.Equal(3, dtf.AnzahlPoints);
            Assert.Equal(0.3, dtf.GammaPoints.First(), 12);
            Assert.Equal(0.01, dtf.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), dtf.Zeit);

            // The RL part is read as a reflection over 1000..2000.
            Assert.Equal(MeasurementModes.Reflection, rtl.MeasurementMode.Mode);
            Assert.Equal(1000, rtl.Start);
            Assert.Equal(2000, rtl.End);
            Assert.Equal(3, rtl.AnzahlPoints);
            Assert.Equal(0.1, rtl.GammaPoints.First(), 12);
            Assert.Equal(0.05, rtl.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), rtl.Zeit);
            var marker = Assert.Single(rtl.Markers);
            Assert.Equal("M1", marker.Name);
            Assert.Equal(1, marker.PositionUnChecked);
            Assert.True(marker.IsOn);
            // The marker and limit belong to the RL part only; the last assert checks that the DTF
            // part gets no limit.
            var limit = Assert.Single(rtl.Limits);
            Assert.Equal(1000, limit.StartOhneCheck);
            Assert.Equal(2000, limit.EndOhneCheck);
            Assert.Equal(-15, limit.StartHeight);
            Assert.Empty(dtf.Limits);
        }

        [Fact]
        public void S331eDateiWirdEingelesen()
        {
            var dokument = new Dokument();
            Assert.True(Importieren(Import(), Gestempelt("s331e_rl.vna"), dokument));

            var trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
            // The name comes from the file name, without its extension.
            Assert.Equal("s331e_rl", trace.Name);
            Assert.Equal(MeasurementModes.Reflection, trace.MeasurementMode.Mode);
            Assert.Equal(1000, trace.Start);
            Assert.Equal(2000, trace.End);
            Assert.Equal(0, trace.ScaleTop);
            Assert.Equal(-50, trace.ScaleBottom);
            Assert.Equal(3, trace.AnzahlPoints);
            Assert.Equal(0.1, trace.GammaPoints.First(), 12);
            Assert.Equal(0.05, trace.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
            Assert.Equal("S331E", trace.Gerät);
            Assert.Equal("11111", trace.SerialNumber);
            Assert.True(trace.Cal);
            // As in the JD Viewer test, AusgelesenVon is the host's LoginName.
            Assert.Equal("Prüfer", trace.AusgelesenVon);
            var marker = Assert.Single(trace.Markers);
            Assert.Equal("M1", marker.Name);
            Assert.Equal(1, marker.PositionUnChecked);
            var limit = Assert.Single(trace.Limits);
            Assert.Equal(1000, limit.StartOhneCheck);
            Assert.Equal(2000, limit.EndOhneCheck);
            Assert.Equal(-15, limit.StartHeight);
            Assert.Equal(-15, limit.EndHeight);
        }

        [Fact]
        public void UnbekanntesModellWirdNichtEingelesen()
        {
            var dokument = new Dokument();
            // The edited file is stamped again, so the refusal comes from the model S820E alone
            // and not from a stale checksum.
            Assert.False(Importieren(Import(), Gestempelt("s331e_rl.vna", "MODEL=S331E/1", "MODEL=S820E/1"), dokument));
            Assert.Empty(dokument.Datensätze);
        }
    }
}
