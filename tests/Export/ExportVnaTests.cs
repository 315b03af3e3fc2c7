/*
 * Runs the instrument-file exporter plug-in on single traces and reads each written file back to
 * check its keys, point columns, markers and limits for every measurement mode it handles. The
 * constructor loads the plug-in into a fresh FakeApplication and takes the exporter it registers.
 * xUnit builds a new instance for each test, so every test gets its own exporter and its own empty
 * temp folder. Messung builds a trace with fixed settings, Exportieren writes it and checks what
 * every file shares, and each test then checks what differs by mode.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Calvitro.Gamma;
using Prüfsumme;
using Xunit;

namespace Calvitro.Tests.Exporter
{
    public class ExportVnaTests
    {
        /// <summary>
        /// Parsing and expected strings use en-US, so the point is the decimal separator whatever
        /// the machine's culture.
        /// </summary>
        private static readonly CultureInfo s_en = new CultureInfo("en-US");

        private readonly FakeApplication m_application = new FakeApplication();
        private readonly IExport m_export;
        private readonly string m_ordner = ExportTestHelfer.NeuerOrdner();

        public ExportVnaTests()
        {
            m_export = ExportTestHelfer.Exporter("Calvitro.Gamma.ExportVNA.plugin", "Calvitro.Gamma.ExportVNA.Main", m_application);
        }

        /// <summary>
        /// 11 points from 1 to 2 GHz (set up 1000 to 2000 MHz), gamma 0.05 + 0.03 i, scale 0 to -40,
        /// a marker on point 5 and an upper limit over the whole trace.
        /// </summary>
        private static T Messung<T>(T trace, string name, MeasurementModes mode, Func<int, double> punkt) where T : Trace
        {
            trace.Name = name;
            trace.MeasurementMode = new MeasurementMode(mode);
            trace.Gerät = "S331E";
            trace.SerialNumber = "1234";
            trace.Zeit = new DateTime(2024, 3, 5, 14, 7, 9);
            trace.Start = 1;
            trace.End = 2;
            trace.StartFrequency = 1000;
            trace.StopFrequency = 2000;
            trace.ScaleTop = 0;
            trace.ScaleBottom = -40;
            // Eleven points on a 1 to 2 span put point i at 1 + 0.1 i, so point 5 sits at the
            // middle, 1.5, where the marker is placed.
            for (int i = 0; i < 11; i++)
            {
                trace.GammaPoints.Add(punkt(i));
            }
            trace.Markers.Add(new Marker("M1", trace, 5));
            trace.Limits.Add(new Limit("L1", trace) { StartHeight = -15, EndHeight = -15, IsOn = true });
            // Adding the trace to the Traces of its own Datensatz places it in the document built
            // by NeuerDatensatz.
            trace.GetDatensatz().Traces.Add(trace);
            return trace;
        }

        private static Datensatz NeuerDatensatz()
        {
            var dokument = new Dokument();
            var datensatz = new Datensatz(dokument) { Name = "Antenne" };
            dokument.Datensätze.Add(datensatz);
            return datensatz;
        }

        private static Trace Messung(string name, MeasurementModes mode)
        {
            // Gamma of point i is 0.05 + 0.03 i, so point 5 holds 0.2 and point 10 holds 0.35.
            return Messung(new Trace(NeuerDatensatz()), name, mode, i => 0.05 + 0.03 * i);
        }

        private ExportDatei Exportieren(Trace trace, string datei)
        {
            // The exporter gets the whole folder and chooses the file name itself, so the expected
            // name is passed in, and the assertion lists what was written if that name is missing.
            m_export.Exportieren(m_ordner, new[] { trace });
            string pfad = Path.Combine(m_ordner, datei);
            Assert.True(File.Exists(pfad), datei + " fehlt; im Ordner: " + string.Join(", ", Directory.GetFiles(m_ordner).Select(Path.GetFileName)));
            // Checksumme.ChecksummeÜberprüfen must accept the checksum written into the file.
            Assert.True(Checksumme.ChecksummeÜberprüfen(pfad), "Prüfsumme von " + datei);
            var export = new ExportDatei(pfad);
            Assert.Equal("<ANRITSU>", export.Zeilen[0]);
            Assert.Equal("S331E", export.Werte["MODEL"]);
            Assert.Equal("1234", export.Werte["SN"]);
            Assert.Equal(trace.Name, export.Werte["DESCR"]);
            // The recording time must appear as a bare line of dash-separated numbers, not as a
            // key=value pair.
            Assert.Contains("2024-03-05-00-14-07-09", export.Zeilen);
            Assert.Matches("^[0-9]{10}$", export.Werte["CHECKSUM"]);
            // Point keys must run P_0, P_1 and so on, one per gamma point and in order;
            // ExportDatei keeps them in file order, while other keys keep only their first value.
            Assert.Equal(Enumerable.Range(0, trace.GammaPoints.Count).Select(i => "P_" + i), export.PunktSchlüssel);
            return export;
        }

        private static double Zahl(string text)
        {
            return double.Parse(text, s_en);
        }

        [Fact]
        public void ReturnLossWirdAlsVnaDateiMitPrüfsummeGeschrieben()
        {
            // The slash is dropped from the file name, giving RL 12.vna, while DESCR keeps the
            // full name.
            Trace trace = Messung("RL 1/2", MeasurementModes.RTL);

            ExportDatei export = Exportieren(trace, "RL 12.vna");

            Assert.Equal("RL", export.Werte["FILE_MODE"]);
            Assert.Equal("1000", export.Werte["FREQ_START"]);
            Assert.Equal("2000", export.Werte["FREQ_STOP"]);
            // ScaleBottom -40 is written without its sign.
            Assert.Equal("40", export.Werte["RL_MAG_BOTTOM"]);
            Assert.Equal("4.000000", export.Werte["ACTIVE_MEASUREMENT"]);
            for (int i = 0; i < 11; i++)
            {
                string[] spalten = export.Spalten(i);
                // Column 1 is gamma times 1e6, rounded: point 5 gives 0.2 × 1e6 = 200000. Column 8
                // is the frequency in MHz, 1000 + 100 i, and the unit follows it.
                Assert.Equal(Math.Round(trace.GammaPoints[i] * 1e6).ToString(s_en), spalten[1]);
                Assert.Equal(1000 + 100 * i, Zahl(spalten[8]), 6);
                Assert.Equal("MHz", spalten[9]);
            }
            // Marker on point 5: 1.5 GHz in Hz, the height in dB.
            Assert.Equal(1.5e9, Zahl(export.Werte["MKR_REF_FREQM0"]), 1);
            Assert.Equal("5", export.Werte["MKR_REF_POINT0"]);
            // The marker height is the dB value of point 5 as converted by
            // Umrechnungen.GammaNachDB, compared to 9 decimal places.
            Assert.Equal(Umrechnungen.GammaNachDB(trace.GammaPoints[5]), Zahl(export.Werte["MKR_REF_MAGNT0"]), 9);
            Assert.Equal("65545", export.Werte["MKR_REF_FLAGS0"]);
            Assert.Equal("131072", export.Werte["MKR_REF_FLAGS1"]);
            Assert.Equal("0", export.Werte["MKR_REF_FLAGS2"]);
            // The -15 limit over the whole trace is written as its start frequency in Hz and then
            // 15 × 1000, again without a sign.
            Assert.Equal("1000000000 15000", export.Werte["LIMIT_POINT0"]);
        }

        [Fact]
        public void VswrSchreibtSwrSkalaUndMarkerAlsVswr()
        {
            Trace trace = Messung("SWR", MeasurementModes.VSWR);
            // For SWR the scale is positive; 1 and 3 are written times 1000, as 1000 and 3000.
            trace.ScaleTop = 1;
            trace.ScaleBottom = 3;

            ExportDatei export = Exportieren(trace, "SWR.vna");

            // The SWR mode string has a trailing space, and ExportDatei does not trim values, so
            // the exact string is compared.
            Assert.Equal("SWR ", export.Werte["FILE_MODE"]);
            Assert.Equal("1000", export.Werte["SWR_MAG_TOP"]);
            Assert.Equal("3000", export.Werte["SWR_MAG_BOTTOM"]);
            Assert.Equal("5.000000", export.Werte["ACTIVE_MEASUREMENT"]);
            Assert.Equal(Umrechnungen.GammaNachVSWR(trace.GammaPoints[5]), Zahl(export.Werte["MKR_REF_MAGNT0"]), 9);
        }

        [Fact]
        public void DtfWirdMitDistanzachseGeschrieben()
        {
            Trace trace = Messung("Kabel", MeasurementModes.DTF);
            // Distance runs from 0 to 50 over 11 points, 5 per point, so the marker on point 5
            // sits at 25.
            trace.Start = 0;
            trace.End = 50;
            trace.RelativePropagationVelocy = 0.85;

            ExportDatei export = Exportieren(trace, "Kabel.vna");

            Assert.Equal("DTF-RL", export.Werte["FILE_MODE"]);
            Assert.Equal("0", export.Werte["DIST_START"]);
            // Distance end and propagation velocity are written times 1000: 50 becomes 50000 and
            // 0.85 becomes 850.
            Assert.Equal("50000", export.Werte["DIST_STOP"]);
            Assert.Equal("850", export.Werte["PROP_VEL"]);
            Assert.Equal("40", export.Werte["RL_DIST_BOTTOM"]);
            Assert.Equal("9.000000", export.Werte["ACTIVE_MEASUREMENT"]);
            for (int i = 0; i < 11; i++)
            {
                string[] spalten = export.Spalten(i);
                string betrag = Math.Round(trace.GammaPoints[i] * 1e6).ToString(s_en);
                // In distance files the rounded magnitude fills both column 0 and column 1, and
                // the frequency moves to column 6.
                Assert.Equal(betrag, spalten[0]);
                Assert.Equal(betrag, spalten[1]);
                Assert.Equal(1000 + 100 * i, Zahl(spalten[6]), 6);
            }
            // Marker on point 5 at 25 m, written divided by 1e6.
            Assert.Equal(25e-6, Zahl(export.Werte["MKR_REF_FREQN0"]), 12);
            Assert.Equal("4105", export.Werte["MKR_REF_FLAGS0"]);
            // Here the -15 limit is written as 15 under LIM_MAGNTD_UP0.
            Assert.Equal("15", export.Werte["LIM_MAGNTD_UP0"]);
        }

        [Fact]
        public void KabeldämpfungWirdAlsClDateiGeschrieben()
        {
            Trace trace = Messung("Dämpfung", MeasurementModes.CL);

            ExportDatei export = Exportieren(trace, "Dämpfung.vna");

            Assert.Equal("CL", export.Werte["FILE_MODE"]);
            Assert.Equal("1000", export.Werte["FREQ_START"]);
            Assert.Equal("40", export.Werte["CL_MAG_BOTTOM"]);
            Assert.Equal("1000", export.Werte["SPAN"]);
            for (int i = 0; i < 11; i++)
            {
                string[] spalten = export.Spalten(i);
                Assert.Equal(Math.Round(trace.GammaPoints[i] * 1e6).ToString(s_en), spalten[1]);
                Assert.Equal(1000 + 100 * i, Zahl(spalten[8]), 6);
            }
            Assert.Equal(1.5e9, Zahl(export.Werte["MKR_REF_FREQM0"]), 1);
        }

        [Fact]
        public void ClMarkerNachAusgeschaltetemMarkerStehtInSeinemSlot()
        {
            Trace trace = Messung("Dämpfung", MeasurementModes.CL);
            // With M1 switched off and M2 added on point 7, slot 0 is written with flags 0 and M2
            // appears in slot 2 at 1000 + 7 × 100 MHz = 1.7 GHz.
            trace.Markers[0].IsOn = false;
            trace.Markers.Add(new Marker("M2", trace, 7));

            ExportDatei export = Exportieren(trace, "Dämpfung.vna");

            Assert.Equal("0", export.Werte["MKR_REF_FLAGS0"]);
            Assert.Equal("65545", export.Werte["MKR_REF_FLAGS2"]);
            Assert.Equal(1.7e9, Zahl(export.Werte["MKR_REF_FREQM2"]), 1);
        }

        [Fact]
        public void TransmissionWirdAlsTmDateiGeschrieben()
        {
            // TM traces take the gamma values as levels, -20 - i, so point 5 holds -25 and point
            // 10 holds -30.
            Trace trace = Messung(new Trace(NeuerDatensatz()), "Strecke", MeasurementModes.TM_3, i => -20 - i);

            ExportDatei export = Exportieren(trace, "Strecke.tm");

            Assert.Equal("TM", export.Werte["APP_NAME"]);
            // TM writes Start and End (1 and 2) rather than StartFrequency and StopFrequency, and
            // column 1 runs 1 + 0.1 i.
            Assert.Equal("1", export.Werte["START_FREQ"]);
            Assert.Equal("2", export.Werte["STOP_FREQ"]);
            Assert.Equal("4", export.Werte["SCALE"]);
            for (int i = 0; i < 11; i++)
            {
                string[] spalten = export.Spalten(i);
                Assert.Equal(-20 - i, Zahl(spalten[0]), 9);
                Assert.Equal(1 + 0.1 * i, Zahl(spalten[1]), 9);
            }
            // The TM marker frequency is in Hz with six decimals.
            Assert.Equal("1500000000.000000", export.Werte["MKR_SPA_FREQM0"]);
            Assert.Equal(-25, Zahl(export.Werte["MKR_SPA_MAGNT0"]), 9);
            Assert.Equal("20", export.Werte["LIMIT_FLAG"]);
        }

        [Fact]
        public void TmMarkerAufGanzerFrequenzHatSechsNachkommastellen()
        {
            Trace trace = Messung(new Trace(NeuerDatensatz()), "Strecke", MeasurementModes.TM_3, i => -20 - i);
            // Moving the marker to point 0 gives the whole number 1, which is still written with
            // six decimals.
            trace.Markers[0].Position = 0;

            ExportDatei export = Exportieren(trace, "Strecke.tm");

            Assert.Equal("1.000000", export.Werte["MKR_SPA_FREQN0"]);
        }

        [Fact]
        public void MarkerAufDerStoppfrequenzZeigtDenLetztenPunkt()
        {
            // The VNA Master import puts a marker on the stop frequency at index Count, one past
            // the last point.
            Trace tm = Messung(new Trace(NeuerDatensatz()), "Strecke", MeasurementModes.TM_3, i => -20 - i);
            // Index 11 bypasses the position check; the exported level is -30, the level of point
            // 10.
            tm.Markers[0].PositionUnChecked = 11;
            Assert.Equal(-30, Zahl(Exportieren(tm, "Strecke.tm").Werte["MKR_SPA_MAGNT0"]), 9);

            Trace cl = Messung("Dämpfung", MeasurementModes.CL);
            cl.Markers[0].PositionUnChecked = 11;
            // M2 on point 10 lands in slot 2, so equal magnitudes in slots 0 and 2 show that the
            // marker at 11 read point 10.
            cl.Markers.Add(new Marker("M2", cl, 10));
            ExportDatei export = Exportieren(cl, "Dämpfung.vna");
            Assert.Equal(export.Werte["MKR_REF_MAGNT2"], export.Werte["MKR_REF_MAGNT0"]);
        }

        [Fact]
        public void UnterDeutscherKulturWerdenZahlenMitPunktGeschrieben()
        {
            Trace trace = Messung("RL", MeasurementModes.RTL);
            // Fractional values expose the decimal separator: de-DE would print 1000,5, but the
            // file must contain 1000.5.
            trace.StartFrequency = 1000.5;
            trace.ScaleBottom = -40.5;
            CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ExportDatei export = Exportieren(trace, "RL.vna");

                Assert.Equal("1000.5", export.Werte["FREQ_START"]);
                Assert.Equal("40.5", export.Werte["RL_MAG_BOTTOM"]);
                // The exporter must leave the thread's culture as it found it.
                Assert.Equal("de-DE", Thread.CurrentThread.CurrentCulture.Name);
            }
            finally
            {
                // Restoring the culture in finally keeps de-DE from leaking into later tests that
                // run on this thread.
                Thread.CurrentThread.CurrentCulture = kultur;
            }
        }

        [Fact]
        public void PimUeberDerZeitWirdAlsMinipimDateiGeschrieben()
        {
            // Levels are -100 - i; with OutputPower 43 the file column becomes -100 - i + 43 = -57
            // - i.
            var trace = Messung(new TracePIMFrequency(NeuerDatensatz(), PIMFrequencyOrder.Von3), "PIM", MeasurementModes.MinimpimFrequenz, i => -100 - i);
            // Start 0 to End 10 over 11 points puts point i at i seconds.
            trace.Start = 0;
            trace.End = 10;
            // F1, F2 and the IM frequency are set in Hz and written in MHz with six decimals, so
            // 935e6 becomes 935.000000.
            trace.Frequency1 = 935e6;
            trace.Frequency2 = 960e6;
            trace.OrderImFrequency = 910e6;
            trace.OutputPower = 43;

            ExportDatei export = Exportieren(trace, "PIM.pim");

            Assert.Equal("MINIPIM", export.Werte["APP_NAME"]);
            Assert.Equal("10000000.000000", export.Werte["TEST_DURATION"]);
            Assert.Equal("935.000000", export.Werte["FREQ_F1"]);
            Assert.Equal("960.000000", export.Werte["FREQ_F2"]);
            Assert.Equal("910.000000", export.Werte["FREQ_IM3"]);
            Assert.Equal("3.000000", export.Werte["IMD_ORDER_VALUE"]);
            Assert.Equal("43.000000", export.Werte["FINAL_OUTPUT_POWER"]);
            for (int i = 0; i < 11; i++)
            {
                // dBc plus the output power, over the time in seconds.
                Assert.Equal(new[] { (-57 - i).ToString("0.000000", s_en), i.ToString("0.000000", s_en), "sec" }, export.Spalten(i));
            }
        }

        [Fact]
        public void PimSpektrumWirdAlsMinipimDateiGeschrieben()
        {
            var trace = Messung(new TracePIMFrequency(NeuerDatensatz(), PIMFrequencyOrder.Von3), "Spektrum", MeasurementModes.MinimpimSpektrum, i => -120 + i);
            trace.StartFrequency = 1710;
            trace.StopFrequency = 1720;
            trace.ScaleTop = -60;
            trace.ScaleBottom = -140;
            // Unlike the time trace, the spectrum columns keep the levels as set, -120 + i, with
            // no output power added.
            trace.OutputPower = 40;

            ExportDatei export = Exportieren(trace, "Spektrum.pim");

            Assert.Equal("MINIPIM", export.Werte["APP_NAME"]);
            // The -60 to -140 scale is written as 8.000000, while the 0 to -40 scale of the sweep
            // test gives 4.000000.
            Assert.Equal("8.000000", export.Werte["SCALE"]);
            Assert.Equal("-60.000000", export.Werte["REFERENCE_LEVEL"]);
            Assert.Equal("1710.000000", export.Werte["SPECTRUM_VIEW_RX_START_FREQ"]);
            Assert.Equal("40.000000", export.Werte["FINAL_OUTPUT_POWER"]);
            for (int i = 0; i < 11; i++)
            {
                // StartFrequency 1710 to 1720 over 11 points puts point i at 1710 + i MHz.
                Assert.Equal(new[] { (-120 + i).ToString("0.000000", s_en), (1710 + i).ToString("0.000000", s_en), "MHz" }, export.Spalten(i));
            }
            Assert.Equal("1500000000.000000", export.Werte["MKR_PIM_FREQM0"]);
        }

        [Fact]
        public void PimSweepWirdAlsMinipimDateiGeschrieben()
        {
            // Levels -110 - i plus OutputPower 43 give -67 - i, so the marker on point 5 reads
            // -72.
            var trace = Messung(new TraceSweepPIM(NeuerDatensatz(), PIMFrequencyOrder.Von5), "Sweep", MeasurementModes.MinimpimSweep_5, i => -110 - i);
            trace.StartFrequency = 1805;
            trace.StopFrequency = 1815;
            trace.FixedF1 = 1900e6;
            trace.F2Start = 1930e6;
            trace.F2Stop = 1990e6;
            trace.OutputPower = 43;

            ExportDatei export = Exportieren(trace, "Sweep.pim");

            Assert.Equal("MINIPIM", export.Werte["APP_NAME"]);
            Assert.Equal("4.000000", export.Werte["SCALE"]);
            Assert.Equal("1805.000000", export.Werte["FREQ_START"]);
            Assert.Equal("1815.000000", export.Werte["FREQ_STOP"]);
            Assert.Equal("1900.000000", export.Werte["FREQ_F1"]);
            Assert.Equal("1930.000000", export.Werte["FREQ_F2_START"]);
            Assert.Equal("1990.000000", export.Werte["FREQ_F2_STOP"]);
            Assert.Equal("5.000000", export.Werte["IMD_ORDER_VALUE"]);
            for (int i = 0; i < 11; i++)
            {
                Assert.Equal(new[] { (-67 - i).ToString("0.000000", s_en), (1805 + i).ToString("0.000000", s_en), "MHz" }, export.Spalten(i));
            }
            Assert.Equal("1500000000.000000", export.Werte["MKR_PIM_FREQM0"]);
            Assert.Equal("5", export.Werte["MKR_PIM_POINT0"]);
            Assert.Equal("-72.000000", export.Werte["MKR_PIM_MAGNT0"]);
            Assert.Equal("0", export.Werte["MKR_PIM_FLAGS2"]);
            // Unlike the reflection files, the sweep keeps the limit's sign and writes six
            // decimals and a third field: 1000000000.000000 -15000 0.
            Assert.Equal("1000000000.000000 -15000 0", export.Werte["LIMIT_POINT0"]);
        }

        [Fact]
        public void AndereMessartSchreibtNichts()
        {
            // OTDR is not a mode this exporter writes, so the call returns without leaving any
            // file in the folder.
            m_export.Exportieren(m_ordner, new[] { Messung("OTDR", MeasurementModes.OTDR) });

            Assert.Empty(Directory.GetFiles(m_ordner));
        }

        [Fact]
        public void MitReadoutLizenzWirdNichtsRegistriert()
        {
            // With the Readout flag set the plug-in registers no exporter, and the helper returns
            // null for the empty list.
            var application = new FakeApplication { Readout = true };

            Assert.Null(ExportTestHelfer.Exporter("Calvitro.Gamma.ExportVNA.plugin", "Calvitro.Gamma.ExportVNA.Main", application));
        }
    }
}
