/*
 * Serializable trace classes. SerialTrace stores one measurement's mode, instrument identity,
 * time, sweep and scale settings, measured points, limits, markers and metadata. Five subclasses
 * add the settings of analyzer, distance-to-PIM, PIM frequency, sweep PIM and OTDR traces, and
 * because SerialDatensatz keeps a List<SerialTrace>, any entry may be one of them. Every
 * collection and CutOff start as new objects through their initializers, so a newly constructed
 * trace has none of them null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Calvitro.Gamma.Serialization.Data
{
    [Serializable]
    public class SerialTrace
    {
        /// <summary>
        /// An alias such as SerialOTDR has the same number as OTDR, so both names store the same
        /// value here.
        /// </summary>
        public SerialMeasurementModes MeasurementMode { get; set; }

        public string Name { get; set; }

        public string Gerät { get; set; }

        public string SoftwareVersion { get; set; }

        public string SerialNumber { get; set; }

        public DateTime Zeit { get; set; }

        public double Start { get; set; }

        public double End { get; set; }

        public double StartFrequency { get; set; }

        public double StopFrequency { get; set; }

        public double MinimumStepSize { get; set; }

        public double ScaleTop { get; set; }

        public double ScaleBottom { get; set; }

        public double RelativePropagationVelocy { get; set; }

        public double CableLoss { get; set; }

        public bool Cal { get; set; }

        public bool CWmode { get; set; }

        public bool BiasTee { get; set; }

        public double OutputPower { get; set; }

        public bool UnitMetric { get; set; }

        /// <summary>
        /// Created at construction, so a new trace has a CutOff object; whether the cut-off applies
        /// is given by its IsUsed flag, not by null.
        /// </summary>
        public SerialDoubleRef CutOff { get; set; } = new SerialDoubleRef();

        public Color Color { get; set; }

        public string Bemerkung { get; set; }

        public string Operator { get; set; }

        public SerialDTFWindowingModes DTFWindowingMode { get; set; }

        public bool IsVorlage { get; set; }

        /// <summary>
        /// Nullable, like the two bias-tee values below, so a trace can record that there is no
        /// value, where the plain doubles above can only default to 0.
        /// </summary>
        public double? Impedance { get; set; }

        public double? BiasTeeVoltage { get; set; }

        public double? BiasTeeCurrent { get; set; }

        public string CableType { get; set; }

        public string AusgelesenVon { get; set; }

        /// <summary>
        /// GammaPoints and PhasePoints are separate lists, and nothing here ties their lengths to
        /// each other or to Start and End.
        /// </summary>
        public List<double> GammaPoints { get; set; } = new List<double>();

        public List<double> PhasePoints { get; set; } = new List<double>();

        public List<SerialLimit> Limits { get; set; } = new List<SerialLimit>();

        /// <summary>
        /// Typed as SerialMarker, so the list can hold the OTDR marker subclasses as well.
        /// </summary>
        public List<SerialMarker> Markers { get; set; } = new List<SerialMarker>();

        public Dictionary<string, string> MetaData { get; set; } = new Dictionary<string, string>();
    }

    [Serializable]
    public class SerialTraceAnlyzer : SerialTrace
    {
        public double Center { get; set; }

        public double FrequencySpan { get; set; }

        public double RefLevel { get; set; }

        public double ScalePerDiv { get; set; }

        public double RBW_Setting { get; set; }

        public double VBW_Setting { get; set; }

        public double Attenuation { get; set; }

        public bool PreAmpMode { get; set; }

        public bool PreAmpStatus { get; set; }

        public bool Dynamic_Attenuation { get; set; }

        public bool Normalization { get; set; }

        public double ReferenceLevelOffset { get; set; }

        public bool IsMinHold { get; set; }

        public bool IsMaxHold { get; set; }

        public double FrequencyScaleFactor { get; set; }

        public double FrequencyRangeMin { get; set; }

        public double FrequencyRangeMax { get; set; }

        public double MinSweepTime { get; set; }

        public string DetectionAlg { get; set; }

        /// <summary>
        /// TrackingGenerator is nullable and TrackingGeneratorIsSet is a separate flag; this class
        /// does not keep the two in step.
        /// </summary>
        public double? TrackingGenerator { get; set; }

        public bool TrackingGeneratorIsSet { get; set; }

        public string TraceMode { get; set; }
    }

    [Serializable]
    public class SerialTraceDistanceToPIM : SerialTrace
    {
        public double Frequency1 { get; set; }

        public double Frequency2 { get; set; }

        public bool Poweron { get; set; }

        public List<int> FixMarkerPositions { get; set; } = new List<int>();
    }

    [Serializable]
    public class SerialTracePIMFrequency : SerialTrace
    {
        /// <summary>
        /// SerialThird, SerialFith and SerialSeventh share the numbers of _3rd, _5th and _7th, so
        /// either name stores the same order.
        /// </summary>
        public SerialPIMFrequencyOrder Order { get; set; }

        public double OrderImFrequency { get; set; }

        public double Frequency1 { get; set; }

        public double Frequency2 { get; set; }

        public bool Poweron { get; set; }
    }

    [Serializable]
    public class SerialTraceSweepPIM : SerialTrace
    {
        /// <summary>
        /// Order, OrderImFrequency and Poweron are declared again because this class shares only
        /// SerialTrace as a base with SerialTracePIMFrequency. Fixed values and start/stop ranges
        /// for both tones take the place of Frequency1 and Frequency2.
        /// </summary>
        public SerialPIMFrequencyOrder Order { get; set; }

        public double OrderImFrequency { get; set; }

        public double FixedF1 { get; set; }

        public double FixedF2 { get; set; }

        public double F1Start { get; set; }

        public double F1Stop { get; set; }

        public double F2Start { get; set; }

        public double F2Stop { get; set; }

        public bool Poweron { get; set; }
    }

    [Serializable]
    public class SerialTraceOTDR : SerialTrace
    {
        public double Brechungsindex { get; set; }

        public double ZeitMittelung { get; set; }

        public int? AnzeigenBisPosition { get; set; }

        public double? Bsc { get; set; }

        public List<SerialImageInfo> Bilder { get; set; } = new List<SerialImageInfo>();
    }
}
