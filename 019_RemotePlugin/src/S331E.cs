/*
 * Drives a network analyzer over a VISA USB session with SCPI commands and exposes it through the
 * IMessgerät members at the end of the class. Init must come first: it opens the session, presets
 * the instrument, learns which instrument-mode numbers mean VNA and transmission, and switches to
 * VNA. The public calls then route through private setters that cache the last sent value and skip
 * unchanged writes. Frequency changes clear both calibration flags. The Kal* calls run a
 * calibration step by step, and the Auslesen calls hand off to helper classes for the actual trace
 * reads.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using NationalInstruments.VisaNS;
using static Remote_Plugin.S331EEnum;
using System.Globalization;
using Calvitro;

namespace Remote_Plugin
{
    /// <summary>
    /// Keeps one session plus cached instrument state (mode, frequency span in MHz, distance
    /// settings, calibration flags and transmission reference data). The setters compare against
    /// this cache, so it must stay in step with what was last written to the instrument.
    /// </summary>
    class S331E : IMessgerät
    {
        private static CultureInfo m_cultureInvariant = System.Globalization.CultureInfo.InvariantCulture;

        private VnaModus m_vnaModus;
        private MessageBasedSession m_session;
        /// <summary>
        /// Each read passes the stored session through S331eSCPIreadWrite.Aktuell and stores
        /// whatever it returns, so every use of m_basisSession may replace m_session.
        /// </summary>
        private MessageBasedSession m_basisSession { get => m_session = S331eSCPIreadWrite.Aktuell(m_session); set => m_session = value; }
        private int m_vna;
        private int m_transmission;
        private bool m_abbruch;
        private bool m_transmissionKalibrierung;
        private bool m_vnaKalibrierung;
        /// <summary>
        /// Reference trace from TransmissionKalibrieren, converted to dB, or loaded by KalLaden; it
        /// is passed with m_transmissionKalibrierung into every transmission read.
        /// </summary>
        private float[] m_transmissionKaldaten;
        /// <summary>
        /// VISA resource search pattern; only the first match is opened.
        /// </summary>
        private string m_usbAdresse = "USB0::0x0B5B::?*";
        /// <summary>
        /// Start and stop frequency as last sent, in MHz; the instrument receives Hz.
        /// </summary>
        private double m_f1;
        private double m_f2;
        private double m_dBm;
        private double m_verkürzungsFaktor;
        private double m_d2;
        private double m_d1;
        private string m_serienNummer = "";

        /// <summary>
        /// Any exception in the sequence sets m_abbruch instead of propagating, which callers see
        /// through Abbruch(). This includes finding no resource (usb[0] out of range) and a
        /// catalogue entry with no digits (int.Parse of an empty string).
        /// </summary>
        private void VISAinit()
        {
            try
            {
                // The mode is marked undefined first so that SetModuswechselNachVNA below does not
                // skip the switch.
                m_vnaModus = VnaModus.Undefiniert;
                string[] usb = ResourceManager.GetLocalManager().FindResources(m_usbAdresse); //USB Connection

                m_basisSession = (MessageBasedSession)ResourceManager.GetLocalManager().Open(usb[0]); //find Resource

                m_basisSession.Timeout = 30000; //timeout change

                SetSCPIreset();
                // The mode numbers must be known before the mode comparison below, which compares
                // against m_vna.
                GetMessmodusNummern(); //Which No. for Modus
                if (int.Parse(S331eSCPIreadWrite.SCPIreadstring(":INSTrument:NSELect?", m_basisSession)) != m_vna)//check modus state
                {
                    SetModuswechselNachVNA();
                }

                // The mode is read again after a possible switch, so m_vnaModus reflects the
                // instrument's answer rather than the command sent; a number matching neither mode
                // leaves it Undefiniert.
                string messModusNummer = S331eSCPIreadWrite.SCPIreadstring(":INSTrument:NSELect?", m_basisSession);//modus from Device?
                if (int.Parse(messModusNummer) == m_vna)
                {
                    m_vnaModus = VnaModus.VNA;
                }

                if (int.Parse(messModusNummer) == m_transmission)
                {
                    m_vnaModus = VnaModus.TM;
                }
                // Splitting on ':' turns each "::" into an empty entry, so index 6 is the fourth
                // "::"-separated field; for "USB0::A::B::C_x::INSTR" the pieces are
                // USB0,"",A,"",B,"",C_x and the result is "C".
                string sn = usb[0].ToString().Split(':')[6].Split('_')[0];//Serial Number Read(Geräteindetifikation)
                m_serienNummer = sn;

            }
            catch
            {
                m_abbruch = true;
            }
            if (m_basisSession == null)
            {
                m_abbruch = true;
            }

        }

        /// <summary>
        /// Restores the settings this class relies on after a preset: distance in meters, side-lobe
        /// window, high source power, fixed resolution, volume off, single sweep and hold released.
        /// </summary>
        private void NachResetNeusetzen()
        {
            S331eSCPIreadWrite.SCPIWrite(":CALCulate:TRANsform:DISTance:UNIT METers", m_basisSession);
            S331eSCPIreadWrite.SCPIWrite(":CALCulate:TRANsform:DISTance:WINDow NSLobe", m_basisSession);
            S331eSCPIreadWrite.SCPIWrite(":SOURce:POWer HIGH", m_basisSession);
            S331eSCPIreadWrite.SCPIWrite(":SWEep:RFIMmunity 0", m_basisSession);
            AnzahlMesspunkteSetzen(0);
            S331eSCPIreadWrite.SCPIWrite(":BAS:VOL 0", m_basisSession);
            SetContinous(false);
            SetSweepHoldOn(false);
        }

        private void AnzahlMesspunkteSetzen(uint p)
        {
            S331eSCPIreadWrite.SCPIWrite(":SWEep:RESolution 1102", m_basisSession);
        }

        /// <summary>
        /// The reply to *IDN? is split on commas; if the query throws, eight "0" fields are
        /// returned so that indexing by Init does not fail on an empty array.
        /// </summary>
        private string[] GetGeräteTyp()
        {
            try
            {
                return S331eSCPIreadWrite.SCPIreadstring("*IDN?\n", m_basisSession).Split(',');
            }
            catch
            {
                return new string[8] { "0", "0", "0", "0", "0", "0", "0", "0" };
            }
        }

        /// <summary>
        /// The preset must be followed by NachResetNeusetzen, because the preset discards the
        /// settings written there.
        /// </summary>
        private void SetSCPIreset()
        {
            S331eSCPIreadWrite.SCPIWrite(":SYSTem:PRESet", m_basisSession);
            NachResetNeusetzen();
        }

        /// <summary>
        /// The argument is in MHz. For example, 2.5 becomes 2500000 and is sent as "2500000" using
        /// invariant culture so that the decimal separator is a point. A change clears both
        /// calibration flags, because a calibration only holds for the span it was taken at.
        /// </summary>
        private void SetStartfrequenz(double startFrequenz)
        {
            startFrequenz *= 1000000;
            if ((startFrequenz / 1000000) != m_f1)
            {
                m_f1 = startFrequenz / 1000000;
                m_transmissionKalibrierung = false;
                m_vnaKalibrierung = false;
                S331eSCPIreadWrite.SCPIWrite(":FREQuency:STARt " + startFrequenz.ToString(m_cultureInvariant), m_basisSession);
            }
        }

        private void SetStopfrequenz(double stopFrequenz)
        {
            stopFrequenz *= 1000000;
            if ((stopFrequenz / 1000000) != m_f2)
            {
                m_f2 = stopFrequenz / 1000000;
                m_transmissionKalibrierung = false;
                m_vnaKalibrierung = false;
                S331eSCPIreadWrite.SCPIWrite(":FREQuency:STOP " + stopFrequenz.ToString(m_cultureInvariant), m_basisSession);
            }
        }

        /// <summary>
        /// Only the cached mode is checked, so the instrument is not queried here. After the switch
        /// command the caller is blocked for 30 000 ms before any further command can be sent.
        /// </summary>
        private void SetModuswechselNachVNA()
        {
            if (m_vnaModus != VnaModus.VNA)
            {

                S331eSCPIreadWrite.SCPIWrite(":INSTrument:NSELect " + m_vna.ToString(m_cultureInvariant), m_basisSession);
                m_vnaModus = VnaModus.VNA;
                Thread.Sleep(30000);
            }
        }

        /// <summary>
        /// Same pattern as the VNA switch, but it blocks for 45 000 ms.
        /// </summary>
        private void SetModuswechselNachTransmission()
        {
            if (m_vnaModus != VnaModus.TM)
            {
                S331eSCPIreadWrite.SCPIWrite(":INSTrument:NSELect " + m_transmission.ToString(m_cultureInvariant), m_basisSession);
                m_vnaModus = VnaModus.TM;
                Thread.Sleep(45000);
            }
        }

        /// <summary>
        /// The catalogue reply is split on commas. Any entry containing "VNA" or "TM" gives its
        /// mode number from its digits alone; if several entries match, the last one wins.
        /// </summary>
        private void GetMessmodusNummern()
        {
            string[] catalog = S331eSCPIreadWrite.SCPIreadstring(":INSTrument:CATalog:FULL?", m_basisSession).Split(',');
            for (int i = 0; i < catalog.Length; i++)
            {
                if (catalog[i].Contains("VNA"))
                {
                    m_vna = int.Parse(ZahlenVonBuchstabenTrennen(catalog[i]));
                }

                if (catalog[i].Contains("TM"))
                {
                    m_transmission = int.Parse(ZahlenVonBuchstabenTrennen(catalog[i]));
                }
            }
        }

        /// <summary>
        /// Cable loss for distance mode. This setter and the three below it write only when the
        /// value differs from the cache; because the cache starts at 0, a first request of 0 sends
        /// nothing.
        /// </summary>
        private void SetdBm(double dB)
        {
            if (dB == m_dBm)
            {
                return ;
            }
            m_dBm = dB;
            S331eSCPIreadWrite.SCPIWrite(":CALCulate:TRANsform:DISTance:CABLoss " + dB.ToString(m_cultureInvariant), m_basisSession);
        }

        private void SetVerkürzungsFaktor(double verkürzung)
        {
            if(verkürzung == m_verkürzungsFaktor)
            {
                return;
            }
            m_verkürzungsFaktor = verkürzung;
            S331eSCPIreadWrite.SCPIWrite(":CALCulate:TRANsform:DISTance:PVELocity " + verkürzung.ToString(m_cultureInvariant), m_basisSession);
        }

        private void SetD1(double d1)
        {
            if (d1 == m_d1)
            {
                return;
            }
            m_d1 = d1;
            S331eSCPIreadWrite.SCPIWrite(":CALCulate:TRANsform:DISTance:START " + d1.ToString(m_cultureInvariant), m_basisSession);
        }

        private void SetD2(double d2)
        {
            if (d2 == m_d2)
            {
                return;
            }
            m_d2 = d2;
            S331eSCPIreadWrite.SCPIWrite(":CALCulate:TRANsform:DISTance:STOP " + d2.ToString(m_cultureInvariant), m_basisSession);
        }

        /// <summary>
        /// HOLD OFF lets sweeps run; ON freezes the trace.
        /// </summary>
        private void SetSweepHoldOn(bool sweep)
        {
            if (sweep == false)
            {
                S331eSCPIreadWrite.SCPIWrite(":INITiate:HOLD OFF", m_basisSession);
            }
            
            else
            {
                S331eSCPIreadWrite.SCPIWrite(":INITiate:HOLD ON", m_basisSession);
            }
           
        }

        private void SetContinous(bool set)
        {
            if (set == true)
            {
                S331eSCPIreadWrite.SCPIWrite(":INITiate:CONTinuous ON", m_basisSession);
            }

            if (set == false)
            {
                S331eSCPIreadWrite.SCPIWrite(":INITiate:CONTinuous OFF", m_basisSession);
            }
        }

        /// <summary>
        /// The trace read and parsing are done by S331eMesspunkteAuslesen on the current session.
        /// </summary>
        private float[] GetVNAMesspunkte()
        {
            return S331eMesspunkteAuslesen.GetVNAMesspunkte(m_basisSession);
        }

        

        /// <summary>
        /// Builds a little-endian 32-bit integer from four bytes; bytes 01 00 00 00 give 1. If
        /// fewer than four bytes remain from startindex, it returns 0 instead of reading past the
        /// end.
        /// </summary>
        private int ByteConverter(byte[] werte, int startindex)
        {
            if (startindex + 4 > werte.Length)
            {
                return 0;
            }
            return (werte[startindex + 3] << 24 | werte[startindex + 2] << 16 | werte[startindex + 1] << 8 | werte[startindex]);

        }

        private byte[] StringToByteArray(string str)
        {
            System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
            return enc.GetBytes(str);
        }

        /// <summary>
        /// With kalibrierung true the helper takes a reference sweep; otherwise it gets the current
        /// flag and reference data to apply to the measurement.
        /// </summary>
        private float[] GetTransmissionMesspunkt(bool kalibrierung)
        {
            return S331eMesspunkteAuslesen.GetTransmissionMesspunkt(kalibrierung, m_basisSession, m_transmissionKalibrierung, m_transmissionKaldaten);
        }

        /// <summary>
        /// Keeps only the digit characters in order, so "a1b2" gives "12"; text without digits
        /// gives "", which int.Parse rejects.
        /// </summary>
        private string ZahlenVonBuchstabenTrennen(string text)
        {

            string data = "";
            string raw_data = text;
            for (int i = 0; i < raw_data.Length; i++)
            {
                char g = raw_data[i];
                if (char.IsDigit(g))
                {
                    data = data + g;
                }
            }
            return data;
        }

        /// <summary>
        /// The raw reference points are replaced in place by their dB values via GammaNachDB before
        /// the flag is set, so any later read that passes this array gets dB values.
        /// </summary>
        private void TransmissionKalibrieren()
        {
            m_transmissionKaldaten = GetTransmissionMesspunkt(true);
            for (int i = 0; i < m_transmissionKaldaten.Length; i++)
            {
                double messPunkt = Calvitro.Gamma.Umrechnungen.GammaNachDB(m_transmissionKaldaten[i]);
                m_transmissionKaldaten[i] = (float)messPunkt;
            }
            m_transmissionKalibrierung = true;
        }

        private void KalibrierungSpeichern(string fileName, MarkerLimit markerLimit, Data data)
        {
            S331eKalSpeichernLaden.KalibrierungSpeichern(fileName, markerLimit, data, m_basisSession, m_vnaModus, m_transmissionKaldaten);
        }



        /// <summary>
        /// Selects internal storage first and then deletes the quoted name with ".stp" appended;
        /// "Kal1" deletes "Kal1.stp".
        /// </summary>
        private void MemoryDelete(string Filename)
        {
            S331eSCPIreadWrite.SCPIWrite(":MMEMory:MSIS INTernal", m_basisSession);
            S331eSCPIreadWrite.SCPIWrite(":MMEMory:DELete \"" + Filename + ".stp" + "\"", m_basisSession);
        }

        /// <summary>
        /// The existence reply is read and discarded. The directory change and the tree listing are
        /// each followed by a 2 s pause, and then one response is read from the session.
        /// </summary>
        private List<string> GetS331eDirectory()
        {
            S331eSCPIreadWrite.SCPIreadstring("BASe:FILe:EXISt? \"/card0/usr/\"", m_basisSession);
            S331eSCPIreadWrite.SCPIWrite("BASe:DIRectory:CHAnge  \"/card0/usr\" ", m_basisSession);
            Thread.Sleep(2000);
            S331eSCPIreadWrite.SCPIWrite("BASe:DIRectory:TREE", m_basisSession);
            Thread.Sleep(2000);
            string test = m_basisSession.ReadString();
            var splitArr = test.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            // The first three characters of the first line are dropped before filtering.
            splitArr[0] = splitArr[0].Substring(3);
            List<string> temp = new List<string>();

            for (int i = 0; i < splitArr.Length; i++)
            {
                // Only lines of at least 18 characters that contain "stp" are kept. The name is
                // cut just before the character preceding "stp", which removes ".stp":
                // "meineKal.stp  1024 bytes" gives "meineKal".
                if (splitArr[i].Length >= 18)
                {
                    int index = splitArr[i].IndexOf("stp", 0);
                    if (index != -1)
                    {
                        string day = splitArr[i].Substring(0, index - 1);
                        temp.Add(day);
                    }

                }
            }
            if(temp.Count == 0)
            {
                // An empty list is replaced by one translated placeholder entry, so callers always
                // receive at least one string.
                temp.Add(Calvitro.GlobalTranslatorService.Translate("Speicher leer", "", "de"));
            }
           
            return temp;
        }

        private void SETMarkerState(int markerNummer, bool on)
        {
            // Marker numbers are clamped to 1..6, so 0 selects marker 1 and 9 selects marker 6.
            if (markerNummer > 6)
            {
                markerNummer = 6;
            }
            if (markerNummer < 1)
            {
                markerNummer = 1;
            }

            string setOn = "ON";
            if (!on)
            {
                setOn = "OFF";
            }
            S331eSCPIreadWrite.SCPIWrite(":CALCulate:MARKer" + markerNummer.ToString(m_cultureInvariant) + ":STATe " + setOn, m_basisSession);
        }

        private double GetLimitPointFrequency()
        {
            // The instrument reports Hz; dividing by 1 000 000 returns MHz, matching m_f1 and
            // m_f2.
            return (double.Parse(S331eSCPIreadWrite.SCPIreadstring(":CALCulate:LIMit:POINt:FREQuency?", m_basisSession), m_cultureInvariant) / 1000000);
        }

        private double GetLimitPointValue()
        {
            return double.Parse(S331eSCPIreadWrite.SCPIreadstring(":CALCulate:LIMit:POINt:VALue?", m_basisSession), m_cultureInvariant);
        }

        private int GetAnzahlLimitPoints()
        {
            return int.Parse(S331eSCPIreadWrite.SCPIreadstring(":CALCulate:LIMit:POINt?", m_basisSession), m_cultureInvariant);
        }

        private bool GetLimitState()
        {
            // Only an exact "0" reply counts as off; any other reply, including one with trailing
            // whitespace, returns true.
            string limitSatate = S331eSCPIreadWrite.SCPIreadstring(":CALCulate:LIMit?", m_basisSession);
            bool b = true;
            if (limitSatate == "0")
            {
                b = false;
            }
            return b;
        }

        private void SetTransmissionScale(double dB)
        {
            S331eSCPIreadWrite.SCPIWrite(":DISPlay:WINDow:TRACe:Y:PDIVision " + dB.ToString(m_cultureInvariant), m_basisSession);
        }

        private void SetTransmissionRefLevel(double dB)
        {
            S331eSCPIreadWrite.SCPIWrite(":DISPlay:WINDow:TRACe:Y:SCALe:RLEVel " + dB.ToString(m_cultureInvariant), m_basisSession);
        }

        private double GetTransmissionScale()
        {
            return double.Parse(S331eSCPIreadWrite.SCPIreadstring(":DISPlay:WINDow:TRACe:Y:PDIVision?", m_basisSession), m_cultureInvariant);
        }

        private double GetTransmissionRevLevel()
        {
            return double.Parse(S331eSCPIreadWrite.SCPIreadstring(":DISPlay:WINDow:TRACe:Y:SCALe:RLEVel?", m_basisSession), m_cultureInvariant);
        }

        private void SetF1F2(double f1, double f2)
        {
            SetStartfrequenz(f1);
            SetStopfrequenz(f2);
        }

        /// <summary>
        /// Does nothing without a session. Otherwise it makes sure the instrument is in VNA mode
        /// and then selects the return-loss-over-frequency measurement.
        /// </summary>
        private void SetFrequency()
        {
            if (m_basisSession == null)
            {
                return;
            }
            if (m_vnaModus != VnaModus.VNA)
            {
                SetModuswechselNachVNA();
                m_vnaModus = VnaModus.VNA;
            }
            S331eSCPIreadWrite.SCPIWrite(":CONFigure:MEASure:RLFReq", m_basisSession);
        }

        /// <summary>
        /// Same guard and VNA switch as SetFrequency, then selects the distance measurement; data
        /// is not used here.
        /// </summary>
        private void SetDistance(Data data)
        {
            if (m_basisSession == null)
            {
                return;
            }
            if (m_vnaModus != VnaModus.VNA)
            {
                SetModuswechselNachVNA();
                m_vnaModus = VnaModus.VNA;
            }
            S331eSCPIreadWrite.SCPIWrite(":CONFigure:MEASure:RLDTf" , m_basisSession);
        }

        /// <summary>
        /// Switches to transmission mode when the cache says otherwise; no measurement-configure
        /// command is sent for this mode.
        /// </summary>
        private void SetTransmission()
        {
            if (m_basisSession == null)
            {
                return;
            }
            if (m_vnaModus != VnaModus.TM)
            {
                SetModuswechselNachTransmission();
                m_vnaModus = VnaModus.TM;
            }
            SetModuswechselNachTransmission();
        }

        public void Reset()
        {
            
        }

        public void PropVelSetzen(double verkürzung)
        {
            SetVerkürzungsFaktor(verkürzung);
        }

        public void D2Eingeben(double d1, double d2)
        {
            SetD1(d1);
            SetD2(d2);
        }

        public void SetStartFrequency(double frequenz)
        {
            SetStartfrequenz(frequenz);
        }

        public void SetStopFrequency(double frequenz)
        {
            SetStopfrequenz(frequenz);
        }

        public void BandbreiteSetzen(double bandBreite)
        {
          
        }

        /// <summary>
        /// Runs VISAinit and then builds "&lt;5 chars of IDN model&gt;,0,0,0,0,0,&lt;serial&gt;".
        /// If the IDN query failed, field 1 is "0", Substring(0, 5) throws, and "Error Init" is
        /// returned.
        /// </summary>
        public string Init()
        {
            VISAinit();

            string[] deviceArr = GetGeräteTyp();
            try
            {
                return deviceArr[1].Substring(0, 5) + ",0,0,0,0,0," + m_serienNummer;
            }
            catch
            {
                return "Error Init";
            }
        }
        
        public void SessionClose()
        {
            S331eSCPIreadWrite.VISAClose(m_basisSession);
        }

        public bool Abbruch()
        {
            return m_abbruch;
        }

        /// <summary>
        /// Returns 0 when Init found no serial; otherwise the serial is parsed, which throws if it
        /// contains non-digits.
        /// </summary>
        public int SeriennummerCH1()
        {
            if (m_serienNummer == "")
            {
                return 0;
            }
            else
            {
                return int.Parse(m_serienNummer);
            }
        }

        public void KalSpeichern(string name, Data data, MarkerLimit markerLimit)
        {
            if (m_basisSession == null)
            {
                return;
            }
            KalibrierungSpeichern(name, markerLimit, data);
        }

        /// <summary>
        /// The helper fills data and may replace markerLimit and the transmission reference data.
        /// The cached span and VNA flag are then taken from the loaded data. For transmission,
        /// start and stop are written directly in Hz instead of through SetStartfrequenz, so the
        /// flags just loaded are not cleared.
        /// </summary>
        public KalibrierErgebnis KalLaden(Data data, MarkerLimit markerLimit, string name)
        {
            S331eKalSpeichernLaden.KalLaden( data, ref markerLimit, name, m_basisSession, m_vnaModus, ref m_transmissionKaldaten, ref m_transmissionKalibrierung);
            m_f1 = data.F1;
            m_f2 = data.F2;
            m_vnaKalibrierung = data.KalOn;
            if(data.Enums.MessModus == MessmodusEnums.Modus.Transmission)
            {
                S331eSCPIreadWrite.SCPIWrite(":FREQuency:STARt " + (data.F1 * 1000000).ToString(m_cultureInvariant), m_basisSession);
                S331eSCPIreadWrite.SCPIWrite(":FREQuency:STOP " + (data.F2 * 1000000).ToString(m_cultureInvariant), m_basisSession);
                m_transmissionKalibrierung = true;
                data.KalOn = true;
            }

            return new KalibrierErgebnis(data, markerLimit);
        }

        /// <summary>
        /// Without a session a one-element array holding 0 is returned instead of a trace.
        /// </summary>
        public float[] TransmissionPunkteAuslesen()
        {
            if (m_basisSession == null)
            {
                return new float[1] { 0 };
            }
            return GetTransmissionMesspunkt(false);
        }

        public float[] RtlDtfSplitAuslesen(Data data, MessmodusEnums.Modus modus)
        {
            return new float[0];
           
        }

        /// <summary>
        /// Cable loss is updated only if it differs from the cache before the VNA trace is read.
        /// </summary>
        public float[] DistanceAuslesen(double dB_m, double d2)
        {
            if (m_basisSession == null)
            {
                return new float[1] { 0 };
            }
            if (dB_m != m_dBm)
            {
                SetdBm(dB_m);
            }
            return GetVNAMesspunkte();
        }

        public float[] FrequencyAuslesen(MessmodusEnums.Modus modus)
        {

            if (m_basisSession == null)
            {
                return new float[1] { 0 };
            }
            return GetVNAMesspunkte();
        }

        /// <summary>
        /// The span is set first, and this can clear calibration flags. The mode then chooses the
        /// configuration: RTL, CL and VSWR measure over frequency; Distance and Time also set
        /// propagation velocity, cable loss and a distance range from 0 to data.D2; Transmission
        /// switches mode only if not already in TM. Any other mode changes only the span.
        /// </summary>
        public void SetMessmodus(Data data, MessmodusEnums.Modus modus)
        {
            SetStartfrequenz(data.F1);
            SetStopfrequenz(data.F2);

            if (modus == MessmodusEnums.Modus.RTL || modus == MessmodusEnums.Modus.CL || modus == MessmodusEnums.Modus.VSWR)
            {
                SetFrequency();
                
                return;
            }

            if (modus == MessmodusEnums.Modus.Distance || modus == MessmodusEnums.Modus.Time)
            {
                SetDistance(data);
                SetVerkürzungsFaktor(data.Verk);
                SetdBm(data.DBM);
                D2Eingeben(0, data.D2);
                return;
            }

            
            if (modus == MessmodusEnums.Modus.Transmission)
            {
                if (m_vnaModus == VnaModus.TM)
                {
                    return;
                }
                 SetTransmission();
            }
        }

        /// <summary>
        /// Reports the flag of the current mode; an undefined mode counts as uncalibrated.
        /// </summary>
        public bool KalStatusAbfragen()
        {
            if(m_vnaModus == VnaModus.VNA)
            {
                return m_vnaKalibrierung;
            }
            if(m_vnaModus == VnaModus.TM)
            {
                return m_transmissionKalibrierung;
            }
            return false;
        }

        /// <summary>
        /// This method runs synchronously despite its name. It is the only step that sends
        /// INITialize, so a calibration starts here, followed by KalShortAsync and then
        /// KalLoadAsync. Each status poll loops until the reply is anything other than "0", with no
        /// pause or attempt limit.
        /// </summary>
        public void KalOpenAsync(Data data, MessmodusEnums.Modus modus)
        {
            S331eSCPIreadWrite.SCPIWrite(":CORRection:COLLect:INITialize", m_basisSession);
            string errorcodeInit = "0";
            while (errorcodeInit == "0")
            {
                errorcodeInit = S331eSCPIreadWrite.SCPIreadstring(":CORRection:COLLect:STATus? INITialize", m_basisSession);
            }
            S331eSCPIreadWrite.SCPIWrite(":CORRection:COLLect:OPEN", m_basisSession);
             errorcodeInit = "0";
            while (errorcodeInit == "0")
            {
                errorcodeInit = S331eSCPIreadWrite.SCPIreadstring(":CORRection:COLLect:STATus? OPEN", m_basisSession);
            }
        }

        /// <summary>
        /// Measures the short standard and polls its status in the same way as the open step.
        /// </summary>
        public void KalShortAsync(Data data, MessmodusEnums.Modus modus)
        {
            S331eSCPIreadWrite.SCPIWrite(":CORRection:COLLect:SHORt", m_basisSession);
            string errorcodeShort = "0";
            while (errorcodeShort == "0")
            {
                errorcodeShort = S331eSCPIreadWrite.SCPIreadstring(":CORRection:COLLect:STATus? SHORt", m_basisSession);
            }
        }

        /// <summary>
        /// After the load standard completes, the VNA is marked calibrated and the span is
        /// recorded. Later calls to SetStartfrequenz or SetStopfrequenz with these same MHz values
        /// therefore keep the flag.
        /// </summary>
        public void KalLoadAsync(Data data, MessmodusEnums.Modus modus)
        {
            S331eSCPIreadWrite.SCPIWrite(":CORRection:COLLect:LOAD", m_basisSession);
            string errorcodeLoad = "0";
            while (errorcodeLoad == "0")
            {
                errorcodeLoad = S331eSCPIreadWrite.SCPIreadstring(":CORRection:COLLect:STATus? LOAD", m_basisSession);
            }
            m_vnaKalibrierung = true;
            m_f1 = data.F1;
            m_f2 = data.F2;
        }

        /// <summary>
        /// Records the span after the reference sweep for the same reason as KalLoadAsync, so
        /// unchanged frequencies do not clear the transmission flag.
        /// </summary>
        public void KalTransmissionAsync(Data data)
        {
            if (m_basisSession == null)
            {
                return;
            }
            TransmissionKalibrieren();
            m_f1 = data.F1;
            m_f2 = data.F2;
        }

        public List<string> GetDirectory()
        {
            return GetS331eDirectory();
        }

        public void MemmoryDelete(string Name)
        {
             MemoryDelete(Name);
        }
    }

    class S331EEnum
    {
            /// <summary>
            /// Undefiniert is the state before the mode is known, or when the instrument reports a
            /// number matching neither catalogue entry.
            /// </summary>
            public enum VnaModus
        {
            VNA, TM, Undefiniert
        }
    }

}
