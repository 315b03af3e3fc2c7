using System.Collections.Generic;

namespace Calvitro.Gamma
{
    /// <summary>
    /// A PIM trace over the distance along the line.
    /// </summary>
    public class TraceDistanceToPIM : Trace
    {
        private readonly List<int> m_fixMarkerPositions = new List<int>();

        public TraceDistanceToPIM(Datensatz datensatz)
            : base(datensatz)
        {
            MeasurementMode = new MeasurementMode(MeasurementModes.DistanceToPIM);
        }

        public double Frequency1 { get; set; }

        public double Frequency2 { get; set; }

        public List<int> FixMarkerPositions
        {
            get { return m_fixMarkerPositions; }
        }

        public bool PowerOn { get; set; }

        protected override Trace CreateClone(Datensatz datensatz)
        {
            return new TraceDistanceToPIM(datensatz);
        }

        protected override void CopyTo(Trace trace)
        {
            base.CopyTo(trace);
            var ziel = (TraceDistanceToPIM)trace;
            ziel.Frequency1 = Frequency1;
            ziel.Frequency2 = Frequency2;
            ziel.FixMarkerPositions.AddRange(m_fixMarkerPositions);
            ziel.PowerOn = PowerOn;
        }
    }
}
