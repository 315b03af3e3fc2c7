/*
 * Keeps one snapshot of settings for each measurement mode, so that switching modes can restore
 * the ranges, scales, limits and markers last used in that mode. Initialisieren fills the list
 * with one entry per mode and fills in start values. After that, Lesen copies the live Data and
 * MarkerLimit state into the entry of the active mode, and Setzen writes such an entry back.
 * BackupIndexErstellen finds the entry by comparing its Messmodus with data.Enums.MessModus. The
 * CLerststart flag is shared by Lesen and Setzen and controls how the CL averaging window is
 * handled the first time CL is used.
 */
using System;
using System.Collections.Generic;

namespace Remote_Plugin
{
    /// <summary>
    /// Holds the stored values of one measurement mode. Its Limits and Marker arrays have six slots
    /// each, which stay null until MarkerUndLimitsInitialisieren or Lesen fills them.
    /// </summary>
    public class SettingsBackup
    {
        /// <summary>
        /// Acts as the lookup key: BackupIndexErstellen picks the first entry whose MessModus
        /// equals the active mode.
        /// </summary>
        public Enumsammlung Messmodus = new Enumsammlung();
        public double F1;
        public double F2;
        /// <summary>
        /// This field and the next store the CL averaging window edges that Setzen writes back into
        /// data.CLMittelungF1/F2.
        /// </summary>
        public double CLdurchschnittFeldF1;
        public double CLdurchschnittFeldF2;
        public double Dbm;
        public double Verkürzungsfaktor;
        public double Top;
        public double Buttom;
        public double D2;
        public double Limit;
        public double LimitStart;
        public double LimitStop;

        /// <summary>
        /// Six slots, matching the fixed loops of 6 in Lesen, Setzen and
        /// MarkerUndLimitsInitialisieren.
        /// </summary>
        public MyLimit[] Limits = new MyLimit[6];
        public MyMarker[] Marker = new MyMarker[6];
    }

    public class MyLimit
    {
        public double Start;
        public double Stop;
        public double Höhe;
        public bool IsOn;
    }
    public class MyMarker
    {
        public int position;
        public double Markerfrequenz;
        public string Name = "";
        public bool IsOn;
    }
    public class Backup
    {
        /// <summary>
        /// After Initialisieren the order is DTF, Time, Transmission, RTL, CL, VSWR. Index 0 (DTF)
        /// is therefore the entry used when no mode matches.
        /// </summary>
        public List<SettingsBackup> m_backupListe = new List<SettingsBackup>();
        /// <summary>
        /// Starts true and is set back by SetCLNeustart. The first Lesen or Setzen that handles a
        /// CL entry clears it.
        /// </summary>
        private bool CLerststart = true;


        public void SetCLNeustart(bool start)
        {
            CLerststart = start;
        }

        public List<SettingsBackup> GetSettings()
        {
            return m_backupListe;
        }
        /// <summary>
        /// Replaces the list reference without copying it. Setzen later reads Limits[i] and
        /// Marker[i] of these entries, so every slot must be filled.
        /// </summary>
        public void SetSettings(List<SettingsBackup> settings)
        {
            m_backupListe = settings;
        }

        /// <summary>
        /// The order matters: MessModiInit must create the entries first, because the other two
        /// methods only loop over the existing list. A second call appends six more entries, and
        /// the lookup always finds the earlier ones first.
        /// </summary>
        public void Initialisieren(Data data)
        {
            MessModiInit();
            StartwerteZuweisen(data);
            MarkerUndLimitsInitialisieren();
        }

        /// <summary>
        /// Puts six switched-off, all-zero limits and markers into every entry, so Setzen can copy
        /// them even before any Lesen.
        /// </summary>
        private void MarkerUndLimitsInitialisieren()
        {
            foreach (SettingsBackup backup in m_backupListe)
            {
                for (int i = 0; i < 6; i++)
                {
                    MyLimit limit = new MyLimit();
                    limit.IsOn = false;
                    limit.Start = 0;
                    limit.Höhe = 0;
                    limit.Stop = 0;
                    backup.Limits[i] = limit;
                }
                for (int i = 0; i < 6; i++)
                {
                    MyMarker marker = new MyMarker();
                    marker.IsOn = false;
                    marker.position = 0;
                    backup.Marker[i] = marker;
                }
            }
        }

        /// <summary>
        /// Every entry first gets a -60..0 scale and the device's F1/F2, and each mode then
        /// overrides some fields. For example, a Transmission entry ends with Buttom -100 and Top
        /// 0, and its three DTF fields set to 0.
        /// </summary>
        private void StartwerteZuweisen(Data data)
        {
            foreach (SettingsBackup backup in m_backupListe)
            {
                backup.Buttom = -60;
                backup.Top = 0;
                backup.F1 = data.Messgerät.F1;
                backup.F2 = data.Messgerät.F2;
                // For CL and RTL the window starts as data's current F1..F2, not the device range
                // used just above.
                if (backup.Messmodus.MessModus == MessmodusEnums.Modus.CL || backup.Messmodus.MessModus == MessmodusEnums.Modus.RTL)
                {
                    backup.CLdurchschnittFeldF1 = data.F1;
                    backup.CLdurchschnittFeldF2 = data.F2;

                    DTFparameterNullen(backup);
                }
                else if (backup.Messmodus.MessModus == MessmodusEnums.Modus.DTF || backup.Messmodus.MessModus == MessmodusEnums.Modus.Time)
                {
                    // Only DTF and Time get non-zero values for these three fields. Every other
                    // mode handled here has them zeroed through DTFparameterNullen.
                    backup.Verkürzungsfaktor = 0.88;
                    backup.D2 = 10;
                    backup.Dbm = 0.101;
                }
                else if (backup.Messmodus.MessModus == MessmodusEnums.Modus.Transmission)
                {
                    backup.Buttom = -100;
                    backup.Top = 0;

                    DTFparameterNullen(backup);
                }
                else if (backup.Messmodus.MessModus == MessmodusEnums.Modus.VSWR)
                {
                    backup.Buttom = 1;
                    backup.Top = 2;

                    DTFparameterNullen(backup);
                }
            }
        }

        private void DTFparameterNullen(SettingsBackup backup)
        {
            backup.Verkürzungsfaktor = 0;
            backup.D2 = 0;
            backup.Dbm = 0;
        }

        /// <summary>
        /// Creates exactly one entry per mode, in the order the index fallback relies on. The VSWR
        /// scale of 1..2 is set here and again in StartwerteZuweisen.
        /// </summary>
        private void MessModiInit()
        {
            SettingsBackup DFLbackup = new SettingsBackup();
            DFLbackup.Messmodus.MessModus = MessmodusEnums.Modus.DTF;
            m_backupListe.Add(DFLbackup);

            SettingsBackup TIMEbackup = new SettingsBackup();
            TIMEbackup.Messmodus.MessModus = MessmodusEnums.Modus.Time;
            m_backupListe.Add(TIMEbackup);

            SettingsBackup TRANSbackup = new SettingsBackup();
            TRANSbackup.Messmodus.MessModus = MessmodusEnums.Modus.Transmission;
            m_backupListe.Add(TRANSbackup);

            SettingsBackup RTLbackup = new SettingsBackup();
            RTLbackup.Messmodus.MessModus = MessmodusEnums.Modus.RTL;
            m_backupListe.Add(RTLbackup);

            SettingsBackup CLbackup = new SettingsBackup();
            CLbackup.Messmodus.MessModus = MessmodusEnums.Modus.CL;
            m_backupListe.Add(CLbackup);

            SettingsBackup VSWRbackup = new SettingsBackup();
            VSWRbackup.Buttom = 1;
            VSWRbackup.Top = 2;
            VSWRbackup.Messmodus.MessModus = MessmodusEnums.Modus.VSWR;
            m_backupListe.Add(VSWRbackup);
        }

        /// <summary>
        /// Reads from the list of the backup argument but uses this instance's CLerststart flag.
        /// All values are copied, so later edits to data or markerLimit do not reach the stored
        /// entry.
        /// </summary>
        public void Lesen(Data data, Backup backup, MarkerLimit markerLimit)
        {
            // If the active mode has no entry, index 0 is returned and the DTF entry is
            // overwritten.
            int index = BackupIndexErstellen(backup, data);
            

            backup.m_backupListe[index].F1 = data.F1;
            backup.m_backupListe[index].F2 = data.F2;
            backup.m_backupListe[index].Buttom = data.Bottom;
            backup.m_backupListe[index].D2 = data.D2;
            backup.m_backupListe[index].Dbm = data.DBM;
            backup.m_backupListe[index].Top = data.Top;
            backup.m_backupListe[index].Verkürzungsfaktor = data.Verk;
            backup.m_backupListe[index].Limit = data.LimitHöhe;
            backup.m_backupListe[index].LimitStart = data.LimitStart;
            backup.m_backupListe[index].LimitStop = data.LimitStop;
            if (backup.m_backupListe[index].Messmodus.MessModus == MessmodusEnums.Modus.CL)
            {
                if (CLerststart == true && backup.m_backupListe[index].Messmodus.MessModus == MessmodusEnums.Modus.CL) //Nur beim ersten mal, wenn man den Messmodus CL verwendet probiert man den Fenstermodus über die F-Taste. Danach sind die Anfangswerte für das Fenster nicht mehr auf der F-Taste. Damit das nicht passiert kommt es zum Neustart von dem CL.
                {
                    backup.m_backupListe[index].CLdurchschnittFeldF1 = data.F1;
                    backup.m_backupListe[index].CLdurchschnittFeldF2 = data.F2;
                    // The range test below runs in every case and decides which window is stored.
                    // This block also clears the flag, so Setzen's first-start branch no longer
                    // fires.
                    CLerststart = false;
                }
                // Only the window's upper edge is tested. Example: with F1=100 and F2=200, a
                // CLMittelungF2 of 250 stores 100..200, while 150 keeps the window as it is.
                if (data.CLMittelungF2 < data.F1 || data.CLMittelungF2 > data.F2) // Wenn F2 nicht im passt werden die ANfangsparameter genommen. Zum Schutz wenn man F1 oder F2 aber manuell im Programm verändert danach erst den Fenstermodus verändert.
                {
                    backup.m_backupListe[index].CLdurchschnittFeldF1 = data.F1;
                    backup.m_backupListe[index].CLdurchschnittFeldF2 = data.F2;
                }
                else
                {
                    backup.m_backupListe[index].CLdurchschnittFeldF1 = data.CLMittelungF1;
                    backup.m_backupListe[index].CLdurchschnittFeldF2 = data.CLMittelungF2;
                }
            }

            // Each limit becomes a new MyLimit built from the values in the parallel MarkerLimit
            // arrays.
            for (int i = 0; i < 6; i++)
            {
                MyLimit limit = new MyLimit();
                limit.IsOn = markerLimit.LimitDaten.LimitIsOn[i];
                limit.Start = markerLimit.LimitDaten.LimitStart[i];
                limit.Höhe = markerLimit.LimitDaten.LimitHöhe[i];
                limit.Stop = markerLimit.LimitDaten.LimitStop[i];
                backup.m_backupListe[index].Limits[i] = limit;
            }
            for (int i = 0; i < 6; i++)
            {
                // Only IsOn and the point index are stored. Markerfrequenz and Name keep their
                // defaults.
                MyMarker marker = new MyMarker();
                marker.IsOn = markerLimit.MarkerDaten.MarkerIsOn[i];
                marker.position = markerLimit.MarkerDaten.MarkerPointPosition[i];


                //die eigentliche Frequenz bzw. der eigentliche Wert wird nicht verwendet. Denn im laufen des Programmes kann sich der Range ändern. Und es passen dann die Marker-Frequenzen nicht
                backup.m_backupListe[index].Marker[i] = marker;
            }
        }
        /// <summary>
        /// Does the reverse of Lesen: writes the stored entry into data and markerLimit, then hands
        /// data to backgroundService.
        /// </summary>
        public void Setzen(Data data, Backup backup, MarkerLimit markerLimit, BackgroundService backgroundService)
        {
            int index = BackupIndexErstellen(backup, data);

            // An entry whose F1 and F2 add up to 0 counts as empty, for example after
            // Initialisieren ran while the device reported 0 for both. In that case data and
            // markerLimit stay unchanged.
            if (backup.m_backupListe[index].F1 + backup.m_backupListe[index].F2 == 0)
            {
                return;
            }
            // Stays true for all the property writes below and is cleared before SetParameterAsync
            // is called.
            data.SettingsEinlesen = true;

            data.F1 = backup.m_backupListe[index].F1;
            data.F2 = backup.m_backupListe[index].F2;
            data.Bottom = backup.m_backupListe[index].Buttom;
            data.D2 = backup.m_backupListe[index].D2;
            data.DBM = backup.m_backupListe[index].Dbm;
            data.Top = backup.m_backupListe[index].Top;
            data.Verk = backup.m_backupListe[index].Verkürzungsfaktor;
            data.LimitHöhe = backup.m_backupListe[index].Limit;
            data.LimitStart = backup.m_backupListe[index].LimitStart;
            data.LimitStop = backup.m_backupListe[index].LimitStop;

            if (backup.m_backupListe[index].Messmodus.MessModus == MessmodusEnums.Modus.CL)
            {
                data.CLMittelungF1 = backup.m_backupListe[index].CLdurchschnittFeldF1;
                data.CLMittelungF2 = backup.m_backupListe[index].CLdurchschnittFeldF2;
                // A zero window edge falls back to the full F1..F2 range that was just restored.
                if (data.CLMittelungF1 == 0 || data.CLMittelungF2 == 0)
                {
                    data.CLMittelungF1 = data.F1;
                    data.CLMittelungF2 = data.F2;
                }
                // On the first CL use, the full range replaces any stored window.
                if (CLerststart == true && backup.m_backupListe[index].Messmodus.MessModus == MessmodusEnums.Modus.CL)  // Einschalten vom Graph anstatt beim Übergang von DFL zu CL. Allgemein bezogen auf den ersten Start.
                {
                    data.CLMittelungF1 = data.F1;
                    data.CLMittelungF2 = data.F2;
                    CLerststart = false;
                }
            }

            data.SettingsEinlesen = false;

            // The limit and marker arrays are only written after this call has been made.
            backgroundService.SetParameterAsync(data);

            for (int i = 0; i < 6; i++)
            {
                markerLimit.LimitDaten.LimitHöhe[i] = backup.m_backupListe[index].Limits[i].Höhe;
                markerLimit.LimitDaten.LimitStart[i] = backup.m_backupListe[index].Limits[i].Start;
                markerLimit.LimitDaten.LimitStop[i] = backup.m_backupListe[index].Limits[i].Stop;
                markerLimit.LimitDaten.LimitIsOn[i] = backup.m_backupListe[index].Limits[i].IsOn;
            }

            for (int i = 0; i < 6; i++)
            {
                markerLimit.MarkerDaten.MarkerIsOn[i] = backup.m_backupListe[index].Marker[i].IsOn;
                markerLimit.MarkerDaten.MarkerPointPosition[i] = backup.m_backupListe[index].Marker[i].position;
            }
        }

        private static MessmodusEnums.Modus ModusSuche(Data data)
        {
            return data.Enums.MessModus;
        }

        /// <summary>
        /// Linear search for the first entry with the active mode. It returns 0 when none matches;
        /// on an empty list the caller's indexer throws ArgumentOutOfRangeException.
        /// </summary>
        private static int BackupIndexErstellen(Backup backup, Data data)
        {
            for (int i = 0; i < backup.m_backupListe.Count; i++)
            {
                if (backup.m_backupListe[i].Messmodus.MessModus == ModusSuche(data))
                {
                    return i;
                }
            }
            return 0;
        }
    }
}
