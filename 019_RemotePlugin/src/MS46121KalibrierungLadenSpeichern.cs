/*
 * Saves and restores the instrument's channel-1 setup under a name: six height limits, the sweep
 * settings, the markers and, on the reflection path, a marker bit mask. KalSpeichern and KalLaden
 * choose a path by name, with a name ending in "cha" taking the transmission path and any other
 * name the reflection path. Saving writes limits and markers into the device session and then
 * stores the channel state under the name. Loading recalls that state and reads the same values
 * back into the shared Data and MarkerLimit objects. Both sides use one limit layout: limits 1–6
 * are user limits, limit 7 holds F1, F2, Top, Bottom and a mode code, and limit 8 holds the CL
 * averaging span and marker bit mask.
 */
using System;

namespace Remote_Plugin
{
    internal static class MS46121KalibrierungLadenSpeichern
    {
        public static void KalSpeichern(string name, Data data, MarkerLimit markerLimit, uint sessionId)
        {
            // A name ending in "cha" marks a transmission setup. Any other name is saved as a
            // reflection setup, but only while the current mode is not transmission.
            if (name.EndsWith("cha", StringComparison.Ordinal))
            {
                TransmissionKalSpeichern(name, data, markerLimit, sessionId);
            }
            else
            {
                if (data.Enums.MessModus != MessmodusEnums.Modus.Transmission)
                    KalibrierungSpeichern(name, data, markerLimit, sessionId);
            }
        }

        /// <summary>
        /// Resets the device first, then loads one of the two paths. Only the reflection path
        /// writes the two point-count refs and sets the channel to the target count; the
        /// transmission path leaves both refs unchanged and fills messparameter instead. An empty
        /// name always takes the reflection path.
        /// </summary>
        public static KalibrierErgebnis KalLaden(Data data, MarkerLimit markerLimit, string name,
            uint sessionId,ref uint anzahlMesspunkteIstWert, ref uint anzahlMesspunkteSollWert, ref MS46121Messparameter messparameter)
        {
            MS46121AReset.Reset(sessionId,messparameter);
            if (name != "" && name.EndsWith("cha", StringComparison.Ordinal))
            {
                TransmissionKalibrierungLaden(name, data, markerLimit, sessionId, ref messparameter);
            }
            else
            {
                string channelName = "CH1:";                //Speicherstelle festlegen

                ANVNA.ChannelRecallState(sessionId, channelName, name);  //Speicherstelle Laden

                // The actual point count is read right after the recall, before KalibrierungLaden
                // picks the target count.
                anzahlMesspunkteIstWert = (uint)MS46121Messpunkte.MesspunkteAnzahlAuslesen(sessionId);

                string trace = channelName + "TR1";

                // Reads limit 7 here for Top, Bottom, F1 and F2 in MHz. KalibrierungLaden reads
                // the same limit again and also decodes its mode code.
                ANVNA.GetLimit(sessionId, trace, 7u,
                    out double f1XVal, out double f2XVal,
                    out float topYVal, out float bottomYVal,
                    out float enumYVal, out uint stimulusTypYVal
                );
                data.Top = topYVal;
                data.Bottom = bottomYVal;
                data.F1 = f1XVal / 1e+06;
                data.F2 = f2XVal / 1e+06;

                KalibrierungLaden(data, markerLimit, name, sessionId, ref anzahlMesspunkteSollWert);
                // Must follow KalibrierungLaden, which sets anzahlMesspunkteSollWert from the
                // loaded mode; the device is then switched to that count.
                MS46121Messpunkte.AnzahlMesspunkteSetzen(anzahlMesspunkteSollWert, sessionId);
                return new KalibrierErgebnis(data, markerLimit);
            }
            // Reached only on the transmission path.
            return new KalibrierErgebnis(data, markerLimit);
        }
        #region TransKalStore

        /// <summary>
        /// Stores the transmission setup in a fixed order: it clears the trace's limits, writes the
        /// six user limits with mask 0, then the sweep limit, then six markers, and finally saves
        /// the channel state under the name. Limit frequencies are converted from MHz to Hz by
        /// multiplying by 1e6, and LimitIsOn becomes 1 or 0 in the on slot.
        /// </summary>
        private static void TransmissionKalSpeichern(string name, Data data, MarkerLimit markerLimit, uint sessionId)
        {
            string trace = "CH1:Trace1";

            ANVNA.ClearAllLimits(sessionId, trace);

            for (int i = 0; i < 6; i++)
            {
                float f1Wert = (float)markerLimit.LimitDaten.LimitStart[i] * 1e+06f;
                float f2Wert = (float)markerLimit.LimitDaten.LimitStop[i] * 1e+06f;
                float yWert = (float)markerLimit.LimitDaten.LimitHöhe[i];
                float ison = 0;
                float mask = 0;
                if (markerLimit.LimitDaten.LimitIsOn[i])
                {
                    ison = 1;
                }

                ANVNA.AddLimit(sessionId, trace, f1Wert, f2Wert, yWert, mask, ison, (uint)ANVNA.VAL_ANRITSU_VNA_LIMIT_TYPE_LOWER);
            }

            // The on slot of this sweep limit is fixed at 1, not a mode code;
            // TransmissionKalibrierungLaden ignores that slot and sets the mode to Transmission
            // itself. No marker bit-mask limit is written on this path, so marker on/off is stored
            // only through SetMarkerState.
            ANVNA.AddLimit(sessionId, trace, data.F1 * 1e+06, data.F2 * 1e+06, (float)data.Top, (float)data.Bottom, 1, (uint)ANVNA.VAL_ANRITSU_VNA_LIMIT_TYPE_LOWER);            //limit für messparameter trans

            // Markers are numbered 1–6 on the device and 0–5 in the arrays. Each point position is
            // turned into a frequency across F1–F2 using the transmission point count, then scaled
            // to Hz.
            for (uint i = 1; i < 7; i++)
            {
                int position = markerLimit.MarkerDaten.MarkerPointPosition[i - 1];

                double frequenz_Trans = RemoteUmrechner.PointNachWert(data.F1, data.F2, position, (int)data.Messgerät.MesspunkteTransmission);

                ANVNA.SetMarkerFrequency(sessionId, trace, i, frequenz_Trans * 1e+06);

                ushort onOff = 0;

                if (markerLimit.MarkerDaten.MarkerIsOn[i - 1])
                {
                    onOff = 1;
                }
                ANVNA.SetMarkerState(sessionId, trace, i, onOff);
            }

            // Saving the state comes last so that the limits and markers written above are part of
            // it.
            ANVNA.ChannelSaveState(sessionId, "CH1:", name);
        }

        /// <summary>
        /// Restores a transmission setup by reversing TransmissionKalSpeichern. It reads limits
        /// 1–6, sweep limit 7 and six markers back into Data, MarkerLimit and messparameter, then
        /// reads whether calibration is active.
        /// </summary>
        private static void TransmissionKalibrierungLaden(string name, Data data, MarkerLimit markerLimit, uint sessionId, ref MS46121Messparameter messparameter)
        {
            string trace = "CH1:Trace1";

            // The flag stays true while settings are read and is cleared at the end; if a device
            // call throws in between, it stays set.
            data.SettingsEinlesen = true;

            // The transmission measurements are created before the named state is recalled.
            MS46121SetTransmission.SetTransmission(sessionId);

            ANVNA.ClearAllLimits(sessionId, trace);

            ANVNA.ChannelRecallState(sessionId, "CH1:", name);

            // Frequencies come back in Hz and are divided by 1e6 to get MHz; any nonzero on value
            // counts as on.
            for (int i = 1; i < 7; i++)
            {
                ANVNA.GetLimit(sessionId, trace, (uint)i, out double f1Wert, out double f2Wert, out float topWert, out float botWert, out float ison, out uint stimulus);


                bool is_on = true;
                if (ison == 0)
                {
                    is_on = false;
                }
                markerLimit.LimitDaten.LimitIsOn[i - 1] = is_on;
                markerLimit.LimitDaten.LimitStart[i - 1] = f1Wert / 1e+06;
                markerLimit.LimitDaten.LimitStop[i - 1] = f2Wert / 1e+06;
                markerLimit.LimitDaten.LimitHöhe[i - 1] = topWert;
            }

            float limitnr = 7f; // limit in register 7

            // The on slot of limit 7 is read into limitnr and not used; the mode is forced to
            // Transmission below.
            ANVNA.GetLimit(sessionId, trace, (uint)limitnr, out double val1, out double val2, out float top, out float bott, out limitnr, out uint stimTyp);
            data.Top = top;
            data.Bottom = bott;
            data.F1 = val1 / 1e+06;
            data.F2 = val2 / 1e+06;
            data.Enums.MessModus = MessmodusEnums.Modus.Transmission;


            // Copies the loaded span into messparameter, which the caller receives by ref.
            messparameter.F1 = data.F1;
            messparameter.F2 = data.F2;
            // Markerdaten einlesen

            for (uint i = 1; i < 7; i++)
            {
                ANVNA.GetMarkerFrequency(sessionId, trace, i, out double wert);      //WertABrufen

                // The frequency in Hz is scaled to MHz and mapped back to a point index over F1–F2
                // using the transmission point count. A negative index is clamped to 0.
                int position = RemoteUmrechner.WertNachPoint(data.F1, data.F2, (wert / 1e+06), (int)data.Messgerät.MesspunkteTransmission); // Position berechnen

                if (position < 0)
                    position = 0;

                markerLimit.MarkerDaten.MarkerPointPosition[i - 1] = position; //In Datenarray legen

                ANVNA.GetMarkerState(sessionId, trace, i, out ushort ons);

                bool on = true;
                if (ons == 0)
                {
                    on = false;
                }
                markerLimit.MarkerDaten.MarkerIsOn[i - 1] = on;
            }

            // Any nonzero value sets KalOn.
            ANVNA.GetCalActive(sessionId, "CH1:", out ushort calOn);

            if (calOn == 0)
            {
                data.KalOn = false;
            }
            else
            {
                data.KalOn = true;
            }

            ANVNA.GetCalStatus(sessionId, "CH1:", out ushort status);
            data.SettingsEinlesen = false;
        }

        #endregion

        #region Storekalibrierung


        /// <summary>
        /// Stores a reflection setup on CH1. TR1 carries the limits and frequency markers, and TR2
        /// carries the markers used in CL and Time modes. Limits 1–6 are written first, then limit
        /// 7 with the sweep and mode code, then limit 8 with the CL averaging span and marker bit
        /// mask; KalibrierungLaden reads them back under the same numbers.
        /// </summary>
        private static void KalibrierungSpeichern(string name, Data data, MarkerLimit markerlimit, uint sessionId)
        {
            string channel = "CH1:";                                    //Channel 
            string trace = channel + "TR1";                             //Trace 1
            string trace2 = channel + "TR2";                             //Trace 2

            ANVNA.ClearAllLimits(sessionId, trace);                     //Limits löschen

            float val;
            byte maxMarkerValue;

            for (int i = 1; i < 7; i++)      //1-6 Höhenlimits speichern
            {
                float f1Wert = (float)markerlimit.LimitDaten.LimitStart[i - 1] * 1e+06f;
                float f2Wert = (float)markerlimit.LimitDaten.LimitStop[i - 1] * 1e+06f;
                float yWert = (float)markerlimit.LimitDaten.LimitHöhe[i - 1];
                float ison = 0;
                float mask = 0;

                // In CL and Time modes the limit edges are stored offset by the instrument's F1,
                // and KalibrierungLaden subtracts it again. Example: LimitStart 5 and Messgerät.F1
                // 100 give 105, stored as 1.05e8 Hz.
                if (data.Enums.MessModus == MessmodusEnums.Modus.CL || MessmodusEnums.Modus.Time == data.Enums.MessModus)
                {
                    f1Wert += (float)data.Messgerät.F1 * 1e+06f;
                    f2Wert += (float)data.Messgerät.F1 * 1e+06f;
                }

                if (i == 1)
                {
                    // Limit 1 carries DBM in its mask slot as yWert minus DBM. Example: DBM 2.5
                    // and height -10 give mask -12.5; the loader takes |mask - height| = 2.5, so a
                    // negative DBM comes back positive.
                    mask = (float)(0 - data.DBM + yWert);
                }

                if (markerlimit.LimitDaten.LimitIsOn[i - 1])
                {
                    ison = 1;
                }
                ANVNA.AddLimit(sessionId, trace, f1Wert, f2Wert, yWert, mask, ison, (uint)ANVNA.VAL_ANRITSU_VNA_LIMIT_TYPE_LOWER);
            }

            val = 0;
            // The mode code goes into the on slot of limit 7 and is decoded by the matching table
            // in KalibrierungLaden. A mode not listed stores 0, which the loader does not map, so
            // the current mode is kept.
            switch (data.Enums.MessModus)
            {
                case MessmodusEnums.Modus.CL: val = 1;
                    break;
                case MessmodusEnums.Modus.DTF: val = 2;
                    break;
                case MessmodusEnums.Modus.RTL: val = 3;
                    break;
                case MessmodusEnums.Modus.Time: val = 6;
                    break;
                case MessmodusEnums.Modus.Transmission: val = 7;
                    break;
                case MessmodusEnums.Modus.VSWR: val = 8;
                    break;
            }            

            ANVNA.AddLimit(sessionId, trace, data.F1 * 1e+06, data.F2 * 1e+06, (float)data.Top, (float)data.Bottom, val, (uint)ANVNA.VAL_ANRITSU_VNA_LIMIT_TYPE_LOWER);            //limit für messparameter

            // Marker i being on sets bit i of this byte, because BitSetzen(i + 1) adds 1 << i.
            // Example: markers 1 and 3 on give 2 + 8 = 10, and CheckBit(value, i) reverses this on
            // load. Bit 0 is never set.
            maxMarkerValue = 0;
            for (int i = 1; i < 7; i++)
            {
                if (markerlimit.MarkerDaten.MarkerIsOn[i - 1])
                {
                    maxMarkerValue = ByteKonvertierungen.BitSetzen(i + 1, maxMarkerValue);
                }
            }

            // The marker byte is carried as a float in the top slot of this limit.
            ANVNA.AddLimit(sessionId, trace, data.CLMittelungF1 * 1e+06, data.CLMittelungF2 * 1e+06, (float)maxMarkerValue, 0, 0, (uint)ANVNA.VAL_ANRITSU_VNA_LIMIT_TYPE_LOWER);        //Limit für Markeranzeigeart

            for (uint i = 1; i < 7; i++)
            {
                int position = markerlimit.MarkerDaten.MarkerPointPosition[i - 1];

                if (data.Enums.MessModus == MessmodusEnums.Modus.CL || MessmodusEnums.Modus.Time == data.Enums.MessModus)
                {
                    uint option = 0;
                    // In CL and Time the marker is placed on TR2 at a value between 0 and D2,
                    // derived from its point position and the reflection point count. Other modes
                    // set a frequency in Hz on TR1.
                    double d2 = RemoteUmrechner.PointNachWert(0, data.D2, position, (int)data.Messgerät.Messpunkte);
                    ANVNA.SetMarkerPosition(sessionId, trace2, i, option, d2);
                    ushort onOff = 0;

                    if (markerlimit.MarkerDaten.MarkerIsOn[i - 1])
                    {
                        onOff = 1;
                    }
                    ANVNA.SetMarkerState(sessionId, trace2, i, onOff);
                }
                else
                {
                    double frequenz = RemoteUmrechner.PointNachWert(data.F1, data.F2, position, (int)data.Messgerät.Messpunkte);
                    ANVNA.SetMarkerFrequency(sessionId, trace, i, frequenz * 1e+06);

                    ushort onOff = 0;
                    if (markerlimit.MarkerDaten.MarkerIsOn[i - 1])
                    {
                        onOff = 1;
                    }
                    ANVNA.SetMarkerState(sessionId, trace, i, onOff);
                }
            }
            ANVNA.ChannelSaveState(sessionId, channel, name);
        }
        #endregion

        #region KalLaden
        /// <summary>
        /// Restores a reflection setup after ChannelRecallState. It reads limits 1–6 and DBM, the
        /// sweep and mode from limit 7, the x unit and target point count from the mode, and the CL
        /// averaging span and marker byte from limit 8. It then reads the markers and, in CL and
        /// Time, the TR2 range and velocity factor. The mode must be decoded before anything that
        /// branches on it, and D2 must be read before TR2 markers are converted.
        /// </summary>
        private static void KalibrierungLaden(Data data, MarkerLimit markerLimit, string name, uint sessionId, ref uint anzahlMesspunkteSollWert)
        {
            var message = string.Empty;
            string channelName = "CH1:";                //Speicherstelle festlegen
            string trace = channelName + "TR1";         //Marker Frequenz einlesen
            string trace2 = channelName + "TR2";         //Marker Meter einlesen

            //1-6 Höhen Limits laden
            for (int i = 1; i < 7; i++)
            {
                ANVNA.GetLimit(sessionId, trace, (uint)i, out double f1Wert, out double f2Wert,
                    out float yWert, out float masks, out float ison, out uint stimulus_Typ);

                if (i == 1)         //Zerobase auslesen limit1
                {
                    data.DBM = Math.Round(Math.Abs((masks - yWert)), 3);
                }

                bool is_On = true;
                if (ison == 0)
                {
                    is_On = false;
                }
                markerLimit.LimitDaten.LimitIsOn[i - 1] = is_On;
                markerLimit.LimitDaten.LimitStart[i - 1] = f1Wert / 1e+06;
                markerLimit.LimitDaten.LimitStop[i - 1] = f2Wert / 1e+06;
                markerLimit.LimitDaten.LimitHöhe[i - 1] = yWert;
            }

            //Limit einstellungen ablesen, f1, f2 Auslösung, Top, Bottom

            uint limitnr = 7; // limit in register 7

            ANVNA.GetLimit(sessionId, trace, limitnr, out double val1, out double val2, out float top, out float bott, out float stimulus, out uint stimTyp);
            data.Top = top;
            data.Bottom = bott;
            data.F1 = val1 / 1e+06;
            data.F2 = val2 / 1e+06;
            // Inverse of the save table; an unknown code leaves MessModus as it was.
            switch ((int)stimulus)
            {
                case 1: data.Enums.MessModus = MessmodusEnums.Modus.CL; break;
                case 2: data.Enums.MessModus = MessmodusEnums.Modus.DTF; break;
                case 3: data.Enums.MessModus = MessmodusEnums.Modus.RTL; break;
                case 6: data.Enums.MessModus = MessmodusEnums.Modus.Time; break;
                case 7: data.Enums.MessModus = MessmodusEnums.Modus.Transmission; break;
                case 8: data.Enums.MessModus = MessmodusEnums.Modus.VSWR; break;
            }
            // DTF uses metres, Time uses nanoseconds, and every other mode uses MHz.
            switch ((int)data.Enums.MessModus)
            {
                case (int)MessmodusEnums.Modus.DTF: data.Enums.EinheitX = MessmodusEnums.EinheitX.m; break;
                case (int)MessmodusEnums.Modus.Time: data.Enums.EinheitX = MessmodusEnums.EinheitX.ns; break;
                default: data.Enums.EinheitX = MessmodusEnums.EinheitX.MHz; break;
            }               
    
            // The target point count is returned to KalLaden, which writes it to the device.
            if (data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
            {
                anzahlMesspunkteSollWert = data.Messgerät.MesspunkteTransmission;
            }
            else
            {
                anzahlMesspunkteSollWert = data.Messgerät.Messpunkte;
            }

            // Undoes the F1 offset added at save time and rounds to two decimals, e.g. 105 - 100 =
            // 5.
            if (data.Enums.MessModus == MessmodusEnums.Modus.CL || MessmodusEnums.Modus.Time == data.Enums.MessModus)
            {
                for (int i = 0; i < 6; i++)
                {
                    markerLimit.LimitDaten.LimitStart[i] -= data.Messgerät.F1;
                    markerLimit.LimitDaten.LimitStop[i] -= data.Messgerät.F1;
                    markerLimit.LimitDaten.LimitStart[i] = Math.Round(markerLimit.LimitDaten.LimitStart[i], 2);
                    markerLimit.LimitDaten.LimitStop[i] = Math.Round(markerLimit.LimitDaten.LimitStop[i], 2);
                }
            }

            //Limitwerte Mittelung CL Block, Standart cl block, 4 macht keinen Sinn

            ANVNA.GetLimit(sessionId, trace, 8u,
                out double mfv1, out double mfv2,
                out float maxSpalte, out float nullAmp, out float nullStimTyp, out uint stimTyp2);
            // Limit 8 also yields maxSpalte, the marker bit mask that is decoded after the marker
            // loop.
            data.CLMittelungF1 = mfv1 / 1e+06;
            data.CLMittelungF2 = mfv2 / 1e+06;

            if (data.Enums.MessModus == MessmodusEnums.Modus.CL || MessmodusEnums.Modus.Time == data.Enums.MessModus)
            {
                // Only the stop value is kept, rounded to two decimals, as D2 for the TR2 marker
                // conversion below.
                ANVNA.GetTimeDomainRangeStartStop(sessionId, trace2, out double z1, out double z2);
                data.D2 = Math.Round(z2, 2);
                uint val;

                ANVNA.GetTimeDomainType(sessionId, trace2, out val);
            }

            for (uint i = 1; i < 7; i++)         //Alle Marker auslesen 
            {
                if (data.Enums.MessModus == MessmodusEnums.Modus.CL || MessmodusEnums.Modus.Time == data.Enums.MessModus)
                {
                    uint zahl = 0;
                    double val = 0;
                    ANVNA.GetMarkerPosition(sessionId, trace2, i, ref zahl, ref val);

                    // The TR2 marker value is mapped to a point over 0–D2, and a negative index is
                    // clamped to 0. MarkerFrequenzOderMeter is reset to 0 on both branches.
                    int position = RemoteUmrechner.WertNachPoint(0, data.D2, val, (int)data.Messgerät.Messpunkte);
                    if (position < 0)
                        position = 0;

                    markerLimit.MarkerDaten.MarkerPointPosition[i - 1] = position;
                    markerLimit.MarkerDaten.MarkerFrequenzOderMeter[i - 1] = 0;
                }
                else
                {
                    ANVNA.GetMarkerFrequency(sessionId, trace, i, out double wert);      //WertABrufen

                    int position = RemoteUmrechner.WertNachPoint(data.F1, data.F2, (wert / 1e+06), (int)data.Messgerät.Messpunkte); // Position berechnen
                    if (position < 0)
                        position = 0;

                    markerLimit.MarkerDaten.MarkerPointPosition[i - 1] = position; //In Datenarray legen
                    markerLimit.MarkerDaten.MarkerFrequenzOderMeter[i - 1] = 0;
                }
            }

            for (int i = 1; i < 7; i++)      //BitbasierteBytekonvertierung in bool für GUI
            {
                // Marker on/off comes from the limit-8 bit mask, not from the device marker state;
                // marker i reads bit i.
                markerLimit.MarkerDaten.MarkerIsOn[i - 1] = ByteKonvertierungen.CheckBit((byte)maxSpalte, i);
            }

            if (data.Enums.MessModus == MessmodusEnums.Modus.CL || MessmodusEnums.Modus.Time == data.Enums.MessModus)
            {
                uint porperty = 0; double dielectric = 0;
                ANVNA.GetPowerControlDielectric(sessionId, trace2, out porperty,out dielectric);
                // The dielectric value is turned into 1/√value and rounded to two decimals, e.g.
                // 2.25 gives 0.67.
                dielectric = 1 / Math.Sqrt(dielectric);

                data.Verk = Math.Round(dielectric, 2);
            }

            // Only a value of exactly 1 sets KalOn, whereas the transmission loader accepts any
            // nonzero value.
            ANVNA.GetCalActive(sessionId, channelName, out ushort calOn);

            if (calOn == 1)
            {
                data.KalOn = true;
            }
            else
            {
                data.KalOn = false;
            }
                WriteLog.Debug(message);
        }
        #endregion
    }
}
