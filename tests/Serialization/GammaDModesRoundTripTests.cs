/*
 * Saves a document with six traces through SaveMapper, a deflate-compressed binary stream and a
 * temp file, then loads it with LoadMapper. The test checks that each measurement mode comes back
 * under its mapped enum value and that windowing is mapped too. It also checks that marker, limit
 * and cut-off settings survive the trip.
 */
using System;
using System.IO;
using System.IO.Compression;
using Calvitro.Gamma;
using Calvitro.Gamma.DataSerialization;
using Calvitro.Gamma.Serialization.Data;
using Xunit;

namespace Calvitro.Tests.Serialization
{
    public class GammaDModesRoundTripTests
    {
        /// <summary>
        /// Every trace gets the range 1e9 to 2e9 and five gamma points. It is added to
        /// datensatz.Traces here, so the order of calls sets its index in the loaded list.
        /// </summary>
        private static Trace NeueTrace(Datensatz datensatz, string name, MeasurementModes mode)
        {
            var trace = new Trace(datensatz) { Name = name, Start = 1e9, End = 2e9 };
            trace.MeasurementMode = new MeasurementMode(mode);
            trace.GammaPoints.AddRange(new[] { 0.1, 0.2, 0.3, 0.2, 0.1 });
            datensatz.Traces.Add(trace);
            return trace;
        }

        /// <summary>
        /// Writes the document as 019's Exportieren.cs writes a *.GammaD file and reads it back.
        /// </summary>
        private static Dokument SaveAndLoad(Dokument dokument, string datei)
        {
            // The mapper turns the object graph into the SerialDokument that is written.
            SerialDokument serialerDokument = new SaveMapper().Transform(dokument);
            using (FileStream fileStream = File.Create(datei))
            using (DeflateStream compressStream = new DeflateStream(fileStream, CompressionMode.Compress))
            {
                // The stream is written with Calvitro.Serializer.BinaryFormatter and read with the
                // framework BinaryFormatter, so the test also shows that the two are compatible.
                Calvitro.Serializer.BinaryFormatter.Serialize(compressStream, serialerDokument);
            }
            // The write streams are already disposed at this point, which flushes the last deflate
            // block before the file is read.
            using (FileStream fileStream = File.OpenRead(datei))
            using (DeflateStream decompressStream = new DeflateStream(fileStream, CompressionMode.Decompress))
            {
                var geladen = (SerialDokument)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(decompressStream);
                // LoadMapper also receives the file path.
                return new LoadMapper().Transform(geladen, datei);
            }
        }

        [Fact]
        public void CommonTracesWithDefaultMarkerLimitAndCutOffComeBack()
        {
            var dokument = new Dokument { Name = "Standort" };
            var datensatz = new Datensatz(dokument) { Name = "Sektor B" };
            dokument.Datensätze.Add(datensatz);

            // As the importers set them: 002 Rtl, 019 VSWR, 017 OnePortCableLoss, 016 DTF with
            // Normal windowing, 011 OneWayLossByFrequency; a distance-to-PIM trace of an old file.
            Trace rl = NeueTrace(datensatz, "RL", MeasurementModes.Rtl);
            // ZeigeWert is left unset, and the test expects Delta after loading.
            rl.Markers.Add(new Marker("M1", rl, 3));
            // Only this trace uses a cut-off. VSWR is checked to come back unused.
            rl.CutOff.IsUsed = true;
            rl.CutOff.Value = -30.5;
            Trace vswr = NeueTrace(datensatz, "VSWR", MeasurementModes.VSWR);
            var limit = new Limit("L1", vswr) { IsUpperLimit = true, StartHeight = 1.5, EndHeight = 1.4 };
            limit.Start = 1.2e9;
            limit.End = 1.8e9;
            vswr.Limits.Add(limit);
            NeueTrace(datensatz, "CL", MeasurementModes.OnePortCableLoss);
            // Normal windowing must come back as NominalSideLobe.
            NeueTrace(datensatz, "DTF", MeasurementModes.DTF).DTFWindowingMode = DTFWindowingModes.Normal;
            NeueTrace(datensatz, "S21", MeasurementModes.OneWayLossByFrequency);
            NeueTrace(datensatz, "DTP", MeasurementModes.DistanceToPIM);

            // A unique name keeps runs apart, and finally deletes the file even when an assertion
            // fails.
            string datei = Path.Combine(Path.GetTempPath(), "modes_" + Guid.NewGuid().ToString("N") + ".GammaD");
            try
            {
                var traces = Assert.Single(SaveAndLoad(dokument, datei).Datensätze).Traces;

                Assert.Equal(6, traces.Count);
                // Mapping: Rtl becomes RL, VSWR becomes SWR, OnePortCableLoss becomes
                // CableLossFrequency, DTF becomes RlDistance, OneWayLossByFrequency becomes
                // Transmission, and DistanceToPIM stays.
                Assert.Equal(MeasurementModes.RL, traces[0].MeasurementMode.Mode);
                Assert.Equal(MeasurementModes.SWR, traces[1].MeasurementMode.Mode);
                Assert.Equal(MeasurementModes.CableLossFrequency, traces[2].MeasurementMode.Mode);
                Assert.Equal(MeasurementModes.RlDistance, traces[3].MeasurementMode.Mode);
                Assert.Equal(MeasurementModes.Transmission, traces[4].MeasurementMode.Mode);
                Assert.Equal(MeasurementModes.DistanceToPIM, traces[5].MeasurementMode.Mode);
                // The RL trace had no windowing set and loads as Rectangular.
                Assert.Equal(DTFWindowingModes.Rectangular, traces[0].DTFWindowingMode);
                Assert.Equal(DTFWindowingModes.NominalSideLobe, traces[3].DTFWindowingMode);

                Assert.True(traces[0].CutOff.IsUsed);
                Assert.Equal(-30.5, traces[0].CutOff.Value);
                Assert.False(traces[1].CutOff.IsUsed);

                var marker = Assert.Single(traces[0].Markers);
                Assert.Equal("M1", marker.Name);
                Assert.Equal(3, marker.Position);
                Assert.Equal(WertReferenzMarker.Delta, marker.ZeigeWert);
                // The loader links the marker to the loaded trace object itself, not to a copy.
                Assert.Same(traces[0], marker.Trace);

                var geladenesLimit = Assert.Single(traces[1].Limits);
                Assert.Equal("L1", geladenesLimit.Name);
                Assert.Equal(1.2e9, geladenesLimit.Start);
                Assert.Equal(1.8e9, geladenesLimit.End);
                Assert.Equal(1.5, geladenesLimit.StartHeight);
                Assert.Equal(1.4, geladenesLimit.EndHeight);
                Assert.True(geladenesLimit.IsUpperLimit);
            }
            finally
            {
                File.Delete(datei);
            }
        }
    }
}
