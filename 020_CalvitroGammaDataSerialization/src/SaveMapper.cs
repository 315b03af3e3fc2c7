/*
 * Copies an in-memory document tree into a parallel tree of Serialization.Data objects: a Dokument
 * becomes a SerialDokument, each Datensatz a SerialDatensatz, and each Trace a SerialTrace subtype
 * with its limits and markers. Each object overload of Transform builds a new target and fills it
 * field by field, calling the overload for each child, so conversion runs top-down from one call
 * on the Dokument. The enum overloads map values case by case and throw on any value they do not
 * list, which aborts the whole conversion before a result is returned. The class holds no fields,
 * so one instance can serve any number of calls.
 */
using System;
using System.Collections.Generic;

namespace Calvitro.Gamma.DataSerialization
{
    /// <summary>
    /// Stateless mapper; which Transform overload runs is chosen by the static type of the
    /// argument, and only the Trace and Marker overloads then branch on the runtime type.
    /// </summary>
    public class SaveMapper
    {
        /// <summary>
        /// Entry point for a whole document: a null input gives null, otherwise a new
        /// SerialDokument whose data sets and metadata entries are filled in source order. The
        /// result exists only once every nested conversion has finished, so an exception further
        /// down leaves the caller with nothing.
        /// </summary>
        public Serialization.Data.SerialDokument Transform(Dokument loaded)
        {
            if (loaded == null) return null;
            Serialization.Data.SerialDokument dokument = new Serialization.Data.SerialDokument();

            dokument.Name = loaded.Name;
            // Each data set goes through the Datensatz overload, which recurses into its traces,
            // so this loop drives the conversion of the whole tree.
            foreach (var item in loaded.Datensätze)
            {
                dokument.Datensätze.Add(Transform(item));
            }
            // Metadata key and value pairs are copied one by one into the target's own MetaData
            // collection, so the result is filled from the source entries rather than sharing the
            // source collection.
            foreach (var item in loaded.MetaData)
            {
                dokument.MetaData.Add(item.Key, item.Value);
            }
            return dokument;
        }

        /// <summary>
        /// Mirrors one data set: name, the ZeigeMesswerte flag, its traces and its metadata. A null
        /// input gives null, and the Dokument overload then adds that null to its list.
        /// </summary>
        public Serialization.Data.SerialDatensatz Transform(Datensatz loaded)
        {
            if (loaded == null) return null;
            Serialization.Data.SerialDatensatz sDatensatz = new Serialization.Data.SerialDatensatz();

            sDatensatz.Name = loaded.Name;
            sDatensatz.ZeigeMesswerte = loaded.ZeigeMesswerte;
            // The Trace overload picks the concrete serial type for each trace, so a mixed list
            // keeps each subtype's extra fields.
            foreach (var item in loaded.Traces)
            {
                sDatensatz.Traces.Add(Transform(item));
            }
            foreach (var item in loaded.MetaData)
            {
                sDatensatz.MetaData.Add(item.Key, item.Value);
            }
            return sDatensatz;
        }

        /// <summary>
        /// Converts one trace in three stages: the switch creates the serial subtype that matches
        /// the runtime type and copies that subtype's own fields, the shared base fields are then
        /// copied onto whichever object was created, and finally limits, markers and metadata are
        /// added. A null input gives null.
        /// </summary>
        public Serialization.Data.SerialTrace Transform(Trace loaded)
        {
            if (loaded == null) return null;

            // Every switch branch assigns this variable, so it is never null by the time the
            // shared fields are copied after the switch.
            Serialization.Data.SerialTrace serialTrace = null;
            // Type patterns are tested from top to bottom and the first match wins, so if one of
            // these trace types derives from another, the derived case must come first or it is
            // caught by its base case.
            switch (loaded)
            {
                // Spectrum-analyzer trace: the mode and every analyzer setting are copied one to
                // one, with no unit conversion or range checks.
                case TraceAnlyzer traceAnlyzer:
                    Serialization.Data.SerialTraceAnlyzer serialTraceAnlyzer = new Serialization.Data.SerialTraceAnlyzer();
                    serialTrace = serialTraceAnlyzer;
                    // MeasurementMode.Mode goes through the enum overload, which throws for any
                    // mode it has no case for, so a trace with such a mode stops the whole
                    // document from converting.
                    serialTrace.MeasurementMode = Transform(loaded.MeasurementMode.Mode);
                    serialTraceAnlyzer.Center = traceAnlyzer.Center;
                    serialTraceAnlyzer.FrequencySpan = traceAnlyzer.FrequencySpan;
                    serialTraceAnlyzer.RefLevel = traceAnlyzer.RefLevel;
                    serialTraceAnlyzer.ScalePerDiv = traceAnlyzer.ScalePerDiv;
                    serialTraceAnlyzer.RBW_Setting = traceAnlyzer.RBW_Setting;
                    serialTraceAnlyzer.VBW_Setting = traceAnlyzer.VBW_Setting;
                    serialTraceAnlyzer.Attenuation = traceAnlyzer.Attenuation;
                    serialTraceAnlyzer.PreAmpMode = traceAnlyzer.PreAmpMode;
                    serialTraceAnlyzer.PreAmpStatus = traceAnlyzer.PreAmpStatus;
                    serialTraceAnlyzer.Dynamic_Attenuation = traceAnlyzer.Dynamic_Attenuation;
                    serialTraceAnlyzer.Normalization = traceAnlyzer.Normalization;
                    serialTraceAnlyzer.ReferenceLevelOffset = traceAnlyzer.ReferenceLevelOffset;
                    serialTraceAnlyzer.IsMinHold = traceAnlyzer.IsMinHold;
                    serialTraceAnlyzer.IsMaxHold = traceAnlyzer.IsMaxHold;
                    serialTraceAnlyzer.FrequencyScaleFactor = traceAnlyzer.FrequencyScaleFactor;
                    serialTraceAnlyzer.FrequencyRangeMin = traceAnlyzer.FrequencyRangeMin;
                    serialTraceAnlyzer.FrequencyRangeMax = traceAnlyzer.FrequencyRangeMax;
                    serialTraceAnlyzer.MinSweepTime = traceAnlyzer.MinSweepTime;
                    serialTraceAnlyzer.DetectionAlg = traceAnlyzer.DetectionAlg;
                    serialTraceAnlyzer.TrackingGenerator = traceAnlyzer.TrackingGenerator;
                    serialTraceAnlyzer.TrackingGeneratorIsSet = traceAnlyzer.TrackingGeneratorIsSet;
                    serialTraceAnlyzer.TraceMode = traceAnlyzer.TraceMode;
                    break;

                // Distance-to-PIM trace: the two frequencies, the power setting (source PowerOn,
                // target Poweron) and the list of fixed marker positions are copied.
                case TraceDistanceToPIM traceDistanceToPIM:
                    Serialization.Data.SerialTraceDistanceToPIM serialTraceDistanceToPIM = new Serialization.Data.SerialTraceDistanceToPIM();
                    serialTrace = serialTraceDistanceToPIM;
                    serialTrace.MeasurementMode = Transform(loaded.MeasurementMode.Mode);
                    serialTraceDistanceToPIM.Frequency1 = traceDistanceToPIM.Frequency1;

                    serialTraceDistanceToPIM.Frequency2 = traceDistanceToPIM.Frequency2;

                    serialTraceDistanceToPIM.Poweron = traceDistanceToPIM.PowerOn;

                    // Positions are added one at a time into the target's own list, so later
                    // changes to the source list do not show up in the serial trace.
                    foreach (var item in traceDistanceToPIM.FixMarkerPositions)
                    {
                        serialTraceDistanceToPIM.FixMarkerPositions.Add(item);
                    }
                    break;

                // PIM frequency trace: the intermodulation order goes through the
                // PIMFrequencyOrder overload and throws on an order other than third, fifth or
                // seventh.
                case TracePIMFrequency tracePIMFrequency:
                    Serialization.Data.SerialTracePIMFrequency serialTracePIMFrequency = new Serialization.Data.SerialTracePIMFrequency();
                    serialTrace = serialTracePIMFrequency;
                    serialTracePIMFrequency.Order = Transform(tracePIMFrequency.Order);
                    serialTrace.MeasurementMode = Transform(loaded.MeasurementMode.Mode);
                    serialTracePIMFrequency.OrderImFrequency = tracePIMFrequency.OrderImFrequency;
                    serialTracePIMFrequency.Frequency1 = tracePIMFrequency.Frequency1;
                    serialTracePIMFrequency.Frequency2 = tracePIMFrequency.Frequency2;
                    serialTracePIMFrequency.Poweron = tracePIMFrequency.PowerOn;
                    break;

                // Swept-PIM trace: same order and mode handling as the PIM frequency case, plus
                // the fixed frequencies and the start and stop values for both sweeps.
                case TraceSweepPIM traceSweepPIM:
                    Serialization.Data.SerialTraceSweepPIM serialTraceSweepPIM = new Serialization.Data.SerialTraceSweepPIM();
                    serialTrace = serialTraceSweepPIM;
                    serialTraceSweepPIM.Order = Transform(traceSweepPIM.Order);
                    serialTrace.MeasurementMode = Transform(loaded.MeasurementMode.Mode);
                    serialTraceSweepPIM.OrderImFrequency = traceSweepPIM.OrderImFrequency;
                    serialTraceSweepPIM.FixedF1 = traceSweepPIM.FixedF1;
                    serialTraceSweepPIM.FixedF2 = traceSweepPIM.FixedF2;
                    serialTraceSweepPIM.F1Start = traceSweepPIM.F1Start;
                    serialTraceSweepPIM.F1Stop = traceSweepPIM.F1Stop;
                    serialTraceSweepPIM.F2Start = traceSweepPIM.F2Start;
                    serialTraceSweepPIM.F2Stop = traceSweepPIM.F2Stop;
                    serialTraceSweepPIM.Poweron = traceSweepPIM.PowerOn;

                    break;

                // OTDR trace: the optical settings are copied and every attached image is rebuilt
                // as a new SerialImageInfo holding the same image, remark and file name.
                case TraceOTDR traceOTDR:
                    Serialization.Data.SerialTraceOTDR serialTraceOTDR = new Serialization.Data.SerialTraceOTDR();
                    serialTrace = serialTraceOTDR;
                    serialTraceOTDR.Brechungsindex = traceOTDR.Brechungsindex;
                    serialTraceOTDR.ZeitMittelung = traceOTDR.ZeitMittelung;
                    serialTraceOTDR.AnzeigenBisPosition = traceOTDR.AnzeigenBisPosition;
                    serialTraceOTDR.Bsc = traceOTDR.Bsc;
                    // One SerialImageInfo is created per source entry, so the serial list has the
                    // same count and order as Bilder.
                    foreach (var item in traceOTDR.Bilder)
                    {
                        serialTraceOTDR.Bilder.Add(new Serialization.Data.SerialImageInfo
                        {
                            Image = item.Image,
                            Bemerkung = item.Bemerkung,
                            FileName = item.FileName,
                        }); ;
                    }
                    break;

                // Any trace whose runtime type matches none of the cases above, including a plain
                // Trace, becomes a base SerialTrace with only the mode and the shared fields
                // below.
                default:
                    serialTrace = new Serialization.Data.SerialTrace();
                    serialTrace.MeasurementMode = Transform(loaded.MeasurementMode.Mode);
                    break;
            }
            // Shared fields common to every trace type; they are copied after the switch so that
            // each subtype branch only has to deal with its own extras.
            serialTrace.Name = loaded.Name;
            serialTrace.Gerät = loaded.Gerät;
            serialTrace.SoftwareVersion = loaded.SoftwareVersion;
            serialTrace.SerialNumber = loaded.SerialNumber;
            serialTrace.Zeit = loaded.Zeit;
            serialTrace.Start = loaded.Start;
            serialTrace.End = loaded.End;
            serialTrace.StartFrequency = loaded.StartFrequency;
            serialTrace.StopFrequency = loaded.StopFrequency;
            serialTrace.MinimumStepSize = loaded.MinimumStepSize;
            serialTrace.ScaleTop = loaded.ScaleTop;
            serialTrace.ScaleBottom = loaded.ScaleBottom;
            serialTrace.RelativePropagationVelocy = loaded.RelativePropagationVelocy;
            serialTrace.CableLoss = loaded.CableLoss;
            serialTrace.Cal = loaded.Cal;
            serialTrace.CWmode = loaded.CWmode;
            serialTrace.BiasTee = loaded.BiasTee;
            serialTrace.OutputPower = loaded.OutputPower;
            serialTrace.UnitMetric = loaded.UnitMetric;
            // The cut-off is copied only when it exists and is in use; otherwise
            // serialTrace.CutOff is left as it is, and an unused cut-off's Value is not carried
            // over.
            if (loaded.CutOff != null && loaded.CutOff.IsUsed)
            {
                serialTrace.CutOff.IsUsed = true;
                serialTrace.CutOff.Value = loaded.CutOff.Value;
            }
            serialTrace.Color = loaded.Color;
            serialTrace.Bemerkung = loaded.Bemerkung;
            serialTrace.Operator = loaded.Operator;
            // The windowing mode goes through its own enum overload, which throws on any mode it
            // does not list.
            serialTrace.DTFWindowingMode = Transform(loaded.DTFWindowingMode);
            serialTrace.IsVorlage = loaded.IsVorlage;
            serialTrace.Impedance = loaded.Impedance;
            serialTrace.BiasTeeVoltage = loaded.BiasTeeVoltage;
            serialTrace.BiasTeeCurrent = loaded.BiasTeeCurrent;
            serialTrace.CableType = loaded.CableType;
            serialTrace.AusgelesenVon = loaded.AusgelesenVon;
            // Gamma and phase points are added element by element without conversion, keeping
            // their order in the serial lists.
            foreach (var item in loaded.GammaPoints)
                serialTrace.GammaPoints.Add(item);
            foreach (var item in loaded.PhasePoints)
                serialTrace.PhasePoints.Add(item);
            // Each limit goes through the Limit overload, which has no null guard.
            foreach (var item in loaded.Limits)
            {
                serialTrace.Limits.Add(Transform(item));
            }
            // Maps each source marker to its new serial marker so that reference links can be
            // rebuilt after every marker exists. Keys use the markers' own equality, so the same
            // marker listed twice makes Dictionary.Add throw ArgumentException, and a null entry
            // throws ArgumentNullException because dictionary keys cannot be null.
            Dictionary<Marker, Serialization.Data.SerialMarker> tmp = new Dictionary<Marker, Serialization.Data.SerialMarker>();
            foreach (var item in loaded.Markers)
            {
                // The Marker overload does not copy ReferenceMarker, because the serial marker
                // being referenced may not exist yet at this point.
                var S_Marker = Transform(item);
                tmp.Add(item, S_Marker);
                serialTrace.Markers.Add(S_Marker);
            }
            // Second pass: only now is every serial marker created, so a marker can point to one
            // that appears later in the list. For example, with Markers [A, B] and
            // B.ReferenceMarker = A, the first pass makes sA and sB, and this pass sets
            // sB.ReferenceMarker = sA.
            foreach (var item in tmp)
            {
                if (item.Key.ReferenceMarker != null)
                {
                    // A reference to a marker that is not in this trace's Markers has no entry in
                    // tmp, so the serial marker is left without a reference instead of pointing
                    // into the source tree.
                    if (tmp.TryGetValue(item.Key.ReferenceMarker, out var Ref))
                    {
                        item.Value.ReferenceMarker = Ref;
                    }
                }
            }
            // Metadata is copied last; it does not depend on the other fields, so its place in the
            // order does not matter.
            foreach (var item in loaded.MetaData)
            {
                serialTrace.MetaData.Add(item.Key, item.Value);
            }
            return serialTrace;
        }

        /// <summary>
        /// Builds one serial marker: the switch picks the OTDR-specific subtype and copies its
        /// extra fields. A null input gives null, and ReferenceMarker is left for the Trace
        /// overload to wire up.
        /// </summary>
        public Serialization.Data.SerialMarker Transform(Marker loaded)
        {
            if (loaded == null) return null;
            Serialization.Data.SerialMarker sMarker;
            // As with traces, the first matching marker type wins. IsOn, Farbe, ZeigeWert, Name and
            // Position are set after the switch for every marker type.
            switch (loaded)
            {
                // Delta marker: the delta position, the reflective flag and the measuring method,
                // which goes through the DeltaMethod overload and throws on a method other than
                // Tangent or ZeroDB.
                case MarkerOTDRDelta marker1:

                    Serialization.Data.SerialMarkerOTDRDelta serialMarkerOTDRDelta = new Serialization.Data.SerialMarkerOTDRDelta();
                    sMarker = serialMarkerOTDRDelta;
                    serialMarkerOTDRDelta.DeltaPos = marker1.DeltaPos;
                    serialMarkerOTDRDelta.Messmethode = Transform(marker1.Messmethode);
                    serialMarkerOTDRDelta.IsReflectiv = marker1.IsReflectiv;
                    break;
                // The non-reflective fixed marker and the reflection marker both carry Verlust and
                // Markertyp, and the reflection marker also keeps its reflection value.
                case MarkerOTDRNonReflectionFix marker2:
                    Serialization.Data.SerialMarkerOTDRNonReflectionFix serialMarkerOTDRNonReflectionFix = new Serialization.Data.SerialMarkerOTDRNonReflectionFix();
                    serialMarkerOTDRNonReflectionFix.Verlust = marker2.Verlust;
                    serialMarkerOTDRNonReflectionFix.Markertyp = marker2.Markertyp;
                    sMarker = serialMarkerOTDRNonReflectionFix;
                    break;
                // The variable non-reflective marker keeps four delta positions, a start and stop
                // for the incoming side and for the outgoing side.
                case MarkerOTDRNonReflectionVariabel marker3:
                    Serialization.Data.SerialMarkerOTDRNonReflectionVariabel serialMarkerOTDRNonReflectionVariabel = new Serialization.Data.SerialMarkerOTDRNonReflectionVariabel();
                    sMarker = serialMarkerOTDRNonReflectionVariabel;
                    serialMarkerOTDRNonReflectionVariabel.DeltaPosAnkommendStart = marker3.DeltaPosAnkommendStart;
                    serialMarkerOTDRNonReflectionVariabel.DeltaPosAnkommendStop = marker3.DeltaPosAnkommendStop;
                    serialMarkerOTDRNonReflectionVariabel.DeltaPosAbgehendStart = marker3.DeltaPosAbgehendStart;
                    serialMarkerOTDRNonReflectionVariabel.DeltaPosAbgehendStop = marker3.DeltaPosAbgehendStop;
                    break;
                case MarkerOTDRReflection marker4:
                    Serialization.Data.SerialMarkerOTDRReflection serialMarkerOTDRReflection = new Serialization.Data.SerialMarkerOTDRReflection();
                    serialMarkerOTDRReflection.Verlust = marker4.Verlust;
                    serialMarkerOTDRReflection.Reflection = marker4.Reflection;
                    serialMarkerOTDRReflection.Markertyp = marker4.Markertyp;
                    sMarker = serialMarkerOTDRReflection;

                    break;
                default:
                    // Markers of any other type become a plain SerialMarker with only the common
                    // fields.
                    sMarker = new Serialization.Data.SerialMarker();
                    break;
            }

            sMarker.IsOn = loaded.IsOn;
            sMarker.Farbe = loaded.Farbe;
            // ZeigeWert needs its own mapping because the serial enum has differently named
            // members, so it cannot simply be assigned.
            sMarker.ZeigeWert = TransformZeigeWert(loaded.ZeigeWert);
            sMarker.Name = loaded.Name;


            sMarker.Position = loaded.Position;


            return sMarker;
        }

        /// <summary>
        /// Maps each WertReferenzMarker value to its serial counterpart by name, not by numeric
        /// value, so the two enums may order their members differently.
        /// </summary>
        public Serialization.Data.SerialWertReferenzMarker TransformZeigeWert(WertReferenzMarker zeigeWert)
        {
            switch (zeigeWert)
            {
                case WertReferenzMarker.Kein:
                    return Serialization.Data.SerialWertReferenzMarker.SerialKein;

                case WertReferenzMarker.LastUsed:
                    return Serialization.Data.SerialWertReferenzMarker.SerialLastUsed;

                case WertReferenzMarker.MarkerNummer:
                    return Serialization.Data.SerialWertReferenzMarker.SerialMarkerNummer;

                case WertReferenzMarker.Delta:
                    return Serialization.Data.SerialWertReferenzMarker.Delta;

                case WertReferenzMarker.Durchschnitt:
                    return Serialization.Data.SerialWertReferenzMarker.Durchschnitt;

                case WertReferenzMarker.DeltaDomain:
                    return Serialization.Data.SerialWertReferenzMarker.DeltaDomain;

                default:
                    // Values without a case, such as a new member or an integer cast into the
                    // enum, throw here and abort the conversion of the whole trace.
                    throw new Exception("unbekannter WertReferenzMarker");
            }
        }

        /// <summary>
        /// Maps the two OTDR delta methods; any other value throws.
        /// </summary>
        public Serialization.Data.SerialMarkerOTDRDelta.SerialDeltaMethod Transform(MarkerOTDRDelta.DeltaMethod serialDeltaMethod)
        {
            switch (serialDeltaMethod)
            {
                case MarkerOTDRDelta.DeltaMethod.Tangent:
                    return Serialization.Data.SerialMarkerOTDRDelta.SerialDeltaMethod.SerialTangent;

                case MarkerOTDRDelta.DeltaMethod.ZeroDB:
                    return Serialization.Data.SerialMarkerOTDRDelta.SerialDeltaMethod.SerialZeroDB;

                default:
                    throw new Exception("unbekannte MarkerOTDRDelta.DeltaMethod");
            }
        }

        /// <summary>
        /// Copies a limit's range, heights and flags one to one. Unlike the other object overloads
        /// there is no null guard, so a null entry in Limits throws NullReferenceException at
        /// loaded.Name.
        /// </summary>
        public Serialization.Data.SerialLimit Transform(Limit loaded)
        {
            // Start and End are copied together with their UseStart and UseEnd flags, so an unused
            // bound keeps its stored value.
            Serialization.Data.SerialLimit serialLimit = new Serialization.Data.SerialLimit();
            serialLimit.Name = loaded.Name;
            serialLimit.Start = loaded.Start;
            serialLimit.UseStart = loaded.UseStart;
            serialLimit.End = loaded.End;
            serialLimit.UseEnd = loaded.UseEnd;
            serialLimit.StartHeight = loaded.StartHeight;
            serialLimit.EndHeight = loaded.EndHeight;
            serialLimit.IsOn = loaded.IsOn;
            serialLimit.IsUpperLimit = loaded.IsUpperLimit;
            serialLimit.NiemalsRot = loaded.NiemalsRot;
            return serialLimit;
        }

        /// <summary>
        /// One case per measurement mode; target names sometimes carry a Serial prefix and
        /// sometimes not, so each pairing is written out by hand instead of converted by number.
        /// </summary>
        public Serialization.Data.SerialMeasurementModes Transform(MeasurementModes loaded)
        {
            switch (loaded)
            {
                case MeasurementModes.AnalyzerLogMag:
                    return Serialization.Data.SerialMeasurementModes.SerialAnalyzerLogMag;

                case MeasurementModes.AnalyzerSingleCarrier:
                    return Serialization.Data.SerialMeasurementModes.SerialAnalyzerSingleCarrier;

                case MeasurementModes.AnalyzerSpectrumm:
                    return Serialization.Data.SerialMeasurementModes.SerialAnalyzerSpectrumm;

                case MeasurementModes.Farbmarkierungen:
                    return Serialization.Data.SerialMeasurementModes.SerialFarbmarkierungen;

                case MeasurementModes.HandheldAnalyzingSpectrumAnalysis:
                    return Serialization.Data.SerialMeasurementModes.SerialHandheldAnalyzingSpectrumAnalysis;

                case MeasurementModes.HandheldAnalyzingLogMag:
                    return Serialization.Data.SerialMeasurementModes.SerialHandheldAnalyzingLogMag;

                case MeasurementModes.Luftogramm:
                    return Serialization.Data.SerialMeasurementModes.SerialLuftogramm;

                case MeasurementModes.HandheldAnalyzingSingleCarrier:
                    return Serialization.Data.SerialMeasurementModes.SerialHandheldAnalyzingSingleCarrier;

                case MeasurementModes.PhotoLightning:
                    return Serialization.Data.SerialMeasurementModes.SerialPhotoLightning;

                case MeasurementModes.OTDR:
                    return Serialization.Data.SerialMeasurementModes.SerialOTDR;

                case MeasurementModes.OTDRpro:
                    return Serialization.Data.SerialMeasurementModes.SerialOTDRpro;

                case MeasurementModes.PIMDistancetoPIM:
                    return Serialization.Data.SerialMeasurementModes.SerialPIMDistancetoPIM;

                case MeasurementModes.PIMfrequency:
                    return Serialization.Data.SerialMeasurementModes.SerialPIMfrequency;

                case MeasurementModes.PIMSweepPIM:
                    return Serialization.Data.SerialMeasurementModes.SerialPIMSweepPIM;

                case MeasurementModes.SmithChart:
                    return Serialization.Data.SerialMeasurementModes.SerialSmithChart;

                case MeasurementModes.TrackingLogMag:
                    return Serialization.Data.SerialMeasurementModes.SerialTrackingLogMag;

                case MeasurementModes.TrackingLogMagHandheld:
                    return Serialization.Data.SerialMeasurementModes.SerialTrackingLogMagHandheld;

                case MeasurementModes.TDR:
                    return Serialization.Data.SerialMeasurementModes.SerialTDR;

                case MeasurementModes.TDR_Handheld:
                    return Serialization.Data.SerialMeasurementModes.SerialTDR_Handheld;

                case MeasurementModes.Textmarkierungen:
                    return Serialization.Data.SerialMeasurementModes.SerialTextmarkierungen;

                case MeasurementModes.AnalyzerQuantumd:
                    return Serialization.Data.SerialMeasurementModes.SerialAnalyzerQuantumd;
                case MeasurementModes.AnalyzerRFExplorerd:
                    return Serialization.Data.SerialMeasurementModes.SerialAnalyzerRFExplorerd;
                case MeasurementModes.RL:
                    return Serialization.Data.SerialMeasurementModes.RL;
                case MeasurementModes.VSWR:
                    return Serialization.Data.SerialMeasurementModes.VSWR;
                case MeasurementModes.CableLoss:
                    return Serialization.Data.SerialMeasurementModes.CableLoss;
                case MeasurementModes.Transmission:
                    return Serialization.Data.SerialMeasurementModes.Transmission;
                case MeasurementModes.SwrDistance:
                    return Serialization.Data.SerialMeasurementModes.SwrDistance;
                case MeasurementModes.InsertionLoss:
                    return Serialization.Data.SerialMeasurementModes.InsertionLoss;
                case MeasurementModes.InsertionGain:
                    return Serialization.Data.SerialMeasurementModes.InsertionGain;
                case MeasurementModes.PowerMonitor:
                    return Serialization.Data.SerialMeasurementModes.PowerMonitor;
                case MeasurementModes.RFSource:
                    return Serialization.Data.SerialMeasurementModes.RFSource;
                case MeasurementModes.MrhoDistance:
                    return Serialization.Data.SerialMeasurementModes.MrhoDistance;
                case MeasurementModes.DBvSpektrumanalyse:
                    return Serialization.Data.SerialMeasurementModes.DBvSpektrumanalyse;
                case MeasurementModes.RlDistanceTime:
                    return Serialization.Data.SerialMeasurementModes.RlDistanceTime;
                case MeasurementModes.dBmPIMFrequency:
                    return Serialization.Data.SerialMeasurementModes.dBmPIMFrequency;
                case MeasurementModes.SweepPIMdBm:
                    return Serialization.Data.SerialMeasurementModes.SweepPIMdBm;
                case MeasurementModes.NoiseFloorSpektrumView:
                    return Serialization.Data.SerialMeasurementModes.NoiseFloorSpektrumView;
                case MeasurementModes.PIM_IM_VS_TIME:
                    return Serialization.Data.SerialMeasurementModes.PIM_IM_VS_TIME;
                case MeasurementModes.Analyzer:
                    return Serialization.Data.SerialMeasurementModes.Analyzer;
                case MeasurementModes.ScalarLoss:
                    return Serialization.Data.SerialMeasurementModes.ScalarLoss;
                case MeasurementModes.CableTest:
                    return Serialization.Data.SerialMeasurementModes.CableTest;
                case MeasurementModes.KTest:
                    return Serialization.Data.SerialMeasurementModes.KTest;
                case MeasurementModes.VectorNetworKAnalyser:
                    return Serialization.Data.SerialMeasurementModes.VectorNetworKAnalyser;
                case MeasurementModes.S11OpenShortLoad:
                    return Serialization.Data.SerialMeasurementModes.S11OpenShortLoad;
                case MeasurementModes.S11OpenShort:
                    return Serialization.Data.SerialMeasurementModes.S11OpenShort;
                case MeasurementModes.S11ShortLoad:
                    return Serialization.Data.SerialMeasurementModes.S11ShortLoad;
                case MeasurementModes.OpenShort:
                    return Serialization.Data.SerialMeasurementModes.OpenShort;
                case MeasurementModes.OpenShortLoad:
                    return Serialization.Data.SerialMeasurementModes.OpenShortLoad;
                case MeasurementModes.S21Duration:
                    return Serialization.Data.SerialMeasurementModes.S21Duration;
                case MeasurementModes.DistanceInsertionsLoss:
                    return Serialization.Data.SerialMeasurementModes.DistanceInsertionsLoss;
                case MeasurementModes.Distance:
                    return Serialization.Data.SerialMeasurementModes.Distance;
                default:
                    // Adding a member to MeasurementModes without a case here makes every trace in
                    // that mode fail to convert.
                    throw new Exception("unbekannter MeasurementMode");
            }
        }

        /// <summary>
        /// Maps each DTF windowing mode to its serial counterpart by name; as with the other enum
        /// mappings, the numeric values play no part.
        /// </summary>
        public Serialization.Data.SerialDTFWindowingModes Transform(DTFWindowingModes serialDTFWindowingModes)
        {
            switch (serialDTFWindowingModes)
            {
                case DTFWindowingModes.Cheb:
                    return Serialization.Data.SerialDTFWindowingModes.SerialCheb;

                case DTFWindowingModes.Normal:
                    return Serialization.Data.SerialDTFWindowingModes.SerialNormal;

                case DTFWindowingModes.Hamming:
                    return Serialization.Data.SerialDTFWindowingModes.SerialHamming;

                case DTFWindowingModes.Gaussian3:
                    return Serialization.Data.SerialDTFWindowingModes.SerialGaussian3;

                case DTFWindowingModes.Minimal:
                    return Serialization.Data.SerialDTFWindowingModes.SerialMinimal;

                case DTFWindowingModes.Gaussian7:
                    return Serialization.Data.SerialDTFWindowingModes.SerialGaussian7;

                case DTFWindowingModes.GaussianHalb:
                    return Serialization.Data.SerialDTFWindowingModes.SerialGaussianHalb;

                case DTFWindowingModes.Rectangle:
                    return Serialization.Data.SerialDTFWindowingModes.Rectangle;

                case DTFWindowingModes.Hanning:
                    return Serialization.Data.SerialDTFWindowingModes.Hanning;

                case DTFWindowingModes.LowSideLobe:
                    return Serialization.Data.SerialDTFWindowingModes.LowSideLobe;

                case DTFWindowingModes.None:
                    return Serialization.Data.SerialDTFWindowingModes.None;

                case DTFWindowingModes.Trapezoid:
                    return Serialization.Data.SerialDTFWindowingModes.Trapezoid;

                case DTFWindowingModes.NoMinimalSidelobe:
                    return Serialization.Data.SerialDTFWindowingModes.NoMinimalSidelobe;

                case DTFWindowingModes.Maximum:
                    return Serialization.Data.SerialDTFWindowingModes.Maximum;

                case DTFWindowingModes.Unspecified:
                    return Serialization.Data.SerialDTFWindowingModes.Unspecified;

                case DTFWindowingModes.Kaiser:
                    return Serialization.Data.SerialDTFWindowingModes.Kaiser;

                case DTFWindowingModes.Dirac:
                    return Serialization.Data.SerialDTFWindowingModes.Dirac;

                default:
                    // An unlisted windowing mode throws and stops the conversion of the trace that
                    // carries it.
                    throw new Exception("unbekannter DTFWindowingModes");
            }
        }

        /// <summary>
        /// Only the third, fifth and seventh intermodulation orders are supported; the PIM
        /// frequency and swept-PIM trace cases both depend on this mapping.
        /// </summary>
        public Serialization.Data.SerialPIMFrequencyOrder Transform(PIMFrequencyOrder serialPIMFrequencyOrder)
        {
            switch (serialPIMFrequencyOrder)
            {
                case PIMFrequencyOrder.Third:
                    return Serialization.Data.SerialPIMFrequencyOrder.SerialThird;

                case PIMFrequencyOrder.Fith:
                    return Serialization.Data.SerialPIMFrequencyOrder.SerialFith;

                case PIMFrequencyOrder.Seventh:
                    return Serialization.Data.SerialPIMFrequencyOrder.SerialSeventh;

                default:
                    // Any other order throws, so a PIM trace with such an order cannot be
                    // converted.
                    throw new Exception("unbekannte PIMFrequencyOrder");
            }
        }
    }
}
