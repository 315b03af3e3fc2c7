/*
 * Bundles the data of one training setup in public fields for serialization: the pattern list, a
 * network configuration, output and initialization bounds, cycle count, learning rate, top/bottom
 * and max-hold flags and the DTF settings.
 */
using System;
using System.Collections.Generic;

namespace NeuronalesNetzwerk
{
    [Serializable()]
    public class OriginalDaten
    {

        public int Lernzyklen;
        public List<Muster> Musterliste = new List<Muster>();
        public NeuroKonfiguration NeuroConfiguration = new NeuroKonfiguration();
        public double OutHigh = 0;
        public double OutLow = 0;
        public double InitHigh = 0;
        public double InitLow = 0;
        public KI Ki = new KI();
        public bool TopButtom = false;
        public bool MaxHold = false;

        //<<<<< DTF Netz
        public double DtfUntergrenze = 0;
        public double PeakBreite = 0;
        public bool Dtf = false;
        //<<<<< DTF Netz


        public double Lernrate = 0;
    }
}
