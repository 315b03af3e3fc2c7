using Calvitro.Collections;

namespace Calvitro.Gamma
{
    /// <summary>
    /// A trace of an optical time-domain reflectometer, with the images taken at the measurement.
    /// </summary>
    public class TraceOTDR : Trace
    {
        private readonly ListWithEvents<ImageInfo> m_bilder = new ListWithEvents<ImageInfo>();

        public TraceOTDR(Datensatz datensatz)
            : base(datensatz)
        {
            MeasurementMode = new MeasurementModeOTDR(this);
        }

        public double Brechungsindex { get; set; }

        /// <summary>
        /// The averaging time used for the measurement.
        /// </summary>
        public double ZeitMittelung { get; set; }

        public int? AnzeigenBisPosition { get; set; }

        /// <summary>
        /// The backscatter coefficient, when the instrument gave one.
        /// </summary>
        public double? Bsc { get; set; }

        public ListWithEvents<ImageInfo> Bilder
        {
            get { return m_bilder; }
        }

        protected override Trace CreateClone(Datensatz datensatz)
        {
            return new TraceOTDR(datensatz);
        }

        protected override void CopyTo(Trace trace)
        {
            base.CopyTo(trace);
            var ziel = (TraceOTDR)trace;
            ziel.Brechungsindex = Brechungsindex;
            ziel.ZeitMittelung = ZeitMittelung;
            ziel.AnzeigenBisPosition = AnzeigenBisPosition;
            ziel.Bsc = Bsc;
            foreach (var bild in m_bilder)
            {
                ziel.Bilder.Add(new ImageInfo(bild.Image, bild.FileName) { Bemerkung = bild.Bemerkung });
            }
        }
    }
}
