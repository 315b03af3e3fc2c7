/*
 * Rebuilds an in-memory document model from its deserialized counterpart, walking down from the
 * document to data sets, then traces, then limits and markers. At each level the child is created
 * with its parent passed to the constructor and is then appended to the parent's collection, so a
 * parent must exist before its children are built. Trace and marker conversion pick a concrete
 * subclass by testing the runtime type of the loaded object, copy the fields of that kind, and
 * then copy the fields shared by all kinds. The enum translation methods map each serial member to
 * its counterpart and throw a plain Exception for any value they do not list, which aborts the
 * whole load. Marker reference links are resolved in a second pass, after every marker of a trace
 * exists.
 */
using Calvitro.Gamma;
using Calvitro.Gamma.Serialization.Data;
using System;

namespace Calvitro.Gamma.DataSerialization
{
    /// <summary>
    /// Holds no fields: every method works only on its arguments, so one instance can be reused for
    /// any number of loads.
    /// </summary>
    public class LoadMapper
    {
        /// <summary>
        /// Entry point for a whole file: converts each data set through the Datensatz overload,
        /// which in turn converts its traces, and returns the finished document. loaded.Datensätze
        /// is enumerated without a null check, so it must be non-null. Only MetaData is treated as
        /// optional.
        /// </summary>
        public Dokument Transform(SerialDokument loaded, string filename)
        {
            // The object initializer runs before the loop, so every Datensatz constructed below
            // already sees the StorageInfo of its parent document.
            var dokument = new Dokument
            {
                StorageInfo = filename, //must fist set before using other things!
            };
            // Data sets are converted and appended in file order, so their order in the document
            // matches the file.
            foreach (var serialDatensatz in loaded.Datensätze)
            {
                dokument.Datensätze.Add(Transform(dokument, serialDatensatz));
            }
            // A null metadata collection means the file has no document metadata. The document
            // then keeps whatever its constructor put in MetaData.
            if (loaded.MetaData != null)
            {
                foreach (var r in loaded.MetaData)
                {
                    // Each pair goes through MetaData.Set rather than a bulk copy, so the entries
                    // end up in the document's own metadata store.
                    dokument.MetaData.Set(r.Key, r.Value);
                }
            }
            return dokument;
        }

        /// <summary>
        /// Converts one data set. Its owning document is passed in rather than looked up, because
        /// the Datensatz constructor needs it. The result is returned to the caller, which adds it
        /// to dokument.Datensätze. It is not added here.
        /// </summary>
        public Datensatz Transform(Dokument dokument, SerialDatensatz loaded)
        {
            var datensatz = new Datensatz(dokument)
            {
                Name = loaded.Name,
                ZeigeMesswerte = loaded.ZeigeMesswerte,
            };
            // Traces keep their file order. Each trace is created with this data set as its owner
            // before it is appended.
            foreach (var serialTrace in loaded.Traces)
            {
                datensatz.Traces.Add(Transform(datensatz, serialTrace));
            }
            // Data set metadata is optional in the same way as document metadata: null means
            // nothing to copy.
            if (loaded.MetaData != null)
            {
                foreach (var r in loaded.MetaData)
                {
                    datensatz.MetaData.Set(r.Key, r.Value);
                }
            }
            return datensatz;
        }

        /// <summary>
        /// Converts one trace in two phases. A chain of runtime type tests creates the matching
        /// Trace subclass and fills in the fields of that kind. Shared fields, points, limits,
        /// markers and metadata are then copied the same way for every kind. The first type test
        /// that matches decides the subclass. Any serial type not listed falls through to a plain
        /// Trace.
        /// </summary>
        public Trace Transform(Datensatz datensatz, SerialTrace loaded)
        {
            // Every branch of the chain below assigns trace, so the shared part after the chain
            // always works on a non-null object.
            Trace trace = null;
            if (loaded is SerialTraceAnlyzer)
            {
                // The measurement mode is translated to the model enum first and then resolved
                // through MeasurementMode.GetMeasurementMode. An enum value without a case in the
                // translation throws before any analyzer field is copied.
                trace = new TraceAnlyzer(datensatz)
                {
                    MeasurementMode = MeasurementMode.GetMeasurementMode(Transform(loaded.MeasurementMode)),
                };
                // Downcast to reach the properties that only the analyzer has. It cannot yield
                // null here, because the object was just created as a TraceAnlyzer.
                var traceAnl = trace as TraceAnlyzer;

                // The analyzer settings are copied one to one from the serial object with no
                // conversion or range check. The values arrive exactly as they were stored.
                traceAnl.Center = (loaded as SerialTraceAnlyzer).Center;
                traceAnl.FrequencySpan = (loaded as SerialTraceAnlyzer).FrequencySpan;
                traceAnl.RefLevel = (loaded as SerialTraceAnlyzer).RefLevel;
                traceAnl.ScalePerDiv = (loaded as SerialTraceAnlyzer).ScalePerDiv;
                traceAnl.RBW_Setting = (loaded as SerialTraceAnlyzer).RBW_Setting;
                traceAnl.VBW_Setting = (loaded as SerialTraceAnlyzer).VBW_Setting;
                traceAnl.Attenuation = (loaded as SerialTraceAnlyzer).Attenuation;
                traceAnl.PreAmpMode = (loaded as SerialTraceAnlyzer).PreAmpMode;
                traceAnl.PreAmpStatus = (loaded as SerialTraceAnlyzer).PreAmpStatus;

                traceAnl.Dynamic_Attenuation = (loaded as SerialTraceAnlyzer).Dynamic_Attenuation;
                traceAnl.Normalization = (loaded as SerialTraceAnlyzer).Normalization;
                traceAnl.ReferenceLevelOffset = (loaded as SerialTraceAnlyzer).ReferenceLevelOffset;
                traceAnl.IsMinHold = (loaded as SerialTraceAnlyzer).IsMinHold;
                traceAnl.IsMaxHold = (loaded as SerialTraceAnlyzer).IsMaxHold;
                traceAnl.FrequencyScaleFactor = (loaded as SerialTraceAnlyzer).FrequencyScaleFactor;
                traceAnl.FrequencyRangeMin = (loaded as SerialTraceAnlyzer).FrequencyRangeMin;
                traceAnl.FrequencyRangeMax = (loaded as SerialTraceAnlyzer).FrequencyRangeMax;
                traceAnl.MinSweepTime = (loaded as SerialTraceAnlyzer).MinSweepTime;

                traceAnl.DetectionAlg = (loaded as SerialTraceAnlyzer).DetectionAlg;
                traceAnl.TrackingGenerator = (loaded as SerialTraceAnlyzer).TrackingGenerator;
                traceAnl.TrackingGeneratorIsSet = (loaded as SerialTraceAnlyzer).TrackingGeneratorIsSet;

                traceAnl.TraceMode = (loaded as SerialTraceAnlyzer).TraceMode;
            }
            else if (loaded is SerialTraceDistanceToPIM)
            {
                // In this branch the measurement mode is copied only when it is Crossover or
                // CrossoverSweepPim. For any other loaded mode, for example PIM, the trace keeps
                // whatever the TraceDistanceToPIM constructor set.
                trace = new TraceDistanceToPIM(datensatz);
                var perDist = trace as TraceDistanceToPIM;
                if (loaded.MeasurementMode == SerialMeasurementModes.Crossover ||
                    loaded.MeasurementMode == SerialMeasurementModes.CrossoverSweepPim)
                {
                    trace.MeasurementMode = MeasurementMode.GetMeasurementMode(Transform(loaded.MeasurementMode));
                }
                perDist.Frequency1 = (loaded as SerialTraceDistanceToPIM).Frequency1;
                perDist.Frequency2 = (loaded as SerialTraceDistanceToPIM).Frequency2;
                perDist.PowerOn = (loaded as SerialTraceDistanceToPIM).Poweron;
                // The fix marker positions are appended one at a time, in file order, into the
                // collection owned by the new trace. The foreach casts each element to int.
                foreach (int fmp in (loaded as SerialTraceDistanceToPIM).FixMarkerPositions)
                {
                    perDist.FixMarkerPositions.Add(fmp);
                }
            }
            else if (loaded is SerialTracePIMFrequency)
            {
                // The intermodulation order is translated before the constructor runs and is
                // passed into it. A stored order other than 3rd, 5th or 7th throws here, before
                // any trace exists.
                trace = new TracePIMFrequency(datensatz, Transform((loaded as SerialTracePIMFrequency).Order));
                var perFreq = trace as TracePIMFrequency;
                // Unlike the distance branch, the PIM frequency trace always takes the stored
                // measurement mode.
                trace.MeasurementMode = MeasurementMode.GetMeasurementMode(Transform(loaded.MeasurementMode));
                perFreq.OrderImFrequency = (loaded as SerialTracePIMFrequency).OrderImFrequency;
                perFreq.Frequency1 = (loaded as SerialTracePIMFrequency).Frequency1;
                perFreq.Frequency2 = (loaded as SerialTracePIMFrequency).Frequency2;
                perFreq.PowerOn = (loaded as SerialTracePIMFrequency).Poweron;
            }
            else if (loaded is SerialTraceSweepPIM)
            {
                // This branch follows the same pattern as the PIM frequency branch: the translated
                // order goes to the constructor, and the measurement mode is always copied. It
                // then fills in the fixed and swept start and stop frequencies for both tones.
                trace = new TraceSweepPIM(datensatz, Transform((loaded as SerialTraceSweepPIM).Order));
                var perSweep = trace as TraceSweepPIM;
                trace.MeasurementMode = MeasurementMode.GetMeasurementMode(Transform(loaded.MeasurementMode));
                perSweep.OrderImFrequency = (loaded as SerialTraceSweepPIM).OrderImFrequency;
                perSweep.FixedF1 = (loaded as SerialTraceSweepPIM).FixedF1;
                perSweep.FixedF2 = (loaded as SerialTraceSweepPIM).FixedF2;
                perSweep.F1Start = (loaded as SerialTraceSweepPIM).F1Start;
                perSweep.F1Stop = (loaded as SerialTraceSweepPIM).F1Stop;
                perSweep.F2Start = (loaded as SerialTraceSweepPIM).F2Start;
                perSweep.F2Stop = (loaded as SerialTraceSweepPIM).F2Stop;
                perSweep.PowerOn = (loaded as SerialTraceSweepPIM).Poweron;
            }
            else if (loaded is SerialTraceOTDR)
            {
                // The OTDR branch assigns no measurement mode, so the trace keeps the mode that
                // the TraceOTDR constructor chose.
                trace = new TraceOTDR(datensatz);
                var otdr = trace as TraceOTDR;
                otdr.Brechungsindex = (loaded as SerialTraceOTDR).Brechungsindex;
                otdr.ZeitMittelung = (loaded as SerialTraceOTDR).ZeitMittelung;
                otdr.AnzeigenBisPosition = (loaded as SerialTraceOTDR).AnzeigenBisPosition;
                otdr.Bsc = (loaded as SerialTraceOTDR).Bsc;
                foreach (var sbi in (loaded as SerialTraceOTDR).Bilder)
                {
                    // Each stored picture is rebuilt as a new ImageInfo from its image data and
                    // file name. The remark is set afterwards through the initializer, not through
                    // the constructor.
                    var image = new ImageInfo(sbi.Image, sbi.FileName) { Bemerkung = sbi.Bemerkung };
                    otdr.Bilder.Add(image);
                }
            }
            else
            {
                // Fallback for every serial trace type not tested above. The result has only the
                // shared fields below and the measurement mode.
                trace = new Trace(datensatz);
                trace.MeasurementMode = MeasurementMode.GetMeasurementMode(Transform(loaded.MeasurementMode));
            }
            // Gemeinsam
            trace.Name = loaded.Name;
            // The shared fields are copied after the type-specific branch, so they overwrite
            // anything a constructor or branch set for the same properties.
            trace.Gerät = loaded.Gerät;
            trace.SoftwareVersion = loaded.SoftwareVersion;
            trace.SerialNumber = loaded.SerialNumber;
            trace.Zeit = loaded.Zeit;
            trace.Start = loaded.Start;
            trace.End = loaded.End;


            // Neue Felder
            trace.StartFrequency = loaded.StartFrequency;
            trace.StopFrequency = loaded.StopFrequency;
            trace.MinimumStepSize = loaded.MinimumStepSize;
            trace.ScaleTop = loaded.ScaleTop;
            trace.ScaleBottom = loaded.ScaleBottom;
            trace.RelativePropagationVelocy = loaded.RelativePropagationVelocy;
            trace.CableLoss = loaded.CableLoss;
            trace.Cal = loaded.Cal;
            trace.CWmode = loaded.CWmode;
            trace.BiasTee = loaded.BiasTee;
            trace.OutputPower = loaded.OutputPower;
            trace.UnitMetric = loaded.UnitMetric;
            // The cutoff is transferred only when it is present and marked as used. A stored
            // cutoff with IsUsed false and a Value of 5 is ignored completely, and the trace keeps
            // its own CutOff state.
            if (loaded.CutOff != null && loaded.CutOff.IsUsed)
            {
                trace.CutOff.IsUsed = true;
                trace.CutOff.Value = loaded.CutOff.Value;
            }
            trace.Color = loaded.Color;
            trace.Bemerkung = loaded.Bemerkung;
            trace.Operator = loaded.Operator;
            // The windowing mode goes through the enum translation, so an unlisted stored value
            // throws and aborts loading the whole document.
            trace.DTFWindowingMode = Transform(loaded.DTFWindowingMode);
            trace.IsVorlage = loaded.IsVorlage;
            trace.Impedance = loaded.Impedance;
            trace.BiasTeeVoltage = loaded.BiasTeeVoltage;
            trace.BiasTeeCurrent = loaded.BiasTeeCurrent;
            trace.CableType = loaded.CableType;
            trace.AusgelesenVon = loaded.AusgelesenVon;

            // The gamma and phase points are appended in file order. Their order is the order the
            // trace will hold them in.
            foreach (var gammaPt in loaded.GammaPoints) trace.GammaPoints.Add(gammaPt);
            foreach (var phasePt in loaded.PhasePoints) trace.PhasePoints.Add(phasePt);
            foreach (var lim in loaded.Limits)
            {
                // Each limit is created with this trace as its owner. The Limit overload only
                // builds it, and it is added to trace.Limits here.
                trace.Limits.Add(Transform(lim, trace));
            }

            // Maps each serial marker to the marker rebuilt from it, so that references can be
            // resolved after all markers exist. Dictionary.Add throws ArgumentException if the
            // loaded list yields the same key twice.
            var dicMarker = new System.Collections.Generic.Dictionary<SerialMarker, Marker>();
            foreach (var marker in loaded.Markers)
            {
                // Markers are appended in file order. ReferenceMarker is not set yet at this
                // point, because the marker it points to may come later in the list.
                var m = Transform(marker, trace);
                dicMarker.Add(marker, m);
                trace.Markers.Add(m);
            }

            // Second pass: by now every marker of this trace exists. A reference from marker A at
            // index 0 to marker B at index 2 can only be resolved here, not during the first loop.
            foreach (var markerEntry in dicMarker)
            {
                if (markerEntry.Key.ReferenceMarker != null)
                {
                    Marker mRef;
                    // A reference to a serial marker that is not in this trace's marker list finds
                    // no entry. The rebuilt marker is then left without a reference marker, and no
                    // error is raised.
                    if (dicMarker.TryGetValue(markerEntry.Key.ReferenceMarker, out mRef))
                    {
                        markerEntry.Value.ReferenceMarker = mRef;
                    }
                }
            }
            // Trace metadata is copied last, after all children. As at the other levels, a null
            // collection means there is nothing to copy.
            if (loaded.MetaData != null)
            {
                foreach (var r in loaded.MetaData)
                {
                    trace.MetaData.Set(r.Key, r.Value);
                }
            }
            // The trace is returned unattached. The Datensatz overload adds it to its owner's
            // Traces collection.
            return trace;
        }

        /// <summary>
        /// Builds a marker for the given trace, choosing the subclass by the runtime type of the
        /// serial marker. For the OTDR marker kinds the trace is passed as TraceOTDR, so when it is
        /// another Trace kind those constructors receive null. The marker is returned, not added;
        /// the caller adds it to trace.Markers.
        /// </summary>
        public Marker Transform(SerialMarker loaded, Trace trace)
        {
            Marker marker;
            if (loaded is SerialMarkerOTDRDelta)
            {
                // The delta method is translated through its own enum overload, which throws for
                // anything other than Methode1 or Methode2.
                var markerOtdrDelta = new MarkerOTDRDelta(loaded.Name, trace as TraceOTDR, loaded.Position)
                {
                    DeltaPos = (loaded as SerialMarkerOTDRDelta).DeltaPos,
                    Messmethode = Transform((loaded as SerialMarkerOTDRDelta).Messmethode),
                    IsReflectiv = (loaded as SerialMarkerOTDRDelta).IsReflectiv,
                };
                marker = markerOtdrDelta as Marker;
            }
            else if (loaded is SerialMarkerOTDRNonReflectionFix)
            {
                // The loss and marker type are constructor arguments here, not settable
                // properties. They come straight from the serial marker.
                var nonReflectionFixMarker = new MarkerOTDRNonReflectionFix(
                    loaded.Name,
                    trace as TraceOTDR,
                    loaded.Position,
                    (loaded as SerialMarkerOTDRNonReflectionFix).Verlust,
                    (loaded as SerialMarkerOTDRNonReflectionFix).Markertyp);

                marker = nonReflectionFixMarker as Marker;
            }
            else if (loaded is SerialMarkerOTDRNonReflectionVariabel)
            {
                // For this kind only name, trace and position go to the constructor. The four
                // incoming and outgoing delta bounds are set afterwards through the initializer.
                var nonReflectionVariableMarker = new MarkerOTDRNonReflectionVariabel(
                    loaded.Name,
                    trace as TraceOTDR,
                    loaded.Position)
                {
                    DeltaPosAnkommendStart = (loaded as SerialMarkerOTDRNonReflectionVariabel).DeltaPosAnkommendStart,
                    DeltaPosAnkommendStop = (loaded as SerialMarkerOTDRNonReflectionVariabel).DeltaPosAnkommendStop,
                    DeltaPosAbgehendStart = (loaded as SerialMarkerOTDRNonReflectionVariabel).DeltaPosAbgehendStart,
                    DeltaPosAbgehendStop = (loaded as SerialMarkerOTDRNonReflectionVariabel).DeltaPosAbgehendStop,
                };

                marker = nonReflectionVariableMarker as Marker;
            }
            else if (loaded is SerialMarkerOTDRReflection)
            {
                // The reflection marker takes loss, reflection and marker type as constructor
                // arguments, in the same way as the fixed non-reflection marker.
                var reflectionMarker = new MarkerOTDRReflection(
                    loaded.Name,
                    trace as TraceOTDR,
                    loaded.Position,
                    (loaded as SerialMarkerOTDRReflection).Verlust,
                    (loaded as SerialMarkerOTDRReflection).Reflection,
                    (loaded as SerialMarkerOTDRReflection).Markertyp);

                marker = reflectionMarker as Marker;
            }
            else
            {
                // Fallback for every other serial marker type. It yields a plain Marker with only
                // the common properties.
                marker = new Marker(loaded.Name, trace, loaded.Position);
            }
            // The common properties are applied to every kind after the subclass is built. The
            // reference marker is not set here; the Trace overload resolves it in its second pass.
            marker.IsOn = loaded.IsOn;
            marker.Farbe = loaded.Farbe;
            marker.ZeigeWert = TransformZeigeWert(loaded);
            return marker;
        }

        /// <summary>
        /// Translates which value the marker displays. The names differ between the two enums:
        /// Erster maps to Referenz and Zweiter maps to Marker, while the other members map by the
        /// same name. A value without a case throws.
        /// </summary>
        public WertReferenzMarker TransformZeigeWert(SerialMarker loaded)
        {
            switch (loaded.ZeigeWert)
            {
                case SerialWertReferenzMarker.Delta:
                    return WertReferenzMarker.Delta;
                case SerialWertReferenzMarker.Erster:
                    return WertReferenzMarker.Referenz;
                case SerialWertReferenzMarker.Zweiter:
                    return WertReferenzMarker.Marker;
                case SerialWertReferenzMarker.Durchschnitt:
                    return WertReferenzMarker.Durchschnitt;
                case SerialWertReferenzMarker.DeltaDomain:
                    return WertReferenzMarker.DeltaDomain;
                default:
                    throw new Exception("unbekannter WertReferenzMarker");
            }
        }

        /// <summary>
        /// Only two delta methods exist in the serial form. Any other numeric value cast into the
        /// enum reaches the default case and throws.
        /// </summary>
        public MarkerOTDRDelta.DeltaMethod Transform(SerialMarkerOTDRDelta.SerialDeltaMethod serialDeltaMethod)
        {
            switch (serialDeltaMethod)
            {
                case SerialMarkerOTDRDelta.SerialDeltaMethod.Methode1:
                    return MarkerOTDRDelta.DeltaMethod.Methode1;
                case SerialMarkerOTDRDelta.SerialDeltaMethod.Methode2:
                    return MarkerOTDRDelta.DeltaMethod.Methode2;
                default:
                    throw new Exception("unbekannte MarkerOTDRDelta.DeltaMethod");
            }
        }

        /// <summary>
        /// Creates a limit owned by the given trace and copies its bounds, heights and flags one to
        /// one. The caller adds it to trace.Limits.
        /// </summary>
        public Limit Transform(SerialLimit loaded, Trace trace)
        {
            Limit lim = new Limit(loaded.Name, trace);

            lim.Start = loaded.Start;
            lim.UseStart = loaded.UseStart;
            lim.End = loaded.End;
            lim.UseEnd = loaded.UseEnd;
            lim.StartHeight = loaded.StartHeight;
            lim.EndHeight = loaded.EndHeight;
            lim.IsOn = loaded.IsOn;
            lim.IsUpperLimit = loaded.IsUpperLimit;
            lim.NiemalsRot = loaded.NiemalsRot;
            return lim;
        }

        /// <summary>
        /// Maps each serial measurement mode to the model enum. Most members map by the same name.
        /// SerialPIMDistancetoPIM maps to PIMDistancetoPIM. A value outside these cases throws a
        /// plain Exception, and the load fails.
        /// </summary>
        public MeasurementModes Transform(SerialMeasurementModes loaded)
        {
            switch (loaded)
            {
                case SerialMeasurementModes.Channel:
                    return MeasurementModes.Channel;
                case SerialMeasurementModes.Crossover:
                    return MeasurementModes.Crossover;
                case SerialMeasurementModes.CrossoverSweepPim:
                    return MeasurementModes.CrossoverSweepPim;
                case SerialMeasurementModes.DTF:
                    return MeasurementModes.DTF;
                case SerialMeasurementModes.ESD:
                    return MeasurementModes.ESD;
                case SerialMeasurementModes.OTDR:
                    return MeasurementModes.OTDR;
                case SerialMeasurementModes.PhasedDTF:
                    return MeasurementModes.PhasedDTF;
                case SerialMeasurementModes.PIM:
                    return MeasurementModes.PIM;
                case SerialMeasurementModes.PIM3f:// war im S800-1 TX_PIM3
                    return MeasurementModes.PIM3f;
                case SerialMeasurementModes.PIM3fSweepPim:// war im S800-1 TX_PIM3sweepPim
                    return MeasurementModes.PIM3fSweepPim;
                case SerialMeasurementModes.Poi:
                    return MeasurementModes.Poi;
                case SerialMeasurementModes.PerDistance:
                    return MeasurementModes.PerDistance;
                case SerialMeasurementModes.RL:
                    return MeasurementModes.RL;
                case SerialMeasurementModes.Snr:
                    return MeasurementModes.Snr;
                case SerialMeasurementModes.Spectrum:
                    return MeasurementModes.Spectrum;
                case SerialMeasurementModes.SweepPim:// war im S800-1 TX_SWEEP
                    return MeasurementModes.SweepPim;
                case SerialMeasurementModes.SwitchedPhasedRL:
                    return MeasurementModes.SwitchedPhasedRL;
                case SerialMeasurementModes.TDR:
                    return MeasurementModes.TDR;
                case SerialMeasurementModes.TDT:
                    return MeasurementModes.TDT;
                case SerialMeasurementModes.PhasedRL:
                    return MeasurementModes.PhasedRL;
                case SerialMeasurementModes.VSWR:
                    return MeasurementModes.VSWR;
                case SerialMeasurementModes.CableLoss:
                    return MeasurementModes.CableLoss;
                case SerialMeasurementModes.SerialPIMDistancetoPIM:
                    return MeasurementModes.PIMDistancetoPIM;
                case SerialMeasurementModes.Transmission:
                    return MeasurementModes.Transmission;
                case SerialMeasurementModes.SwrDistance:
                    return MeasurementModes.SwrDistance;
                case SerialMeasurementModes.InsertionLoss:
                    return MeasurementModes.InsertionLoss;
                case SerialMeasurementModes.InsertionGain:
                    return MeasurementModes.InsertionGain;
                case SerialMeasurementModes.PowerMonitor:
                    return MeasurementModes.PowerMonitor;
                case SerialMeasurementModes.RFSource:
                    return MeasurementModes.RFSource;
                case SerialMeasurementModes.MrhoDistance:
                    return MeasurementModes.MrhoDistance;
                case SerialMeasurementModes.DBvSpektrumanalyse:
                    return MeasurementModes.DBvSpektrumanalyse;
                case SerialMeasurementModes.RlDistanceTime:
                    return MeasurementModes.RlDistanceTime;
                case SerialMeasurementModes.dBmPIMFrequency:
                    return MeasurementModes.dBmPIMFrequency;
                case SerialMeasurementModes.SweepPIMdBm:
                    return MeasurementModes.SweepPIMdBm;
                case SerialMeasurementModes.NoiseFloorSpektrumView:
                    return MeasurementModes.NoiseFloorSpektrumView;
                case SerialMeasurementModes.PIM_IM_VS_TIME:
                    return MeasurementModes.PIM_IM_VS_TIME;
                case SerialMeasurementModes.Analyzer:
                    return MeasurementModes.Analyzer;
                case SerialMeasurementModes.ScalarLoss:
                    return MeasurementModes.ScalarLoss;
                case SerialMeasurementModes.CableTest:
                    return MeasurementModes.CableTest;
                case SerialMeasurementModes.KTest:
                    return MeasurementModes.KTest;
                case SerialMeasurementModes.VectorNetworKAnalyser:
                    return MeasurementModes.VectorNetworKAnalyser;
                case SerialMeasurementModes.S11OpenShortLoad:
                    return MeasurementModes.S11OpenShortLoad;
                case SerialMeasurementModes.S11OpenShort:
                    return MeasurementModes.S11OpenShort;
                case SerialMeasurementModes.S11ShortLoad:
                    return MeasurementModes.S11ShortLoad;
                case SerialMeasurementModes.OpenShort:
                    return MeasurementModes.OpenShort;
                case SerialMeasurementModes.OpenShortLoad:
                    return MeasurementModes.OpenShortLoad;
                case SerialMeasurementModes.S21Duration:
                    return MeasurementModes.S21Duration;
                case SerialMeasurementModes.DistanceInsertionsLoss:
                    return MeasurementModes.DistanceInsertionsLoss;
                case SerialMeasurementModes.Distance:
                    return MeasurementModes.Distance;
                default:
                    throw new Exception("unbekannter MeasurementMode");
            }
        }

        /// <summary>
        /// Maps the windowing enum by name, except that SerialNormal becomes Normal and
        /// SerialMinimal becomes Minimal. A value without a case throws.
        /// </summary>
        public DTFWindowingModes Transform(SerialDTFWindowingModes serialDTFWindowingModes)
        {
            switch (serialDTFWindowingModes)
            {
                case SerialDTFWindowingModes.Chebychev40dB:
                    return DTFWindowingModes.Chebychev40dB;
                case SerialDTFWindowingModes.Hamming:
                    return DTFWindowingModes.Hamming;
                case SerialDTFWindowingModes.Hanning:
                    return DTFWindowingModes.Hanning;
                case SerialDTFWindowingModes.PreDriven:
                    return DTFWindowingModes.PreDriven;
                case SerialDTFWindowingModes.Rectangle:
                    return DTFWindowingModes.Rectangle;
                case SerialDTFWindowingModes.Taylor:
                    return DTFWindowingModes.Taylor;
                case SerialDTFWindowingModes.WinFour:
                    return DTFWindowingModes.WinFour;
                case SerialDTFWindowingModes.SerialNormal:
                    return DTFWindowingModes.Normal;
                case SerialDTFWindowingModes.SerialMinimal:
                    return DTFWindowingModes.Minimal;
                case SerialDTFWindowingModes.LowSideLobe:
                    return DTFWindowingModes.LowSideLobe;
                case SerialDTFWindowingModes.None:
                    return DTFWindowingModes.None;
                case SerialDTFWindowingModes.Trapezoid:
                    return DTFWindowingModes.Trapezoid;
                case SerialDTFWindowingModes.NoMinimalSidelobe:
                    return DTFWindowingModes.NoMinimalSidelobe;
                case SerialDTFWindowingModes.Maximum:
                    return DTFWindowingModes.Maximum;
                case SerialDTFWindowingModes.Unspecified:
                    return DTFWindowingModes.Unspecified;
                case SerialDTFWindowingModes.Kaiser:
                    return DTFWindowingModes.Kaiser;
                case SerialDTFWindowingModes.Dirac:
                    return DTFWindowingModes.Dirac;
                default:
                    throw new Exception("unbekannter SerialDTFWindowingModes");
            }
        }

        /// <summary>
        /// Only the 3rd, 5th and 7th orders are accepted. Both PIM trace constructors receive the
        /// result, so an unmapped order stops that trace from being built.
        /// </summary>
        public PIMFrequencyOrder Transform(SerialPIMFrequencyOrder serialPIMFrequencyOrder)
        {
            switch (serialPIMFrequencyOrder)
            {
                case SerialPIMFrequencyOrder._3rd:
                    return PIMFrequencyOrder._3rd;
                case SerialPIMFrequencyOrder._5th:
                    return PIMFrequencyOrder._5th;
                case SerialPIMFrequencyOrder._7th:
                    return PIMFrequencyOrder._7th;
                default:
                    throw new Exception("unbekannte PIMFrequencyOrder");
            }
        }

    }
}
