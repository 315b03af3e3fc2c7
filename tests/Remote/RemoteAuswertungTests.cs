/*
 * Exercises the Remote_Plugin evaluation code on made-up curves of 11 points from 100 to 1100 MHz,
 * 100 MHz apart, so index 5 is 600 MHz. Kurve builds the gamma curve from dB values,
 * Frequenzbereich the measurement settings, and LimitSetzen fills one limit slot. Before
 * MessungExportieren runs, the export tests place a FakeApplication into the plug-in's private
 * static m_application by reflection. The backup test then saves through a private method and
 * reads the file back with DeflateStream, BinaryFormatter and LoadMapper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Calvitro.Drawing;
using Calvitro.Gamma;
using Calvitro.Gamma.DataSerialization;
using Calvitro.Gamma.Serialization.Data;
using Remote_Plugin;
using Xunit;

namespace Calvitro.Tests.Remote
{
    /// <summary>
    /// 019: the limit check, the CL average, the RTL customer table and the export of a measurement
    /// into a document and its backup file, on made curves.
    /// </summary>
    public class RemoteAuswertungTests
    {
        /// <summary>
        /// 11 points over 100..1100 MHz, all at dB except the one at index spitze.
        /// </summary>
        private static Messkurven Kurve(double dB, int spitze, double spitzeDB)
        {
            var kurven = new Messkurven { KurveAktiv = new float[11] };
            for (int i = 0; i < 11; i++)
            {
                // The values are stored as float gamma, so a dB value read back matches only to
                // about four decimals, which is the precision the export asserts use.
                kurven.KurveAktiv[i] = (float)Umrechnungen.DBnachGamma(i == spitze ? spitzeDB : dB);
            }
            return kurven;
        }

        private static Data Frequenzbereich(MessmodusEnums.Modus modus)
        {
            var data = new Data();
            data.Enums.MessModus = modus;
            data.F1 = 100;
            data.F2 = 1100;
            data.KalOn = true;
            return data;
        }

        private static void LimitSetzen(MarkerLimit markerLimit, int index, double start, double stop, double höhe)
        {
            // Only the slot at index is switched on; slots that were never set stay off.
            markerLimit.LimitDaten.LimitIsOn[index] = true;
            markerLimit.LimitDaten.LimitStart[index] = start;
            markerLimit.LimitDaten.LimitStop[index] = stop;
            markerLimit.LimitDaten.LimitHöhe[index] = höhe;
        }

        [Fact]
        public void LimitPrüfungMeldetEineKurveÜberDemLimit()
        {
            Data data = Frequenzbereich(MessmodusEnums.Modus.RTL);
            Messkurven kurven = Kurve(-30, 5, -10);
            var markerLimit = new MarkerLimit();

            LimitSetzen(markerLimit, 2, 100, 400, -20);
            // The limit in slot 2 covers 100..400, where the curve stays at -30, below -20.
            Assert.False(LimitÜberschritten.Überschritten(data, kurven, markerLimit, false));

            // 600 MHz, the peak at -10 dB, lies in 500..700.
            LimitSetzen(markerLimit, 3, 500, 700, -20);
            Assert.True(LimitÜberschritten.Überschritten(data, kurven, markerLimit, false));

            // Raising the limit to -5 puts the -10 peak under it again.
            markerLimit.LimitDaten.LimitHöhe[3] = -5;
            Assert.False(LimitÜberschritten.Überschritten(data, kurven, markerLimit, false));
        }

        [Fact]
        public void LimitPrüfungZähltImTimeModusNicht()
        {
            Data data = Frequenzbereich(MessmodusEnums.Modus.Time);
            var markerLimit = new MarkerLimit();
            LimitSetzen(markerLimit, 0, 100, 1100, -20);

            // The curve lies at -10 over the whole range of a -20 limit, yet Time mode reports no
            // violation.
            Assert.False(LimitÜberschritten.Überschritten(data, Kurve(-10, 0, -10), markerLimit, false));
        }

        [Fact]
        public void LimitPrüfungNimmtImHoldDieGehalteneKurve()
        {
            Data data = Frequenzbereich(MessmodusEnums.Modus.RTL);
            Messkurven kurven = Kurve(-30, 5, -30);
            // The held curve has the -10 peak while the live one is flat at -30; the last argument
            // of Überschritten picks which curve is checked.
            kurven.NormalKurveHold.AddRange(Kurve(-30, 5, -10).KurveAktiv.Select(p => (double)p));
            var markerLimit = new MarkerLimit();
            LimitSetzen(markerLimit, 0, 500, 700, -20);

            Assert.False(LimitÜberschritten.Überschritten(data, kurven, markerLimit, false));
            Assert.True(LimitÜberschritten.Überschritten(data, kurven, markerLimit, true));
        }

        [Fact]
        public void ClMittelwertÜberF1BisF2()
        {
            Data data = Frequenzbereich(MessmodusEnums.Modus.CL);
            data.Top = 0;
            data.Bottom = -60;
            // Point i has 10*log10 = -i, so 300..700 MHz (points 2 to 5, the end excluded) average
            // -3.5.
            float[] kurve = Enumerable.Range(0, 11).Select(i => (float)Math.Pow(10, -i / 10.0)).ToArray();
            // Each dB value is halved as for cable loss, which gives -i for point i.
            double[] anzeige = kurve.Select(p => Umrechnungen.GammaNachDB(p) / 2).ToArray();
            data.CLMittelungF1 = 300;
            data.CLMittelungF2 = 700;

            using (var bild = new Bitmap(400, 300))
            using (var grafik = Graphics.FromImage(bild))
            {
                IGraphics graphics = GraphicsAdapter.Create(grafik);
                // DämpfungErmitteln needs an IGraphics, taken here from a 400 by 300 bitmap.
                Assert.Equal(3.5, MittelDämpfungErmitteln.DämpfungErmitteln(kurve, data, 30, 5, graphics, 300, anzeige, new ThemeDark()));

                // A range beyond F2 falls back to the whole sweep and is written back.
                data.CLMittelungF2 = 1200;
                // The whole sweep without its end point is points 0 to 9, whose average is 4.5; F1
                // and F2 are written back as 100 and 1100.
                Assert.Equal(4.5, MittelDämpfungErmitteln.DämpfungErmitteln(kurve, data, 30, 5, graphics, 300, anzeige, new ThemeDark()));
                Assert.Equal(100, data.CLMittelungF1);
                Assert.Equal(1100, data.CLMittelungF2);
            }
        }

        [Fact]
        public void RtlKundentabelleWirdGelesenUndEinSchlüsselGefunden()
        {
            // The table is read from Plugins next to the test binaries; the folder is removed
            // afterwards only if this test created it.
            string ordner = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins");
            bool ordnerNeu = !Directory.Exists(ordner);
            string datei = Path.Combine(ordner, "RTL_Tabelle.txt");
            Directory.CreateDirectory(ordner);
            // One header line, then two rows of key and limit separated by a semicolon, with
            // commas as decimal marks.
            File.WriteAllText(datei, "Kunde a\n1,5;-20\n2;-18,5\n");
            try
            {
                RtlTabelle tabelle = new RtlKundentabelleLaden().WerteLaden();

                // The header becomes the Info in upper case, and each data row becomes one table
                // entry.
                Assert.Equal("KUNDE A", tabelle.Info);
                Assert.Equal(2, tabelle.Tabelle.Count);
                // The limit comes back as text in the current culture's number format. A key that
                // is not in the table, such as 1.75 between the two rows, gives an empty string
                // rather than an interpolated value.
                Assert.Equal((-18.5).ToString(), RtlGrenzwertErmitteln.Ermitteln(tabelle, 2));
                Assert.Equal((-20.0).ToString(), RtlGrenzwertErmitteln.Ermitteln(tabelle, 1.5));
                Assert.Equal("", RtlGrenzwertErmitteln.Ermitteln(tabelle, 1.75));
            }
            finally
            {
                File.Delete(datei);
                if (ordnerNeu)
                {
                    Directory.Delete(ordner);
                }
            }
        }

        /// <summary>
        /// A calibrated RTL measurement with limit L2 and markers M1 (on, inside) and M3 (off).
        /// </summary>
        private static ExportDaten MessungExportieren(FakeApplication anwendung)
        {
            // Export hands the new document to the application stored in the plug-in, so the fake
            // must be put into that private static field first.
            typeof(Remote_Plugin.Main).GetField("m_application", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, anwendung);
            Data data = Frequenzbereich(MessmodusEnums.Modus.RTL);
            data.Top = 0;
            data.Bottom = -60;
            data.Messgerät.SetSeriennummer("123456");
            data.Messgerät.SetGerätetyp("Simulator");
            var markerLimit = new MarkerLimit();
            // Slot 1 is exported as limit L2, as the test below checks.
            LimitSetzen(markerLimit, 1, 500, 700, -20);
            // Marker slot 0 is on at point 5; slot 2 has a position but stays off, so only M1 is
            // exported.
            markerLimit.MarkerDaten.MarkerIsOn[0] = true;
            markerLimit.MarkerDaten.MarkerPointPosition[0] = 5;
            markerLimit.MarkerDaten.MarkerPointPosition[2] = 7;
            var exportDaten = new ExportDaten();

            Remote_Plugin.MessungExportieren.Export(data, markerLimit, Kurve(-30, 5, -10), "Antenne 1", exportDaten, new AnzeigeStatus());
            return exportDaten;
        }

        [Fact]
        public void MessungExportierenBautEinDokumentMitTraceLimitUndMarker()
        {
            var anwendung = new FakeApplication();

            ExportDaten exportDaten = MessungExportieren(anwendung);

            Dokument dokument = Assert.Single(anwendung.Dokumente);
            Assert.Same(exportDaten.ExportDokument, dokument);
            Datensatz datensatz = Assert.Single(dokument.Datensätze);
            Assert.Equal("Antenne 1", datensatz.Name);
            Trace trace = Assert.Single(datensatz.Traces);
            // The RTL measurement mode becomes RTLoss, and F1 and F2 become Start and End.
            Assert.Equal(MeasurementModes.RTLoss, trace.MeasurementMode.Mode);
            Assert.Equal(100, trace.Start);
            Assert.Equal(1100, trace.End);
            Assert.Equal("123456", trace.SerialNumber);
            Assert.Equal(11, trace.GammaPoints.Count);
            Assert.Equal(-10, Umrechnungen.GammaNachDB(trace.GammaPoints[5]), 4);
            Limit limit = Assert.Single(trace.Limits);
            Assert.Equal("L2", limit.Name);
            Assert.Equal(-20, limit.StartHeight);
            Marker marker = Assert.Single(trace.Markers);
            Assert.Equal("M1", marker.Name);
            Assert.Equal(5, marker.Position);
        }

        [Fact]
        public void BackupDerMessungÖffnetSichWiederMitDemLoadMapper()
        {
            ExportDaten exportDaten = MessungExportieren(new FakeApplication());
            // A path with a GUID so the backup never meets an existing file; the finally block
            // deletes it.
            exportDaten.Backuppfad = Path.Combine(Path.GetTempPath(), "RemoteBackup" + Guid.NewGuid().ToString("N") + ".GammaD");
            try
            {
                Type exportieren = typeof(Remote_Plugin.Main).Assembly.GetType("Remote_Plugin.Exportieren");
                // BackupSpeichern is private and static, so it is called through reflection on the
                // plug-in assembly.
                exportieren.GetMethod("BackupSpeichern", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { exportDaten });

                SerialDokument gelesen;
                using (FileStream datei = File.OpenRead(exportDaten.Backuppfad))
                using (var entpackt = new DeflateStream(datei, CompressionMode.Decompress))
                {
                    // The backup file is a BinaryFormatter graph of a SerialDokument inside a raw
                    // deflate stream.
                    gelesen = (SerialDokument)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(entpackt);
                }
                Dokument dokument = new LoadMapper().Transform(gelesen, exportDaten.Backuppfad);

                Trace trace = Assert.Single(Assert.Single(dokument.Datensätze).Traces);
                // Here the trace carries the measurement name that was given to Export.
                Assert.Equal("Antenne 1", trace.Name);
                Assert.Equal(MeasurementModes.RTLoss, trace.MeasurementMode.Mode);
                Assert.Equal(11, trace.GammaPoints.Count);
                Assert.Equal(-10, Umrechnungen.GammaNachDB(trace.GammaPoints[5]), 4);
                // The limit keeps the 500..700 range that was set in slot 1.
                Assert.Equal(700, Assert.Single(trace.Limits).EndOhneCheck);
                Assert.Equal(5, Assert.Single(trace.Markers).Position);
            }
            finally
            {
                File.Delete(exportDaten.Backuppfad);
            }
        }
    }
}
