/*
 * Drives the process-wide Controller.Instance through saving and opening documents, marking them
 * unsaved, undo stacks, licence state and unique file names. xUnit builds a new instance for each
 * test, so the constructor gives every test its own empty temp folder, and Dispose deletes it with
 * its contents afterwards. Because the Controller is shared, the save test removes the document it
 * opened, and the failed opens compare the document count or log items rather than assume an empty
 * Controller.
 */
using System;
using System.IO;
using System.Linq;
using Calvitro.Gamma;
using Calvitro.Logging;
using Xunit;

namespace Calvitro.Tests.MainProgram
{
    /// <summary>
    /// The main program's Controller as the window and the plug-ins use it. It is one instance for
    /// the whole process, so these tests do not run in parallel with each other.
    /// </summary>
    [Collection("Controller")]
    public class ControllerTests : IDisposable
    {
        private readonly string m_ordner = Path.Combine(Path.GetTempPath(), "main_" + Guid.NewGuid().ToString("N"));

        public ControllerTests()
        {
            Directory.CreateDirectory(m_ordner);
        }

        public void Dispose()
        {
            Directory.Delete(m_ordner, true);
        }

        /// <summary>
        /// Builds one Datensatz per name, each with a single four-point distance trace whose marker
        /// M2 shows its value as a delta to M1; with no names the document has no Datensatz.
        /// </summary>
        internal static Dokument DokumentMitDtf(string name, params string[] datensatzNamen)
        {
            var dokument = new Dokument { Name = name };
            foreach (string datensatzName in datensatzNamen)
            {
                var datensatz = new Datensatz(dokument) { Name = datensatzName };
                var trace = new Trace(datensatz) { Name = datensatzName + " DTF", Start = 0, End = 30, ScaleTop = 0, ScaleBottom = -60 };
                trace.MeasurementMode = new MeasurementMode(MeasurementModes.RlDistance);
                trace.GammaPoints.AddRange(new[] { 0.01, 0.5, 0.02, 0.03 });
                var m1 = new Marker("M1", trace, 1) { IsOn = true };
                var m2 = new Marker("M2", trace, 3) { IsOn = true, ReferenceMarker = m1, ZeigeWert = WertReferenzMarker.Delta };
                trace.Markers.Add(m1);
                trace.Markers.Add(m2);
                datensatz.Traces.Add(trace);
                dokument.Datensätze.Add(datensatz);
            }
            return dokument;
        }

        /// <summary>
        /// A DTF trace with a limit and an OTDR trace with two markers, one the reference of the other.
        /// </summary>
        private static Dokument DokumentZumSpeichern()
        {
            var dokument = new Dokument { Name = "neu" };
            var datensatz = new Datensatz(dokument) { Name = "Sektor A" };
            var dtf = new Trace(datensatz) { Name = "DTF", Start = 0, End = 30, ScaleBottom = -60, DTFWindowingMode = DTFWindowingModes.Hamming };
            dtf.MeasurementMode = new MeasurementMode(MeasurementModes.RlDistance);
            dtf.GammaPoints.AddRange(new[] { 0.01, 0.5, 0.02, 0.03 });
            dtf.Limits.Add(new Limit("Grenze", dtf) { StartHeight = -20, EndHeight = -25 });
            datensatz.Traces.Add(dtf);
            var otdr = new TraceOTDR(datensatz) { Name = "OTDR", End = 2000, DTFWindowingMode = DTFWindowingModes.Hamming };
            otdr.GammaPoints.AddRange(new[] { -10.0, -10.5, -11.0, -14.0 });
            // The reflection marker R1 on point 1 becomes the reference of the delta marker D1 on
            // point 3, so loading must restore a link between markers and not only their values.
            var reflexion = new MarkerOTDRReflection("R1", otdr, 1, 0.3, -45.0, "Stecker");
            otdr.Markers.Add(reflexion);
            otdr.Markers.Add(new MarkerOTDRDelta("D1", otdr, 3) { ReferenceMarker = reflexion });
            datensatz.Traces.Add(otdr);
            dokument.Datensätze.Add(datensatz);
            return dokument;
        }

        [Fact]
        public void GespeichertesDokumentÖffnetMitDenselbenTracesUndMarkern()
        {
            string datei = Path.Combine(m_ordner, "Anlage 7.GammaD");
            var dokument = DokumentZumSpeichern();
            // StorageInfo is the target path, and the document is flagged unsaved first so that
            // the save can be seen to clear the flag.
            dokument.StorageInfo = datei;
            dokument.DokumentNichtGespeichert = true;

            Controller.Instance.SaveDokument(dokument);
            Assert.False(dokument.DokumentNichtGespeichert);

            // a second save to the same file, with one marker more
            var otdr = (TraceOTDR)dokument.Datensätze[0].Traces[1];
            otdr.Markers.Add(new MarkerOTDRReflection("R2", otdr, 2, 0.1, -50.0, "Spleiß"));
            // Saving again to the same path with an extra marker R2 checks that the file is
            // replaced and that the added marker is kept.
            Controller.Instance.SaveDokument(dokument);

            var logger = new LoggerCollector(false);
            // Opening must return a new document object registered in the Controller, with no log
            // items.
            Dokument geladen = Controller.Instance.OpenDokument(datei, false, logger);

            Assert.Empty(logger.PlayItems());
            Assert.NotNull(geladen);
            Assert.NotSame(dokument, geladen);
            Assert.True(Controller.Instance.DokumentsContains(geladen));
            Assert.False(geladen.DokumentNichtGespeichert);
            // The name comes from the file name without its extension, not from the saved name
            // neu.
            Assert.Equal("Anlage 7", geladen.Name);
            var traces = geladen.Datensätze.Single().Traces;
            Assert.Equal(new[] { "DTF", "OTDR" }, traces.Select(t => t.Name));
            Assert.Equal(new[] { 0.01, 0.5, 0.02, 0.03 }, traces[0].GammaPoints);
            Assert.Equal(-25, traces[0].Limits.Single().EndHeight);
            var geladenerOtdr = Assert.IsType<TraceOTDR>(traces[1]);
            Assert.Equal(new[] { "R1", "D1", "R2" }, geladenerOtdr.Markers.Select(m => m.Name));
            // Markers keep their insertion order R1, D1, R2 with positions 1, 3, 2; they are not
            // sorted by position.
            Assert.Equal(new[] { 1, 3, 2 }, geladenerOtdr.Markers.Select(m => m.Position));
            // The reference must be the loaded R1 object itself, not an equal copy.
            Assert.Same(geladenerOtdr.Markers[0], geladenerOtdr.Markers[1].ReferenceMarker);
            // Only the one file remains after two saves, so no side file is left in the folder.
            Assert.Equal(new[] { datei }, Directory.GetFiles(m_ordner));

            // Removing the opened document keeps it out of the shared Controller for later tests.
            Controller.Instance.DokumentsRemove(geladen);
            Assert.False(Controller.Instance.DokumentsContains(geladen));
        }

        [Fact]
        public void DateiOhnePassendesFormatÖffnetNichts()
        {
            string datei = Path.Combine(m_ordner, "messung.xyz");
            File.WriteAllText(datei, "kein Dokument");
            int anzahl = Controller.Instance.Dokumente.Count();
            var logger = new LoggerCollector(false);

            Assert.Null(Controller.Instance.OpenDokument(datei, false, logger));
            Assert.Single(logger.PlayItems());
            Assert.Equal(anzahl, Controller.Instance.Dokumente.Count());
        }

        [Fact]
        public void DasFormatDerDateiendungÖffnetDieDatei()
        {
            // 013 registers its reader of the old format as the program loads it
            new Calvitro.Gamma.DataSerialization.Main().Load(Controller.Instance);
            // The five bytes cannot be read; the single log item has the category of the
            // old-format reader that the extension picked.
            string datei = Path.Combine(m_ordner, "alt.AEsmd");
            File.WriteAllBytes(datei, new byte[] { 1, 2, 3, 4, 5 });
            var logger = new LoggerCollector(false);

            Assert.Null(Controller.Instance.OpenDokument(datei, false, logger));
            Assert.Equal("AEsmd-Dateien", logger.PlayItems().Single().Category);
        }

        [Fact]
        public void BeschädigteGammaDDateiWirdGemeldet()
        {
            string datei = Path.Combine(m_ordner, "kaputt.GammaD");
            File.WriteAllBytes(datei, new byte[] { 1, 2, 3, 4, 5 });
            var logger = new LoggerCollector(false);

            Assert.Null(Controller.Instance.OpenDokument(datei, false, logger));
            Assert.Contains("kaputt.GammaD", logger.PlayItems().Single().Message);
        }

        [Fact]
        public void GammaDDateiMitFremdemTypWirdNichtGelesen()
        {
            string datei = Path.Combine(m_ordner, "fremd.GammaD");
            // The file holds a binary-formatted FremderTyp inside a Deflate stream, under the
            // GammaD extension.
            using (var stream = new System.IO.Compression.DeflateStream(File.Create(datei), System.IO.Compression.CompressionMode.Compress))
            {
                FremderTyp.Schreiben(stream);
            }
            var logger = new LoggerCollector(false);

            Assert.Null(Controller.Instance.OpenDokument(datei, false, logger));
            // Schreiben resets Erzeugt to false and only the OnDeserialized callback sets it, so
            // false means no FremderTyp was built from the file.
            Assert.False(FremderTyp.Erzeugt);
            Assert.Single(logger.PlayItems());
        }

        [Fact]
        public void ÄnderungMarkiertDasDokumentAlsUngespeichert()
        {
            var dokument = DokumentMitDtf("D", "A");
            var marker = dokument.Datensätze[0].Traces[0].Markers[0];

            // Marking through a marker reaches the marker's document and sets
            // DokumentNichtGespeichert.
            Controller.Instance.DokumentAlsUngespeichertMarkieren(marker);
            Assert.True(dokument.DokumentNichtGespeichert);

            Controller.Instance.DokumentUngespeichertMarkierenAufheben(dokument);
            // With the block flag set, the same call leaves the document marked saved; the flag is
            // cleared right after because the Controller is shared.
            Controller.Instance.UngespeichertLöschenMarkierenEventSperren = true;
            Controller.Instance.DokumentAlsUngespeichertMarkieren(marker);
            Controller.Instance.UngespeichertLöschenMarkierenEventSperren = false;
            Assert.False(dokument.DokumentNichtGespeichert);
        }

        [Fact]
        public void JedesDokumentHatSeinenEigenenUndoStack()
        {
            var a = new Dokument();
            var b = new Dokument();

            // Repeated calls for one document return the same stack, and each document gets its
            // own.
            Assert.Same(Controller.Instance.GetCommandStack(a), Controller.Instance.GetCommandStack(a));
            Assert.NotSame(Controller.Instance.GetCommandStack(a), Controller.Instance.GetCommandStack(b));
        }

        [Fact]
        public void DerProgrammstartGibtDenPluginsEinenWpfController()
        {
            // App.OnStartup makes a ControllerWpf the instance that the main window hands to PluginManager.LoadPlugins;
            // the plug-ins' menu and colour calls cast it to IApplicationWpf.
            Assert.True(typeof(IApplicationWpf).IsAssignableFrom(typeof(ControllerWpf)));
            Assert.True(typeof(Controller).IsAssignableFrom(typeof(ControllerWpf)));
        }

        [Fact]
        public void ProgrammLäuftAlsDemoversion()
        {
            // No licence is present: demo mode, not a sale version, no expiry date and no Readout
            // entry.
            Assert.True(Controller.Instance.IsDemoMode);
            Assert.False(Controller.Instance.IsSaleVersion);
            Assert.Null(Controller.Instance.ExpiryDate);
            Assert.False(Controller.Instance.LicenceHasInfo("Readout"));
        }

        [Fact]
        public void EindeutigerNameWennDieDateiSchonDaIst()
        {
            Assert.Equal(Path.Combine(m_ordner, "Messung.csv"), Controller.Instance.GetEindeutigenDateinamen(m_ordner, "Messung", "csv"));

            File.WriteAllText(Path.Combine(m_ordner, "Messung.csv"), "");
            File.WriteAllText(Path.Combine(m_ordner, "Messung_1.csv"), "");

            // With Messung.csv and Messung_1.csv present, the first free name is Messung_2.csv;
            // this call goes through Export.GetEindeutigenNamen.
            Assert.Equal(Path.Combine(m_ordner, "Messung_2.csv"), Calvitro.Gamma.Export.GetEindeutigenNamen(m_ordner, "Messung", "csv"));
        }
    }
}
