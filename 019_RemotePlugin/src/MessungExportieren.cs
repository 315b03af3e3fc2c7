/*
 * Copies the current measurement into an export document as one new data set holding a single
 * trace. Export first makes sure the export document is registered with the application, replacing
 * it with a fresh one if it is not. It then builds the trace in order: measuring mode,
 * frequencies, scale and device data, then the active limits and markers, then the curve points,
 * taking the held curve while hold is active. Finally the trace is added to the data set, and the
 * data set to the document.
 */
using Calvitro.Collections;
using Calvitro.Gamma;
using Calvitro.Gui.Wpf.Controls;
using System;

namespace Remote_Plugin
{
    /// <summary>
    /// Messung in Gamma exportieren
    /// </summary>
    public static class MessungExportieren
    {
        /// <summary>
        /// Messung exportieren
        /// </summary>
        /// <param name="data">Instanzen aller im Datenspeicher gespeicherten Geräte</param>
        /// <param name="markerLimit">Marker und Limitklasse</param>
        /// <param name="messkurven">Kurven die auf dem Bildschirm gemessen werden. Klasse beinhaltet alle verwendeten Kurven </param>
        /// <param name="DateiName">Name des gespeicherten Traces in Gamma</param>
        /// <param name="exportDaten">Export Dokument aus Gamma</param>
        /// <param name="anzeigeBoolwerte">Klasse mit Boolwerten zum Verarbeiten des Holds</param>
        public static void Export(Data data, MarkerLimit markerLimit, Messkurven messkurven, string DateiName, ExportDaten exportDaten, AnzeigeStatus anzeigeBoolwerte)
        {       
            // This must run first, because the data set below is created on
            // exportDaten.ExportDokument, which this call may replace.
            PrüfenObDokumentVorhanden(exportDaten);
            Datensatz einzelMessung = new Datensatz(exportDaten.ExportDokument);
            Calvitro.Gamma.Trace exportTrace = new Calvitro.Gamma.Trace(einzelMessung);
            exportTrace.Name = DateiName;
            einzelMessung.Name = DateiName;
            EinzelTraceErstellen(data, markerLimit, messkurven, exportTrace, anzeigeBoolwerte);
            EinzelmessungnachGammaExportieren(exportTrace, einzelMessung, exportDaten);
        }

        private static void PrüfenObDokumentVorhanden(ExportDaten exportDaten)
        {
            if (!Main.Application.DokumentsContains(exportDaten.ExportDokument))
            {
                exportDaten.ExportDokument = new Calvitro.Gamma.Dokument();
                Main.Application.DokumentsAdd(exportDaten.ExportDokument);
            }
        }

        private static void EinzelmessungnachGammaExportieren(Calvitro.Gamma.Trace exportTrace, Datensatz datensatz, ExportDaten exportDaten)
        {
            datensatz.Traces.Add(exportTrace);
            exportDaten.ExportDokument.Datensätze.Add(datensatz);
        }

        private static void EinzelTraceErstellen(Data data, MarkerLimit markerLimit, Messkurven messkurven, Calvitro.Gamma.Trace exportTrace, AnzeigeStatus anzeigeBoolwerte)
        {
            // The parameters are set first because MarkerErstellen reads the trace's measuring
            // mode and its start and stop frequencies.
            MessParameterSetzen(data, exportTrace, data.Enums.MessModus);
            LimitsErstellen(ref exportTrace, markerLimit, data.Enums.MessModus);
            MarkerErstellen(ref exportTrace, markerLimit, data.Enums.MessModus);

            float[] kurveExport;

            // While on hold, the held curve is copied into a new float array, casting each value;
            // otherwise the active curve array is used as it is.
            if (anzeigeBoolwerte.Hold)
            {
                kurveExport = new float[messkurven.NormalKurveHold.Count];
                for (int i = 0; i < messkurven.NormalKurveHold.Count; i++)
                {
                    kurveExport[i] = (float)messkurven.NormalKurveHold[i];
                }
            }
            else
            {
                kurveExport = messkurven.KurveAktiv;
            }

            foreach (float point in kurveExport)
            {
                // Transmission points are converted with GammaNachDB, while every other mode keeps
                // the raw values.
                if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
                {
                    exportTrace.GammaPoints.Add(Umrechnungen.GammaNachDB(point));
                }
                else
                {
                    exportTrace.GammaPoints.Add(point);
                }
            }
        }

        private static void LimitsErstellen(ref Calvitro.Gamma.Trace exportTrace, MarkerLimit markerLimit, MessmodusEnums.Modus modus)
        {
            // Checks six limit slots; each active one becomes a flat limit named L1 to L6, with
            // equal start and end heights taken from LimitHöhe.
            for (int i = 0; i < 6; i++)
            {
                if (LimitHelfer.LimitIsOnAbfragen(modus, markerLimit, i))
                {
                    Limit limit = new Limit('L' + (i + 1).ToString(), exportTrace);
                    limit.EndHeight = markerLimit.LimitDaten.LimitHöhe[i];
                    limit.StartHeight = markerLimit.LimitDaten.LimitHöhe[i];
                    limit.StartOhneCheck = markerLimit.LimitDaten.LimitStart[i];
                    limit.EndOhneCheck = markerLimit.LimitDaten.LimitStop[i];
                    limit.IsOn = true;
                    exportTrace.Limits.Add(limit);
                }
            }
        }

        private static void MarkerErstellen(ref Calvitro.Gamma.Trace exportTrace, MarkerLimit markerLimit, MessmodusEnums.Modus modus)
        {
            // Checks six marker slots, named M1 to M6, and places each active marker at its stored
            // point position. A marker is kept in DTF or Time mode, or when the frequency derived
            // from its position lies within the trace's start and stop frequency, bounds included.
            for (int i = 0; i < 6; i++)
            {
                if (MarkerHelfer.MarkerIsOnAbfragen(modus, markerLimit, i))
                {
                    Marker marker = new Marker('M' + (i + 1).ToString(), exportTrace);
                    marker.PositionUnChecked = markerLimit.MarkerDaten.MarkerPointPosition[i];
                    double currentFreq = Umrechnungen.PointNachWertUmrechner(exportTrace, marker.Position);

                    if (exportTrace.MeasurementMode.Mode == MeasurementModes.DTF || exportTrace.MeasurementMode.Mode == MeasurementModes.Time || (currentFreq <= exportTrace.StopFrequency && currentFreq >= exportTrace.StartFrequency))
                    {
                        marker.IsOn = true;
                        exportTrace.Markers.Add(marker);
                    }
                }
            }
        }

        private static void MessParameterSetzen(Data data, Calvitro.Gamma.Trace exportTrace, MessmodusEnums.Modus benutzterModus)
        {
            TraceMessModusSetzen.Setzen(benutzterModus, exportTrace);

            // Stamps the trace with the local time of export.
            exportTrace.Zeit = DateTime.Now;
            exportTrace.StartFrequency = data.F1;
            exportTrace.StopFrequency = data.F2;
            exportTrace.Cal = true;
            exportTrace.ScaleBottom = data.Bottom;
            exportTrace.ScaleTop = data.Top;
            exportTrace.SerialNumber = data.Messgerät.SerienNummer;
            exportTrace.Gerät = data.Messgerät.Gerätetyp;

            // The enum's zero value and Time use a range starting at zero, with propagation
            // velocity, cable loss and Dirac windowing. Every other mode uses the F1 to F2 range,
            // with those two values cleared and rectangular windowing.
            if (benutzterModus == 0 || benutzterModus == MessmodusEnums.Modus.Time)
            {
                exportTrace.Start = 0;

                if (benutzterModus == MessmodusEnums.Modus.Time)
                {
                    // Divides D2 by Verk times the speed of light and scales the result by 1e9.
                    // For D2 = 30 and Verk = 1, that is 30 / 299792458 * 1e9, about 100.07.
                    exportTrace.End = data.D2 / (data.Verk * 299792458) * 1000000000;
                }
                else
                {
                    exportTrace.End = data.D2;
                }

                exportTrace.RelativePropagationVelocy = data.Verk;
                exportTrace.CableLoss = data.DBM;
                exportTrace.DTFWindowingMode = DTFWindowingModes.Dirac;
            }
            else
            {
                exportTrace.Start = data.F1;
                exportTrace.End = data.F2;
                exportTrace.RelativePropagationVelocy = 0;
                exportTrace.CableLoss = 0;
                exportTrace.DTFWindowingMode = DTFWindowingModes.Rectangular;
            }
        }
    }
}
