// Stand-in for the vendor's C# wrapper (ANVNA_IVI_CSHARP_LIB) of the IVI-C driver of the USB VNA: the functions
// and constants 019's MS46121 code calls, in the global namespace as the wrapper has them. They act on the
// simulated IVI server (SimulierterIviServer.cs) instead of the server socket. Like the driver they return 0 or a
// negative error code; out values are 0 on error. A call that runs into the timeout returns at once.
using System;
using System.Linq;
using AnvnaSimulation;

public static class ANVNA
{
    public const int SUCCESS = 0;
    public const int ERROR_TIMEOUT = unchecked((int)0xBFFF0015);
    public const int ERROR_RESOURCE_NOT_FOUND = unchecked((int)0xBFFF0011);
    public const int ERROR_INVALID_SESSION = unchecked((int)0xBFFF000E);
    public const int ERROR_INVALID_ATTRIBUTE = unchecked((int)0xBFFA000C);
    public const int ERROR_INVALID_VALUE = unchecked((int)0xBFFA0010);
    public const int ERROR_CALIBRATION = unchecked((int)0xBFFA4001);

    public const int ATTR_INSTRUMENT_SERIAL_NUMBER = 1150001;
    public const int ATTR_CHANNEL_COUNT = 1150010;
    public const int ATTR_CHANNEL_POINTS = 1150011;
    public const int ATTR_CHANNEL_MEASUREMENT_COUNT = 1150012;
    public const int ATTR_CHANNEL_MEASUREMENT_FORMAT = 1150013;
    public const int ATTR_CHANNEL_IF_BANDWIDTH = 1150014;
    public const int ATTR_CHANNEL_TRIGGER_MODE = 1150015;
    public const int ATTR_CHANNEL_STIMULUSRANGE_START = 1150016;
    public const int ATTR_CHANNEL_STIMULUSRANGE_STOP = 1150017;

    public const int VAL_TRIGGER_MODE_CONTINUOUS = 0;
    public const int VAL_TRIGGER_MODE_HOLD = 1;
    public const int VAL_ANRITSU_VNA_MEASUREMENT_LOG_MAG = 0;
    public const int VAL_ANRITSU_VNA_TIMEDOMAIN_TYPE_FREQUENCYNOTIMEGATE = 0;
    public const int VAL_ANRITSU_VNA_TIMEDOMAIN_TYPE_TIMEBANDPASS = 3;
    public const int VAL_ANRITSU_VNA_TIMEDOMAIN_RESPONSE_STEP = 1;
    public const int VAL_ANRITSU_VNA_TIMEDOMAIN_UNIT_DISTANCE = 1;
    public const int VAL_ANRITSU_VNA_TIMEDOMAIN_WINDOWSHAPE_NOMINAL = 1;
    public const int VAL_ANRITSU_VNA_DIELECTRIC_OTHER = 5;
    public const int VAL_ANRITSU_VNA_CALKIT_KCONN_FEMALE = 2;
    public const int VAL_ANRITSU_VNA_CALIBRATION_TYPE_FULLONEPORT = 3;
    public const int VAL_ANRITSU_VNA_CALIBRATION_METHOD_SOLT = 0;
    public const int VAL_ANRITSU_VNA_CALIBRATION_LINETYPE_COAXIAL = 0;
    public const int VAL_ANRITSU_VNA_CALDATA_OPEN = 0;
    public const int VAL_ANRITSU_VNA_CALDATA_SHORT = 1;
    public const int VAL_ANRITSU_VNA_CALDATA_LOAD = 2;
    public const int VAL_ANRITSU_VNA_CALDATA_THRU = 3;
    public const int VAL_ANRITSU_VNA_LIMIT_TYPE_LOWER = 1;

    private delegate int Aufruf(Sitzung sitzung);

    /// <summary>
    /// Runs a call on an open session under the server's lock; a closed session or a server that stops answering
    /// gives the error code.
    /// </summary>
    private static int Ausführen(uint vi, Aufruf aufruf)
    {
        lock (SimulierterIviServer.Sperre)
        {
            Sitzung sitzung = SimulierterIviServer.Finden(vi);
            if (sitzung == null)
            {
                return ERROR_INVALID_SESSION;
            }
            if (!SimulierterIviServer.Antwortet)
            {
                return ERROR_TIMEOUT;
            }
            return aufruf(sitzung);
        }
    }

    /// <summary>"CH2:" gives 2, ":" 0; null if not a channel name.</summary>
    private static int? Kanalnummer(string name)
    {
        string kanal = (name ?? "").Split(':')[0];
        if (kanal.Length == 0)
        {
            return 0;
        }
        if (kanal.StartsWith("CH", StringComparison.OrdinalIgnoreCase) && int.TryParse(kanal.Substring(2), out int nummer) && nummer >= 1 && nummer <= 16)
        {
            return nummer;
        }
        return null;
    }

    /// <summary>"CH1:TR2" and "CH1:Trace2" both name trace 2 of channel 1.</summary>
    private static Spur Spur(Sitzung sitzung, string name)
    {
        int? kanal = Kanalnummer(name);
        string[] teile = (name ?? "").Split(':');
        if (kanal == null || kanal == 0 || teile.Length < 2)
        {
            return null;
        }
        string spur = teile[1];
        string ziffern = new string(spur.SkipWhile(c => !char.IsDigit(c)).ToArray());
        string präfix = spur.Substring(0, spur.Length - ziffern.Length);
        if (!(präfix.Equals("TR", StringComparison.OrdinalIgnoreCase) || präfix.Equals("Trace", StringComparison.OrdinalIgnoreCase)) || !int.TryParse(ziffern, out int nummer) || nummer < 1)
        {
            return null;
        }
        return sitzung.Kanal(kanal.Value).Spur(nummer);
    }

    private static Kanal Kanal(Sitzung sitzung, string name)
    {
        int? kanal = Kanalnummer(name);
        return kanal == null || kanal == 0 ? null : sitzung.Kanal(kanal.Value);
    }

    /// <summary>
    /// idQuery and optionString are ignored here. Under the IVI-C convention, a nonzero idQuery
    /// makes the driver check the instrument's identity, and optionString sets driver options such
    /// as simulation.
    /// </summary>
    public static int InitWithOptions(string resourceName, ushort idQuery, ushort resetDevice, string optionString, out uint vi)
    {
        vi = 0;
        lock (SimulierterIviServer.Sperre)
        {
            if (resourceName == null || !resourceName.StartsWith("TCPIP", StringComparison.OrdinalIgnoreCase) || !SimulierterIviServer.Läuft)
            {
                return ERROR_RESOURCE_NOT_FOUND;
            }
            vi = SimulierterIviServer.Öffnen();
            if (resetDevice != 0)
            {
                SimulierterIviServer.Finden(vi).Voreinstellen();
            }
            return SUCCESS;
        }
    }

    public static int reset(uint vi)
    {
        return Ausführen(vi, s =>
        {
            s.Voreinstellen();
            return SUCCESS;
        });
    }

    /// <summary>
    /// The instrument's revision: model, five option fields and the serial number of unit 1.
    /// </summary>
    public static int revision_query(uint vi, out string instrumentDriverRevision, out string firmwareRevision)
    {
        string treiber = "";
        string firmware = "";
        int status = Ausführen(vi, s =>
        {
            treiber = "1.0.0 (simulated)";
            firmware = SimulierterIviServer.Modell + ",0,0,0,0,0," + SimulierterIviServer.Seriennummer1;
            return SUCCESS;
        });
        instrumentDriverRevision = treiber;
        firmwareRevision = firmware;
        return status;
    }

    public static int close(uint vi)
    {
        lock (SimulierterIviServer.Sperre)
        {
            if (SimulierterIviServer.Finden(vi) == null)
            {
                return ERROR_INVALID_SESSION;
            }
            SimulierterIviServer.Schließen(vi);
            return SUCCESS;
        }
    }

    public static int GetAttributeViUInt32(uint vi, string repCapIdentifier, uint attributeID, out uint attributeValue)
    {
        uint wert = 0;
        int status = Ausführen(vi, s =>
        {
            int? kanalnummer = Kanalnummer(repCapIdentifier);
            if (kanalnummer == null)
            {
                return ERROR_INVALID_VALUE;
            }
            Kanal kanal = kanalnummer > 0 ? s.Kanal(kanalnummer.Value) : null;
            switch (attributeID)
            {
                case ATTR_CHANNEL_COUNT:
                    wert = SimulierterIviServer.AnzahlEinheiten;
                    return SUCCESS;
                case ATTR_INSTRUMENT_SERIAL_NUMBER:
                    if (kanalnummer == 1 || kanalnummer == 0)
                    {
                        wert = SimulierterIviServer.Seriennummer1;
                        return SUCCESS;
                    }
                    if (kanalnummer == 2 && SimulierterIviServer.AnzahlEinheiten > 1)
                    {
                        wert = SimulierterIviServer.Seriennummer2;
                        return SUCCESS;
                    }
                    return ERROR_INVALID_VALUE;
                case ATTR_CHANNEL_POINTS when kanal != null:
                    wert = kanal.Punkte;
                    return SUCCESS;
                case ATTR_CHANNEL_MEASUREMENT_COUNT when kanal != null:
                    wert = kanal.AnzahlMessungen;
                    return SUCCESS;
                case ATTR_CHANNEL_TRIGGER_MODE when kanal != null:
                    wert = kanal.Triggermodus;
                    return SUCCESS;
                case ATTR_CHANNEL_MEASUREMENT_FORMAT:
                    Spur spur = Spur(s, repCapIdentifier);
                    if (spur == null)
                    {
                        return ERROR_INVALID_VALUE;
                    }
                    wert = spur.Format;
                    return SUCCESS;
            }
            return ERROR_INVALID_ATTRIBUTE;
        });
        attributeValue = wert;
        return status;
    }

    public static int SetAttributeViUInt32(uint vi, string repCapIdentifier, uint attributeID, uint attributeValue)
    {
        return Ausführen(vi, s =>
        {
            if (attributeID == ATTR_CHANNEL_MEASUREMENT_FORMAT)
            {
                Spur spur = Spur(s, repCapIdentifier);
                if (spur == null)
                {
                    return ERROR_INVALID_VALUE;
                }
                spur.Format = attributeValue;
                return SUCCESS;
            }
            Kanal kanal = Kanal(s, repCapIdentifier);
            if (kanal == null)
            {
                return ERROR_INVALID_VALUE;
            }
            switch (attributeID)
            {
                case ATTR_CHANNEL_POINTS:
                    kanal.Punkte = Math.Max(2u, Math.Min(20001u, attributeValue));
                    return SUCCESS;
                case ATTR_CHANNEL_MEASUREMENT_COUNT:
                    if (attributeValue < 1 || attributeValue > 16)
                    {
                        return ERROR_INVALID_VALUE;
                    }
                    kanal.AnzahlMessungen = attributeValue;
                    foreach (int nummer in kanal.Spuren.Keys.Where(n => n > attributeValue).ToList())
                    {
                        kanal.Spuren.Remove(nummer);
                    }
                    return SUCCESS;
                case ATTR_CHANNEL_TRIGGER_MODE:
                    kanal.Triggermodus = attributeValue;
                    return SUCCESS;
            }
            return ERROR_INVALID_ATTRIBUTE;
        });
    }

    public static int SetAttributeViReal64(uint vi, string repCapIdentifier, uint attributeID, double attributeValue)
    {
        return Ausführen(vi, s =>
        {
            Kanal kanal = Kanal(s, repCapIdentifier);
            if (kanal == null)
            {
                return ERROR_INVALID_VALUE;
            }
            switch (attributeID)
            {
                case ATTR_CHANNEL_IF_BANDWIDTH:
                    kanal.IfBandbreite = Math.Max(10.0, Math.Min(300e3, attributeValue));
                    return SUCCESS;
                case ATTR_CHANNEL_STIMULUSRANGE_START:
                    kanal.StartHz = Math.Max(150e3, Math.Min(SimulierterIviServer.FMax, attributeValue));
                    return SUCCESS;
                case ATTR_CHANNEL_STIMULUSRANGE_STOP:
                    kanal.StopHz = Math.Max(150e3, Math.Min(SimulierterIviServer.FMax, attributeValue));
                    return SUCCESS;
            }
            return ERROR_INVALID_ATTRIBUTE;
        });
    }

    /// <summary>
    /// Sets up trace n of the channel to measure S(receivePort, sourcePort).
    /// </summary>
    public static int ChannelMeasurementCreate(uint vi, string measurementName, int receivePort, int sourcePort)
    {
        return Ausführen(vi, s =>
        {
            Spur spur = Spur(s, measurementName);
            if (spur == null || receivePort < 1 || receivePort > 2 || sourcePort < 1 || sourcePort > 2)
            {
                return ERROR_INVALID_VALUE;
            }
            spur.Empfangsport = receivePort;
            spur.Quellport = sourcePort;
            return SUCCESS;
        });
    }

    public static int ChannelTriggerSweep(uint vi, string channelName, int timeoutMilliseconds)
    {
        return Ausführen(vi, s =>
        {
            Kanal kanal = Kanal(s, channelName);
            if (kanal == null)
            {
                return ERROR_INVALID_VALUE;
            }
            if (kanal.Spuren.Count == 0)
            {
                kanal.Spur(1);
            }
            kanal.Messen();
            return SUCCESS;
        });
    }

    /// <summary>
    /// The formatted data of the last sweep; at most arraySize values are copied, actualPoints tells how many
    /// the trace has.
    /// </summary>
    public static int ChannelMeasurementFetchFormatted(uint vi, string measurementName, int arraySize, float[] data, out int actualPoints)
    {
        int anzahl = 0;
        int status = Ausführen(vi, s =>
        {
            Spur spur = Spur(s, measurementName);
            if (spur == null || spur.Daten == null)
            {
                return ERROR_INVALID_VALUE;
            }
            anzahl = spur.Daten.Length;
            Array.Copy(spur.Daten, data, Math.Min(Math.Min(arraySize, anzahl), data.Length));
            return SUCCESS;
        });
        actualPoints = anzahl;
        return status;
    }

    private static int SpurSetzen(uint vi, string name, Action<Spur> setzen)
    {
        return Ausführen(vi, s =>
        {
            Spur spur = Spur(s, name);
            if (spur == null)
            {
                return ERROR_INVALID_VALUE;
            }
            setzen(spur);
            return SUCCESS;
        });
    }

    private static int SpurLesen(uint vi, string name, Action<Spur> lesen)
    {
        return SpurSetzen(vi, name, lesen);
    }

    public static int SetTimeDomainType(uint vi, string measurementName, uint type)
    {
        return SpurSetzen(vi, measurementName, spur => spur.ZeitbereichTyp = type);
    }

    public static int GetTimeDomainType(uint vi, string measurementName, out uint type)
    {
        uint wert = 0;
        int status = SpurLesen(vi, measurementName, spur => wert = spur.ZeitbereichTyp);
        type = wert;
        return status;
    }

    public static int SetTimeDomainResponse(uint vi, string measurementName, uint response)
    {
        return SpurSetzen(vi, measurementName, spur => spur.ZeitbereichAntwort = response);
    }

    public static int SetTimeDomainUnit(uint vi, string measurementName, uint unit)
    {
        return SpurSetzen(vi, measurementName, spur => spur.ZeitbereichEinheit = unit);
    }

    public static int SetTimeDomainRangeStartStop(uint vi, string measurementName, double start, double stop)
    {
        return SpurSetzen(vi, measurementName, spur =>
        {
            spur.ZeitbereichStart = start;
            spur.ZeitbereichStop = stop;
        });
    }

    public static int GetTimeDomainRangeStartStop(uint vi, string measurementName, out double start, out double stop)
    {
        double a = 0, b = 0;
        int status = SpurLesen(vi, measurementName, spur =>
        {
            a = spur.ZeitbereichStart;
            b = spur.ZeitbereichStop;
        });
        start = a;
        stop = b;
        return status;
    }

    /// <summary>
    /// Window shape of the transform; the range that comes with it is the one of SetTimeDomainRangeStartStop.
    /// </summary>
    public static int SetTimeDomainRangeProperties(uint vi, string measurementName, uint windowShape, double start, double stop)
    {
        return SpurSetzen(vi, measurementName, spur => spur.Fensterform = windowShape);
    }

    public static int SetPowerControlDielectric(uint vi, string measurementName, uint property, double value)
    {
        if (value <= 0 || double.IsInfinity(value) || double.IsNaN(value))
        {
            return ERROR_INVALID_VALUE;
        }
        return SpurSetzen(vi, measurementName, spur =>
        {
            spur.DielektrikumArt = property;
            spur.Dielektrizität = value;
        });
    }

    public static int GetPowerControlDielectric(uint vi, string measurementName, out uint property, out double value)
    {
        uint art = 0;
        double wert = 0;
        int status = SpurLesen(vi, measurementName, spur =>
        {
            art = spur.DielektrikumArt;
            wert = spur.Dielektrizität;
        });
        property = art;
        value = wert;
        return status;
    }

    private static int KanalAufruf(uint vi, string channelName, Func<Kanal, int> aufruf)
    {
        return Ausführen(vi, s =>
        {
            Kanal kanal = Kanal(s, channelName);
            return kanal == null ? ERROR_INVALID_VALUE : aufruf(kanal);
        });
    }

    /// <summary>1 while a calibration holds for the channel's present sweep.</summary>
    public static int GetCalStatus(uint vi, string channelName, out ushort status)
    {
        ushort wert = 0;
        int ergebnis = KanalAufruf(vi, channelName, kanal =>
        {
            wert = (ushort)(kanal.Kalibriert ? 1 : 0);
            return SUCCESS;
        });
        status = wert;
        return ergebnis;
    }

    /// <summary>1 while the correction is applied.</summary>
    public static int GetCalActive(uint vi, string channelName, out ushort active)
    {
        ushort wert = 0;
        int ergebnis = KanalAufruf(vi, channelName, kanal =>
        {
            wert = (ushort)(kanal.Kalibriert && kanal.KalAktiv ? 1 : 0);
            return SUCCESS;
        });
        active = wert;
        return ergebnis;
    }

    public static int SetManualCalKit(uint vi, string channelName, ushort port, uint calKit, uint serialNumberIndex)
    {
        return KanalAufruf(vi, channelName, kanal => port >= 1 && port <= 2 ? SUCCESS : ERROR_INVALID_VALUE);
    }

    public static int SetupCalibration(uint vi, string channelName, ushort port1, ushort port2, ushort port3, ushort unequalThru, uint calType, uint calMethod, uint lineType)
    {
        return KanalAufruf(vi, channelName, kanal =>
        {
            kanal.KalTyp = calType;
            kanal.KalLäuft = false;
            kanal.KalStandards.Clear();
            return SUCCESS;
        });
    }

    public static int AddOnePortConnection(uint vi, string channelName, ushort calType, uint port, ushort selfInitiated)
    {
        return KanalAufruf(vi, channelName, kanal => port >= 1 && port <= 2 ? SUCCESS : ERROR_INVALID_VALUE);
    }

    public static int StartCalibration(uint vi, string channelName)
    {
        return KanalAufruf(vi, channelName, kanal =>
        {
            kanal.KalLäuft = true;
            kanal.KalStandards.Clear();
            return SUCCESS;
        });
    }

    /// <summary>Measures one standard of the running calibration.</summary>
    public static int CalStoreData(uint vi, string channelName, int port1, int port2, uint standard)
    {
        return KanalAufruf(vi, channelName, kanal =>
        {
            if (!kanal.KalLäuft || standard > VAL_ANRITSU_VNA_CALDATA_THRU)
            {
                return ERROR_CALIBRATION;
            }
            kanal.KalStandards.Add(standard);
            return SUCCESS;
        });
    }

    /// <summary>
    /// Ends the calibration: with open, short and load (and thru unless full one port) measured it holds for
    /// the channel's present sweep and is switched on.
    /// </summary>
    public static int EndCalibration(uint vi, string channelName)
    {
        return KanalAufruf(vi, channelName, kanal =>
        {
            if (!kanal.KalLäuft)
            {
                return ERROR_CALIBRATION;
            }
            kanal.KalLäuft = false;
            bool vollständig = kanal.KalStandards.Contains(VAL_ANRITSU_VNA_CALDATA_OPEN) && kanal.KalStandards.Contains(VAL_ANRITSU_VNA_CALDATA_SHORT) && kanal.KalStandards.Contains(VAL_ANRITSU_VNA_CALDATA_LOAD)
                && (kanal.KalTyp == VAL_ANRITSU_VNA_CALIBRATION_TYPE_FULLONEPORT || kanal.KalStandards.Contains(VAL_ANRITSU_VNA_CALDATA_THRU));
            if (!vollständig)
            {
                return ERROR_CALIBRATION;
            }
            kanal.KalVorhanden = true;
            kanal.KalAktiv = true;
            kanal.KalTypFertig = kanal.KalTyp;
            kanal.KalStartHz = kanal.StartHz;
            kanal.KalStopHz = kanal.StopHz;
            kanal.KalPunkte = kanal.Punkte;
            return SUCCESS;
        });
    }

    public static int ClearAllLimits(uint vi, string measurementName)
    {
        return SpurSetzen(vi, measurementName, spur => spur.Limits.Clear());
    }

    /// <summary>Appends a limit segment to the trace; GetLimit counts them from 1.</summary>
    public static int AddLimit(uint vi, string measurementName, double x1, double x2, float y1, float y2, float state, uint limitType)
    {
        return SpurSetzen(vi, measurementName, spur => spur.Limits.Add(new Limit { X1 = x1, X2 = x2, Y1 = y1, Y2 = y2, An = state, Typ = limitType }));
    }

    public static int GetLimit(uint vi, string measurementName, uint limitNumber, out double x1, out double x2, out float y1, out float y2, out float state, out uint limitType)
    {
        Limit limit = null;
        int status = Ausführen(vi, s =>
        {
            Spur spur = Spur(s, measurementName);
            if (spur == null || limitNumber < 1 || limitNumber > spur.Limits.Count)
            {
                return ERROR_INVALID_VALUE;
            }
            limit = (Limit)spur.Limits[(int)limitNumber - 1].Clone();
            return SUCCESS;
        });
        limit = limit ?? new Limit();
        x1 = limit.X1;
        x2 = limit.X2;
        y1 = limit.Y1;
        y2 = limit.Y2;
        state = limit.An;
        limitType = limit.Typ;
        return status;
    }

    private static int MarkerAufruf(uint vi, string measurementName, uint markerNumber, Action<Marker, Kanal> aufruf)
    {
        return Ausführen(vi, s =>
        {
            Spur spur = Spur(s, measurementName);
            if (spur == null || markerNumber < 1 || markerNumber > spur.Marker.Length)
            {
                return ERROR_INVALID_VALUE;
            }
            aufruf(spur.Marker[markerNumber - 1], Kanal(s, measurementName));
            return SUCCESS;
        });
    }

    /// <summary>The marker stands within the sweep.</summary>
    public static int SetMarkerFrequency(uint vi, string measurementName, uint markerNumber, double frequency)
    {
        return MarkerAufruf(vi, measurementName, markerNumber, (marker, kanal) => marker.Frequenz = Math.Max(kanal.StartHz, Math.Min(kanal.StopHz, frequency)));
    }

    public static int GetMarkerFrequency(uint vi, string measurementName, uint markerNumber, out double frequency)
    {
        double wert = 0;
        int status = MarkerAufruf(vi, measurementName, markerNumber, (marker, kanal) => wert = marker.Frequenz);
        frequency = wert;
        return status;
    }

    public static int SetMarkerState(uint vi, string measurementName, uint markerNumber, ushort state)
    {
        return MarkerAufruf(vi, measurementName, markerNumber, (marker, kanal) => marker.An = state);
    }

    public static int GetMarkerState(uint vi, string measurementName, uint markerNumber, out ushort state)
    {
        ushort wert = 0;
        int status = MarkerAufruf(vi, measurementName, markerNumber, (marker, kanal) => wert = marker.An);
        state = wert;
        return status;
    }

    /// <summary>Marker position on a time domain trace (option, and the distance or time).</summary>
    public static int SetMarkerPosition(uint vi, string measurementName, uint markerNumber, uint option, double position)
    {
        return MarkerAufruf(vi, measurementName, markerNumber, (marker, kanal) =>
        {
            marker.Option = option;
            marker.Position = position;
        });
    }

    public static int GetMarkerPosition(uint vi, string measurementName, uint markerNumber, ref uint option, ref double position)
    {
        uint o = option;
        double p = position;
        int status = MarkerAufruf(vi, measurementName, markerNumber, (marker, kanal) =>
        {
            o = marker.Option;
            p = marker.Position;
        });
        option = o;
        position = p;
        return status;
    }

    /// <summary>Saves the channel (sweep, traces, limits, markers, calibration) under the name on the server.</summary>
    public static int ChannelSaveState(uint vi, string channelName, string fileName)
    {
        return KanalAufruf(vi, channelName, kanal =>
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return ERROR_INVALID_VALUE;
            }
            SimulierterIviServer.GespeicherteZustände[fileName] = kanal.Kopie(kanal.Nummer);
            return SUCCESS;
        });
    }

    public static int ChannelRecallState(uint vi, string channelName, string fileName)
    {
        return Ausführen(vi, s =>
        {
            int? nummer = Kanalnummer(channelName);
            if (nummer == null || nummer == 0 || fileName == null || !SimulierterIviServer.GespeicherteZustände.TryGetValue(fileName, out Kanal gespeichert))
            {
                return ERROR_INVALID_VALUE;
            }
            s.Zurückholen(nummer.Value, gespeichert);
            return SUCCESS;
        });
    }
}
