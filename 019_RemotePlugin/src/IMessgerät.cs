/*
 * Common operations every instrument class offers, so callers can work without knowing the model:
 * sweep and distance settings, session start and end, calibration steps and their storage, reading
 * measured curves as float arrays, and listing or deleting named entries in device memory.
 */
using System.Collections.Generic;

namespace Remote_Plugin
{
    /// <summary>
    /// überhag Schnittstelle
    /// gemeinsame Methoden der Geräte
    /// </summary>
    public interface IMessgerät
    {
        void Reset();
        void PropVelSetzen(double p);
        void D2Eingeben(double p1, double p2);
        void SetStartFrequency(double p);
        void SetStopFrequency(double p);
        void BandbreiteSetzen(double p);
        string Init();
        void SessionClose();
        bool Abbruch();
        int SeriennummerCH1();
        void KalSpeichern(string name, Data data, MarkerLimit markerLimit);
        /// <summary>
        /// Loading returns a KalibrierErgebnis, while saving returns nothing.
        /// </summary>
        KalibrierErgebnis KalLaden(Data data, MarkerLimit markerLimit, string name);
        bool KalStatusAbfragen();
        /// <summary>
        /// These return void despite the Async suffix, so completion cannot be awaited through this
        /// interface.
        /// </summary>
        void KalOpenAsync(Data data, MessmodusEnums.Modus modus);
        void KalShortAsync(Data data, MessmodusEnums.Modus modus);
        void KalLoadAsync(Data data, MessmodusEnums.Modus modus);
        void KalTransmissionAsync(Data data);
        float[] TransmissionPunkteAuslesen();
        float[] DistanceAuslesen(double dB_m, double D2);
        float[] FrequencyAuslesen(MessmodusEnums.Modus modus);
        void SetMessmodus(Data data, MessmodusEnums.Modus modus);
        List<string> GetDirectory();
        void MemmoryDelete(string Name);
    }
}
