/*
 * Rebuilds the in-memory document model from a deserialized SerialDokument by walking it from the
 * top down. Each dataset, each trace of a dataset, and each limit and marker of a trace is created
 * with its new parent passed to the constructor, then filled field by field from the serial
 * object. The Transform overloads are picked by parameter type, so the public entry hands off to
 * the dataset, trace, marker and limit overloads and to the enum mappers. Trace and marker
 * subtypes are chosen by runtime type tests on the serial object, with the base type as fallback.
 * Marker reference links are resolved per trace once all of its markers exist, and any enum mapper
 * meeting an unlisted member throws, which aborts the whole load.
 */
using Calvitro.Gamma.SerializationData;
using System;
using System.Collections.Generic;

namespace Calvitro.Gamma.DataSerialization
{
    /// <summary>
    /// überführt das serielle Objekt in das nicht-serielle Objekt.
    /// Der Übergang funktioniert nicht mit einfach Cast-Operationen. 
    /// </summary>
    internal class LoadMapper
    {
        /// <summary>
        /// Übernimmt die Kopierung von seriellen auf nicht-serialle Objekt<para/>
        /// Diese Methode ist der alleinige Ausganspunkt der Kopier-Stack-Operation
        /// deterministische Operation (nicht threadsafe)
        /// </summary>
        public Dokument Transform(SerialDokument loaded, string filename)
        {
            // The document is created before any dataset because each dataset receives it as owner
            // in its constructor.
            Dokument dokument = new Dokument();
            // StorageInfo keeps the filename passed by the caller, not a value read from the
            // serial data.
            dokument.StorageInfo = filename;
            // Datasets are appended in the order of m_list, so the loaded document keeps the
            // serialized order.
            foreach ( var datensatz in loaded.m_datensätze.m_list )
            {
                dokument.Datensätze.Add( Transform( dokument, datensatz ) );
            }
            return dokument;
        }

        private Datensatz Transform(Dokument dokument, SerialDatensatz loaded)
        {
            // The dataset knows its owning document from construction on but is added to
            // dokument.Datensätze by the caller only after all its traces are built.
            Datensatz datensatz = new Datensatz( dokument );
            datensatz.Name = loaded.m_name;
            // A null m_zeigeMessdaten defaults to true, so ZeigeMesswerte is false only when false
            // was stored.
            datensatz.ZeigeMesswerte = loaded.m_zeigeMessdaten ?? true;
            foreach ( var trace in loaded.m_traces.m_list )
            {
                // Each trace is built with the dataset as owner and appended in serialized order.
                datensatz.Traces.Add(Transform(datensatz, trace));
            }
            return datensatz;
        }

        private Trace Transform(Datensatz datensatz, SerialTrace loaded)
        {
            // trace stays null until exactly one branch below assigns it; the common fields after
            // the chain are then set on whichever object was built.
            Trace trace = null;

            // The type tests run in this order and the first match wins; a serial trace of any
            // type not listed here ends in the plain Trace branch.
            if ( loaded is SerialTraceAnlyzer )
            {
                // newtrace keeps the concrete type for the analyzer-specific properties, while
                // trace refers to the same object as a base Trace for the mode and the common
                // fields.
                var serialTraceAnlyzer = loaded as SerialTraceAnlyzer;
                var newtrace = new TraceAnlyzer( datensatz );
                trace = newtrace;
                trace.MeasurementMode = this.Transform( loaded.m_measurementMode );
                newtrace.Center = serialTraceAnlyzer.m_center;
                newtrace.FrequencySpan = serialTraceAnlyzer.m_frequencySpan;
                newtrace.RefLevel = serialTraceAnlyzer.m_refLevel;
                newtrace.ScalePerDiv = serialTraceAnlyzer.m_scalePerDiv;
                newtrace.RBW_Setting = serialTraceAnlyzer.m_rbwSetting;
                newtrace.VBW_Setting = serialTraceAnlyzer.m_vbwSetting;
                newtrace.Attenuation = serialTraceAnlyzer.m_attenuation;
                newtrace.PreAmpMode = serialTraceAnlyzer.m_preAmpMode;
                newtrace.PreAmpStatus = serialTraceAnlyzer.m_preAmpStatus;
                newtrace.Dynamic_Attenuation = serialTraceAnlyzer.m_dynamicAttenuation;
                newtrace.Normalization = serialTraceAnlyzer.m_normalization;
                newtrace.ReferenceLevelOffset = serialTraceAnlyzer.m_referenceLevelOffset;
                newtrace.IsMinHold = serialTraceAnlyzer.m_isMinHold;
                newtrace.IsMaxHold = serialTraceAnlyzer.m_isMaxHold;
                newtrace.FrequencyScaleFactor = serialTraceAnlyzer.m_frequencyScaleFactor;
                newtrace.FrequencyRangeMin = serialTraceAnlyzer.m_frequencyRangeMin;
                newtrace.FrequencyRangeMax = serialTraceAnlyzer.m_frequencyRangeMax;
                newtrace.MinSweepTime = serialTraceAnlyzer.m_minSweepTime;
                newtrace.DetectionAlg = serialTraceAnlyzer.m_detectionAlg;
                newtrace.TrackingGenerator = serialTraceAnlyzer.m_trackingGenerator;
                newtrace.TrackingGeneratorIsSet = serialTraceAnlyzer.m_trackingGeneratorIsSet;
                newtrace.TraceMode = serialTraceAnlyzer.m_traceMode;
            }
            else if ( loaded is SerialTraceDistanceToPIM )
            {
                var serialTraceDistanceToPIM = loaded as SerialTraceDistanceToPIM;
                var newtrace = new TraceDistanceToPIM( datensatz );
                trace = newtrace;
                newtrace.Frequency1 = serialTraceDistanceToPIM.m_frequency1;
                newtrace.Frequency2 = serialTraceDistanceToPIM.m_frequency2;
                // Positions are appended to the collection the new trace already holds, so
                // FixMarkerPositions itself is not replaced.
                foreach ( var position in serialTraceDistanceToPIM.m_fixMarkerPosistions )
                {
                    newtrace.FixMarkerPositions.Add( position );
                }
            }
            else if ( loaded is SerialTracePIMFrequency )
            {
                var serialTracePIMFrequency = loaded as SerialTracePIMFrequency;
                // The PIM order is a constructor argument, so it is mapped before the trace
                // exists; an order the mapper does not list throws here.
                var newtrace = new TracePIMFrequency( datensatz, this.Transform( serialTracePIMFrequency.m_order ) );
                trace = newtrace;
                trace.MeasurementMode = this.Transform( loaded.m_measurementMode );
                newtrace.OrderImFrequency = serialTracePIMFrequency.m_thirdOrderIMFrequency;
                newtrace.Frequency1 = serialTracePIMFrequency.m_frequency1;
                newtrace.Frequency2 = serialTracePIMFrequency.m_frequency2;
            }
            else if ( loaded is SerialTraceSweepPIM )
            {
                var serialTraceSweepPIM = loaded as SerialTraceSweepPIM;
                // As for the PIM frequency trace, the order is mapped first because the
                // constructor needs it.
                var newtrace = new TraceSweepPIM( datensatz, this.Transform( serialTraceSweepPIM.m_order ) );
                trace = newtrace;
                trace.MeasurementMode = this.Transform( loaded.m_measurementMode );
                newtrace.OrderImFrequency = serialTraceSweepPIM.m_orderIMFrequency;
                newtrace.FixedF1 = serialTraceSweepPIM.m_fixedF1;
                newtrace.FixedF2 = serialTraceSweepPIM.m_fixedF2;
                newtrace.F1Start = serialTraceSweepPIM.m_f1Start;
                newtrace.F1Stop = serialTraceSweepPIM.m_f1Stop;
                newtrace.F2Start = serialTraceSweepPIM.m_f2Start;
                newtrace.F2Stop = serialTraceSweepPIM.m_f2Stop;
            }
            else if ( loaded is SerialTraceOTDR )
            {
                var serialTraceOTDR = loaded as SerialTraceOTDR;
                var newtrace = new TraceOTDR( datensatz );
                trace = newtrace;
                newtrace.Brechungsindex = serialTraceOTDR.m_brechungsindex;
                newtrace.ZeitMittelung = serialTraceOTDR.m_zeitMittelung;
                newtrace.AnzeigenBisPosition = serialTraceOTDR.m_anzeigenBisPos;
                // A missing value stays missing.
                newtrace.Bsc = serialTraceOTDR.m_bsc;
            }
            else
            {
                // Fallback for any other serial trace type: a plain Trace that gets only its
                // measurement mode plus the common fields below.
                trace = new Trace( datensatz );
                trace.MeasurementMode = this.Transform( loaded.m_measurementMode );
            }

            // The common fields are copied after the subtype chain so they apply to every trace
            // kind, subtypes included.
            trace.Name = loaded.m_name;
            trace.Gerät = loaded.m_gerät;
            trace.SoftwareVersion = loaded.m_softwareVersion;
            trace.SerialNumber = loaded.m_serialNumber;
            trace.Zeit = loaded.m_zeit;
            trace.Start = loaded.m_start;
            trace.End = loaded.m_end;
            trace.StartFrequency = loaded.m_startFrequency;
            trace.StopFrequency = loaded.m_stopFrequency;
            trace.MinimumStepSize = loaded.m_minimumStepSize;
            trace.ScaleTop = loaded.m_scaleTop;
            trace.ScaleBottom = loaded.m_scaleBottom;
            trace.RelativePropagationVelocy = loaded.m_relativePropagationVelocy;
            trace.CableLoss = loaded.m_cableLoss;
            trace.Cal = loaded.m_cal;
            trace.CWmode = loaded.m_CWMode;
            trace.BiasTee = loaded.m_biasTee;
            trace.OutputPower = loaded.m_outputPower;
            trace.UnitMetric = loaded.m_unitMetric;
            // The cut-off value is copied only when a cut-off object exists and is flagged as
            // used; otherwise trace.CutOff keeps what the Trace constructor gave it, and only its
            // Value is assigned, so the object itself is kept.
            if ( loaded.m_cutOff != null && loaded.m_cutOff.m_isUsed )
                trace.CutOff.Value = loaded.m_cutOff.m_value;
            trace.Color = loaded.m_color;
            trace.Bemerkung = loaded.m_bemerkung;
            trace.Operator = loaded.m_operator;
            // The windowing mode goes through the enum mapper, which throws for a member it does
            // not list.
            trace.DTFWindowingMode = this.Transform( loaded.m_dtfWindowingMode );
            trace.IsVorlage = loaded.m_isVorlage;
            trace.Impedance = loaded.m_impedance;
            trace.BiasTeeVoltage = loaded.m_biasTeeVoltage;
            trace.BiasTeeCurrent = loaded.m_biasTeeCurrent;
            trace.CableType = loaded.m_cableType;
            // Gamma and phase points are appended to the trace's existing collections in stored
            // order.
            foreach ( var p in loaded.m_gamma )
                trace.GammaPoints.Add( p );
            foreach ( var p in loaded.m_phase )
                trace.PhasePoints.Add( p );
            foreach ( var serialLimit in loaded.m_limits.m_list )
            {
                // Each limit is created with this trace as owner; limits do not depend on the
                // markers built below.
                trace.Limits.Add(this.Transform( serialLimit, trace ));
            }
            // Speicherung der markerverknüpffungen.
            Dictionary<SerialMarker, Marker> proxyToMarkers = new Dictionary<SerialMarker, Marker>();
            // First pass: build every marker and record which serial marker it came from. With
            // markers A and B where A references B, B does not exist yet when A is built, so
            // linking in this same loop would miss it.
            foreach ( var serialMarker in loaded.m_markers.m_list )
            {
                Marker marker = this.Transform( serialMarker, trace );
                // Dictionary.Add throws ArgumentException if the list yields the same key twice,
                // which aborts the load.
                proxyToMarkers.Add( serialMarker, marker );
                // Einfügen direkt in die trave-Struktur.
                trace.Markers.Add( marker );
            }
            {
                // Herstellung der Marker-Verknüffungen.
                foreach ( var p in proxyToMarkers )
                {
                    // Second pass: a reference is linked only when it points to a serial marker of
                    // this same trace; a reference to any marker outside this list is left unset
                    // without error.
                    if ( p.Key.m_referenceMarker != null )
                    {
                        if (proxyToMarkers.TryGetValue( p.Key.m_referenceMarker, out Marker refmarker ) )
                        {
                            p.Value.ReferenceMarker = refmarker;
                        }
                    }
                }
            }
            return trace;
        }

        /// <summary>
        /// Chooses the marker subtype from the serial runtime type. The OTDR variants receive the
        /// owner cast with as to TraceOTDR, which yields null when the trace is of another kind.
        /// </summary>
        private Marker Transform(SerialMarker loaded, Trace trace)
        {
            Marker marker;
            if (loaded is SerialMarkerOTDRDelta )
            {
                var serialMarkerOTDRDelta = loaded as SerialMarkerOTDRDelta;
                // Name and position are constructor arguments for every marker kind; only the
                // subtype-specific fields are set afterwards.
                var newmarker = new MarkerOTDRDelta( loaded.m_name, trace as TraceOTDR, loaded.m_position );
                marker = newmarker;
                newmarker.DeltaPos = serialMarkerOTDRDelta.m_deltaPos;
                // The delta method goes through its own mapper, which throws for anything other
                // than LSA or Zweipunkt.
                newmarker.Messmethode = Transform( serialMarkerOTDRDelta.m_messMethode );
                // A null reflectivity flag is read as false.
                newmarker.IsReflectiv = serialMarkerOTDRDelta.m_isRefectiv ?? false;
            }
            else if ( loaded is SerialMarkerOTDRNonReflectionFix && !( loaded is SerialMarkerOTDRNonReflectionVariabel ) )
            {
                // The branch condition excludes SerialMarkerOTDRNonReflectionVariabel, so an
                // object that is also of that type reaches its own branch below instead of being
                // built as a fixed marker.
                var serialMarkerOTDRNonReflectionFix = loaded as SerialMarkerOTDRNonReflectionFix;
                // Loss and marker type are passed to the constructor here, so no properties are
                // set after construction.
                var newmarker = new MarkerOTDRNonReflectionFix( loaded.m_name, trace as TraceOTDR, loaded.m_position, serialMarkerOTDRNonReflectionFix.m_verlust, serialMarkerOTDRNonReflectionFix.m_markertyp );
                marker = newmarker;
            }
            else if ( loaded is SerialMarkerOTDRNonReflectionVariabel )
            {
                var serialMarkerOTDRNonReflectionVariabel = loaded as SerialMarkerOTDRNonReflectionVariabel;
                var newmarker = new MarkerOTDRNonReflectionVariabel( loaded.m_name, trace as TraceOTDR, loaded.m_position );
                marker = newmarker;
                newmarker.DeltaPosAnkommendStart = serialMarkerOTDRNonReflectionVariabel.m_deltaPosAnkommendStart;
                newmarker.DeltaPosAnkommendStop = serialMarkerOTDRNonReflectionVariabel.m_deltaPosAnkommendStop;
                newmarker.DeltaPosAbgehendStart = serialMarkerOTDRNonReflectionVariabel.m_deltaPosAbgehendStart;
                newmarker.DeltaPosAbgehendStop = serialMarkerOTDRNonReflectionVariabel.m_deltaPosAbgehendStop;
            }
            else if ( loaded is SerialMarkerOTDRReflection )
            {
                var serialMarkerOTDRReflection = loaded as SerialMarkerOTDRReflection;
                // As with the fixed non-reflection marker, loss, reflection and marker type go
                // through the constructor.
                var newmarker = new MarkerOTDRReflection( loaded.m_name, trace as TraceOTDR, loaded.m_position, serialMarkerOTDRReflection.m_verlust, serialMarkerOTDRReflection.m_reflection, serialMarkerOTDRReflection.m_markertyp );
                marker = newmarker;
            }
            else
            {
                // Any serial marker not matched above becomes a plain Marker; IsOn, Farbe and
                // ZeigeWert are copied only in this branch.
                marker = new Marker( loaded.m_name, trace, loaded.m_position );
                marker.IsOn = loaded.m_isOn;
                marker.Farbe = loaded.m_color;
                marker.ZeigeWert = this.TransformZeigeWert( loaded );
            }
            return marker;
        }

        /// <summary>
        /// Derives the displayed reference. An explicit m_zeigeWert takes precedence; without it,
        /// m_referenzDurchschnitt decides between the two remaining choices.
        /// </summary>
        private WertReferenzMarker TransformZeigeWert(SerialMarker loaded)
        {
            if ( loaded.m_zeigeWert.HasValue )
            {
                switch ( loaded.m_zeigeWert.Value )
                {
                    case SerialWertReferenzMarker.Delta:
                        return WertReferenzMarker.Delta;
                    case SerialWertReferenzMarker.DeltaDomain:
                        return WertReferenzMarker.DeltaDomain;
                    case SerialWertReferenzMarker.Durchschnitt:
                        return WertReferenzMarker.Durchschnitt;
                    default:
                        // Any other value, such as a number cast into the enum, throws and aborts
                        // the load.
                        throw new Exception( "unbekannter WertReferenzMarker" );
                }
            }
            else
            {
                // Only true gives Durchschnitt and any other value gives Delta; for example,
                // m_zeigeWert null with m_referenzDurchschnitt true yields Durchschnitt, so this
                // path never yields DeltaDomain.
                return loaded.m_referenzDurchschnitt == true ? WertReferenzMarker.Durchschnitt : WertReferenzMarker.Delta;
            }
        }

        /// <summary>
        /// Maps the two known delta methods by member and throws for any other value.
        /// </summary>
        private MarkerOTDRDelta.DeltaMethod Transform(SerialMarkerOTDRDelta.SerialDeltaMethod serialDeltaMethod)
        {
            switch ( serialDeltaMethod )
            {
                case SerialMarkerOTDRDelta.SerialDeltaMethod.LSA:
                    return MarkerOTDRDelta.DeltaMethod.LSA;
                case SerialMarkerOTDRDelta.SerialDeltaMethod.Zweipunkt:
                    return MarkerOTDRDelta.DeltaMethod.Zweipunkt;
                default:
                    throw new Exception( "unbekannte MarkerOTDRDelta.DeltaMethod" );
            }
        }

        /// <summary>
        /// Copies a limit field by field with the trace as owner; a null m_niemalsRot becomes false
        /// through GetValueOrDefault.
        /// </summary>
        private Limit Transform(SerialLimit loaded, Trace trace)
        {
            Limit limit = new Limit( loaded.m_name, trace );
            limit.Start = loaded.m_start;
            limit.UseStart = loaded.m_useStart;
            limit.End = loaded.m_end;
            limit.UseEnd = loaded.m_useEnd;
            limit.StartHeight = loaded.m_startHeight;
            limit.EndHeight = loaded.m_endHeight;
            limit.IsOn = loaded.m_isOn;
            limit.IsUpperLimit = loaded.m_isUpperLimit;
            limit.NiemalsRot = loaded.m_niemalsRot.GetValueOrDefault();
            return limit;
        }

        private IMeasurementMode Transform(ISerialMeasurementMode serialMeasurementMode)
        {
            SerialMeasurementMode serialOfmode = serialMeasurementMode as SerialMeasurementMode;
            // Only the mode enum inside the serial mode's data is carried over, and a new
            // MeasurementMode is built around the mapped value.
            var mode = new MeasurementMode( this.Transform(serialOfmode.m_modeDaten.Mode) );

            return mode;
        }

        /// <summary>
        /// Maps by member, not by number, and several names differ between the two enums; for
        /// example, PIM_IM_Frequency becomes MeasurementModes.PIM and RL_Frequency becomes
        /// MeasurementModes.RL.
        /// </summary>
        private MeasurementModes Transform(SerialMeasurementModes loaded)
        {
            switch ( loaded )
            {
                case SerialMeasurementModes.Cable_Loss_Frequency:
                    return MeasurementModes.CableLossFrequency;
                case SerialMeasurementModes.DistanceToPIM:
                    return MeasurementModes.DistanceToPIM;
                case SerialMeasurementModes.Insertion_Gain:
                    return MeasurementModes.InsertionGain;
                case SerialMeasurementModes.Insertion_Loss:
                    return MeasurementModes.InsertionLoss;
                case SerialMeasurementModes.mRho_Distance:
                    return MeasurementModes.MrhoDistance;
                case SerialMeasurementModes.NoiseFloorSpektrumView:
                    return MeasurementModes.NoiseFloorSpektrumView;
                case SerialMeasurementModes.OTDR:
                    return MeasurementModes.OTDR;
                case SerialMeasurementModes.PIM_IM_Frequency:
                    return MeasurementModes.PIM;
                case SerialMeasurementModes.PIM_IM_Frequency_dBm:
                    return MeasurementModes.dBmPIMFrequency;
                case SerialMeasurementModes.Power_Monitor:
                    return MeasurementModes.PowerMonitor;
                case SerialMeasurementModes.RF_Source_Mode:
                    return MeasurementModes.RFSource;
                case SerialMeasurementModes.RL_Distance:
                    return MeasurementModes.RlDistance;
                case SerialMeasurementModes.RL_Distance_Time:
                    return MeasurementModes.RlDistanceTime;
                case SerialMeasurementModes.RL_Frequency:
                    return MeasurementModes.RL;
                case SerialMeasurementModes.Spectrum_Analyzer:
                    return MeasurementModes.SpectrumAnalyzer;
                case SerialMeasurementModes.Spectrum_Analyzer_dBV:
                    return MeasurementModes.DBvSpektrumanalyse;
                case SerialMeasurementModes.SweepPIM:
                    return MeasurementModes.SweepPIM;
                case SerialMeasurementModes.SweepPIM_dBm:
                    return MeasurementModes.SweepPIMdBm;
                case SerialMeasurementModes.SWR_Distance:
                    return MeasurementModes.SwrDistance;
                case SerialMeasurementModes.SWR_Frequency:
                    return MeasurementModes.SWR;
                case SerialMeasurementModes.Transmission:
                    return MeasurementModes.Transmission;
                default:
                    // An unlisted value throws, which aborts loading of the whole document.
                    throw new Exception( "unmekanter MeasurementMode" );
            }
        }

        /// <summary>
        /// Here the throw sits after the switch and is reached by any value that matched no case,
        /// with the same effect as a default branch.
        /// </summary>
        private DTFWindowingModes Transform(SerialDTFWindowingModes serialDTFWindowingModes)
        {
            switch ( serialDTFWindowingModes )
            {
                case SerialDTFWindowingModes.None:
                    return DTFWindowingModes.None;
                case SerialDTFWindowingModes.LowSideLobe:
                    return DTFWindowingModes.LowSideLobe;
                case SerialDTFWindowingModes.MinimumSideLobe:
                    return DTFWindowingModes.MinimumSideLobe;
                case SerialDTFWindowingModes.NominalSideLobe:
                    return DTFWindowingModes.NominalSideLobe;
                case SerialDTFWindowingModes.Rectangular:
                    return DTFWindowingModes.Rectangular;
            }
            throw new Exception( "Ubekanner SerialDTFWindowingModes" );
        }

        /// <summary>
        /// Maps Third, Fifth and Seventh; any other value falls out of the switch and throws.
        /// </summary>
        private PIMFrequencyOrder Transform(SerialPIMFrequencyOrder serialPIMFrequencyOrder)
        {
            switch ( serialPIMFrequencyOrder )
            {
                case SerialPIMFrequencyOrder.Third:
                    return PIMFrequencyOrder.Third;
                case SerialPIMFrequencyOrder.Fifth:
                    return PIMFrequencyOrder.Fifth;
                case SerialPIMFrequencyOrder.Seventh:
                    return PIMFrequencyOrder.Seventh;
            }
            throw new Exception( "unbekannte PIMFrequencyOrder" );
        }
    }
}
