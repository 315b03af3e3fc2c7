/*
 * Checks that a document survives being written and read as a compressed binary file.
 * CreateDokument builds one data set with a plain Trace, a TraceOTDR with linked markers and a
 * TracePIMFrequency, plus metadata at each level. SaveAndLoad maps it with SaveMapper, serializes
 * it into a DeflateStream, then inflates, deserializes and maps it back with LoadMapper. The tests
 * compare the loaded graph field by field, including object identity of back-references.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Calvitro.Gamma;
using Calvitro.Gamma.DataSerialization;
using Calvitro.Gamma.Serialization.Data;
using Xunit;

namespace Calvitro.Tests.Serialization
{
    public class GammaDRoundTripTests
    {
        /// <summary>
        /// Every trace gets the Hamming windowing mode and the DTF trace sets many fields, so each
        /// asserted value below has a known source.
        /// </summary>
        private static Dokument CreateDokument()
        {
            var dokument = new Dokument { Name = "Anlage 7" };
            dokument.MetaData.Set("Projekt", "Mast 12");
            var datensatz = new Datensatz(dokument) { Name = "Sektor A", ZeigeMesswerte = true };
            datensatz.MetaData.Set("Sektor", "A");
            dokument.Datensätze.Add(datensatz);

            var dtf = new Trace(datensatz)
            {
                Name = "DTF 1",
                Gerät = "S331E",
                SerialNumber = "123456",
                Zeit = new DateTime(2020, 2, 23, 12, 1, 4),
                Start = 0,
                End = 30,
                ScaleTop = 0,
                ScaleBottom = -60,
                RelativePropagationVelocy = 0.88,
                CableLoss = 0.12,
                Cal = true,
                Color = Color.FromArgb(255, 10, 20, 30),
                Impedance = 50,
                AusgelesenVon = "Prüfer",
                DTFWindowingMode = DTFWindowingModes.Hamming,
            };
            dtf.MeasurementMode = new MeasurementMode(MeasurementModes.DTF);
            dtf.GammaPoints.AddRange(new[] { 0.01, 0.5, 0.02, 0.03 });
            dtf.PhasePoints.AddRange(new[] { 1.0, 2.0, 3.0, 4.0 });
            // The limit is built with dtf as its trace; after loading, limit.Trace must be the
            // loaded dtf object itself.
            var limit = new Limit("Grenze", dtf) { IsUpperLimit = true, StartHeight = -20, EndHeight = -25, NiemalsRot = true };
            limit.Start = 5;
            limit.End = 25;
            dtf.Limits.Add(limit);
            dtf.MetaData.Set("Kabel", "LCF 7/8");
            datensatz.Traces.Add(dtf);

            var otdr = new TraceOTDR(datensatz) { Name = "OTDR", Start = 0, End = 2000, Brechungsindex = 1.468, Bsc = -79.5, AnzeigenBisPosition = 4, DTFWindowingMode = DTFWindowingModes.Hamming };
            otdr.GammaPoints.AddRange(new[] { -10.0, -10.5, -11.0, -14.0, -14.2, -14.4 });
            // reflexion is added to Markers after delta although delta references it, so loading
            // has to resolve a reference to a marker that comes later in the list.
            var reflexion = new MarkerOTDRReflection("R1", otdr, 1, 0.3, -45.0, "Stecker");
            var delta = new MarkerOTDRDelta("D1", otdr, 3) { DeltaPos = 2, Messmethode = MarkerOTDRDelta.DeltaMethod.Tangent, IsReflectiv = true };
            delta.ReferenceMarker = reflexion;
            otdr.Markers.Add(delta);
            otdr.Markers.Add(reflexion);
            datensatz.Traces.Add(otdr);

            var pim = new TracePIMFrequency(datensatz, PIMFrequencyOrder.Third) { Name = "PIM", Frequency1 = 935e6, Frequency2 = 960e6, OrderImFrequency = 910e6, PowerOn = true, DTFWindowingMode = DTFWindowingModes.Hamming };
            pim.MeasurementMode = new MeasurementMode(MeasurementModes.PIMfrequency);
            pim.GammaPoints.AddRange(new[] { -110.0, -112.5 });
            datensatz.Traces.Add(pim);
            return dokument;
        }

        /// <summary>
        /// Writes the document as 019's Exportieren.cs writes a *.GammaD file and reads it back.
        /// </summary>
        private static Dokument SaveAndLoad(Dokument dokument, string datei)
        {
            // The mapper turns the domain graph into a SerialDokument before anything is written.
            SerialDokument serialerDokument = new SaveMapper().Transform(dokument);
            using (FileStream fileStream = File.Create(datei))
            using (DeflateStream compressStream = new DeflateStream(fileStream, CompressionMode.Compress))
            {
                // Serializer.BinaryFormatter writes and a plain BinaryFormatter reads, so the
                // round trip also checks that both agree on the stream format.
                Calvitro.Serializer.BinaryFormatter.Serialize(compressStream, serialerDokument);
            }
            // Both write streams are disposed by here, the DeflateStream first, so its final
            // compressed block is in the file before it is reopened.
            using (FileStream fileStream = File.OpenRead(datei))
            using (DeflateStream decompressStream = new DeflateStream(fileStream, CompressionMode.Decompress))
            {
                var geladen = (SerialDokument)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(decompressStream);
                // The path given to LoadMapper is what the test later finds in StorageInfo.
                return new LoadMapper().Transform(geladen, datei);
            }
        }

        [Fact]
        public void DocumentComesBackFromGammaDFile()
        {
            // A unique temp file, deleted in finally even when an assert fails.
            string datei = Path.Combine(Path.GetTempPath(), "roundtrip_" + Guid.NewGuid().ToString("N") + ".GammaD");
            try
            {
                Dokument geladen = SaveAndLoad(CreateDokument(), datei);

                Assert.Equal(datei, geladen.StorageInfo);
                Assert.Equal("Mast 12", geladen.MetaData.Get("Projekt"));
                var datensatz = Assert.Single(geladen.Datensätze);
                Assert.Equal("Sektor A", datensatz.Name);
                Assert.True(datensatz.ZeigeMesswerte);
                Assert.Equal("A", datensatz.MetaData.Get("Sektor"));
                Assert.Equal(3, datensatz.Traces.Count);

                var dtf = datensatz.Traces[0];
                // Exact type comparison, so a loaded subclass of Trace would fail.
                Assert.Equal(typeof(Trace), dtf.GetType());
                Assert.Equal(MeasurementModes.DTF, dtf.MeasurementMode.Mode);
                Assert.Equal("DTF 1", dtf.Name);
                Assert.Equal("S331E", dtf.Gerät);
                Assert.Equal("123456", dtf.SerialNumber);
                Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), dtf.Zeit);
                Assert.Equal(30, dtf.End);
                Assert.Equal(-60, dtf.ScaleBottom);
                Assert.Equal(0.88, dtf.RelativePropagationVelocy);
                Assert.True(dtf.Cal);
                Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), dtf.Color.ToArgb());
                Assert.Equal(50, dtf.Impedance);
                Assert.Equal("Prüfer", dtf.AusgelesenVon);
                Assert.Equal(DTFWindowingModes.Hamming, dtf.DTFWindowingMode);
                Assert.Equal(new[] { 0.01, 0.5, 0.02, 0.03 }, dtf.GammaPoints);
                Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, dtf.PhasePoints);
                Assert.Equal("LCF 7/8", dtf.MetaData.Get("Kabel"));
                var limit = Assert.Single(dtf.Limits);
                Assert.Equal("Grenze", limit.Name);
                Assert.Equal(5, limit.Start);
                Assert.Equal(25, limit.End);
                Assert.Equal(-20, limit.StartHeight);
                Assert.Equal(-25, limit.EndHeight);
                Assert.True(limit.IsUpperLimit);
                Assert.True(limit.NiemalsRot);
                Assert.Same(dtf, limit.Trace);

                var otdr = Assert.IsType<TraceOTDR>(datensatz.Traces[1]);
                Assert.Equal(1.468, otdr.Brechungsindex);
                Assert.Equal(-79.5, otdr.Bsc);
                Assert.Equal(4, otdr.AnzeigenBisPosition);
                Assert.Equal(2, otdr.Markers.Count);
                var delta = Assert.IsType<MarkerOTDRDelta>(otdr.Markers[0]);
                var reflexion = Assert.IsType<MarkerOTDRReflection>(otdr.Markers[1]);
                Assert.Equal(3, delta.Position);
                Assert.Equal(2, delta.DeltaPos);
                Assert.Equal(MarkerOTDRDelta.DeltaMethod.Tangent, delta.Messmethode);
                Assert.True(delta.IsReflectiv);
                // Identity check: the reference must point at the loaded reflection marker, not a
                // copy.
                Assert.Same(reflexion, delta.ReferenceMarker);
                Assert.Equal("R1", reflexion.Name);
                Assert.Equal(1, reflexion.Position);
                Assert.Equal(-45.0, reflexion.Reflection);
                Assert.Equal("Stecker", reflexion.Markertyp);

                var pim = Assert.IsType<TracePIMFrequency>(datensatz.Traces[2]);
                Assert.Equal(MeasurementModes.PIM, pim.MeasurementMode.Mode);
                Assert.Equal(PIMFrequencyOrder.Third, pim.Order);
                Assert.Equal(935e6, pim.Frequency1);
                Assert.Equal(910e6, pim.OrderImFrequency);
                Assert.True(pim.PowerOn);
                Assert.Equal(new[] { -110.0, -112.5 }, pim.GammaPoints);
            }
            finally
            {
                File.Delete(datei);
            }
        }

        [Fact]
        public void OtdrMarkerKeepsItsSwitchColourAndValueDisplay()
        {
            string datei = Path.Combine(Path.GetTempPath(), "roundtrip_" + Guid.NewGuid().ToString("N") + ".GammaD");
            try
            {
                Dokument dokument = CreateDokument();
                // Index 1 is the reflection marker, since CreateDokument adds the delta marker
                // first.
                Marker reflexion = dokument.Datensätze[0].Traces[1].Markers[1];
                // Switch, colour and value display are all changed after building, and the loaded
                // marker must show the changed values.
                reflexion.IsOn = false;
                reflexion.Farbe = Color.Green;
                reflexion.ZeigeWert = WertReferenzMarker.Durchschnitt;

                Marker geladen = SaveAndLoad(dokument, datei).Datensätze[0].Traces[1].Markers[1];

                Assert.False(geladen.IsOn);
                Assert.Equal(Color.Green.ToArgb(), geladen.Farbe.ToArgb());
                Assert.Equal(WertReferenzMarker.Durchschnitt, geladen.ZeigeWert);
            }
            finally
            {
                File.Delete(datei);
            }
        }
    }
}
