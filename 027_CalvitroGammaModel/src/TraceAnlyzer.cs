namespace Calvitro.Gamma
{
    /// <summary>
    /// A trace of a spectrum analyzer with its analyzer settings.
    /// </summary>
    public class TraceAnlyzer : Trace
    {
        public TraceAnlyzer(Datensatz datensatz)
            : base(datensatz)
        {
        }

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

        public double? TrackingGenerator { get; set; }

        public bool TrackingGeneratorIsSet { get; set; }

        public string TraceMode { get; set; }

        protected override Trace CreateClone(Datensatz datensatz)
        {
            return new TraceAnlyzer(datensatz);
        }

        protected override void CopyTo(Trace trace)
        {
            base.CopyTo(trace);
            var ziel = (TraceAnlyzer)trace;
            ziel.Center = Center;
            ziel.FrequencySpan = FrequencySpan;
            ziel.RefLevel = RefLevel;
            ziel.ScalePerDiv = ScalePerDiv;
            ziel.RBW_Setting = RBW_Setting;
            ziel.VBW_Setting = VBW_Setting;
            ziel.Attenuation = Attenuation;
            ziel.PreAmpMode = PreAmpMode;
            ziel.PreAmpStatus = PreAmpStatus;
            ziel.Dynamic_Attenuation = Dynamic_Attenuation;
            ziel.Normalization = Normalization;
            ziel.ReferenceLevelOffset = ReferenceLevelOffset;
            ziel.IsMinHold = IsMinHold;
            ziel.IsMaxHold = IsMaxHold;
            ziel.FrequencyScaleFactor = FrequencyScaleFactor;
            ziel.FrequencyRangeMin = FrequencyRangeMin;
            ziel.FrequencyRangeMax = FrequencyRangeMax;
            ziel.MinSweepTime = MinSweepTime;
            ziel.DetectionAlg = DetectionAlg;
            ziel.TrackingGenerator = TrackingGenerator;
            ziel.TrackingGeneratorIsSet = TrackingGeneratorIsSet;
            ziel.TraceMode = TraceMode;
        }
    }
}
