/*
 * Carries out context-menu edits on the model held by Controller.Instance: it deletes Datensätze,
 * traces, markers and limits, adds markers and limits, toggles IsOn, and re-clones a document's
 * Datensätze after flipping the name-shortening setting. Most methods find their target by
 * scanning every Datensatz or trace for a reference match and stop at the first hit. Lists are
 * walked from the end so that RemoveAt does not shift entries still to be visited. New markers and
 * limits are named with a letter prefix plus a number, taken from the existing names or from the
 * list's count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Calvitro.Collections;
using Calvitro.Gamma.Properties;
using Calvitro.Gui.Wpf.Controls;
using System.Windows.Controls;

namespace Calvitro.Gamma
{
    public static class ContextMenuHelfer
    {
        /// <summary>
        /// Flips PlotnamenKürzen, then replaces each Datensatz with a clone at the same index; the
        /// count does not change, so the forward loop visits each entry once.
        /// </summary>
        public static void NamenKürzen(Dokument dokument)
        {
            Settings.Default.PlotnamenKürzen = !Settings.Default.PlotnamenKürzen;

            for (int i = 0; i < dokument.Datensätze.Count; i++)
            {
                var datensatz = dokument.Datensätze[i].Clone(dokument);
                dokument.Datensätze.RemoveAt(i);
                dokument.Datensätze.Insert(i,datensatz);
            }

        }
        /// <summary>
        /// Removes the given Datensatz, then every Datensatz flagged IsMultiselected, from all
        /// documents.
        /// </summary>
        public static void DatensatzLöschen(Datensatz datensatz)
        {
            foreach (var dokumentTemp in Controller.Instance.Dokumente)
            {
                // break leaves only this document's loop, so every document is still searched for
                // the Datensatz.
                for (int i = dokumentTemp.AnzahlDatensätze - 1; i >= 0; i--)
                {
                    if (dokumentTemp.Datensätze[i] == datensatz)
                    {
                        dokumentTemp.Datensätze.RemoveAt(i);
                        break;
                    }
                }
            }
            // Second pass that removes all multiselected entries, also in documents that did not
            // hold datensatz.
            foreach (var dokument in Controller.Instance.Dokumente)
            {
                for (int i = dokument.AnzahlDatensätze - 1; i >= 0; i--)
                {
                    if (dokument.Datensätze[i].IsMultiselected)
                        dokument.Datensätze.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes the trace from the first Datensatz that holds it and returns; if no Datensatz
        /// holds it, nothing happens.
        /// </summary>
        public static void TraceLöschen(Trace trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        datensatzTemp.Traces.RemoveAt(j);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the markers of the matched trace, reached through the list entry, which is the
        /// same object as trace.
        /// </summary>
        public static void AlleMarkerLöschen(Trace trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        datensatzTemp.Traces[j].Markers.Clear();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Removes only markers whose IsOn is false, so markers that are on keep their order.
        /// </summary>
        public static void AlleUnbenutztenMarkerLöschen(Trace trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        for (int l = datensatzTemp.Traces[j].Markers.Count - 1; l >= 0; l--)
                            if (!datensatzTemp.Traces[j].Markers[l].IsOn)
                                datensatzTemp.Traces[j].Markers.RemoveAt(l);

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Names the new marker M followed by one more than the highest number found in any
        /// existing marker name.
        /// </summary>
        public static void MarkerHinzufügen(Trace trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        // Example: names M1, M3 and D2 give 1, 3 and 2, so z is 4 and the new
                        // marker is M4; with no markers, z is 1.
                        var z = HöchsteMarkerNummer(datensatzTemp.Traces[j].Markers) + 1;
                        datensatzTemp.Traces[j].Markers.Add(new Marker("M" + z, trace));
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Null names are skipped, since Regex.Matches throws on a null input.
        /// </summary>
        static int HöchsteMarkerNummer(IList<Marker> markers)
        {
            var strings = new List<string>();
            foreach (var marker in markers)
            {
                if (marker.Name != null)
                    strings.Add(marker.Name);
            }
            return MaxZahlAusListe(strings);
        }
        static int MaxZahlAusListe(List<string> stringList)
        {
            var intList = new List<int>();
            // Every run of digits counts, so a name such as M2x10 contributes both 2 and 10.
            Regex regex = new Regex(@"\d+");
            foreach (var temp in stringList)
            {
                foreach (Match match in regex.Matches(temp))
                {
                    // A digit run too large for int makes int.Parse throw an OverflowException.
                    intList.Add(int.Parse(match.Value));
                }
            }
            // Names without any digits give 0, so the caller's first number is 1.
            if (intList.Count > 0)
                return intList.Max();
            return 0;
        }
        /// <summary>
        /// The D number is the count of all markers on the trace, of any kind: with M1 and M2
        /// present, the new marker is D2.
        /// </summary>
        public static void MarkerOTDRdeltaHinzufügen(TraceOTDR trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        datensatzTemp.Traces[j].Markers.Add(new MarkerOTDRDelta("D" + datensatzTemp.Traces[j].Markers.Count, trace));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Like MarkerOTDRdeltaHinzufügen, but adds a MarkerOTDRNonReflectionVariabel with the
        /// prefix G.
        /// </summary>
        public static void MarkerOTDRgainerLooserHinzufügen(TraceOTDR trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        datensatzTemp.Traces[j].Markers.Add(new MarkerOTDRNonReflectionVariabel("G" + datensatzTemp.Traces[j].Markers.Count, trace));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Searches every trace from Controller.Instance, not the traces of one Datensatz, and
        /// removes the first reference match.
        /// </summary>
        public static void MarkerLöschen(Marker marker)
        {
            foreach (var trace in Controller.Instance.GetAllTraces())
            {
                for (int i = trace.Markers.Count - 1; i >= 0; i--)
                {
                    if (trace.Markers[i] == marker)
                    {
                        trace.Markers.RemoveAt(i);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Only flips the flag and leaves tree headers alone; MouseDoubleClickMarker rebuilds the
        /// header after calling this.
        /// </summary>
        public static void MarkerOnOffInvertieren(Marker marker)
        {
            marker.IsOn = !marker.IsOn;
        }
        public static void LimitOnOffInvertieren(Limit limit)
        {
            limit.IsOn = !limit.IsOn;
        }
        /// <summary>
        /// Removes every limit of the matched trace, whether on or off.
        /// </summary>
        public static void AlleLimitsLöschen(Trace trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        datensatzTemp.Traces[j].Limits.Clear();
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Keeps limits that are on and removes the rest, walking backwards so the indices stay
        /// valid.
        /// </summary>
        public static void AlleUnbenutztenLimitsLöschen(Trace trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        for (int l = datensatzTemp.Traces[j].Limits.Count - 1; l >= 0; l--)
                            if (!datensatzTemp.Traces[j].Limits[l].IsOn)
                                datensatzTemp.Traces[j].Limits.RemoveAt(l);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Names the new limit L plus the current limit count: with no limits it is L0, with two it
        /// is L2.
        /// </summary>
        public static void LimitHinzufügen(Trace trace)
        {
            foreach (var datensatzTemp in Controller.Instance.GetAllDatensätze())
            {
                for (int j = datensatzTemp.Traces.Count - 1; j >= 0; j--)
                {
                    if (datensatzTemp.Traces[j] == trace)
                    {
                        datensatzTemp.Traces[j].Limits.Add(new Limit("L" + datensatzTemp.Traces[j].Limits.Count, trace));
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Same search over all traces as MarkerLöschen, for a Limit.
        /// </summary>
        public static void LimitLöschen(Limit limit)
        {
            foreach (var trace in Controller.Instance.GetAllTraces())
            {
                for (int i = trace.Limits.Count - 1; i >= 0; i--)
                {
                    if (trace.Limits[i] == limit)
                    {
                        trace.Limits.RemoveAt(i);
                        return;
                    }
                }
            }
        }
    }
}
