/*
 * Drives a vector network analyzer through the ANVNA driver, using the session id that Init opens
 * in every later call. SetMessmodus and the calibration methods set up channel CH1 for frequency,
 * distance or transmission measurements. Each readout method triggers one sweep, fetches formatted
 * dB values from a trace and converts them with Umrechnungen.DBnachGamma, smoothing them first
 * when the device type read in Init is "MS46121A". Frequencies, bandwidth, propagation velocity
 * and distance are cached in m_messparameter, so a setter called with an unchanged value skips the
 * driver call. Calibration runs open, short, then load: KalOpenAsync sets the in-progress flag and
 * KalLoadAsync clears it.
 */
using System;
using System.Collections.Generic;
using Calvitro.Gamma;

namespace Remote_Plugin
{
    public class MS46121A : IMessgerät
    {
        /// <summary>
        /// Session handle filled by Init and passed to every driver and helper call in this class.
        /// </summary>
        uint m_sessionId;
        /// <summary>
        /// Only handed by reference to MS46121OpenShortLoad.KalOpenAsync; nothing in this class
        /// reads it.
        /// </summary>
        uint m_anzahlSplitPoints;
        /// <summary>
        /// Point count last read back from the instrument; DistanceAuslesen refuses to read when it
        /// differs from the requested count.
        /// </summary>
        uint m_anzahlMesspunkteIstWert;
        /// <summary>
        /// Point count last requested; it sizes the transmission buffer and sets the slope step in
        /// DistanceAuslesen.
        /// </summary>
        uint m_anzahlMesspunkteSollWert;
        /// <summary>
        /// True from the start of a calibration until its last step; while it is set,
        /// KalStatusAbfragen reports no active calibration.
        /// </summary>
        bool m_kalibrierungInArbeit = false;

        /// <summary>
        /// Set in Init from the first eight characters of the options string; smoothing runs only
        /// when it equals "MS46121A", so readouts before Init are never smoothed.
        /// </summary>
        string m_geräteTyp = "";
        /// <summary>
        /// Values last written to the instrument; each setter compares against them and skips equal
        /// values, and Reset zeroes all of them.
        /// </summary>
        MS46121Messparameter m_messparameter = new MS46121Messparameter();
        /// <summary>
        /// Raised by a failed Init and by SessionClose; callers poll it through Abbruch to leave
        /// their loops.
        /// </summary>
        bool m_abbruch = false;

        public MS46121A()
        {

        }

        #region Methoden

        #region PrivateMethoden

        /// <summary>
        /// Writes the sweep settings shared by the frequency and distance modes to CH1. F1 and F2
        /// are multiplied by 1e6 before sending, so 100 and 6000 become 100e6 and 6000e6. With the
        /// trigger mode set to hold, the readout methods start each sweep explicitly through
        /// ChannelTriggerSweep.
        /// </summary>
        private void SetGlobalSettings(Data data)
        {
            double start = data.F1 * 1e6;
            double stop = data.F2 * 1e6;
            uint punkte = data.Messgerät.Messpunkte;
            double bandWidth = data.Messgerät.BandbreiteInHz;
            var VNAChannel = "CH1:";
            ANVNA.SetAttributeViUInt32(m_sessionId, VNAChannel, ANVNA.ATTR_CHANNEL_MEASUREMENT_COUNT, 2u);
            ANVNA.SetAttributeViReal64(m_sessionId, VNAChannel, ANVNA.ATTR_CHANNEL_IF_BANDWIDTH, bandWidth);
            ANVNA.SetAttributeViUInt32(m_sessionId, VNAChannel, ANVNA.ATTR_CHANNEL_POINTS, punkte);
            ANVNA.SetAttributeViUInt32(m_sessionId, VNAChannel, ANVNA.ATTR_CHANNEL_TRIGGER_MODE, ANVNA.VAL_TRIGGER_MODE_HOLD);
            ANVNA.SetAttributeViReal64(m_sessionId, VNAChannel, ANVNA.ATTR_CHANNEL_STIMULUSRANGE_STOP, stop);
            ANVNA.SetAttributeViReal64(m_sessionId, VNAChannel, ANVNA.ATTR_CHANNEL_STIMULUSRANGE_START, start);
        }

        /// <summary>Setzt die Messdaten im Messgerät auf frequency daten.</summary>
        private void SetFrequencyDaten(Data data)
        {
            SetGlobalSettings(data);
            string channelName = "CH1:TR1";
            // Replaces the measurement count of two set by SetGlobalSettings with one, since this
            // mode sets up only trace TR1.
            ANVNA.SetAttributeViUInt32(m_sessionId, "CH1:", ANVNA.ATTR_CHANNEL_MEASUREMENT_COUNT, 1u);
            // TR1 gets ungated frequency-domain data in log-magnitude format; these are the dB
            // values FrequencyAuslesen fetches.
            ANVNA.SetTimeDomainType(m_sessionId, channelName, ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_TYPE_FREQUENCYNOTIMEGATE);
            ANVNA.ChannelMeasurementCreate(m_sessionId, channelName, 1, 1);
            ANVNA.SetAttributeViUInt32(m_sessionId, channelName, ANVNA.ATTR_CHANNEL_MEASUREMENT_FORMAT, ANVNA.VAL_ANRITSU_VNA_MEASUREMENT_LOG_MAG);
        }

        /// <summary>Kalibrierung Anzahl Messpunkte einstellen.</summary>
        /// <param name="anzahlPunkte">Die zu kalibrierenden Messpunkte,
        /// </param>
        private void AnzahlMesspunkteSetzen(uint anzahlPunkte)
        {
            // Stored before the helper sends it, so later read-backs can be compared against the
            // requested value.
            m_anzahlMesspunkteSollWert = anzahlPunkte;
            MS46121Messpunkte.AnzahlMesspunkteSetzen(anzahlPunkte, m_sessionId);
        }

        /// <summary>Stellt die Distanzmessung im Messgerät ein.</summary>
        private void SetDistance(Data data)
        {
            const int minDistance = 0;
            // When F1 and F2 sum to zero, the whole distance setup, including SetGlobalSettings,
            // is skipped and the instrument keeps its previous configuration.
            if (data.F1 + data.F2 == minDistance)
                return;

            SetGlobalSettings(data);

            // DistanceAuslesen, D2Eingeben and PropVelSetzen all address TR2, so this name must
            // stay in step with those methods.
            string traceTDR = "CH1:TR2";
            ANVNA.ChannelMeasurementCreate(m_sessionId,
                                            traceTDR,
                                            1,
                                            1);

            ANVNA.SetAttributeViUInt32(m_sessionId,
                                        traceTDR,
                                        ANVNA.ATTR_CHANNEL_MEASUREMENT_FORMAT,
                                        ANVNA.VAL_ANRITSU_VNA_MEASUREMENT_LOG_MAG);

            // A band-pass step response in distance units turns TR2 into a distance plot instead
            // of a frequency trace.
            ANVNA.SetTimeDomainType(m_sessionId,
                                    traceTDR,
                                    ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_TYPE_TIMEBANDPASS);

            ANVNA.SetTimeDomainResponse(m_sessionId,
                                        traceTDR,
                                        ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_RESPONSE_STEP);

            ANVNA.SetTimeDomainUnit(m_sessionId,
                                    traceTDR,
                                    ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_UNIT_DISTANCE);

            // The range and the nominal window both span 0 to data.D2. The cached D2 is not
            // updated here; in SetMessmodus, D2Eingeben follows and updates it.
            ANVNA.SetTimeDomainRangeStartStop(m_sessionId,
                                                traceTDR,
                                                0,
                                                data.D2);
            ANVNA.SetTimeDomainRangeProperties(m_sessionId,
                                                traceTDR,
                                                ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_WINDOWSHAPE_NOMINAL,
                                                0,
                                                data.D2);
        }
        #endregion

        #region IMessgerätMethoden

        public void KalSpeichern(string name, Data data, MarkerLimit markerLimit)
        {
            MS46121KalibrierungLadenSpeichern.KalSpeichern(name, data, markerLimit, m_sessionId);
        }

        public KalibrierErgebnis KalLaden(Data data, MarkerLimit markerLimit, string name)
        {
            // Passes both point counts and the parameter cache by reference, so the helper can
            // overwrite this object's state to match the loaded calibration.
            return MS46121KalibrierungLadenSpeichern.KalLaden(data, markerLimit, name, m_sessionId, ref m_anzahlMesspunkteIstWert, ref m_anzahlMesspunkteSollWert, ref m_messparameter);
        }

        /// <summary>Ließt die Distance Werte aus und rechnet sie um da im Gerät nur dB verfügbar sind.</summary>
        /// <param name="dBProMeter">Die maximale Skalierung im dB/m,
        /// </param>
        /// <param name="d2">Gibt den distanceWert an falls dieser auf 0 stehen sollte und somit auf Auto steht wird dieser Wert verwendet.
        /// </param>
        public float[] DistanceAuslesen(double dBProMeter, double d2)
        {
            int actNumberOfPoints = 0;
            float[] reflectionCoefficient = null;
            double tempValue;

            // A read-back count that differs from the requested one, or that lies outside 10 to
            // 20000, returns null without sweeping, so callers must handle null.
            m_anzahlMesspunkteIstWert = (uint)MesspunkteAnzahlAuslesen();

            if (m_anzahlMesspunkteIstWert != m_anzahlMesspunkteSollWert)
                return null;
            if (m_anzahlMesspunkteIstWert < 10 || m_anzahlMesspunkteIstWert > 20000)
                return null;

            ANVNA.ChannelTriggerSweep(m_sessionId, "CH1:", 8000);

            reflectionCoefficient = new float[m_anzahlMesspunkteIstWert];
            // Fetches one sweep of distance data from TR2 into a buffer sized by the read-back
            // count.
            ANVNA.ChannelMeasurementFetchFormatted(m_sessionId, "CH1:TR2",
                                                    (int)m_anzahlMesspunkteIstWert, reflectionCoefficient, out actNumberOfPoints);

            float[] distanceMessung = new float[(int)m_anzahlMesspunkteIstWert];
            // The per-point offset adds 2·dBProMeter·d2 dB in total across the trace. Example:
            // dBProMeter 0.5, d2 100 and 200 points give 0.5 dB per point, so point 10 gains 5 dB.
            tempValue = 2 * dBProMeter * d2 / m_anzahlMesspunkteSollWert;

            // Looping to the requested count equals looping to the read-back count, because the
            // check above returned null when they differ.
            for (int n = 0; n < m_anzahlMesspunkteSollWert; n++)
            {
                double dBDatapoint = reflectionCoefficient[n];

                // Raw values are clamped to the range -120 to -0.0001 dB; for example +2 dB
                // becomes -0.0001 and -130 dB becomes -120. The slope is added after clamping, so
                // -20 dB at point 10 with a 0.5 step becomes -15 dB.
                if (dBDatapoint > 0)
                    dBDatapoint = 0;
                if (dBDatapoint > -0.0001)
                    dBDatapoint = -0.0001;
                if (dBDatapoint < -120)
                    dBDatapoint = -120;

                dBDatapoint = dBDatapoint + tempValue * n;
                double gammaDatenPunkt = Umrechnungen.DBnachGamma(dBDatapoint);
                distanceMessung[n] = (float)gammaDatenPunkt;
            }

            return distanceMessung;
        }

        /// <summary>Ließt die Frequency Werte aus und rechnet sie um da im Gerät nur dB verfügbar sind.</summary>
        public float[] FrequencyAuslesen(MessmodusEnums.Modus Messmodus)
        {
            int actNumberOfPoints = 0;
            float[] reflectionCoefficient = null;

            // The result array is sized by the actual count the instrument reports.
            float[] frequencyMessung;

            // Re-sends the stored requested count and then reads it back; the buffers follow the
            // read-back value, and a count of zero yields empty arrays.
            AnzahlMesspunkteSetzen(m_anzahlMesspunkteSollWert);
            m_anzahlMesspunkteIstWert = (uint)MesspunkteAnzahlAuslesen();

            reflectionCoefficient = new float[(int)m_anzahlMesspunkteIstWert];
            frequencyMessung = new float[m_anzahlMesspunkteIstWert];

            ANVNA.ChannelTriggerSweep(m_sessionId, "CH1:", 8000);

            // Fetches one sweep from TR1, the trace set up by SetFrequencyDaten.
            ANVNA.ChannelMeasurementFetchFormatted(m_sessionId, "CH1:TR1",
                                                    (int)m_anzahlMesspunkteIstWert, reflectionCoefficient, out actNumberOfPoints);

            for (int n = 0; n < m_anzahlMesspunkteIstWert; n++)
            {
                float dBDatapoint = reflectionCoefficient[n];

                // Only positive values are clipped to 0 dB; unlike the distance readout, there is
                // no lower limit.
                if (dBDatapoint > 0)
                    dBDatapoint = 0;

                float gammaDatenPunkt = (float)Umrechnungen.DBnachGamma(dBDatapoint);
                frequencyMessung[n] = gammaDatenPunkt;
            }

            // Starts at 0 and carries the previous output that KurvenGlättung's end-of-array blend
            // uses.
            double frequencyMessungMitGlaettung = 0;
            if (m_geräteTyp == "MS46121A")
                for (int n = 0; n < m_anzahlMesspunkteIstWert; n++)
                {
                    // Writing in place is harmless because the forward averages read only later,
                    // not-yet-overwritten indices.
                    frequencyMessungMitGlaettung = KurvenGlättung(frequencyMessungMitGlaettung, frequencyMessung, n, 1);
                    frequencyMessung[n] = (float)frequencyMessungMitGlaettung;
                }

            System.Threading.Thread.Sleep(250);

            return frequencyMessung;
        }

        public float[] TransmissionPunkteAuslesen()
        {
            // With no requested count, nothing is swept and a one-element array holding 0 is
            // returned.
            if (m_anzahlMesspunkteSollWert == 0)
                return new float[1];

            ANVNA.ChannelTriggerSweep(m_sessionId, "CH1:", 80000);

            float[] messung = new float[m_anzahlMesspunkteSollWert];

            int actNumberOfPoints;
            // Transmission data come from trace CH1:Trace1, not from TR1 or TR2.
            ANVNA.ChannelMeasurementFetchFormatted(m_sessionId, "CH1:Trace1", messung.Length, messung, out actNumberOfPoints);

            // Frequency step between points. Example: F1Transmission 100, F2Transmission 6100 and
            // 601 points give a step of 10, so point i lies at 100 + 10i.
            double xWert = (m_messparameter.F2Transmission - m_messparameter.F1Transmission) / (m_anzahlMesspunkteSollWert - 1d);
            
            // Seeds the carry value that KurvenGlättung returns or blends near the end of the
            // array.
            double ausgabeWert = messung[1];
            if (m_geräteTyp == "MS46121A")
                for (int i = 0; i < m_anzahlMesspunkteSollWert; i++)
                {
                    // In the first pass, points above -50 dB are averaged with their right
                    // neighbour; weaker points stay raw. At the last index, stufe 3 repeats the
                    // previous output.
                    if (messung[i] > -50f)
                        ausgabeWert = KurvenGlättung(ausgabeWert, messung, i, 3);
                    else
                        ausgabeWert = KurvenGlättung(ausgabeWert, messung, i, 0);
                    messung[i] = (float)ausgabeWert;
                }

            // Refreshes the read-back count; the loop below still runs over messung.Length.
            m_anzahlMesspunkteIstWert = (uint)MesspunkteAnzahlAuslesen();

            // The second pass covers every element of messung.
            for (int i = 0; i < messung.Length; i++)
            {
                if (m_geräteTyp == "MS46121A")
                {
                    // The second pass smooths the first-pass results. Points above -60 dB use a
                    // three-point average below frequency 4000 and a five-point average from 4000
                    // up. With the step of 10 above, i = 389 (3990) uses three points and i = 390
                    // (4000) uses five.
                    if (messung[i] > -60d)
                    {
                       
                        if (xWert*i+m_messparameter.F1Transmission < 4000d)
                            ausgabeWert = KurvenGlättung(ausgabeWert, messung, i, 1);
                        else
                            ausgabeWert = KurvenGlättung(ausgabeWert, messung, i, 2);
                    }
                    else
                        ausgabeWert = KurvenGlättung(ausgabeWert, messung, i, 0);
                }
                else
                    ausgabeWert = messung[i];

                // If the device type does not match, each point is converted unsmoothed.
                double gammaDatenPunkt = Umrechnungen.DBnachGamma(ausgabeWert);
                messung[i] = (float)gammaDatenPunkt;
            }

            return messung;
        }

        /// <summary>Ist eine Glättung die sich nach Stufe richtet, desto mehr messpunkte desto stärker die Glättung.</summary>
        /// <param name="wert">Letzter Messwert,
        /// </param>
        /// <param name="messwert">Array an den gemessenwerten,
        /// </param>
        /// <param name="index">Aktueller Index,
        /// </param>
        /// <param name="stufe">Stärkegrad.
        /// </param>
        private static double KurvenGlättung(double wert, float[] messwert, int index, int stufe)
        {
            // Uses forward-looking moving averages over the current and following points. Near the
            // end, stufe 1 and 2 blend 0.6·previous + 0.4·current; for example, with length 10 and
            // stufe 2, index 5 averages indices 5 to 9, while index 6 blends. Any stufe other than
            // 0 to 3 yields 0.
            switch (stufe)
            {
                case 0:
                    return messwert[index];

                case 1:
                    if (index > messwert.Length - 3)
                        return (wert * 0.6 + messwert[index] * 0.4);
                    return (messwert[index] + messwert[index + 1] + messwert[index + 2]) / 3d;

                case 2:
                    if (index > messwert.Length - 5)
                        return (wert * 0.6 + messwert[index] * 0.4);
                    return (messwert[index] + messwert[index + 1] + messwert[index + 2]
                        + messwert[index + 3] + messwert[index + 4]) / 5d;

                case 3:
                    // At the last index there is no right neighbour, so the previous output is
                    // repeated.
                    if (index > messwert.Length - 2)
                        return wert;
                    return (messwert[index] + messwert[index + 1]) / 2d;
            }
            return 0d;
        }

        /// <summary>Liest die Seriennummer für den Kanal CH1 aus.</summary>
        public int SeriennummerCH1()
        {
            uint tempData;
            // The unsigned serial is returned cast to int.
            ANVNA.GetAttributeViUInt32(m_sessionId, "CH1:", ANVNA.ATTR_INSTRUMENT_SERIAL_NUMBER, out tempData);
            return (int)tempData;
        }

        /// <summary>Liest die Seriennummer für den Kanal CH2 aus, falls dieser vorhanden ist.</summary>
        private string SeriennummerCH2()
        {
            uint tempData;
            // Init calls this only when AnzahlUnitsAuslesen reports two units.
            ANVNA.GetAttributeViUInt32(m_sessionId, "CH2:", ANVNA.ATTR_INSTRUMENT_SERIAL_NUMBER, out tempData);

            return tempData.ToString();
        }

        /// <summary>Frag die Anzahl an Units am Drehschalter ab.</summary>
        private int AnzahlUnitsAuslesen()
        {
            uint anzahl = 0;

            // The channel spec ":" asks for the instrument-wide channel count, which Init treats
            // as the number of units.
            ANVNA.GetAttributeViUInt32(m_sessionId, ":", ANVNA.ATTR_CHANNEL_COUNT, out anzahl);
            return (int)anzahl;
        }

        /// <summary>Setzt das Messgerät auf Factory Preset Werte zurück und setzt die Variablen zurück.</summary>
        public void Reset()
        {
            // Resets the instrument and zeroes the parameter cache; the point counts and the
            // calibration flag keep their values.
            MS46121AReset.Reset(m_sessionId, m_messparameter);
        }

        /// <summary>Frag die im Messgerät Hinterlegten Messpunkten ab.</summary>
        public int MesspunkteAnzahlAuslesen()
        {
            m_anzahlMesspunkteIstWert = (uint)MS46121Messpunkte.MesspunkteAnzahlAuslesen(m_sessionId);
            return (int)m_anzahlMesspunkteIstWert;
        }
        
        /// <summary>Setzt die distance im Mesgerät.</summary>
        public void D2Eingeben(double d1, double d2)
        {
            // Only d2 is compared with the cache, so a call that changes only d1 is skipped.
            if (d2 == m_messparameter.D2)
                return;
            m_messparameter.D2 = d2;
            ANVNA.SetTimeDomainRangeStartStop(m_sessionId, "CH1:TR2", d1, d2);
        }

        /// <summary>Setzt die PropVel im Messgerät.</summary>
        public void PropVelSetzen(double propVel)
        {
            if (propVel == m_messparameter.PropVel)
                return;
            m_messparameter.PropVel = propVel;

            double konstate = 0;
            // The square of the inverse velocity is sent as the dielectric value of TR2; propVel
            // 0.66 gives 1/0.4356 ≈ 2.296.
            konstate = 1 / propVel * (1 / propVel);
            ANVNA.SetPowerControlDielectric(m_sessionId, "CH1:TR2", ANVNA.VAL_ANRITSU_VNA_DIELECTRIC_OTHER, konstate);
        }

        /// <summary>Fragt ab, ob eine Kalibrierung aktiv ist.</summary>
        public bool KalStatusAbfragen()
        {
            // While a calibration runs, this reports false without querying the instrument;
            // otherwise any nonzero status means active.
            if (m_kalibrierungInArbeit)
                return false;

            ushort status = 0;
            ANVNA.GetCalStatus(m_sessionId, "CH1:", out status);
            if (status == 0)
                return false;

            return true;
        }

        /// <summary>Frag ob der Thread innerhalb einer Schleife oder der Task beendet werden soll.</summary>
        public bool Abbruch()
        {
            return m_abbruch;
        }

        /// <summary>Baut die Verbindung zum VNA auf.</summary>
        public string Init()
        {
            try
            {
                // A nonzero return or an exception raises m_abbruch and returns an error text;
                // callers can tell failure from success only by the returned string.
                if (ANVNA.InitWithOptions("TCPIP::127.0.0.1::SOCKET", 0, 0, "", out m_sessionId) != 0)
                {
                    m_abbruch = true;
                    return "Error while initialising the driver!";
                }
            }
            catch
            {
                m_abbruch = true;
                return "Error Could not connect to device!";
            }

            // The instrument is reset before the revision query; the later Reset() call resets it
            // again and zeroes the cache.
            ANVNA.reset(m_sessionId);

            string identifierString;
            string optionsString;
            if (ANVNA.revision_query(m_sessionId, out identifierString, out optionsString) != 0)
            {
                m_abbruch = true;
                return "Error Init";
            }
            var einstellbareSeriennummer = "1";
            // With two units, the CH2 serial and "2" are appended to the options string, each
            // after a comma.
            if (AnzahlUnitsAuslesen() == 2)
            {
                einstellbareSeriennummer = "2";
                optionsString = $"{optionsString},{SeriennummerCH2()},{einstellbareSeriennummer}";
            }
            Reset();

            // The first eight characters become the device type that enables smoothing.
            m_geräteTyp = optionsString.Substring(0, 8);
            return optionsString;
        }
        #endregion

        /// <summary>Setzt die Startfrequenz im Messgerät.</summary>
        public void SetStartFrequency(double startFrequency)
        {
            // The cache keeps the caller's unit and the instrument receives the value times 1e6.
            // After Reset the cache is 0, so a call with 0 is skipped.
            if (startFrequency == m_messparameter.F1)
                return;
            m_messparameter.F1 = startFrequency;
            ANVNA.SetAttributeViReal64(m_sessionId, "CH1:", ANVNA.ATTR_CHANNEL_STIMULUSRANGE_START, startFrequency * 1e6);
        }
        
        /// <summary>Setzt die Endfrequenz im Messgerät.</summary>
        public void SetStopFrequency(double stopFrequency)
        {
            if (stopFrequency == m_messparameter.F2)
                return;
            m_messparameter.F2 = stopFrequency;
            ANVNA.SetAttributeViReal64(m_sessionId, "CH1:", ANVNA.ATTR_CHANNEL_STIMULUSRANGE_STOP, stopFrequency * 1e6);
        }
        
        /// <summary>Setzt die Bandbreite des Messgerätes.</summary>
        public void BandbreiteSetzen(double bandbreite)
        {
            if (bandbreite == m_messparameter.Bandbreite)
                return;
            m_messparameter.Bandbreite = bandbreite;
            // Bandwidth is sent unscaled, unlike the frequencies.
            ANVNA.SetAttributeViReal64(m_sessionId, "CH1:", ANVNA.ATTR_CHANNEL_IF_BANDWIDTH, bandbreite);
        }

        /// <summary>Trennt die Virtuelle Session zum Messgerät.</summary>
        public void SessionClose()
        {
            // Closes the driver session and raises m_abbruch; m_sessionId still holds the old
            // handle.
            ANVNA.close(m_sessionId);
            m_abbruch = true;
        }

        /// <summary>Startet die Kalibriervorgänge eintsprechnd der Messmoduseingabe asyncron.</summary>
        public void KalOpenAsync(Data data, MessmodusEnums.Modus modus)
        {
            // Resetting first zeroes the cache, so each setter in SetMessmodus writes any nonzero
            // value before the open step.
            Reset();
            m_kalibrierungInArbeit = true;
            SetMessmodus(data, modus);
            MS46121OpenShortLoad.KalOpenAsync(data, modus, m_sessionId, ref m_anzahlSplitPoints);
        }
        
        /// <summary>Startet die Kalibriervorgänge eintsprechnd der Messmoduseingabe asyncron.</summary>
        public void KalShortAsync(Data data, MessmodusEnums.Modus modus)
        {
            // The short step does no setup of its own and relies on the configuration made by
            // KalOpenAsync.
            MS46121OpenShortLoad.KalShortAsync(data, modus, m_sessionId);
        }
        
        /// <summary>Startet die Kalibriervorgänge eintsprechnd der Messmoduseingabe asyncron.</summary>
        public void KalLoadAsync(Data data, MessmodusEnums.Modus modus)
        {
            MS46121OpenShortLoad.KalLoadAsync(data, modus, m_sessionId);
            // After the load step, the distance modes rerun SetDistance to rebuild TR2; clearing
            // the flag then ends the calibration.
            if ((modus == MessmodusEnums.Modus.RTD) || (modus == MessmodusEnums.Modus.Time))
                SetDistance(data);
            m_kalibrierungInArbeit = false;
        }
        
        /// <summary>Startet die Transmissionkalibrirung asyncron.</summary>
        public void KalTransmissionAsync(Data data)
        {
            m_kalibrierungInArbeit = true;
            SetStartFrequency(data.F1);
            SetStopFrequency(data.F2);
            BandbreiteSetzen(data.Messgerät.BandbreiteInHz);
            MS46121SetTransmission.SetTransmission(m_sessionId);
            // Both counts are set directly from MesspunkteTransmission without sending them to the
            // instrument here.
            m_anzahlMesspunkteIstWert = data.Messgerät.MesspunkteTransmission;
            m_anzahlMesspunkteSollWert = data.Messgerät.MesspunkteTransmission;
            MS46121OpenShortLoad.TransmissionKalibrierung(data, m_messparameter, m_sessionId);
            m_kalibrierungInArbeit = false;
        }

        /// <summary>Setzt das Messgerät in Transmission oder Frequency Messmodus.</summary>
        public void SetMessmodus(Data data, MessmodusEnums.Modus modus)
        {
            // Modes not listed leave the instrument unchanged.
            switch (modus)
            {
                case MessmodusEnums.Modus.RTL:              //gereflektedSweep
                case MessmodusEnums.Modus.CL:               //capLoad
                case MessmodusEnums.Modus.VSWR:
                    {
                        AnzahlMesspunkteSetzen(data.Messgerät.Messpunkte);
                        SetStartFrequency(data.F1);
                        SetStopFrequency(data.F2);
                        BandbreiteSetzen(data.Messgerät.BandbreiteInHz);
                        SetFrequencyDaten(data);
                        break;
                    }
                case MessmodusEnums.Modus.Time:
                case MessmodusEnums.Modus.RTD:              //gereflektedZeitbereich
                    {
                        AnzahlMesspunkteSetzen(data.Messgerät.Messpunkte);
                        // Distance modes do not call the frequency setters; SetDistance writes the
                        // range from data through SetGlobalSettings, leaving the cached F1 and F2
                        // unchanged.
                        PropVelSetzen(data.Verk);
                        BandbreiteSetzen(data.Messgerät.BandbreiteInHz);
                        SetDistance(data);
                        D2Eingeben(0, data.D2);
                        break;
                    }
                case MessmodusEnums.Modus.Transmission:
                    {
                        SetStartFrequency(data.F1);
                        SetStopFrequency(data.F2);
                        BandbreiteSetzen(data.Messgerät.BandbreiteInHz);
                        MS46121SetTransmission.SetTransmission(m_sessionId);
                        // For transmission, the point count is set after MS46121SetTransmission
                        // has run.
                        AnzahlMesspunkteSetzen(data.Messgerät.MesspunkteTransmission);
                        break;
                    }
            }
        }

        //Director not supported for this VNA
        public List<string> GetDirectory()
        {
            return new List<string>();
        }

        public void MemmoryDelete(string Name)
        {

        }
        #endregion
    }
}
