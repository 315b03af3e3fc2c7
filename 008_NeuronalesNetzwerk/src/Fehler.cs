/*
 * Describes one fault returned by KI.DTFloserStecker. That method fills position, type, start, end
 * and peak index and peak dB from an event classed as LoserStecker, and leaves the remaining
 * fields unset.
 */
using Calvitro.Gamma;

namespace NeuronalesNetzwerk
{
    public class Fehler
    {

        public int StartIndex = -1;
        public int EndeIndex = 0;
        public int MaxIndex = 0;
        public int MinIndex = 0;
        public double StartWertYinDB = 0;
        public double EndeWertYinDB = 0;
        public double MaxWertYinDB = 0;
        public double LimitWert = 0;
        public double MinWertYinDB = 0;
        public double PeakBreiteX = 0;
        public double EreignisPosition = 0;
        public double EreignisPositionEnde = 0;
        public double EreignisStartPosition = 0;
        public bool EndeErreicht = false;
        public DtfKiEnum EventTyp = DtfKiEnum.AVV;
    }
}
