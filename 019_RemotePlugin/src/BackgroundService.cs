/*
 * Runs all instrument work on one dedicated worker thread. The public request methods only store a
 * Clone() of the caller's Data or set a flag, and WorkerRun polls those fields, calls the matching
 * IMessgerät method and clears the request. Results are wrapped in small result objects and posted
 * through an AsyncOperation to ProgressReporter, which runs on the context captured by StartAsync
 * and raises the matching event. Requests made before StartAsync stay pending, because WorkerRun
 * only resets the loop flag. BitteWarten and ModuswechselInArbeit let callers see when the worker
 * is busy with a mode change, calibration, loading or saving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Remote_Plugin
{
    public class BackgroundService
    {
        /// <summary>
        /// Chosen once by the constructor. It stays null for BenutztesGerät.Undefiniert because no
        /// switch case assigns it.
        /// </summary>
        private readonly IMessgerät m_gerät;
        private Thread m_workerThread;
        private AsyncOperation m_asyncOperation;
        private bool m_isDisposed;
        /// <summary>
        /// Each bool request flag is set by a public method and cleared by the worker once the work
        /// is done. Setting a flag twice before the worker reaches it still runs the action only
        /// once.
        /// </summary>
        private bool m_resetAusführen = false;
        private bool m_kalSpeichernAusführen = false;
        private bool m_kalLadenAusführen = false;
        private bool m_initAusführen = false;
        private bool m_closeAusführen = false;
        private bool m_kalStatusAbfragen = false;
        private bool m_abbruch = false;
        private bool m_getDirectoryAbfragen = false;
        private bool m_oslKalOpenAusführen = false;
        private bool m_oslKalShortAusführen = false;
        private bool m_oslKalLoadAusführen = false;
        private bool m_kalTransmissionAusführen = false;
        /// <summary>
        /// Set true around slow device work such as a mode change, loading or saving. Callers read
        /// it through BitteWarten.
        /// </summary>
        private bool m_bitteWartenAktiv = false;
        private bool m_moduswechselInArbeit = false;
        private string m_kalSpeichernNameÜbermitteln;
        private string m_kalLadenNameÜbermitteln;
        /// <summary>
        /// Payload fields hold the Clone() of the caller's Data. A newer request replaces one the
        /// worker has not yet taken.
        /// </summary>
        private Data m_kalSpeichernDataÜbermitteln;
        private Data m_kalLadenDataÜbermitteln;
        private Data m_dtfKorrDataÜbermitteln;
        /// <summary>
        /// Shared by all four calibration steps, so each Kal*Async call overwrites the data of any
        /// step still pending.
        /// </summary>
        private Data m_kalDataÜbermitteln;
        private Data m_messmodusDataÜbermitteln;
        /// <summary>
        /// Null means no frequency change is pending. The worker resets it to null after applying
        /// F1 and F2.
        /// </summary>
        private Data m_f1f2DataÜbermitteln;
        private MarkerLimit m_kalSpeichernMarkerLimitÜbermitteln;
        private MarkerLimit m_kalMarkerLimitLadenDatenÜbermitteln;
        /// <summary>
        /// The mode requested by MessDatenSetzen_Async. m_modus below is the mode in effect; it
        /// selects the read method and is stamped onto every MesspunkteAusgelesenErgebnis.
        /// </summary>
        private MessmodusEnums.Modus m_messmodusModus;
        private MessmodusEnums.Modus m_modus;
        /// <summary>
        /// The worker loop runs while this is true. It is cleared by a confirmed abort, by session
        /// close, or in ProgressReporter when the device reports Abbruch after init.
        /// </summary>
        private bool m_schleifeAktiv = true;
        /// <summary>
        /// An empty string means no delete is pending. Any other value is passed to MemmoryDelete
        /// and then reset to empty.
        /// </summary>
        private string m_memmoryDeleteAusfühlren = "";

        public event RequestResultHandler MesspunkteAuslesen;
        public delegate void RequestResultHandler(MesspunkteAusgelesenErgebnis result);
        public event Action<KalibrierErgebnis> CalKomplettGelesen;
        public event Action<Data> KalStatusKomplett;
        public event Action<string> InitKomplett;
        public event Action CloseKomplett;
        public event Action<List<string>> DirectoryKomplettGelesen;
        public event Action<bool> KalibrierungFertig;
        public event Action<bool> InitAbbruch;
        public event Action<bool> SpeicherLöschen;
        public IMessgerät Gerät { get { return m_gerät; } }
        public bool ModuswechselInArbeit { get => m_moduswechselInArbeit; set => m_moduswechselInArbeit = value; }
        //Messung nicht möglich. sobald Hintergrunddienst etwas anderes mit dem VNA ausführt
        public bool BitteWarten { get => m_bitteWartenAktiv; set => m_bitteWartenAktiv = value; }
        #region Async
        /// <summary>
        /// KalOpenAsync, KalShortAsync, KalLoadAsync and KalTransmissionAsync differ only in which
        /// flag they set. Each one stores its data in the shared m_kalDataÜbermitteln.
        /// </summary>
        public void KalOpenAsync(Data data)
        {
            m_kalDataÜbermitteln = data.Clone();
            m_oslKalOpenAusführen = true;
        }
        public void KalShortAsync(Data data)
        {
            m_kalDataÜbermitteln = data.Clone();
            m_oslKalShortAusführen = true;
        }
        public void KalLoadAsync(Data data)
        {
            m_kalDataÜbermitteln = data.Clone();
            m_oslKalLoadAusführen = true;
        }
        public void KalTransmissionAsync(Data data)
        {
            m_kalDataÜbermitteln = data.Clone();
            m_kalTransmissionAusführen = true;
        }
        public void MemmoryDeleteAsync(string Name)
        {
            m_memmoryDeleteAusfühlren = Name;
        }
        /// <summary>
        /// Stores both the data and its MessModus. The worker applies them and adopts that mode as
        /// m_modus.
        /// </summary>
        public void MessDatenSetzen_Async(Data data)
        {
            m_messmodusDataÜbermitteln = data.Clone();
            m_messmodusModus = data.Enums.MessModus;
        }
        /// <summary>
        /// Reports whether the worker loop is still meant to run.
        /// </summary>
        public bool AsynSchleife()
        {
            return m_schleifeAktiv;
        }
        public void SessionClose()
        {
            m_closeAusführen = true;
        }
        /// <summary>
        /// Creates the device driver for the chosen type. No worker runs until StartAsync is
        /// called.
        /// </summary>
        public BackgroundService(MessgeräteTyp.BenutztesGerät geräteTyp)
        {
            switch (geräteTyp)
            {
                case MessgeräteTyp.BenutztesGerät.MS46121:
                    m_gerät = new MS46121A();
                    break;
                case MessgeräteTyp.BenutztesGerät.S331E:
                    m_gerät = new S331E();
                    break;
                case MessgeräteTyp.BenutztesGerät.Simulator:
                    m_gerät = new Simulator();
                    break;
            }
        }
        /// <summary>
        /// An abort is checked before every other request. While it is pending, the whole else
        /// branch of that iteration is skipped.
        /// </summary>
        public void AbbruchAsync()
        {
            m_abbruch = true;
        }
        public void GetDirectoryAsync()
        {
            m_getDirectoryAbfragen = true;
        }
        public void InitAsync()
        {
            m_initAusführen = true;
        }
        public void KalStatusAbfragenAsync()
        {
            m_kalStatusAbfragen = true;
        }
        /// <summary>
        /// Storing this data switches on measuring. The worker never clears it, so once set, points
        /// are read on every loop iteration.
        /// </summary>
        public void SetParameterAsync(Data data)
        {
            m_dtfKorrDataÜbermitteln = data.Clone();
        }
        /// <summary>
        /// Call this from the thread whose context should receive the events. InitWorkerThread
        /// captures that context.
        /// </summary>
        public void StartAsync()
        {
            InitWorkerThread();
        }
        public void ResetAsync()
        {
            m_resetAusführen = true;
        }
        private void InitWorkerThread()
        {
            // CreateOperation captures the current SynchronizationContext. Each Post later runs
            // ProgressReporter on that context instead of on the worker thread.
            m_asyncOperation = AsyncOperationManager.CreateOperation(null);
            m_workerThread = new Thread(WorkerRun);
            m_workerThread.Start();
        }
        public void KalLadenAsync(Data data, string name)
        {
            m_kalLadenDataÜbermitteln = data.Clone();
            // Loading always passes a new, empty MarkerLimit to KalLaden. The loaded limits come
            // back in the KalibrierErgebnis.
            m_kalMarkerLimitLadenDatenÜbermitteln = new MarkerLimit();
            m_kalLadenNameÜbermitteln = name;
            m_kalLadenAusführen = true;
        }
        public void KalSpeichernAsync(string name, Data daten, MarkerLimit markerLimit)
        {
            m_kalSpeichernDataÜbermitteln = daten.Clone();
            m_kalSpeichernNameÜbermitteln = name;
            m_kalSpeichernMarkerLimitÜbermitteln = markerLimit;
            m_kalSpeichernAusführen = true;
        }
        public void SetF1F2(Data data)
        {
            m_f1f2DataÜbermitteln = data.Clone();
        }
        #endregion
        /// <summary>
        /// Each pass services pending requests in a fixed order: init, then abort or (frequencies,
        /// memory delete, directory, mode change, calibration steps, then close or reset, load,
        /// save, measure). The loop polls with no wait of its own; it only pauses in the close and
        /// fallback branches.
        /// </summary>
        private void WorkerRun()
        {
            m_schleifeAktiv = true;

            while (m_schleifeAktiv)
            {
                // Set by Dispose, so the thread returns at the top of the next pass.
                if (m_isDisposed) return;
                // Init runs before the abort check. An init and an abort requested together are
                // both serviced in the same pass.
                if (m_initAusführen)
                {
                    string init = m_gerät.Init();
                    m_asyncOperation.Post(ProgressReporter, new InitResult(init));

                    m_initAusführen = false;
                }
                #region Abbruch
                if (m_abbruch) //cal abbrechen und wieder zurück setzen
                {
                    m_abbruch = false;
                    // The loop ends only when the device confirms the abort. On false, the loop
                    // keeps polling.
                    bool itAbbr = m_gerät.Abbruch();
                    m_asyncOperation.Post(ProgressReporter, new Abbruch(itAbbr));
                    if (itAbbr) { m_schleifeAktiv = false; }
                }
                #endregion
                #region F1F2
                else
                {

                    if (m_f1f2DataÜbermitteln != null)
                    {
                        m_gerät.SetStartFrequency(m_f1f2DataÜbermitteln.F1);
                        m_gerät.SetStopFrequency(m_f1f2DataÜbermitteln.F2);
                        m_f1f2DataÜbermitteln = null;
                    }
                    if (m_memmoryDeleteAusfühlren != "")
                    {
                        m_gerät.MemmoryDelete(m_memmoryDeleteAusfühlren);
                        m_memmoryDeleteAusfühlren = "";
                        m_asyncOperation.Post(ProgressReporter, new SpeicherLöschenErgebnis(true));
                    }
                    #endregion
                    #region Dir
                    if (m_getDirectoryAbfragen)
                    {
                        m_getDirectoryAbfragen = false;
                        List<string> list = m_gerät.GetDirectory();

                        m_asyncOperation.Post(ProgressReporter, new GetDirectoryLesenErgebnis(list));
                    }
                    #endregion
                    #region MessmodusWechsel
                    // Both busy flags are raised while the device switches modes. m_modus is set
                    // before the device call, so later reads use the new mode.
                    if (m_messmodusDataÜbermitteln != null)
                    {
                        m_bitteWartenAktiv = true;
                        m_moduswechselInArbeit = true;
                        m_modus = m_messmodusModus;
                        m_gerät.SetMessmodus(m_messmodusDataÜbermitteln, m_messmodusModus);
                        m_messmodusDataÜbermitteln = null;
                        m_bitteWartenAktiv = false;
                        m_moduswechselInArbeit = false;
                    }
                    #endregion
                    #region Calibrierung
                    // Within one pass the steps run in the order open, short, load, transmission.
                    // Each step posts KalFertig(true) whatever the device call did.
                    if (m_oslKalOpenAusführen)
                    {
                        // Open raises ModuswechselInArbeit; it is lowered by the load or
                        // transmission step, or by a mode change.
                        m_moduswechselInArbeit = true;
                        m_gerät.KalOpenAsync(m_kalDataÜbermitteln, m_modus);
                        m_asyncOperation.Post(ProgressReporter, new KalFertig(true));
                        m_oslKalOpenAusführen = false;
                    }
                    if (m_oslKalShortAusführen)
                    {
                        m_gerät.KalShortAsync(m_kalDataÜbermitteln, m_modus);
                        m_asyncOperation.Post(ProgressReporter, new KalFertig(true));
                        m_oslKalShortAusführen = false;
                    }
                    if (m_oslKalLoadAusführen)
                    {
                        m_gerät.KalLoadAsync(m_kalDataÜbermitteln,m_modus);
                        m_asyncOperation.Post(ProgressReporter, new KalFertig(true));
                        m_oslKalLoadAusführen = false;
                        m_moduswechselInArbeit = false;
                        m_bitteWartenAktiv = false;
                        // Requests a calibration-status report. It is only sent from the measuring
                        // block, so it waits until parameter data has been set.
                        m_kalStatusAbfragen = true;
                    }
                    if(m_kalTransmissionAusführen)
                    {
                        m_moduswechselInArbeit = true;
                        m_gerät.KalTransmissionAsync(m_kalDataÜbermitteln);
                        m_kalTransmissionAusführen = false;
                        m_bitteWartenAktiv = false;
                        m_asyncOperation.Post(ProgressReporter, new KalFertig(true));
                        m_moduswechselInArbeit = false;
                        m_kalStatusAbfragen = true;
                    }
                    #endregion
                    // Close waits one second after SessionClose, ends the loop and posts
                    // CloseResult. Reset, load, save and measuring are skipped in that pass.
                    if (m_closeAusführen)
                    {
                        m_closeAusführen = false;
                        m_gerät.SessionClose();
                        Thread.Sleep(1000);
                        m_schleifeAktiv = false;
                        m_asyncOperation.Post(ProgressReporter, new CloseResult());
                    }
                    #region ResetAusführen
                    else
                    {
                        if (m_resetAusführen)
                        {
                            m_gerät.Reset();
                            m_resetAusführen = false;
                        }
                        #endregion

                        // After loading, the measuring mode is taken from the loaded data.
                        // Subsequent reads therefore follow the calibration's mode.
                        if (m_kalLadenAusführen)
                        {
                            m_bitteWartenAktiv = true;
                            KalibrierErgebnis kalErgebnis = m_gerät.KalLaden(m_kalLadenDataÜbermitteln, m_kalMarkerLimitLadenDatenÜbermitteln, m_kalLadenNameÜbermitteln);
                            m_kalLadenAusführen = false;
                            m_asyncOperation.Post(ProgressReporter, kalErgebnis);
                            m_bitteWartenAktiv = false;
                            m_modus = kalErgebnis.data.Enums.MessModus;

                        }
                        #region Cal Speichern
                        if (m_kalSpeichernAusführen)
                        {
                            m_bitteWartenAktiv = true;
                            // A failed save is shown on the GUI thread instead of ending the worker.
                            try
                            {
                                m_gerät.KalSpeichern(m_kalSpeichernNameÜbermitteln, m_kalSpeichernDataÜbermitteln, m_kalSpeichernMarkerLimitÜbermitteln);
                            }
                            catch (Exception ex)
                            {
                                m_asyncOperation.Post(fehler => new ZendazaControls.MyMessageBox(((Exception)fehler).Message).ShowDialog(), ex);
                            }
                            m_bitteWartenAktiv = false;
                            m_kalSpeichernAusführen = false;
                        }
                        #endregion
                        #region Messen
                        // The measuring block runs on every pass once SetParameterAsync has
                        // supplied data.
                        if (m_dtfKorrDataÜbermitteln != null)
                        {
                    // This one-element array marks that nothing has been read. It stays in place
                    // for mode Keiner, which no case handles.
                    float[] messpunkte = new float[1];
                            if (m_gerät.KalStatusAbfragen())
                            {
                                switch (m_modus)
                                {
                                    case MessmodusEnums.Modus.DTF:
                                    case MessmodusEnums.Modus.Time:                                       
                                        // Distance and time modes read using the DBM and D2 values
                                        // from the parameter data.
                                        messpunkte = m_gerät.DistanceAuslesen(m_dtfKorrDataÜbermitteln.DBM, m_dtfKorrDataÜbermitteln.D2);
                                        break;
                                    case MessmodusEnums.Modus.RTL:
                                    case MessmodusEnums.Modus.VSWR:
                                    case MessmodusEnums.Modus.CL:                                        
                                        messpunkte = m_gerät.FrequencyAuslesen(m_modus);
                                        break;
                                    case MessmodusEnums.Modus.Transmission:
                                        messpunkte = m_gerät.TransmissionPunkteAuslesen();
                                        break;
                                }
                            }
                            // A null from the device is treated like an empty read, so the length
                            // check below always applies.
                            if (messpunkte == null) messpunkte = new float[1];
                            // Without calibration, or with fewer than 130 points, a flat
                            // placeholder is sent. For example, 50 returned points become 130
                            // values of 1f, and the worker pauses 100 ms before posting.
                            if (!m_gerät.KalStatusAbfragen() || messpunkte.Length < 130)
                            {
                                messpunkte = new float[130];
                                for (int i = 0; i < messpunkte.Length; i++)
                                    messpunkte[i] = 1f;
                                Thread.Sleep(100);
                            }

                            {
                                m_asyncOperation.Post(ProgressReporter, new MesspunkteAusgelesenErgebnis(messpunkte,m_modus));

                            }
                            // The status is queried fresh here rather than taken from the reads
                            // above.
                            if (m_kalStatusAbfragen)
                            {
                                Data data = new Data();
                                data.KalOn = m_gerät.KalStatusAbfragen();
                                m_asyncOperation.Post(ProgressReporter, new KalStatusErgebnis(data));
                                m_kalStatusAbfragen = false;
                            }
                        }
                    }
                    #endregion
                }
            }
        }

        /// <summary>
        /// Runs on the captured context. Each result type is tested on its own, and a result whose
        /// event has no subscriber is dropped.
        /// </summary>
        private void ProgressReporter(object ergebnis)
        {
            if (SpeicherLöschen != null && ergebnis is SpeicherLöschenErgebnis)
            {
                SpeicherLöschenErgebnis data = ergebnis as SpeicherLöschenErgebnis;
                SpeicherLöschen(data.Fertig);
            }
            if (InitAbbruch != null && ergebnis is Abbruch)
            {
                Abbruch data = ergebnis as Abbruch;
                InitAbbruch(data.Abbrechen);
            }
            if (DirectoryKomplettGelesen != null && ergebnis is GetDirectoryLesenErgebnis)
            {
                GetDirectoryLesenErgebnis data = ergebnis as GetDirectoryLesenErgebnis;
                DirectoryKomplettGelesen(data.Filenames);
            }
            if (KalibrierungFertig != null && ergebnis is KalFertig)
            {
                KalFertig data = ergebnis as KalFertig;
                KalibrierungFertig(data.Fertig);

            }
            if (MesspunkteAuslesen != null && ergebnis is MesspunkteAusgelesenErgebnis)
            {
                MesspunkteAusgelesenErgebnis data = ergebnis as MesspunkteAusgelesenErgebnis;
                MesspunkteAuslesen(data);
            }
            if (CalKomplettGelesen != null && ergebnis is KalibrierErgebnis data1)
                CalKomplettGelesen(data1);

            if (KalStatusKomplett != null && ergebnis is KalStatusErgebnis erg)
                KalStatusKomplett(erg.KalData);

            if (InitKomplett != null && ergebnis is InitResult result)
            {
                // Queries the device's abort state on the receiving thread and stops the worker
                // loop if it is true, before InitKomplett is raised.
                if (m_gerät.Abbruch()) m_schleifeAktiv = false;
                InitKomplett(result.Init);
            }

            if (CloseKomplett != null && ergebnis is CloseResult)
            {
                CloseKomplett();
            }
        }
        /// <summary>
        /// Sets the flag that WorkerRun checks each pass, then aborts the thread.
        /// </summary>
        public void Dispose()
        {
            m_isDisposed = true;
            if (m_workerThread != null)
            {
                m_workerThread.Abort();
                m_workerThread = null;
            }
        }
        /// <summary>
        /// The nested result classes below carry one worker outcome each to ProgressReporter, which
        /// picks the event by type.
        /// </summary>
        public class MesspunkteAusgelesenErgebnis
        {
            public readonly float[] Messpunkte;
            /// <summary>
            /// The mode in effect when the points were read, so receivers can interpret the values.
            /// </summary>
            public readonly MessmodusEnums.Modus Modus;

            public MesspunkteAusgelesenErgebnis(float[] messpunkte, MessmodusEnums.Modus modus)
            {
                Messpunkte = messpunkte;
                Modus = modus;
            }
        }
        public class KalStatusErgebnis
        {
            public readonly Data KalData;
            public KalStatusErgebnis(Data kalData) => KalData = kalData;
        }
        public class InitResult
        {
            public readonly string Init;
            public InitResult(string init) => Init = init;
        }
        /// <summary>
        /// Carries no data; its type alone signals that the session was closed.
        /// </summary>
        public class CloseResult
        {
            public CloseResult() { }
        }
        public class GetDirectoryLesenErgebnis
        {
            public readonly List<string> Filenames;
            public GetDirectoryLesenErgebnis(List<string> fileNames) => Filenames = fileNames;
        }
        public class KalFertig
        {
            public readonly bool Fertig;
            public KalFertig(bool fertig) => Fertig = fertig;
        }
        public class Abbruch
        {
            public readonly bool Abbrechen;
            public Abbruch(bool abbruch) => Abbrechen = abbruch;
        }
        public class SpeicherLöschenErgebnis
        {
            public readonly bool Fertig;
            public SpeicherLöschenErgebnis(bool fertig) => Fertig = fertig;
        }
    }
}
