/*
 * Provides the fixtures for the checker tests: it loads the shipped nets, builds a project whose
 * limits fit the generated traces, makes DTF, RTL, CL, transmission and PIM traces from formulas
 * over the point index, and runs all checks over a list of traces into one collected log. Tests
 * build traces with these factories, pass them to Prüfen with a project, and pick out each trace's
 * messages with Meldungen, which matches on the trace name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Calvitro.Gamma;
using Calvitro.Logging;
using Checker_Plugin;
using CheckerKonfigurator;
using NeuronalesNetzwerk;

namespace Calvitro.Tests.Checker
{
    /// <summary>
    /// Runs the checks as AuswertungStarten.Do joins them (its data path comes from Assembly.GetEntryAssembly(),
    /// which is null under the test host): the four shipped nets, the five validators in its order, then the
    /// duplicate check and the summary, all into one logger. Also makes the traces the tests check.
    /// </summary>
    internal static class Prüflauf
    {
        /// <summary>
        /// Every generated trace carries this name, which begins with the device type that Projekt
        /// registers.
        /// </summary>
        public const string Gerät = "Testgerät 201";

        /// <summary>
        /// Each call loads a new instance from the shipped folder, so no two validators share one
        /// net object.
        /// </summary>
        public static KI Netz(string datei)
        {
            var ki = new KI();
            ki.NeuroNetzLaden(Path.Combine(CheckerDatenErzeugen.GelieferteDaten, datei));
            return ki;
        }

        public static List<LogItem> Prüfen(Kundendaten kundendaten, params Trace[] traces)
        {
            // A new collector for each run keeps messages from earlier runs out of the result.
            var logger = new LoggerCollector(false);
            var liste = traces.ToList();
            // Each validator gets the same list and logger, so messages come in this order: DTF,
            // RTL, CL, transmission, PIM, then the duplicate check and the summary.
            var validierer = new List<IValidierer>
            {
                new ValidiererDTF(Netz("DtfAvvAnt.neuro")),
                new ValidiererRTL(Netz("RtlAntAvv.neuro")),
                new ValidiererCL(),
                new ValidiererTransmission(Netz("TransmissionAVV.neuro"), Netz("TransmissionAVV800MHz.neuro")),
                new ValidiererPimVsTime(),
            };
            foreach (IValidierer item in validierer)
            {
                item.Validate(liste, logger, kundendaten);
            }
            // Runs after the validators, on the full list, so the comparison sees every trace
            // passed in.
            AufDoppelteMesskurvenTesten.Vergleichen(liste, logger, kundendaten);
            KurvenInfo.KurvenInformation(liste, logger);
            return logger.PlayItems().ToList();
        }

        /// <summary>
        /// Matches Category against the trace name, so two traces with the same name in one run
        /// share their messages.
        /// </summary>
        public static List<string> Meldungen(List<LogItem> items, Trace trace)
        {
            return items.Where(i => i.Category == trace.Name).Select(i => i.Message).ToList();
        }

        /// <summary>
        /// Serializes the whole object graph into a byte array so that two objects can be compared
        /// by content.
        /// </summary>
        public static byte[] Bytes(object objekt)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, objekt);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A project whose settings the traces below meet; each test switches on the check it runs.
        /// </summary>
        public static Kundendaten Projekt()
        {
            var k = new Kundendaten();
            // MaxPunkte 201 matches the default point count of the traces below.
            k.GeräteListe.GeräteTypen.Add(new GeräteDaten { GeräteTyp = "Testgerät", MaxPunkte = 201 });

            k.DTFdaten.DtfTop = 0;
            k.DTFdaten.DtfBottom = -60;
            // 700 to 1700 MHz matches the start and stop frequency of the DTF trace.
            k.DTFdaten.DtfFrequenzen.Add(new DTFfrequenzen { F1 = 700, F2 = 1700 });
            // The bounds 0.7 to 0.9 and 0.05 to 0.2 dB/m enclose the DTF trace's 0.8 and 0.1 dB/m.
            k.DTFdaten.DftKabelwerteMinPropVel = 0.7;
            k.DTFdaten.DftKabelwerteMaxPropVel = 0.9;
            k.DTFdaten.DftKabelwerteMinDbProMeter = 0.05;
            k.DTFdaten.DftKabelwerteMaxDbProMeter = 0.2;
            k.DTFdaten.DtfMaxDmaxLänge = 1;
            k.DTFdaten.DtfLimitKabelDTF = -40;
            k.DTFdaten.DtfLimitÜbergangDTF = -20;
            k.DTFdaten.DtfD2maxAbstandAVV = 100;
            k.DTFdaten.DtfD2maxAbstandANT = 100;
            k.DTFdaten.DtfD2maxAbstandPeak = 100;
            k.DTFdaten.DtfPrüfung = true;
            k.DTFdaten.DtfPeakÜberprüfung = true;

            k.RTLdaten.RtlTop = 0;
            k.RTLdaten.RtlBottom = -50;
            // The same 690 to 960 MHz span as the RTL, CL and transmission traces.
            k.RTLdaten.RtlFrequenzen.Add(new RTLfrequenzen { F1 = 690, F2 = 960, Bereich = "800 MHz" });

            k.CLdaten.ClTop = 0;
            k.CLdaten.ClBottom = -10;
            k.CLdaten.ClFrequenzen.Add(new CLfrequenzen { F1 = 690, F2 = 960, Bereich = "800 MHz" });

            // 43 and the 925 to 960 span match the PIM trace's default output power and its two
            // carrier frequencies, which the trace holds in Hz.
            k.Pimdaten.PimIMxOutputpower = 43;
            k.Pimdaten.PimIMxTestzeit = 60;
            k.Pimdaten.PimVsTimeTop = -60;
            k.Pimdaten.PimVsTimeBottom = -140;
            k.Pimdaten.PimImXfrequenzen.Add(new PIMimXfrequenzen { F1 = 925, F2 = 960 });
            k.Pimdaten.PimLimitFrequenzen.Add(new PIMlimitFrequenzen { F1 = 925, F2 = 960, Limit = -153 });
            return k;
        }

        /// <summary>
        /// Sets the fields all traces share and appends one gamma point per index from the given
        /// function, so a caller describes a trace only by its value at each index; start and end
        /// set the x range over those points.
        /// </summary>
        private static Trace Grundtrace(Trace trace, string name, MeasurementModes mode, double start, double end, int punkte, Func<int, double> gammaVonIndex)
        {
            trace.Name = name;
            trace.MeasurementMode = new MeasurementMode(mode);
            trace.Gerät = Gerät;
            trace.Cal = true;
            trace.Start = start;
            trace.End = end;
            for (int i = 0; i < punkte; i++)
            {
                trace.GammaPoints.Add(gammaVonIndex(i));
            }
            return trace;
        }

        /// <summary>
        /// 0 to 50 m, 201 points, -50 dB with a connector (-25 dB) at 2 to 2.5 m with a marker on it, the antenna
        /// (-10 dB) at 40 to 42.5 m, and a cable limit of -40 dB from 5 to 35 m.
        /// </summary>
        public static Trace Dtf(string name = "DTF 1", int punkte = 201)
        {
            // With 201 points over 0 to 50 m each index is 0.25 m, so index 9 lies at 2.25 m and
            // index 165 at 41.25 m; another punkte value changes this spacing, while the event
            // indices stay the same.
            var trace = Grundtrace(new Trace(new Datensatz(new Dokument())), name, MeasurementModes.TrustMonitorTraceDTF, 0, 50, punkte, i =>
            {
                double db = -50;
                // Each event spans three points: the middle one is the peak and its two neighbours
                // are 5 dB lower.
                if (i >= 8 && i <= 10) db = i == 9 ? -25 : -30;
                if (i >= 160 && i <= 170) db = i == 165 ? -10 : -15;
                return Umrechnungen.DBnachGamma(db);
            });
            trace.StartFrequency = 700;
            trace.StopFrequency = 1700;
            trace.RelativePropagationVelocy = 0.8;
            trace.CableLoss = 0.1;
            trace.DTFWindowingMode = DTFWindowingModes._5;
            trace.ScaleTop = 0;
            trace.ScaleBottom = -60;
            // Index 9 is the peak point of the connector.
            trace.Markers.Add(new Marker("M1", trace, 9));
            var limit = new Limit("Kabel", trace);
            limit.StartOhneCheck = 5;
            limit.EndOhneCheck = 35;
            limit.StartHeight = -40;
            limit.EndHeight = -40;
            limit.IsOn = true;
            trace.Limits.Add(limit);
            return trace;
        }

        /// <summary>
        /// 690 to 960 MHz, 201 points, a gentle ripple between -27 and -23 dB, a limit of -18 dB over the whole
        /// span.
        /// </summary>
        public static Trace Rtl(string name = "RTL 1", int punkte = 201, double limitHöhe = -18)
        {
            var trace = Grundtrace(new Trace(new Datensatz(new Dokument())), name, MeasurementModes.Rtl, 690, 960, punkte,
                i => Umrechnungen.DBnachGamma(-25 + 2 * Math.Sin(2 * Math.PI * i / 50.0)));
            trace.StartFrequency = 690;
            trace.StopFrequency = 960;
            trace.ScaleTop = 0;
            trace.ScaleBottom = -50;
            var limit = new Limit("Limit", trace);
            limit.StartOhneCheck = 690;
            limit.EndOhneCheck = 960;
            limit.StartHeight = limitHöhe;
            limit.EndHeight = limitHöhe;
            limit.IsOn = true;
            trace.Limits.Add(limit);
            return trace;
        }

        /// <summary>
        /// 690 to 960 MHz, 201 points, cable loss falling evenly from -2 to -3 dB.
        /// </summary>
        public static Trace Cl(string name = "CL 1", double stopFrequenz = 960)
        {
            var trace = Grundtrace(new Trace(new Datensatz(new Dokument())), name, MeasurementModes.CapacitivGroundBounce, 690, 960, 201,
                i => Umrechnungen.CLnachGamma(-2 - i / 200.0));
            trace.StartFrequency = 690;
            // Only StopFrequency takes the argument; End stays at 960.
            trace.StopFrequency = stopFrequenz;
            trace.ScaleTop = 0;
            trace.ScaleBottom = -10;
            return trace;
        }

        public static Trace Transmission(string name = "TM 1")
        {
            var trace = Grundtrace(new Trace(new Datensatz(new Dokument())), name, MeasurementModes.TrustMonitor, 690, 960, 201,
                i => Umrechnungen.DBnachGamma(-1 - i / 100.0));
            trace.StartFrequency = 690;
            trace.StopFrequency = 960;
            return trace;
        }

        /// <summary>
        /// PIM IM3 over 60 s at 925 and 960 MHz, 43 dBm, 201 points near -205 dBc, a limit of -153 dBm
        /// (-196 dBc), scale -103 to -183 dBc.
        /// </summary>
        public static TracePIMFrequency Pim(string name = "PIM 1", double ausgangsleistung = 43)
        {
            var trace = (TracePIMFrequency)Grundtrace(new TracePIMFrequency(new Datensatz(new Dokument()), PIMFrequencyOrder.Third), name, MeasurementModes.PIMIM3, 0, 60, 201,
                i => Umrechnungen.DBnachGamma(-205 + Math.Sin(i / 10.0)));
            // The carriers are given in Hz here, while the project lists them in MHz.
            trace.Frequency1 = 925e6;
            trace.Frequency2 = 960e6;
            trace.OutputPower = ausgangsleistung;
            trace.PowerOn = true;
            trace.ScaleTop = -103;
            trace.ScaleBottom = -183;
            // Unlike the other limits, this one sets no StartOhneCheck or EndOhneCheck.
            var limit = new Limit("IM X Limit", trace);
            limit.StartHeight = -196;
            limit.EndHeight = -196;
            limit.IsOn = true;
            trace.Limits.Add(limit);
            return trace;
        }
    }
}
