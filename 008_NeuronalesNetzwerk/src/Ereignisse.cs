/*
 * Holds one event cut out of a distance trace by DTFMessungZerlegen.Zerlegen. It carries the index
 * range, the dB values at start, end, peak and minimum, the measured points, the positions and the
 * class that KI.DTFloserStecker assigns.
 */
using Calvitro.Gamma;
using System.Collections.Generic;


namespace NeuronalesNetzwerk
{
    public class Ereignisse
    {
        public readonly List<double> ScaliertesEingangsmuster;
        

        public int StartIndex = -1;
        public int EndeIndex = 0;
        public int MaxIndex = 0;
        public int MinIndex = 0;
        public double StartWertInDB = 0;
        public double EndeWertInDB = 0;
        public double MaxWertInDB = 0;
        public double LimitWertInDB = 0;
        public double MinWertInDB = 0;
        public bool EndeErreicht = false;
        /// <summary>
        /// Zerlegen fills this with the event's dB values, and its count is the input width passed
        /// to Scalierer.
        /// </summary>
        public readonly List<double> MessPunkte = new List<double>();
        public double PositionInMeter = 0;
        public double PositionEnde = 0;
        public double PositionEventmitte = 0;
        public bool IstStecker = false;
        public DtfKiEnum EreignisTyp = DtfKiEnum.AVV;
        public double Ereignisbreite = 0;
        public bool EreignisIgnorieren = false;

    }
}
