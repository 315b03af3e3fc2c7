/*
 * Runs the full automatic check of a set of traces and returns every finding in one logger. It
 * loads four neural-network files from the CheckerData folder and passes them to the validators
 * that use them. It then runs the validators in a fixed order against that shared logger, followed
 * by the duplicate-curve comparison and the curve summary.
 */
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System.Reflection;
using CheckerKonfigurator;
using Calvitro.Gamma;
using Calvitro.Logging;
using NeuronalesNetzwerk;

namespace Checker_Plugin
{
    internal static class AuswertungStarten
    {
        public static LoggerCollector Do(Kundendaten kundendaten, List<Trace> traces)
        {
            LoggerCollector logger = new LoggerCollector(false);
            List<IValidierer> validierer = new List<IValidierer>();
            // The returned path ends with a separator, so the file names below are appended by
            // plain string concatenation.
            string pfad = PfadCheckerDaten();
            KI Transmission2000MHz = new KI();
            string datei = pfad + "TransmissionAVV.neuro";
            Transmission2000MHz.NeuroNetzLaden(datei);

            KI Transmission800MHz = new KI();
            datei = pfad + "TransmissionAVV800MHz.neuro";
            Transmission800MHz.NeuroNetzLaden(datei);

            KI Rtl = new KI();
            datei = pfad + "RtlAntAvv.neuro";
            Rtl.NeuroNetzLaden(datei);

            KI Devicetype = new KI();
            datei = pfad + "DtfAvvAnt.neuro";
            Devicetype.NeuroNetzLaden(datei);
            Stopwatch watch = new Stopwatch();
            watch.Start();
            validierer.Add(new ValidiererDTF(Devicetype));
            validierer.Add(new ValidiererRTL(Rtl));
            validierer.Add(new ValidiererCL());
            validierer.Add(new ValidiererTransmission(Transmission2000MHz, Transmission800MHz));
            validierer.Add(new ValidiererPimVsTime());

            foreach (IValidierer item in validierer)
            {
                item.Validate(traces, logger, kundendaten);
            }
            AufDoppelteMesskurvenTesten.Vergleichen(traces, logger, kundendaten);
            KurvenInfo.KurvenInformation(traces, logger);
            return logger;
        }

        private static string PfadCheckerDaten()
        {
            // The folder is resolved from the entry assembly's location, so the data files must
            // sit in Plugins/CheckerData under the program's start folder, e.g. <start
            // folder>/Plugins/CheckerData/RtlAntAvv.neuro.
            FileInfo path = new FileInfo(Assembly.GetEntryAssembly().Location);
            return path.DirectoryName + Path.DirectorySeparatorChar + "Plugins" + Path.DirectorySeparatorChar + "CheckerData" + Path.DirectorySeparatorChar;
        }
    }
}
