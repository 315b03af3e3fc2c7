/*
 * Enum sets shared by the plugin's measurement, export and device code. Cable, RTD, Distance,
 * DTFDistance and Dist are aliases with the same value as DTF, so any switch case on DTF also
 * covers them.
 */
using System;

namespace Remote_Plugin
{
    [Serializable]
    public class Enumsammlung
    {
        public MessmodusEnums.Modus MessModus;
        public MessmodusEnums.EinheitY EinheitY;
        public MessmodusEnums.EinheitX EinheitX;
        /// <summary>
        /// Defaults to Aus; the other fields start at their enum's first member.
        /// </summary>
        public MessmodusEnums.BergTal BergTal = MessmodusEnums.BergTal.Aus;
    }
    public class MessmodusEnums
    {                       
        /// <summary>
        /// Keiner has its own value and is not matched by the worker's read switch.
        /// </summary>
        public enum Modus { DTF, RTL, VSWR, CL, Transmission, Time,Keiner, Cable = DTF, RTD = DTF, Distance = DTF, DTFDistance = DTF, Dist = DTF }

        public enum Kalibrierung {Keine,Open,Short,Load,Thru,Fertig }

        public enum EinheitY {dB,VSWR }

        public enum EinheitX {m,MHz,ns}

        public enum BergTal { Berg,Tal,Aus}

        public enum AntennenVSWR {VSWR1_4,VSWR1_5 }
    }
    public class MessgeräteTyp
    {
        public enum BenutztesGerät {MS46121,S331E,Simulator,Undefiniert }
    }
    public class Sicherheitsabfrage
    {
        public enum Abfragen {Ja,Nein }
    }
}
