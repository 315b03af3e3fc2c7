using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Calvitro.Gamma;
using Remote_Plugin;
using Xunit;

namespace Calvitro.Tests.Remote
{
    /// <summary>
    /// 019: the background service with the simulator, started as the remote window starts it.
    /// The results arrive on pool threads, so they are collected in queues and awaited.
    /// </summary>
    public class SimulatorDienstTests : IDisposable
    {
        private static readonly TimeSpan Wartezeit = TimeSpan.FromSeconds(20);

        private readonly BackgroundService m_dienst = new BackgroundService(MessgeräteTyp.BenutztesGerät.Simulator);
        private readonly Data m_data = new Data();
        private readonly BlockingCollection<string> m_init = new BlockingCollection<string>();
        private readonly BlockingCollection<BackgroundService.MesspunkteAusgelesenErgebnis> m_kurven = new BlockingCollection<BackgroundService.MesspunkteAusgelesenErgebnis>();
        private readonly BlockingCollection<bool> m_kalFertig = new BlockingCollection<bool>();
        private readonly BlockingCollection<bool> m_kalStatus = new BlockingCollection<bool>();

        public SimulatorDienstTests()
        {
            // The order of Window.Start.
            m_dienst.BitteWarten = false;
            m_dienst.SetParameterAsync(m_data);
            m_dienst.MesspunkteAuslesen += e => m_kurven.Add(e);
            m_dienst.KalStatusKomplett += d => m_kalStatus.Add(d.KalOn);
            m_dienst.InitKomplett += s => m_init.Add(s);
            m_dienst.KalibrierungFertig += b => m_kalFertig.Add(b);
            m_dienst.InitAsync();
            m_dienst.AbbruchAsync();
            // Started without the test runner's SynchronizationContext, the results are posted to
            // the thread pool and cannot queue behind a test that waits for them.
            SynchronizationContext kontext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            m_dienst.StartAsync();
            SynchronizationContext.SetSynchronizationContext(kontext);
        }

        public void Dispose()
        {
            m_dienst.SessionClose();
            m_dienst.Dispose();
        }

        private static T Warten<T>(BlockingCollection<T> sammlung, Func<T, bool> bedingung)
        {
            DateTime ende = DateTime.Now + Wartezeit;
            while (DateTime.Now < ende)
            {
                if (sammlung.TryTake(out T wert, TimeSpan.FromMilliseconds(200)) && bedingung(wert))
                {
                    return wert;
                }
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// Connects and calibrates open, short and load, each step after the previous one has
        /// finished, as KalibrierenAsync does.
        /// </summary>
        private void VerbindenUndKalibrieren()
        {
            string[] antwort = Warten(m_init, s => true).Split(',');
            MessgeräteParameterZuweisen.Simulator(m_data);
            // As SerienNummerRauspulen takes them from the reply.
            m_data.Messgerät.SetGerätetyp(antwort[0]);
            m_data.Messgerät.SetSeriennummer(antwort[6]);
            m_data.F1 = m_data.Messgerät.F1;
            m_data.F2 = m_data.Messgerät.F2;
            m_dienst.KalOpenAsync(m_data);
            Warten(m_kalFertig, b => b);
            m_dienst.KalShortAsync(m_data);
            Warten(m_kalFertig, b => b);
            m_dienst.KalLoadAsync(m_data);
            Warten(m_kalFertig, b => b);
        }

        private BackgroundService.MesspunkteAusgelesenErgebnis KurveIm(MessmodusEnums.Modus modus)
        {
            m_data.Enums.MessModus = modus;
            m_dienst.MessDatenSetzen_Async(m_data);
            return Warten(m_kurven, e => e.Modus == modus && e.Messpunkte.Length > 130);
        }

        [Fact]
        public void InitGibtGerätetypUndSeriennummer()
        {
            string[] felder = Warten(m_init, s => true).Split(',');

            Assert.Equal("Simulator", felder[0]);
            Assert.Equal("123456", felder[6]);
        }

        [Fact]
        public void OhneKalibrierungKommenNur130Einsen()
        {
            Warten(m_init, s => true);

            var ergebnis = Warten(m_kurven, e => true);

            Assert.Equal(130, ergebnis.Messpunkte.Length);
            Assert.All(ergebnis.Messpunkte, p => Assert.Equal(1f, p));
        }

        [Fact]
        public void KurvenInRtlUndDtfHabenDiePunktzahlUndWerteImBereich()
        {
            VerbindenUndKalibrieren();

            var rtl = KurveIm(MessmodusEnums.Modus.RTL);
            Assert.Equal((int)m_data.Messgerät.Messpunkte, rtl.Messpunkte.Length);
            Assert.All(rtl.Messpunkte, p => Assert.InRange(Umrechnungen.GammaNachDB(p), -48.0, -3.7));

            var dtf = KurveIm(MessmodusEnums.Modus.DTF);
            Assert.Equal((int)m_data.Messgerät.Messpunkte, dtf.Messpunkte.Length);
            Assert.All(dtf.Messpunkte, p => Assert.InRange(Umrechnungen.GammaNachDB(p), -95.0, -8.0));
            // The distance trace is not the return-loss shape.
            Assert.True(dtf.Messpunkte.Min() < rtl.Messpunkte.Min());
        }

        [Fact]
        public void KalibrierungSetztDasFlagUndEinNeuesF1LöschtEs()
        {
            VerbindenUndKalibrieren();
            Assert.True(Warten(m_kalStatus, b => true));

            // The same range again keeps the calibration. The second sweep after it surely ran
            // with the range applied, then the status is asked as the window asks it.
            m_dienst.SetF1F2(m_data);
            NächsteKurve();
            Assert.Equal(517, NächsteKurve().Messpunkte.Length);
            m_dienst.KalStatusAbfragenAsync();
            Assert.True(Warten(m_kalStatus, b => true));

            m_data.F1 = 100;
            m_dienst.SetF1F2(m_data);
            // Uncalibrated sweeps are the 130-point placeholder.
            Warten(m_kurven, e => e.Messpunkte.Length == 130);
            m_dienst.KalStatusAbfragenAsync();
            Assert.False(Warten(m_kalStatus, b => true));
        }

        private BackgroundService.MesspunkteAusgelesenErgebnis NächsteKurve()
        {
            while (m_kurven.TryTake(out _))
            {
            }
            return Warten(m_kurven, e => true);
        }

        [Fact]
        public void KalibrierungLadenBringtDieEinstellungenZurückUndMisstWeiter()
        {
            VerbindenUndKalibrieren();
            var geladen = new BlockingCollection<KalibrierErgebnis>();
            m_dienst.CalKomplettGelesen += k => geladen.Add(k);
            m_data.Enums.MessModus = MessmodusEnums.Modus.RTL;
            m_dienst.MessDatenSetzen_Async(m_data);

            m_dienst.KalLadenAsync(m_data, "setup");

            KalibrierErgebnis ergebnis = Warten(geladen, k => true);
            Assert.Equal(MessmodusEnums.Modus.RTL, ergebnis.data.Enums.MessModus);
            Assert.Equal(m_data.F2, ergebnis.data.F2);
            Assert.Equal("123456", ergebnis.data.Messgerät.SerienNummer);
            Assert.Equal("Simulator", ergebnis.data.Messgerät.Gerätetyp);

            // The window takes the loaded setup over into its own data.
            var fensterData = new Data();
            KalWerteÜbertragen.Do(fensterData, new MarkerLimit(), ergebnis, m_dienst);
            Assert.Equal(m_data.F2, fensterData.F2);
            Assert.Equal("123456", fensterData.Messgerät.SerienNummer);
            Assert.Equal("Simulator", fensterData.Messgerät.Gerätetyp);
            Assert.Equal(517u, fensterData.Messgerät.Messpunkte);
            while (m_kurven.TryTake(out _))
            {
            }
            // The worker survives the load and goes on reading in the loaded mode.
            Assert.Equal(517, Warten(m_kurven, e => e.Modus == MessmodusEnums.Modus.RTL && e.Messpunkte.Length > 130).Messpunkte.Length);
        }
    }
}
