/*
 * Copies the settings of a template trace onto other traces: markers, limits, scale bounds, the
 * remark and, for analyzer traces, the reference level values. Nothing happens unless the template
 * is marked IsVorlage. Markers are rebuilt one by one in MarkerClonenMitReferenzen so that their
 * reference markers are cloned onto the target trace as well.
 */
using System.Collections.Generic;
using Calvitro.Gamma.Drawings;
namespace Calvitro.Gamma
{
    static class VorlagenAnwenden
    {
        public static void Anwenden(Trace vorlage, IEnumerable<Trace> traces, bool deleteMarkers, bool deleteLimits)
        {
            foreach (Trace trace in traces)
            {
               
                VorlagenAufTraceAnwenden(trace, vorlage, deleteMarkers, deleteLimits);
               
            }
           
        }

        static void VorlagenAufTraceAnwenden(Trace zielTrace, Trace traceVorlage, bool deleteMarkers, bool deleteLimits)
        {
            if (traceVorlage.IsVorlage)
            {
                // Without the delete flags, the template's markers and limits are appended to the
                // existing ones. Applying one template twice therefore leaves two copies of each.
                if (deleteMarkers && zielTrace.Markers.Count > 0) zielTrace.Markers.Clear();
                if (deleteLimits && zielTrace.Limits.Count > 0) zielTrace.Limits.Clear();
                MarkerClonenMitReferenzen(zielTrace, traceVorlage);

                foreach (Limit limitKlon in traceVorlage.Limits)
                {
                    // Each limit is added through Clone with the target trace as its argument.
                    zielTrace.Limits.Add(limitKlon.Clone(zielTrace));
                }

                if (zielTrace.ScaleTop != traceVorlage.ScaleTop)
                {
                    zielTrace.ScaleTop = traceVorlage.ScaleTop;
                }

                if (zielTrace.ScaleBottom != traceVorlage.ScaleBottom)
                {
                    zielTrace.ScaleBottom = traceVorlage.ScaleBottom;
                }

                if (zielTrace.Bemerkung != traceVorlage.Bemerkung)
                {
                    zielTrace.Bemerkung = traceVorlage.Bemerkung;
                }

                // Reference level values are copied only when both traces are analyzer traces. Any
                // other pairing keeps the target's own values.
                if (zielTrace is TraceAnlyzer && traceVorlage is TraceAnlyzer)
                {
                    TraceAnlyzer zielAnalyzerTrace = zielTrace as TraceAnlyzer;
                    TraceAnlyzer analyzerTraceVorlage = traceVorlage as TraceAnlyzer;

                    if (zielAnalyzerTrace.ReferenceLevelOffset != analyzerTraceVorlage.ReferenceLevelOffset)
                    {
                        zielAnalyzerTrace.ReferenceLevelOffset = analyzerTraceVorlage.ReferenceLevelOffset;
                    }

                    if (zielAnalyzerTrace.RefLevel != analyzerTraceVorlage.RefLevel)
                    {
                        zielAnalyzerTrace.RefLevel = analyzerTraceVorlage.RefLevel;
                    }

                    if (zielAnalyzerTrace.ScalePerDiv != analyzerTraceVorlage.ScalePerDiv)
                    {
                        zielAnalyzerTrace.ScalePerDiv = analyzerTraceVorlage.ScalePerDiv;
                    }
                }

            }
        }

        static void MarkerClonenMitReferenzen(Trace traceNeu, Trace traceAlt)
        {
            MarkerCollection markerCollection = new MarkerCollection(traceNeu);
            foreach (Marker markerAlt in traceAlt.Markers)
            {
                // Only the properties listed below are carried over, onto a marker built for the
                // target trace and appended to its list.
                Marker marker = new Marker(markerAlt.Name, traceNeu);
                marker.IsOn = markerAlt.IsOn;
                marker.Farbe = markerAlt.Farbe;
                marker.Position = markerAlt.Position;
                marker.PositionErrechnet = markerAlt.PositionErrechnet;
                marker.PositionUnChecked = markerAlt.PositionUnChecked;
                traceNeu.Markers.Add(marker);

                // A non-zero average makes the marker show its average, measured against a clone
                // of the template marker's reference marker.
                if(markerAlt.Durchschnitt != 0)
                {
                    Marker refMarker = markerAlt.ReferenceMarker.Clone(traceNeu);
                    marker.ReferenceMarker = refMarker;
                    marker.ZeigeWert = WertReferenzMarker.Durchschnitt;
                }
                
                // The delta is checked after the average, so when both are non-zero the delta
                // wins. The reference marker is then cloned a second time and ZeigeWert ends as
                // Delta.
                if(markerAlt.Delta != null && markerAlt.Delta != 0)
                {
                    // The cloned reference marker is attached only as ReferenceMarker and is not
                    // added to the target's marker list here.
                    Marker refMarker = markerAlt.ReferenceMarker.Clone(traceNeu);
                    marker.ReferenceMarker = refMarker;
                    marker.ZeigeWert = WertReferenzMarker.Delta;
                }
            }
        }

    }
}
