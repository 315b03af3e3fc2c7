/*
 * Holds one event found by DTFMessungZerlegen: its index range, its extreme values in dB, its
 * positions and the dB samples between start and end.
 */
using Calvitro.Gamma;

using NeuronalesNetzwerk;

using System.Collections.Generic;

namespace Checker_Plugin
{
    public class Ereignisse
    {
        /// <summary>
        /// −1 marks an event whose start has not been set.
        /// </summary>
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
        /// The list reference is readonly but its contents are not. DTFMessungZerlegen adds the dB
        /// values from StartIndex to EndeIndex − 1.
        /// </summary>
        public readonly List<double> MessPunkte = new List<double>();

        public double PositionInMeter = 0;

        public double PositionEnde = 0;

        public double PositionEventmitte = 0;
        public bool IstStecker = false;

        public DtfKiEnum EreignisTyp = DtfKiEnum.nichts;

        public readonly List<double> ScaliertesEingangsmuster = new List<double>();

        public double Ereignisbreite = 0;
        public bool EreignisIgnorieren = false;
    }
}
