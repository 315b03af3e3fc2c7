/*
 * Exports a set of traces as files for an Anritsu VNA line sweep tool, one file per handled trace.
 * Exportieren switches the current thread to the en-US culture, writes every trace, and then
 * restores the previous culture. For each trace, a file name is built from the trace name. The
 * measurement mode then picks the extension ("vna", "tm" or "pim") and the static writer method.
 * The name from Main.Application.GetEindeutigenDateinamen, built from the folder, cleaned name and
 * extension, is what the writer receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Threading;

namespace Calvitro.Gamma.ExportVNA
{
    class ExportVNA : IExport
    {
        /// <summary>
        /// Shown name of this exporter, passed through the translator; ToString returns the same
        /// text.
        /// </summary>
        public string Name => GlobalTranslatorService.Translate("Anritsu VNA-Line Sweep Tool");
        public int Priorität => 10;

        public void Exportieren(string folder, IEnumerable<Trace> traces)
        {
            // The writers join numbers into the lines in the thread's culture; the files need a
            // decimal point.
            CultureInfo kultur = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            // The finally block puts the caller's culture back even when a writer throws, so a
            // failed export does not leave en-US on the thread.
            try
            {
                InDateienSchreiben(folder, traces);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = kultur;
            }
        }

        private void InDateienSchreiben(string folder, IEnumerable<Trace> traces)
        {
            foreach (Trace trace in traces)
            {
                // Removes the characters \ / : * ? " < > | outright rather than replacing them, so
                // a trace named "A/B:1" becomes "AB1".
                string dateiname = System.Text.RegularExpressions.Regex.Replace(trace.Name, @"[\\/:*?""<>|]", string.Empty);
                // Any other character from Path.GetInvalidPathChars still in the name is replaced
                // with '_' instead of being dropped.
                foreach (var item in Path.GetInvalidPathChars())
                {
                    dateiname = dateiname.Replace(item, '_');
                }


                // Modes without a case here fall through the switch, so such traces produce no
                // file and raise no error.
                switch(trace.MeasurementMode.Mode)
                {
                    // DTF and DTF_VSWR share one writer and differ only in the boolean passed to
                    // it: false here, true below.
                    case MeasurementModes.DTF:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "vna");
                        ExportDTF.VNAExportDTF(trace, dateiname, false);
                        break;
                    case MeasurementModes.DTF_VSWR:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "vna");
                        ExportDTF.VNAExportDTF(trace, dateiname, true);
                        break;
                    // RTL and VSWR likewise share ExportRTL.VNAExportRTL, with false for RTL and
                    // true for VSWR.
                    case MeasurementModes.RTL:                      
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "vna");
                        ExportRTL.VNAExportRTL(trace, dateiname, false);
                        break;
                    case MeasurementModes.VSWR:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "vna");
                        ExportRTL.VNAExportRTL(trace, dateiname, true);
                        break;
                    case MeasurementModes.CL:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "vna");
                        ExportCL.VNAExportCL(trace, dateiname);
                        break;
                    // TM_3, TM_4 and TM_5 are handled identically, with the "tm" extension and the
                    // same writer.
                    case MeasurementModes.TM_3:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "tm");
                        ExportTM.VNAExportTM(trace, dateiname);
                        break;
                    case MeasurementModes.TM_4:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "tm");
                        ExportTM.VNAExportTM(trace, dateiname);
                        break;
                    case MeasurementModes.TM_5:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "tm");
                        ExportTM.VNAExportTM(trace, dateiname);
                        break;
                    // Both MinimpimFrequenz modes go to the same PIM-versus-time writer with the
                    // "pim" extension.
                    case MeasurementModes.MinimpimFrequenz:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "pim");
                        ExportPIMvsTIME.VNAExportPIMvsTime(trace, dateiname);
                        break;
                    case MeasurementModes.MinimpimFrequenz_4:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "pim");
                        ExportPIMvsTIME.VNAExportPIMvsTime(trace, dateiname);
                        break;
                    // The spectrum mode uses the same "pim" extension but a separate writer,
                    // ExportPIMspektrum.NoiseFloorSpektrumViewe.
                    case MeasurementModes.MinimpimSpektrum:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "pim");
                        ExportPIMspektrum.NoiseFloorSpektrumViewe(trace, dateiname);
                        break;
                    // Both sweep modes write through ExportDTP.VNAExportDTP, again with the "pim"
                    // extension.
                    case MeasurementModes.MinimpimSweep:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "pim");
                        ExportDTP.VNAExportDTP(trace, dateiname); 
                        break;
                    case MeasurementModes.MinimpimSweep_5:
                        dateiname = Main.Application.GetEindeutigenDateinamen(folder, dateiname, "pim");
                        ExportDTP.VNAExportDTP(trace, dateiname);
                        break;

                }
            }
            
        }

        /// <summary>
        /// Makes the object show as its translated Name wherever it is turned into text.
        /// </summary>
        public override string ToString() => Name;
    }
}
