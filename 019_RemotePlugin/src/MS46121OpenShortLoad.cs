/*
 * Runs SOLT calibrations on the device session. TransmissionKalibrierung performs a complete
 * two-channel calibration in one call, first keeping the current span in messparameter. The
 * reflection calibration is split into three calls that must run in order. KalOpenAsync sets the
 * point count, configures a one-port calibration on CH1 port 1, starts it and stores the open
 * standard. KalShortAsync then stores the short, and KalLoadAsync stores the load and ends the
 * calibration.
 */
using System;

namespace Remote_Plugin
{
    internal static class MS46121OpenShortLoad
    {
        #region vorauswahl

        /// <summary>
        /// Both channels get the transmission point count before calibrating. CH1 uses port 1 and
        /// stores its thru with port 2 as the first port; CH2 uses port 2 with port 1 as the first
        /// port, so each channel covers one direction. On each channel the steps run in the order
        /// setup, start, open, short, load, thru, end.
        /// </summary>
        public static void TransmissionKalibrierung(Data data, MS46121Messparameter messparameter, uint sessionId)
        {
            messparameter.F1Transmission = data.F1;                                       //Damit am Ende der Trans messung die Frequenzeinstellungen wieder hergestellt werden können.
            messparameter.F2Transmission = data.F2;

            ANVNA.SetAttributeViUInt32(sessionId, "CH1:", (uint)ANVNA.ATTR_CHANNEL_POINTS, data.Messgerät.MesspunkteTransmission);
            ANVNA.SetAttributeViUInt32(sessionId, "CH2:", (uint)ANVNA.ATTR_CHANNEL_POINTS, data.Messgerät.MesspunkteTransmission);          //s211

            ushort portNr = 1;
            const uint calType = 26;

            uint calkit = (uint)ANVNA.VAL_ANRITSU_VNA_CALKIT_KCONN_FEMALE;                      //Opens Shorts Load Parameterisierung
            ANVNA.SetManualCalKit(sessionId, "CH1:", portNr, calkit, (uint)0);
            ushort calType1 = 1;
            ushort calType2 = 0;
            ushort calType3 = 0;
            ushort unequalThru = 0;
            ANVNA.SetupCalibration(sessionId, "CH1:",
                calType1, calType2, calType3, unequalThru,
                calType, (uint)ANVNA.VAL_ANRITSU_VNA_CALIBRATION_METHOD_SOLT, (uint)ANVNA.VAL_ANRITSU_VNA_CALIBRATION_LINETYPE_COAXIAL);


            ANVNA.StartCalibration(sessionId, "CH1:");                  //OPEN SHORT THRU                 
            ANVNA.GetAttributeViUInt32(sessionId, "CH1:", (uint)ANVNA.ATTR_INSTRUMENT_SERIAL_NUMBER, out _);      //Abruf von GerSrlNrCh1
            ANVNA.CalStoreData(sessionId, "CH1:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_OPEN);
            ANVNA.CalStoreData(sessionId, "CH1:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_SHORT);
            ANVNA.CalStoreData(sessionId, "CH1:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_LOAD);
            ANVNA.CalStoreData(sessionId, "CH1:", portNr + 1, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_THRU);
            ANVNA.EndCalibration(sessionId, "CH1:");



            portNr = 2;
            ANVNA.SetManualCalKit(sessionId, "CH2:", portNr, calkit, 0);


            calType1 = 1;
            calType2 = 0;
            calType3 = 0;
            unequalThru = 0;
            ANVNA.SetupCalibration(sessionId, "CH2:",
                calType1, calType2, calType3, unequalThru,
                calType, (uint)ANVNA.VAL_ANRITSU_VNA_CALIBRATION_METHOD_SOLT, (uint)ANVNA.VAL_ANRITSU_VNA_CALIBRATION_LINETYPE_COAXIAL);

            ANVNA.StartCalibration(sessionId, "CH2:");                  //OPEN SHORT THRU                 
            ANVNA.GetAttributeViUInt32(sessionId, "CH2:", (uint)ANVNA.ATTR_INSTRUMENT_SERIAL_NUMBER, out _);      //Abruf von GerSrlNrCh2
            ANVNA.CalStoreData(sessionId, "CH2:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_OPEN);
            ANVNA.CalStoreData(sessionId, "CH2:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_SHORT);
            ANVNA.CalStoreData(sessionId, "CH2:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_LOAD);
            ANVNA.CalStoreData(sessionId, "CH2:", portNr - 1, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_THRU);
            ANVNA.EndCalibration(sessionId, "CH2:");


            ushort certcalState = 0;            //Überprüfung ob Kalibrierung abgeschlossen              
            ANVNA.GetCalStatus(sessionId, "CH1:", out certcalState);
        }
        #endregion

        #region Auftrennung
        /// <summary>
        /// Picks the target point count from the mode (the transmission count for Transmission,
        /// otherwise the reflection count) and writes it before the calibration is set up. It then
        /// passes the device's reported channel count to Messgerät.
        /// </summary>
        public static void KalOpenAsync(
            Data data,
            MessmodusEnums.Modus modus, uint sessionId, ref uint anzahlSplitPoints)
        {
            uint soll_messpunkte = 0;
            if (modus == MessmodusEnums.Modus.Transmission)         //Sollwertfestlegung und datenablage
            {
                soll_messpunkte = data.Messgerät.MesspunkteTransmission;
            }
            else
            {
                soll_messpunkte = data.Messgerät.Messpunkte;
            }

            MS46121Messpunkte.AnzahlMesspunkteSetzen(soll_messpunkte, sessionId);

            uint channel_count = 0;
            ANVNA.GetAttributeViUInt32(sessionId, ":", (uint)ANVNA.ATTR_CHANNEL_COUNT, out channel_count);
            data.Messgerät.SetAnzahlMessgeräte((int)channel_count);

            ushort portNr = 1;
            bool selbstInitiert = true;
            // The full one-port type is used for SetupCalibration and, cast to ushort, for the
            // one-port connection.
            uint messmodus = (uint)ANVNA.VAL_ANRITSU_VNA_CALIBRATION_TYPE_FULLONEPORT;

            uint calkit = (uint)ANVNA.VAL_ANRITSU_VNA_CALKIT_KCONN_FEMALE;
            ANVNA.SetManualCalKit(sessionId, "CH1:", portNr, calkit, 0);

            ushort calType1 = 1;
            ushort calType2 = 0;
            ushort calType3 = 0;
            ushort unequalThru = 0;

            ANVNA.SetupCalibration(sessionId, "CH1:",                                       //Caltype festlegen
                calType1, calType2, calType3, unequalThru,
                messmodus, (uint)ANVNA.VAL_ANRITSU_VNA_CALIBRATION_METHOD_SOLT, (uint)ANVNA.VAL_ANRITSU_VNA_CALIBRATION_LINETYPE_COAXIAL);

            
            ANVNA.AddOnePortConnection(sessionId, "CH1:",           //hinzufügen bzw. pfad beschreiben
            (ushort)messmodus, (uint)portNr, Convert.ToUInt16(selbstInitiert));

            // The calibration is left open here; KalShortAsync and KalLoadAsync add their
            // standards to it.
            ANVNA.StartCalibration(sessionId, "CH1:");
            ANVNA.CalStoreData(sessionId, "CH1:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_OPEN);  //Async speichern

        }

        /// <summary>
        /// Needs KalOpenAsync to have started the CH1 calibration; data and modus are not used.
        /// </summary>
        public static void KalShortAsync(Data data,
            MessmodusEnums.Modus modus, uint sessionId)
        {
            ushort portNr = 1;
            ANVNA.CalStoreData(sessionId, "CH1:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_SHORT);               //Kal short speichern
        }

        /// <summary>
        /// Last step of the sequence: it stores the load and closes the CH1 calibration, so it must
        /// come after KalShortAsync.
        /// </summary>
        public static void KalLoadAsync(Data data,
            MessmodusEnums.Modus modus, uint sessionId)
        {
            ushort portNr = 1;
            ANVNA.CalStoreData(sessionId, "CH1:", (int)portNr, (int)portNr, (uint)ANVNA.VAL_ANRITSU_VNA_CALDATA_LOAD);           //kal load speichern
            ANVNA.EndCalibration(sessionId, "CH1:");                                            //Cal abschließen 

            ushort certcalState = 0;                                                            //Überprüfung ob Kalibrierung abgeschlossen   
            ANVNA.GetCalStatus(sessionId, "CH1:", out certcalState);
        }
        #endregion
    }
}
