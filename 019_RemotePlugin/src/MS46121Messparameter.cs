namespace Remote_Plugin
{
    /// <summary>
    /// Values the MS46121 plugin carries between calibration steps and setup loads.
    /// </summary>
    internal class MS46121Messparameter
    {
        /// <summary>
        /// Lets the frequency settings be restored after a transmission measurement.
        /// </summary>
        public double F1Transmission;               //Gespeicherter F1 Wert für die Transmissionmessungen
        public double F2Transmission;               //Gespeicherter F2 Wert für die Transmissionmessungen
        public double D2;
        public double PropVel;
        public double Bandbreite;
        public double F1;                           //Frequenzeinstellung f1
        public double F2;                           //Frequenzeinstellung f2
    }
}
