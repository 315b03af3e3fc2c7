namespace Remote_Plugin
{
    /// <summary>
    /// Sets the limits of the connected device into data.Messgerät after its init reply: frequency
    /// range in MHz, point counts of the traces it returns and the display range in dB.
    /// </summary>
    internal static class MessgeräteParameterZuweisen
    {
        /// <summary>
        /// The reply starts with the model, "MS46121A" (150 MHz to 4 GHz) or "MS46121B" (40 MHz
        /// to 6 GHz).
        /// </summary>
        public static void MS46121AB(Data data, string antwort)
        {
            if (antwort.StartsWith("MS46121B"))
            {
                Zuweisen(data, 40, 6000, 6000, 1001, 1001);
            }
            else
            {
                Zuweisen(data, 150, 4000, 4000, 1001, 1001);
            }
            data.Messgerät.SetBandbreiteInHz(1000);
        }

        /// <summary>
        /// The simulator sweeps 25 MHz to 4 GHz and returns 517 points, 401 in transmission.
        /// </summary>
        public static void Simulator(Data data)
        {
            Zuweisen(data, 25, 4000, 4000, 517, 401);
        }

        /// <summary>
        /// 2 MHz to 4 GHz; S331eMesspunkteAuslesen scales every VNA trace to 2204 points, the
        /// transmission trace has 551.
        /// </summary>
        public static void S331E(Data data)
        {
            Zuweisen(data, 2, 4000, 4000, 2204, 551);
        }

        private static void Zuweisen(Data data, double f1, double f2, double f2Transmission, uint messpunkte, uint messpunkteTransmission)
        {
            data.Messgerät.SetF1(f1);
            data.Messgerät.SetF2(f2);
            data.Messgerät.SetF2Transmission(f2Transmission);
            data.Messgerät.SetMesspunkte(messpunkte);
            data.Messgerät.SetMesspunkteTransmission(messpunkteTransmission);
            data.Messgerät.SetTop(0);
            data.Messgerät.SetBottom(-60);
            data.Messgerät.SetTransmissionTop(0);
            data.Messgerät.SetTransmissionButtom(-100);
        }
    }
}
