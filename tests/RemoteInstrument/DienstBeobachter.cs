/*
 * Runs a BackgroundService for one device so that tests can wait for its events. The constructor
 * hooks each event to a blocking collection, then calls InitAsync, AbbruchAsync and StartAsync in
 * that order, with StartAsync run under no SynchronizationContext so that results arrive on pool
 * threads. Warten takes items in 200 ms tries until one meets the condition or the time runs out.
 * Verbinden, Kalibrieren and Messkurve are built on Warten. Items that fail a condition are
 * consumed and lost to later waits.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Remote_Plugin;
using Xunit;

namespace Calvitro.Tests.RemoteInstrument
{
    /// <summary>
    /// 019's BackgroundService with one device, started in the order of Window.Start, its results
    /// collected from the pool threads they arrive on.
    /// </summary>
    internal sealed class DienstBeobachter : IDisposable
    {
        public readonly BackgroundService Dienst;
        public readonly Data Data = new Data();
        public readonly BlockingCollection<string> Init = new BlockingCollection<string>();
        public readonly BlockingCollection<bool> InitAbbruch = new BlockingCollection<bool>();
        public readonly BlockingCollection<bool> KalFertig = new BlockingCollection<bool>();
        public readonly BlockingCollection<bool> KalStatus = new BlockingCollection<bool>();
        public readonly BlockingCollection<KalibrierErgebnis> KalGelesen = new BlockingCollection<KalibrierErgebnis>();
        /// <summary>
        /// The capacity of 20 makes TryAdd fail when the queue is full, which lets the handler
        /// below drop old traces.
        /// </summary>
        public readonly BlockingCollection<BackgroundService.MesspunkteAusgelesenErgebnis> Kurven = new BlockingCollection<BackgroundService.MesspunkteAusgelesenErgebnis>(new ConcurrentQueue<BackgroundService.MesspunkteAusgelesenErgebnis>(), 20);

        public DienstBeobachter(MessgeräteTyp.BenutztesGerät gerät)
        {
            Dienst = new BackgroundService(gerät);
            Dienst.BitteWarten = false;
            Dienst.SetParameterAsync(Data);
            Dienst.MesspunkteAuslesen += e =>
            {
                // Only the newest traces are kept.
                while (!Kurven.TryAdd(e))
                {
                    // The queue is first in, first out, so this drops the oldest trace and frees
                    // one slot for the next TryAdd.
                    Kurven.TryTake(out _);
                }
            };
            Dienst.KalStatusKomplett += d => KalStatus.Add(d.KalOn);
            Dienst.InitKomplett += s => Init.Add(s);
            Dienst.InitAbbruch += b => InitAbbruch.Add(b);
            Dienst.KalibrierungFertig += b => KalFertig.Add(b);
            Dienst.CalKomplettGelesen += k => KalGelesen.Add(k);
            Dienst.InitAsync();
            Dienst.AbbruchAsync();
            // Without a SynchronizationContext the results are posted to the thread pool.
            SynchronizationContext kontext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                Dienst.StartAsync();
            }
            finally
            {
                // Restoring in finally means an exception from StartAsync still leaves the
                // caller's context in place.
                SynchronizationContext.SetSynchronizationContext(kontext);
            }
        }

        /// <summary>
        /// The deadline is checked only between tries, so a wait can run up to one 200 ms try past
        /// it. For example, 60 seconds with nothing arriving is about 300 tries and then a
        /// TimeoutException that names the awaited event.
        /// </summary>
        public static T Warten<T>(BlockingCollection<T> sammlung, Func<T, bool> bedingung, int sekunden, string was)
        {
            DateTime ende = DateTime.Now.AddSeconds(sekunden);
            while (DateTime.Now < ende)
            {
                if (sammlung.TryTake(out T wert, TimeSpan.FromMilliseconds(200)) && bedingung(wert))
                {
                    return wert;
                }
            }
            throw new TimeoutException(was + " did not arrive within " + sekunden + " s");
        }

        public string Verbinden()
        {
            // Returns the raw reply of the first InitKomplett, with no condition.
            return Warten(Init, s => true, 60, "InitKomplett");
        }

        /// <summary>
        /// Open, short and load, each asked for once the previous step is done (as KalibrierenAsync
        /// does), then the calibration status the worker reports.
        /// </summary>
        public bool Kalibrieren()
        {
            // Every KalibrierungFertig value is accepted, true or false, so a failed step does not
            // stop the sequence. Only the final status tells the caller whether calibration holds.
            Dienst.KalOpenAsync(Data);
            Warten(KalFertig, b => true, 60, "open");
            Dienst.KalShortAsync(Data);
            Warten(KalFertig, b => true, 60, "short");
            Dienst.KalLoadAsync(Data);
            Warten(KalFertig, b => true, 60, "load");
            // Takes the oldest KalStatusKomplett still queued and returns its KalOn flag.
            return Warten(KalStatus, b => true, 60, "KalStatusKomplett");
        }

        public float[] Messkurve(MessmodusEnums.Modus modus, int sekunden)
        {
            // The length filter skips traces of 130 points or fewer. Traces of other modes are
            // consumed and discarded while waiting.
            return Warten(Kurven, e => e.Modus == modus && e.Messpunkte.Length > 130, sekunden, "a " + modus + " trace").Messpunkte;
        }

        public void Dispose()
        {
            // Only the service is disposed here.
            Dienst.Dispose();
        }
    }
}
