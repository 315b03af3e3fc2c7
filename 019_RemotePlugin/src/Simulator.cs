/*
 * Implements IMessgerät without hardware. It answers with a fixed identification reply and keeps
 * the start and stop frequency, the mode and a calibration flag in fields. It builds measurement
 * arrays from built-in dB tables plus random noise. Init, which picks RTL, or SetMessmodus selects
 * the mode that both generators and TransmissionPunkteAuslesen consult. The read methods ignore
 * their own arguments and differ only in point count and generator. Changing the start or stop
 * frequency clears the calibration flag, and only the load and transmission calibration steps set
 * it again. Saving, the directory and memory calls do nothing or return empty results.
 */
using System;
using System.Collections.Generic;
using Calvitro.Gamma;
using Calvitro.Gamma.Drawings;

namespace Remote_Plugin
{
    /// <summary>
    /// Klasse zum Simulieren, wenn das ReflektometerS331E nicht benötigt wird
    /// </summary>
    public class Simulator : IMessgerät
    {
        /// <summary>
        /// The start and stop frequency are only compared and stored; neither value enters the
        /// generated data.
        /// </summary>
        double m_f1 = 25.0;                          // Anfangsfrequenz in MHz
        double m_f2 = 4000.0;                      // Endfrequenz in MHz
        /// <summary>
        /// KalStatusAbfragen returns this flag. KalLoadAsync and KalTransmissionAsync set it, and a
        /// real change of start or stop frequency clears it.
        /// </summary>
        bool m_calon = false;                           // Kalibrierung on/Off
        /// <summary>
        /// One generator per instance, so every generated array carries fresh noise.
        /// </summary>
        Random m_zufallszahlen = new Random();          // Zufallszahlengenerator
        /// <summary>
        /// Nothing in the class assigns this, so SeriennummerCH1 returns 0.
        /// </summary>
        int m_serienNummer = 0;                         // Seriennummer
        /// <summary>
        /// Until Init or SetMessmodus runs, this holds the enum's default value.
        /// </summary>
        MessmodusEnums.Modus m_modus;                  
        /// <summary>
        /// No member writes this field, so Abbruch always reports false.
        /// </summary>
        bool m_abbruch = false;                 // kann die Messung abgebrochen werden

        /// <summary>
        /// The reply has seven comma-separated fields, with "Simulator" at index 0 and "123456" at
        /// index 6, the positions SerienNummerRauspulen.Rauspulen reads as type and serial number.
        /// </summary>
        public string GerätÖffnen()
        {
            // das Programm soll 1s warten, da sich das Analysatorprogramm 
            // beim Start gleich vergrössert 
            System.Threading.Thread.Sleep(1000);
            //Antwort des ReflektometerS331E
            return "Simulator,0,0,0,0,0,123456";
        }
        /// <summary>
        /// NextDouble lies in [0, 1), so each noise term is at least 0 and below 1 before any
        /// scaling.
        /// </summary>
        private float ZufallsDBwerte()
        {
            return (float)m_zufallszahlen.NextDouble();
        }
        /// <summary>
        /// Returns anzahlPunkte values for the current frequency-domain mode. For any mode other
        /// than CL, RTL, VSWR or Transmission, no branch runs and the array stays all zeros.
        /// </summary>
        private float[] FrequencyMesspunkteGenerieren(int anzahlPunkte)
        {
            // Das System soll ein bischen länger warten
            System.Threading.Thread.Sleep(100);
            float[] DBWerte = new float[anzahlPunkte];
            // CL uses no table; the value falls by 0.01 per point index and adds up to 1 of noise.
            if (MessmodusEnums.Modus.CL == m_modus)
            {
                for (int i = 0; i < DBWerte.Length; i++)
                {
                    float zahl = ZufallsDBwerte();
                    // For point 100 the value passed on is -2.0 + noise - 1.0, so it lies in
                    // [-3.0, -2.0).
                    float gamma = (float)Umrechnungen.DBnachGamma((float)(-2.0 + zahl - (float)i / 100.0));
                    DBWerte[i] = gamma;
                }
            }
            // RTL and VSWR share one table and one formula, so the two modes produce the same kind
            // of data.
            if (MessmodusEnums.Modus.RTL == m_modus || MessmodusEnums.Modus.VSWR == m_modus)
            {
                // Entry i feeds point i, so the table needs at least as many entries as points
                // requested.
                double[] dBwerte = new double[] {	-4.0, -4.1, -4.42, -4.73, -4.64, -4.44, -4.35, -4.41, -4.44, -4.64, -5.13, -5.37, -5.4, -5.37, -5.34, -5.34, -5.47, -5.88, -6.36, -6.6, -6.73, -6.86, -6.92, -6.96, -7.37, -7.94, -8.25, -8.57, -8.92, -9.22, -9.71, -10.49, -11.63, -12.47, -13.23, -13.89, -14.47, -15.81, -17.72, -20.18, -22.16, -23.22, -23.35, -23.61, -24.73, -27.96, -32.4, -33.15, -29.9, -26.56, -26.56, -27.54, -33.15, -40.0, -30.46, -25.85, -24.01, -24.29, -26.02, -30.46, -39.17, -32.4, -28.18, -26.38, -27.13, -29.37, -33.98, -35.39, -30.75, -27.96, -27.54, -27.74, -31.7, -37.08, -40.0, -32.77, -28.87, -27.33, -26.56, -27.33, -29.12, -33.15, -31.37, -29.12, -26.2, -24.88, -25.19, -26.38, -27.33, -24.73, -23.1, -21.83, -21.41, -22.38, -23.88, -25.85, -24.88, -23.22, -21.94, -21.62, -23.35, -25.85, -32.4, -35.39, -27.54, -23.61, -22.16, -21.94, -23.1, -25.35, -29.63, -36.48, -32.77, -27.96, -26.2, -27.13, -29.9, -40.0, -32.77, -25.19, -22.05, -20.35, -19.66, -20.54, -23.61, -28.87, -41.94, -29.37, -24.88, -22.62, -22.27, -24.15, -27.13, -34.42, -41.94, -32.4, -28.4, -28.4, -30.17, -37.08, -41.94, -31.06, -26.74, -24.29, -23.22, -23.74, -25.51, -27.74, -30.75, -30.75, -28.4, -26.94, -26.2, -26.74, -26.38, -25.85, -24.73, -24.29, -24.88, -25.85, -28.64, -31.06, -29.9, -26.56, -24.29, -23.22, -22.73, -23.1, -25.04, -28.87, -39.17, -35.92, -27.74, -24.01, -21.83, -21.31, -21.83, -23.88, -28.4, -34.42, -30.17, -25.85, -22.62, -21.31, -21.41, -22.5, -24.73, -29.12, -32.77, -27.33, -22.97, -20.63, -19.66, -19.66, -21.11, -24.15, -27.13, -27.96, -23.88, -21.41, -20.92, -21.62, -23.1, -26.2, -30.17, -28.64, -25.85, -24.88, -24.58, -25.19, -26.74, -28.4, -31.37, -32.77, -32.04, -31.7, -30.46, -31.37, -32.4, -35.39, -41.94, -33.56, -28.64, -26.02, -24.88, -24.44, -25.04, -27.13, -30.46, -29.9, -26.02, -23.74, -22.85, -23.35, -24.58, -27.54, -33.15, -32.77, -27.13, -24.15, -22.5, -21.51, -21.51, -22.27, -22.62, -19.33, -16.36, -14.7, -14.29, -15.34, -15.76, -14.42, -12.4, -11.0, -10.34, -10.01, -9.14, -8.05, -6.9, -6.04, -5.99, -6.2, -6.41, -6.82, -7.09, -7.29, -7.96, -8.68, -9.53, -10.81, -12.15, -13.85, -16.08, -18.49, -20.18, -21.62, -22.97, -25.85, -33.15, -36.48, -27.54, -23.48, -22.27, -22.73, -25.51, -27.96, -26.02, -23.1, -21.72, -21.21, -22.05, -24.73, -26.74, -27.54, -26.74, -25.51, -26.56, -30.17, -34.42, -33.15, -27.96, -26.02, -26.2, -28.87, -31.37, -29.9, -25.51, -22.97, -22.05, -22.73, -23.88, -25.35, -24.73, -22.62, -20.82, -20.09, -20.18, -20.82, -22.27, -23.22, -23.35, -23.48, -23.35, -24.15, -24.88, -26.02, -25.51, -24.01, -24.01, -24.58, -26.74, -31.37, -46.02, -38.42, -32.4, -29.37, -30.75, -32.77, -30.75, -27.96, -26.38, -25.19, -26.2, -29.9, -43.1, -33.15, -25.68, -22.62, -21.21, -21.41, -22.73, -26.02, -28.4, -25.04, -21.94, -20.09, -19.25, -20.18, -22.27, -26.56, -28.18, -24.73, -21.72, -20.26, -20.54, -22.05, -25.19, -28.4, -28.4, -24.58, -22.38, -22.16, -23.48, -25.85, -30.75, -34.42, -29.12, -26.56, -26.2, -27.54, -31.37, -37.72, -33.15, -28.4, -26.74, -27.74, -29.9, -37.72, -41.94, -30.75, -27.33, -25.85, -27.13, -31.37, -43.1, -33.56, -27.13, -24.15, -23.35, -23.74, -26.38, -33.98, -38.42, -27.74, -23.22, -21.62, -21.51, -22.38, -25.51, -31.06, -31.37, -26.2, -22.85, -21.83, -22.5, -24.73, -30.46, -35.92, -28.18, -24.15, -22.5, -22.16, -23.22, -26.74, -32.04, -41.94, -32.04, -29.37, -27.74, -29.9, -35.39, -39.17, -32.4, -27.33, -26.02, -26.56, -29.12, -35.39, -47.96, -33.56, -27.54, -27.13, -28.4, -31.37, -27.96, -22.97, -20.18, -18.2, -17.72, -17.99, -19.66, -23.35, -27.74, -24.88, -20.63, -18.2, -17.27, -17.46, -19.17, -22.05, -27.13, -28.4, -24.29, -21.41, -20.82, -21.94, -25.04, -32.77, -37.72, -26.56, -23.1, -21.94, -22.05, -23.88, -26.38, -26.94, -25.35, -23.35, -23.22, -24.58, -26.94, -29.12, -24.88, -21.31, -19.02, -17.92, -17.46, -17.52, -17.27, -15.86, -14.8, -13.72, -12.96, -12.62, -12.43, -12.18, -11.37, -10.49, -9.9, -9.29, -8.85, -8.85, -8.87, -8.45, -7.83, -7.39, -6.96, -6.61, -6.74, -6.86, -6.74, -6.3, -5.93, -5.63, -5.24, -5.29, -5.56};
                for (int i = 0; i < DBWerte.Length; i++)
                {
                    float zahl = ZufallsDBwerte();
                    // The noise is scaled by a quarter: an entry of -4.0 becomes a value in [-4.0,
                    // -3.75) before DBnachGamma.
                    float gamma = (float)Umrechnungen.DBnachGamma((float)(dBwerte[i] + zahl / 4.0));
                    DBWerte[i] = gamma;
                }
            }
            // Transmission uses its own table and a further offset of 30.
            if (MessmodusEnums.Modus.Transmission == m_modus)
            {
                double[] dBwerte = new double[] {-28.924, -28.924, -32.68, -25.464, -24.952, -24.952, -25.76, -23.548, -22.332, -22.332, -20.988, -18.76, -18.016, -15.976, -15.976, -14.24, -13.16, -11.772, -11.772, -10.6, -9.372, -7.892, -6.232, -6.232, -4.82, -3.18, -1.732, -1.732, -0.192, 1.38, 2.812, 4.34, 4.34, 5.82, 7.156, 8.264, 8.264, 9.2, 9.988, 10.548, 11.152, 11.152, 11.504, 11.84, 11.876, 11.876, 12.084, 12.16, 12.296, 12.36, 12.36, 12.328, 12.4, 12.296, 12.296, 12.372, 12.412, 12.34, 12.34, 12.476, 12.424, 12.54, 12.416, 12.416, 12.408, 12.352, 12.252, 12.252, 12.384, 12.264, 12.364, 12.144, 12.144, 12.232, 12.128, 12.06, 12.06, 12.132, 12.012, 12.0, 11.96, 11.96, 12.076, 12.02, 12.188, 12.188, 12.148, 12.152, 12.092, 12.196, 12.196, 12.192, 12.292, 12.212, 12.212, 12.192, 12.324, 12.28, 12.376, 12.376, 12.368, 12.596, 12.692, 12.692, 12.552, 12.472, 12.468, 12.468, 12.6, 12.516, 12.496, 12.34, 12.34, 12.536, 12.244, 12.352, 12.352, 12.32, 12.412, 12.356, 12.176, 12.176, 12.32, 12.216, 12.344, 12.344, 12.264, 12.212, 12.176, 12.356, 12.356, 12.22, 12.292, 12.248, 12.248, 12.304, 12.528, 12.424, 12.172, 12.172, 12.348, 12.464, 12.668, 12.668, 12.524, 12.616, 12.308, 12.416, 12.416, 12.5, 12.492, 12.42, 12.42, 12.456, 12.384, 12.188, 12.188, 11.936, 11.964, 11.78, 11.396, 11.396, 11.368, 10.744, 10.048, 10.048, 9.172, 8.132, 6.464, 4.928, 4.928, 3.308, 1.592, -0.284, -0.284, -2.22, -4.372, -6.812, -8.712, -8.712, -11.692, -13.292, -17.58, -17.58, -20.688, -22.396, -33.784, -40.756, -40.756, -32.876, -35.66, -31.124, -31.124, -26.528, -33.164, -31.472, -26.008, -26.008, -27.476, -38.772, -28.272, -28.272, -30.072, -33.8, -35.24, -26.876, -26.876, -35.576, -38.164, -35.404, -35.404, -33.124, -41.072, -29.696, -29.696, -34.988, -38.64, -40.256, -33.796, -33.796, -39.304, -39.888, -38.44, -38.44, -33.004, -40.004, -35.024, -32.668, -32.668, -38.556, -37.232, -29.9, -29.9, -30.92, -31.872, -33.384, -27.44, -27.44, -24.508, -32.648, -27.996, -27.996, -31.448, -27.068, -26.468, -26.428, -26.428, -21.976, -22.324, -23.98, -23.98, -22.496, -22.868, -25.0, -23.16, -23.16, -22.108, -23.02, -22.96, -22.96, -21.2, -22.672, -21.844, -21.844, -22.604, -20.904, -21.38, -21.436, -21.436, -23.72, -23.836, -24.508, -24.508, -24.14, -22.308, -25.22, -25.296, -25.296, -22.236, -22.024, -21.0, -21.0, -22.96, -21.768, -21.868, -22.288, -22.288, -20.56, -20.264, -21.408, -21.408, -18.888, -18.56, -19.3, -19.688, -19.688, -17.92, -17.668, -17.408, -17.408, -16.896, -16.624, -16.024, -14.58, -14.58, -13.612, -13.436, -12.816, -12.816, -12.3, -11.836, -11.164, -11.164, -9.796, -9.544, -8.48, -7.644, -7.644, -7.156, -6.352, -5.552, -5.552, -5.084, -4.288, -3.84, -3.268, -3.268, -3.004, -2.836, -2.656, -2.656, -2.3, -2.084, -2.244, -2.004, -2.004, -1.928, -2.124, -1.836, -1.836, -1.972, -1.46, -1.704, -1.748, -1.748, -1.476, -1.132, -1.364, -1.364, -1.088, -1.032, -0.68, -0.98, -0.98, -0.412, -0.596, -0.652, -0.652, -0.488, -0.604, -0.552, -0.132, -0.132, -0.476, -0.38, -0.324, -0.324, -0.644, -0.408, -0.408, -0.408, -0.288, -0.36, -0.284, -0.208, -0.208, -0.504, -0.36, -0.316, -0.316, -0.048, -0.304, -0.424, -0.404, -0.404, -0.252, -0.272, -0.008, -0.008, -0.06, -0.116, 0.104, -0.248, -0.248, -0.14, -0.392, -0.12, -0.12, -0.172, -0.476, -0.184, -0.12, -0.12, -0.408, -0.488, -0.528, -0.528, -0.284, -0.496, -0.704, -0.428, -0.428, -0.544, -0.472, -0.488, -0.488, -0.448, -0.744, -0.428, -0.428, -0.356, -0.396, -0.52, -0.392, -0.392, -0.38, -0.336, -0.252, -0.252, 0.02, -0.328, -0.416, -0.36, -0.36, -0.312, -0.176, -0.304, -0.304, -0.6, -0.316, -0.48, -0.632, -0.632, -0.404, -0.268, -0.34, -0.34, -0.604, -0.216, -0.456, -0.336, -0.336, -0.252, -0.672, -0.428, -0.428, -0.4, -0.484, -0.176, -0.436, -0.436, -0.376, -0.436, -0.316, -0.316, -0.492, -0.252, -0.608, -0.608, -0.256, -0.48, -0.3, -0.364, -0.364, -0.332, -0.448, -0.416, -0.416, -0.54, -0.428, -0.572, -0.388, -0.388, -0.428, -0.376, -0.752, -0.752, -0.688, -1.124, -1.232, -1.612, -1.612, -1.924, -2.668, -3.276, -3.276, -3.772, -4.492, -5.168, -5.832, -5.832, -6.42, -7.592, -7.88, -7.88, -8.496, -9.536, -9.948, -10.32, -10.32, -11.168, -11.584, -12.04, -12.04, -12.44, -12.688, -13.896 };
                for (int i = 0; i < DBWerte.Length; i++)
                {
                    float zahl = ZufallsDBwerte();
                    // The cast to float happens before the 30 is subtracted: the first entry
                    // -28.924 plus noise in [0, 0.25) gives a value in [-58.924, -58.674).
                    float gamma = (float)Umrechnungen.DBnachGamma((float)(dBwerte[i] + zahl / 4.0) - 30);
                    DBWerte[i] = gamma;
                }
            }
            
            return DBWerte;
        }
        /// <summary>
        /// Distance-domain counterpart of FrequencyMesspunkteGenerieren. One table serves both
        /// DTFDistance and Time. Any other mode returns zeros.
        /// </summary>
        private float[] DTFMesspunkteGenerieren(int anzahlPunkte)
        {
            // Das System soll ein bischen länger warten
            System.Threading.Thread.Sleep(100);
            float[] DBWerte = new float[anzahlPunkte];
            // The table is built before the mode check, so it exists even when neither branch uses
            // it; entry i feeds point i.
            double[] dBwerte = new double[] {	-48.74, -50.16, -51.26, -52.04, -52.94, -53.87, -55.02, -56.2, -57.13, -57.0, -56.14, -54.96, -53.72, -53.29, -53.54, -54.68, -57.84, -62.58, -68.03, -64.1, -60.44, -60.03, -61.5, -66.03, -67.55, -63.7, -61.12, -60.34, -61.43, -64.14, -68.74, -72.31, -70.08, -69.59, -71.43, -72.77, -69.32, -66.77, -66.09, -68.0, -72.98, -93.61, -72.3, -68.01, -65.72, -63.9, -61.68, -60.29, -59.59, -59.78, -61.29, -63.18, -64.14, -63.29, -62.25, -62.84, -65.43, -71.6, -70.82, -65.04, -62.74, -62.9, -65.55, -71.89, -72.27, -64.86, -62.76, -62.68, -64.27, -67.25, -66.4, -64.02, -62.9, -63.81, -66.63, -70.32, -68.84, -65.49, -65.08, -66.58, -68.48, -65.58, -62.63, -61.28, -62.06, -65.29, -73.87, -71.24, -63.38, -61.42, -61.5, -63.26, -65.8, -63.92, -61.34, -60.21, -61.17, -64.31, -69.64, -65.6, -61.81, -60.39, -60.8, -64.01, -69.13, -70.32, -66.68, -65.87, -68.7, -72.2, -66.0, -60.84, -59.25, -59.4, -61.47, -69.19, -74.75, -64.98, -61.53, -61.83, -65.03, -76.08, -67.05, -61.56, -59.5, -59.44, -61.94, -66.02, -67.1, -63.65, -61.76, -62.79, -67.08, -86.58, -66.2, -62.0, -60.79, -62.37, -66.73, -71.44, -65.44, -61.45, -61.08, -63.01, -68.93, -73.59, -64.45, -61.42, -61.0, -63.74, -70.17, -71.27, -64.36, -61.33, -61.5, -63.74, -67.92, -65.42, -62.22, -61.08, -62.6, -67.4, -94.71, -68.19, -62.78, -62.27, -64.55, -72.33, -68.95, -62.26, -59.62, -59.09, -61.02, -65.34, -73.13, -67.43, -64.69, -65.32, -70.17, -74.57, -65.14, -61.76, -61.05, -63.57, -68.95, -66.66, -61.11, -58.17, -58.09, -60.06, -65.4, -70.08, -62.07, -59.1, -59.09, -62.22, -72.08, -64.64, -56.79, -54.03, -52.69, -52.21, -52.2, -52.15, -51.73, -50.86, -49.28, -47.81, -46.41, -45.28, -44.49, -44.47, -45.07, -46.83, -49.2, -52.57, -56.6, -58.33, -56.84, -55.75, -55.31, -55.29, -55.5, -55.76, -55.57, -54.11, -52.49, -51.21, -50.62, -51.06, -52.47, -54.9, -58.85, -60.34, -59.72, -59.43, -60.36, -61.1, -60.87, -60.7, -63.04, -71.32, -69.05, -59.85, -55.49, -54.41, -55.05, -57.66, -63.64, -60.67, -56.47, -54.44, -54.48, -54.67, -53.11, -49.78, -47.74, -46.6, -46.34, -47.17, -48.72, -50.97, -53.55, -55.61, -55.14, -53.53, -51.81, -50.28, -49.96, -50.67, -53.53, -57.83, -59.6, -55.8, -53.25, -53.54, -56.09, -61.38, -58.06, -53.62, -51.74, -51.79, -54.81, -61.68, -66.01, -57.21, -54.12, -54.77, -58.55, -67.95, -57.88, -53.83, -52.75, -54.78, -60.86, -65.49, -55.94, -52.06, -51.95, -54.54, -63.61, -58.11, -51.57, -48.97, -48.44, -50.42, -55.21, -68.46, -55.74, -52.28, -52.04, -54.74, -64.79, -56.33, -51.25, -49.38, -50.11, -53.57, -61.2, -56.53, -50.8, -49.87, -51.6, -57.51, -55.30, -48.87, -45.99, -45.27, -46.85, -51.41, -70.13, -51.74, -47.86, -47.48, -50.85, -59.26, -45.04, -39.1, -35.25, -31.73, -29.41, -	27.31, -25.35, -23.09, -21.48, -20.06, -18.58, -17.58, -16.69, -15.79, -14.49, -13.28, -12.01, -10.8, -9.53, -8.81, -8.38, -8.28, -8.6, -9.19, -9.97, -10.8, -11.59, -11.87, -11.93, -12.04, -12.38, -13.04, -14.08, -15.88, -17.66, -19.67, -21.8, -24.71, -27.43, -30.32, -31.33, -28.79, -26.73, -25.47, -24.92, -24.99, -25.4, -25.89, -26.45, -26.91, -27.61, -28.76, -31.04, -33.4, -35.02, -34.51, -32.78, -32.04, -32.18, -33.25, -36.24, -40.69, -50.16, -52.84, -43.3, -41.02, -39.92, -38.57, -37.15, -35.78, -34.8, -34.35, -34.63, -35.43, -36.63, -38.37, -39.6, -40.56, -41.41, -42.67, -43.81, -44.79, -45.51, -46.59, -48.39, -51.54, -52.8, -48.52, -45.24, -43.33, -42.26, -41.95, -41.47, -40.42, -38.7, -37.64, -37.23, -37.7, -39.99, -43.82, -46.29, -41.27, -36.42, -34.29, -33.22, -33.08, -33.83, -35.33, -37.59, -41.59, -45.97, -48.92, -43.47, -36.81, -33.03, -30.19, -28.06, -26.19, -25.2, -24.58, -24.25, -24.17, -24.27, -24.45, -24.68, -24.82, -24.88, -24.86, -24.77, -24.67, -24.58, -24.52, -24.51, -24.56, -24.65, -24.8, -25.07, -25.38, -25.81, -26.43, -27.52, -28.75, -30.38, -33.25, -36.62, -41.78, -45.41, -37.79, -33.42, -30.33, -27.98, -25.76, -24.43, -23.41, -22.65, -21.99, -21.66, -21.46, -21.38, -21.42, -21.58, -21.86, -22.41, -23.0, -23.72, -24.55, -25.69, -26.63, -27.56, -28.51, -29.82, -31.12, -32.85, -35.27, -40.15, -46.76, -45.72, -39.96, -36.01, -34.2, -33.01};
            if (MessmodusEnums.Modus.DTFDistance == m_modus)
            {
                for (int i = 0; i < DBWerte.Length; i++)
                {
                    float zahl = ZufallsDBwerte();
                    // Same quarter-scaled noise as the RTL branch.
                    float gamma = (float)Umrechnungen.DBnachGamma((float)(dBwerte[i] + zahl / 4.0));
                    DBWerte[i] = gamma;

                }
            }
            // Time mode reuses the distance table but flattens the tail.
            if (MessmodusEnums.Modus.Time == m_modus)
            {
                for (int i = 0; i < DBWerte.Length; i++)
                {
                    float zahl = ZufallsDBwerte();
                    float db = (float)(dBwerte[i] + zahl / 4.0);
                    // Points from index 251 on are fixed at -60 with no noise; of 517 points, 266
                    // are flattened this way.
                    if (i > 250)
                    {
                        db = -60;
                    }
                    float gamma = (float)Umrechnungen.DBnachGamma(db);
                    DBWerte[i] = gamma;
                }
            }
            return DBWerte;
        }
        /// <summary>
        /// Unlike SetStartFrequency and SetStopFrequency, this assignment leaves the calibration
        /// flag as it is.
        /// </summary>
        private void SetF1F2(double f1, double f2)
        {
            m_f1 = f1;
            m_f2 = f2;
        }
        /// <summary>
        /// Reset, PropVelSetzen, D2Eingeben and BandbreiteSetzen accept their input and change no
        /// state.
        /// </summary>
        public void Reset()
        {
        }
        public void PropVelSetzen(double p)
        { }
        public void D2Eingeben(double p1, double p2)
        {
        }
        /// <summary>
        /// Only a real change clears calibration: with m_f1 at 25, SetStartFrequency(25) keeps
        /// m_calon, while 30 clears it.
        /// </summary>
        public void SetStartFrequency(double f1)
        {
            if (m_f1 != f1)
            {
                m_calon = false;
            }
            m_f1 = f1;
        }
        /// <summary>
        /// Same rule as the start frequency, applied to m_f2.
        /// </summary>
        public void SetStopFrequency(double f2)
        {
            if (m_f2 != f2)
            {
                m_calon = false;
            }
            m_f2 = f2;
        }
        public void BandbreiteSetzen(double p)
        { }
        /// <summary>
        /// Includes the one-second pause of GerätÖffnen. It then sets RTL mode, so reads after Init
        /// yield the RTL table without a SetMessmodus call.
        /// </summary>
        public string Init()
        {
            string s = GerätÖffnen();
            m_modus = MessmodusEnums.Modus.RTL;
            return s;
        }
        /// <summary>
        /// There is no session, so closing does nothing.
        /// </summary>
        public void SessionClose()
        {
        }
        public bool Abbruch()
        {
            return m_abbruch;
        }
        public int SeriennummerCH1()
        {
            return m_serienNummer;
        }
        /// <summary>
        /// No driver exists, so the revision is an empty string.
        /// </summary>
        public string TreiberRevision()
        {
            return "";
        }
        /// <summary>
        /// Calibrations are not stored; KalLaden gives back the settings it is passed.
        /// </summary>
        public void KalSpeichern(string name, Data data, MarkerLimit markerLimit)
        {

        }
        public KalibrierErgebnis KalLaden(Data data, MarkerLimit markerLimit, string name)
        {
            return new KalibrierErgebnis(data, markerLimit);
        }
        /// <summary>
        /// In Transmission mode this returns 401 points. In any other mode it returns 517 points,
        /// shaped by whatever mode is current.
        /// </summary>
        public float[] TransmissionPunkteAuslesen()
        {
            if (MessmodusEnums.Modus.Transmission == m_modus)
            {
                return FrequencyMesspunkteGenerieren(401);
            }
            return FrequencyMesspunkteGenerieren(517);
        }
        /// <summary>
        /// Both arguments are ignored; the shape depends only on m_modus.
        /// </summary>
        public float[] DistanceAuslesen(double dB_m, double D2)
        {
            return DTFMesspunkteGenerieren(517);
        }
        /// <summary>
        /// The modus argument is ignored: FrequencyAuslesen(Modus.CL) while m_modus is RTL returns
        /// RTL data.
        /// </summary>
        public float[] FrequencyAuslesen(MessmodusEnums.Modus modus)
        {
            return FrequencyMesspunkteGenerieren(517);
        }
        /// <summary>
        /// Only the mode is kept; data is not read.
        /// </summary>
        public void SetMessmodus(Data data, MessmodusEnums.Modus modus)
        {
            m_modus = modus;
        }
        public bool KalStatusAbfragen()
        {
            return m_calon;
        }
        /// <summary>
        /// The open and short steps only pause for 500 ms and leave the calibration flag untouched.
        /// </summary>
        public void KalOpenAsync(Data data, MessmodusEnums.Modus modus)
        {
            System.Threading.Thread.Sleep(500);
        }
        public void KalShortAsync(Data data, MessmodusEnums.Modus modus)
        {
            System.Threading.Thread.Sleep(500);
        }
        /// <summary>
        /// The load step finishes a reflection calibration by setting the flag, whatever
        /// calibration state came before.
        /// </summary>
        public void KalLoadAsync(Data data, MessmodusEnums.Modus modus)
        {
            System.Threading.Thread.Sleep(500);
            m_calon = true;
        }
        /// <summary>
        /// Transmission calibration also sets the flag after the pause.
        /// </summary>
        public void KalTransmissionAsync(Data data)
        {
            System.Threading.Thread.Sleep(500);
            m_calon = true;
        }
        /// <summary>
        /// A new empty list on each call, so no stored calibrations ever appear.
        /// </summary>
        public List<string> GetDirectory()
        {
            return new List<string>();
        }
        /// <summary>
        /// Deleting does nothing since nothing is stored.
        /// </summary>
        public void MemmoryDelete(string Name)
        {
        }
    }
}
