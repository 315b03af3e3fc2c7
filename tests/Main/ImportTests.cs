/*
 * Runs the CSV importer from the plug-in assembly against small files written to a temporary
 * folder that belongs to one test. Before each test the constructor loads the plug-in and lets it
 * register its importer with the shared Controller. Datei writes the input lines, and
 * Import.LadeOhneFilter then chooses among the registered importers and fills a new Dokument. One
 * test checks that the header lines end up on the trace; the other checks that a bad header fails
 * with the importer's name and leaves the document empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Calvitro.Gamma;
using Xunit;

namespace Calvitro.Tests.MainProgram
{
    /// <summary>
    /// xUnit never runs tests of the same collection in parallel, and both this class and
    /// PluginManagerTests work on Controller.Instance.
    /// </summary>
    [Collection("Controller")]
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name gives each test its own folder, because xUnit builds a new instance
        /// for every test and calls Dispose after it.
        /// </summary>
        private readonly string m_ordner = Path.Combine(Path.GetTempPath(), "import_" + Guid.NewGuid().ToString("N"));

        public ImportTests()
        {
            Directory.CreateDirectory(m_ordner);
            // the JD Viewer plug-in (004) started as the program starts it: it registers its
            // importer with the Controller
            var plugin = Assembly.Load("Calvitro.Gamma.ImportJDViewCsv.plugin").GetType("Calvitro.Gamma.ImportJDSU.Main");
            ((IPlugin)Activator.CreateInstance(plugin)).Load(Controller.Instance);
        }

        public void Dispose()
        {
            Directory.Delete(m_ordner, true);
        }

        private string Datei(string name, params string[] zeilen)
        {
            string datei = Path.Combine(m_ordner, name);
            File.WriteAllLines(datei, zeilen);
            return datei;
        }

        [Fact]
        public void ImportierterDatensatzLandetImNeuenDokument()
        {
            string datei = Datei("Kabel 1.csv",
                "Date,02/23/2020 12:01:04",
                "Model,JD724C",
                "Serial,123456",
                "Domain,Distance (m)",
                "Cal Status,CAL ON",
                "Data Point,4",
                "Distance Start,0",
                "Distance Stop,30",
                "Start Frequency (MHz),1700",
                "Stop Frequency (MHz),2200",
                "Velocity,0.88",
                "Marker1,1000",
                "Distance(m),dB",
                "0,-30.5",
                "10,-25",
                "20,-20",
                "30,-31");
            var dokument = new Dokument();

            // The asserts below expect each header value in its own place: Model in Gerät, Data
            // Point as the point count, Distance Stop as End, and Marker1 as a marker named M1.
            Calvitro.Gamma.Import.LadeOhneFilter(Calvitro.Gamma.Import.GetImporte(), dokument, datei, ".CSV", "Kabel 1");

            var datensatz = dokument.Datensätze.Single();
            Assert.Equal("Kabel 1", datensatz.Name);
            var trace = datensatz.Traces.Single();
            Assert.Equal("JD724C", trace.Gerät);
            Assert.Equal(4, trace.GammaPoints.Count);
            Assert.Equal(30, trace.End);
            Assert.Equal(Controller.Instance.User.LoginName, trace.AusgelesenVon);
            Assert.Equal("M1", trace.Markers.Single().Name);
        }

        [Fact]
        public void FehlerDesImportersWerdenMitSeinemNamenGemeldet()
        {
            string datei = Datei("kaputt.csv", "Data Point,viele");
            var dokument = new Dokument();

            // Data Point is not a number here, so the import fails; the message must start with
            // the importer's name, a newline and a tab, and then the importer's own text.
            var fehler = Assert.Throws<Exception>(() => Calvitro.Gamma.Import.LadeOhneFilter(Calvitro.Gamma.Import.GetImporte(), dokument, datei, ".csv", "kaputt"));

            Assert.StartsWith("JD Viewer csv:\n\t", fehler.Message);
            Assert.Empty(dokument.Datensätze);
        }
    }
}
