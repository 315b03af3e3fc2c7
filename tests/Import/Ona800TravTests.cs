/*
 * Tests the ONA-800 .trav importer. Only the tab marked active in the file is read: a DTF
 * measurement whose range is a distance while the sweep frequencies are kept apart. Pointing the
 * active tab at an empty one must make the import fail without adding anything.
 */
using System;
using System.Linq;
using Calvitro.Gamma;
using Xunit;
using static Calvitro.Tests.Import.ImportTestHelfer;

namespace Calvitro.Tests.Import
{
    /// <summary>
    /// 017: JDSU ONA-800 .trav.
    /// </summary>
    public class Ona800TravTests
    {
        private static IImport Import() => Importer("Calvitro.Gamma.ImportJDSU.plugin", "Calvitro.Gamma.ImportJDSU.Main");

        [Fact]
        public void DtfMessungDesAktivenTabsWirdEingelesen()
        {
            var dokument = new Dokument();
            Assert.True(Importieren(Import(), Kopie("ona800_dtf.trav"), dokument));

            var trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
            Assert.Equal("ona800_dtf", trace.Name);
            // The mode is ReturnLoss even though the range below is a distance.
            Assert.Equal(MeasurementModes.ReturnLoss, trace.MeasurementMode.Mode);
            // Start and End hold the distance range 0..50, while StartFrequency and StopFrequency
            // keep the sweep from 1000 to 3000.
            Assert.Equal(0, trace.Start);
            Assert.Equal(50, trace.End);
            Assert.Equal(1000, trace.StartFrequency);
            Assert.Equal(3000, trace.StopFrequency);
            Assert.Equal(3, trace.AnzahlPoints);
            Assert.Equal(Umrechnungen.DBnachGamma(-30), trace.GammaPoints.First(), 12);
            // The last point is expected at -80 dB.
            Assert.Equal(Umrechnungen.DBnachGamma(-80), trace.GammaPoints.Last(), 12);
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
            Assert.True(trace.Cal);
            Assert.Equal(0.05, trace.CableLoss, 12);
            Assert.Equal(0.88, trace.RelativePropagationVelocy, 12);
            Assert.Equal(DTFWindowingModes.Rechteck, trace.DTFWindowingMode);
            var marker = Assert.Single(trace.Markers);
            Assert.Equal(1, marker.PositionUnChecked);
            Assert.True(marker.IsOn);
            // Contains, not Single: the reader may add further limits, and only the flat one at
            // -15 dB is required.
            Assert.Contains(trace.Limits, l => l.StartHeight == -15 && l.EndHeight == -15);
        }

        [Fact]
        public void LeererAktiverTabWirdAbgelehnt()
        {
            string datei = Kopie("ona800_dtf.trav");
            // TabActive:1 names a tab that holds no data.
            ZeileErsetzen(datei, "TabActive:0", "TabActive:1");

            var dokument = new Dokument();
            Assert.False(Importieren(Import(), datei, dokument));
            Assert.Empty(dokument.Datensätze);
        }
    }
}
