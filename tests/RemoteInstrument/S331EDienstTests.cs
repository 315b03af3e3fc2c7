/*
 * Drives the instrument service end to end against a simulated instrument placed on a static
 * simulated bus. Each test instance puts a fresh simulator on the bus in its constructor. A test
 * then starts a DienstBeobachter, connects, pushes settings through the service and compares what
 * the simulator received or returns. Setups are stored by polling the simulator's Setups and
 * reloaded by waiting on the observer's result. Several tests call the limit sorting and
 * calibration file code directly, with no observer started.
 */
using System;
using System.Linq;
using NationalInstruments.VisaNS.Simulation;
using Remote_Plugin;
using Xunit;

namespace Calvitro.Tests.RemoteInstrument
{
    /// <summary>
    /// 019's S331E driver through BackgroundService against the simulated S331E behind the NI-VISA
    /// stand-in (stubs/NationalInstruments.VisaNS). Every SCPI call waits 0.5 s, so these take a while.
    /// </summary>
    public class S331EDienstTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own simulator; the
        /// serial given here is the one the connect reply must end with.
        /// </summary>
        private readonly SimuliertesS331E m_gerät = new SimuliertesS331E("2318006");
        /// <summary>
        /// Stays null in tests that never call Starten, which is why Dispose uses the
        /// null-conditional call.
        /// </summary>
        private DienstBeobachter m_beobachter;

        public S331EDienstTests()
        {
            // The bus list is static and outlives a test instance; clearing it first keeps a
            // simulator from an earlier test, possibly one set not to answer, off the bus.
            SimulierterBus.Geräte.Clear();
            SimulierterBus.Geräte.Add(m_gerät);
        }

        public void Dispose()
        {
            m_beobachter?.Dispose();
        }

        private void Starten()
        {
            // Only creates the observer for this device type; connecting and waiting happen
            // through its methods afterwards.
            m_beobachter = new DienstBeobachter(MessgeräteTyp.BenutztesGerät.S331E);
        }

        private Data Verbinden()
        {
            Starten();
            // The reply must be exactly the identity string with the simulator's serial at its
            // end; any other reply fails the test before parameters are assigned.
            Assert.Equal("S331E,0,0,0,0,0,2318006", m_beobachter.Verbinden());
            // Fills the observer's own Data with the device defaults; tests change and send back
            // this same object.
            MessgeräteParameterZuweisen.S331E(m_beobachter.Data);
            return m_beobachter.Data;
        }

        /// <summary>
        /// Stores the setup on the instrument and waits until it stands there.
        /// </summary>
        private void SetupSpeichern(string name, Data data, MarkerLimit markerLimit)
        {
            // The store call is started but not awaited; completion is judged only by the name
            // appearing in the simulator's Setups.
            m_beobachter.Dienst.KalSpeichernAsync(name, data, markerLimit);
            // Polls every 200 ms for at most 60 s; on timeout the loop just ends without asserting
            // and the test carries on.
            DateTime ende = DateTime.Now.AddSeconds(60);
            while (!m_gerät.Setups.Contains(name) && DateTime.Now < ende)
            {
                System.Threading.Thread.Sleep(200);
            }
        }

        private KalibrierErgebnis SetupLaden(string name, Data andere)
        {
            // Loads into a different Data object, then blocks for the first KalGelesen result; the
            // predicate accepts any value and 120 is the limit passed to Warten.
            m_beobachter.Dienst.KalLadenAsync(andere, name);
            return DienstBeobachter.Warten(m_beobachter.KalGelesen, k => true, 120, "CalKomplettGelesen");
        }

        [Fact]
        public void VerbindenGibtTypUndSeriennummer()
        {
            Starten();
            Assert.Equal("S331E,0,0,0,0,0,2318006", m_beobachter.Verbinden());
            // Right after a clean connect the device must not report an abort.
            Assert.False(m_beobachter.Dienst.Gerät.Abbruch());
        }

        [Fact]
        public void DtfMitF1F2ErreichtDasGerätUndZeigtDieFehlerstelle()
        {
            Data data = Verbinden();
            data.Enums.MessModus = MessmodusEnums.Modus.DTF;
            data.F1 = 100;
            data.F2 = 1600;
            data.D2 = 20;
            data.Verk = 0.8;
            data.DBM = 0.2;
            // Measurement data go out first, then parameters, and only then the calibration, which
            // must succeed before a trace is read.
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            Assert.True(m_beobachter.Kalibrieren());

            float[] kurve = m_beobachter.Messkurve(MessmodusEnums.Modus.DTF, 60);

            // The test expects F1 and F2 to reach the simulator multiplied by 1e6 as start and
            // stop, the DTF mode to show as measurement RLDT, and D2, Verk and DBM to arrive
            // unchanged.
            Assert.Equal(100e6, m_gerät.StartHz);
            Assert.Equal(1600e6, m_gerät.StopHz);
            Assert.Equal("RLDT", m_gerät.Messung);
            Assert.Equal(20, m_gerät.DistanzStop);
            Assert.Equal(0.8, m_gerät.Ausbreitungsgeschwindigkeit);
            Assert.Equal(0.2, m_gerät.Kabeldämpfung);
            // 1102 points from the instrument, stretched to 2204 by S331eMesspunkteAuslesen.
            Assert.Equal(2204, kurve.Length);
            // Index of the largest value; with ties Array.IndexOf gives the first one.
            int spitze = Array.IndexOf(kurve, kurve.Max());
            // Maps the index linearly onto 0..20 over kurve.Length - 1 steps: index 1102 of 2204
            // gives 1102 * 20 / 2203, about 10.005, which must lie within 0.3 of the simulated
            // fault location.
            double ort = spitze * 20.0 / (kurve.Length - 1);
            Assert.InRange(ort, m_gerät.Kabel.Fehlerort - 0.3, m_gerät.Kabel.Fehlerort + 0.3);
            // The cable loss setting makes up for the way to the fault and back.
            Assert.InRange(kurve.Max(), 0.8 * m_gerät.Kabel.Fehlerreflexion, 1.2 * m_gerät.Kabel.Fehlerreflexion);
        }

        [Fact]
        public void KalibrierungSchaltetKalibrierungEin()
        {
            Data data = Verbinden();
            data.Enums.MessModus = MessmodusEnums.Modus.RTL;
            data.F1 = 500;
            data.F2 = 2500;
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            // Before Kalibrieren the simulator must still be uncalibrated, so the true checked
            // afterwards comes from that call.
            Assert.False(m_gerät.Kalibriert);

            Assert.True(m_beobachter.Kalibrieren());

            Assert.True(m_gerät.Kalibriert);
            // The calibration flag is checked both on the simulator and through the driver's own
            // status query.
            Assert.True(m_beobachter.Dienst.Gerät.KalStatusAbfragen());
            // A calibrated reflection trace over 500..2500 MHz, |Γ| of the cable below 1.
            float[] kurve = m_beobachter.Messkurve(MessmodusEnums.Modus.RTL, 60);
            Assert.Equal(2204, kurve.Length);
            // Every one of the 2204 points must lie between 0 and 0.5.
            Assert.All(kurve, g => Assert.InRange(g, 0f, 0.5f));
        }

        [Fact]
        public void SetupMitLimitsUndMarkernKommtSortiertZurück()
        {
            Data data = Verbinden();
            data.Enums.MessModus = MessmodusEnums.Modus.RTL;
            data.F1 = 100;
            data.F2 = 1000;
            data.Top = -5;
            data.Bottom = -50;
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            Assert.True(m_beobachter.Kalibrieren());
            // Limit 0 spans 400..600 and limit 1 spans 150..300, so the lower range sits in the
            // higher slot; only markers 0 and 2 are switched on.
            MarkerLimit markerLimit = new MarkerLimit();
            markerLimit.LimitDaten.LimitIsOn[0] = true;
            markerLimit.LimitDaten.LimitStart[0] = 400;
            markerLimit.LimitDaten.LimitStop[0] = 600;
            markerLimit.LimitDaten.LimitHöhe[0] = -15;
            markerLimit.LimitDaten.LimitIsOn[1] = true;
            markerLimit.LimitDaten.LimitStart[1] = 150;
            markerLimit.LimitDaten.LimitStop[1] = 300;
            markerLimit.LimitDaten.LimitHöhe[1] = -20;
            markerLimit.MarkerDaten.MarkerIsOn[0] = true;
            markerLimit.MarkerDaten.MarkerPointPosition[0] = 200;
            markerLimit.MarkerDaten.MarkerIsOn[2] = true;
            markerLimit.MarkerDaten.MarkerPointPosition[2] = 500;

            SetupSpeichern("Kabel7", data, markerLimit);
            // The setup is loaded into a fresh Data set to DTF over 50..3000, so the mode, F1 and
            // F2 asserted below differ from what andere held.
            Data andere = new Data();
            MessgeräteParameterZuweisen.S331E(andere);
            andere.Enums.MessModus = MessmodusEnums.Modus.DTF;
            andere.F1 = 50;
            andere.F2 = 3000;
            // Sends andere's range through the service before loading; the checks at the end
            // expect the simulator back at a 100e6 Hz start and still calibrated.
            m_beobachter.Dienst.SetF1F2(andere);
            KalibrierErgebnis ergebnis = SetupLaden("Kabel7", andere);

            Assert.Equal(MessmodusEnums.Modus.RTL, ergebnis.data.Enums.MessModus);
            Assert.Equal(100, ergebnis.data.F1);
            Assert.Equal(1000, ergebnis.data.F2);
            Assert.Equal(-5, ergebnis.data.Top);
            Assert.Equal(-50, ergebnis.data.Bottom);
            Assert.True(ergebnis.data.KalOn);
            // The lower limit was saved first (S331ELimitSortieren), and the setup gives back both.
            LimitDaten limits = ergebnis.markerLimit.LimitDaten;
            Assert.True(limits.LimitIsOn[0]);
            Assert.Equal(150, limits.LimitStart[0]);
            Assert.Equal(300, limits.LimitStop[0]);
            // Heights come back with the opposite sign: the stored -20 and -15 are expected as 20
            // and 15, each in the slot matching its start order.
            Assert.Equal(20, limits.LimitHöhe[0]);
            Assert.True(limits.LimitIsOn[1]);
            Assert.Equal(400, limits.LimitStart[1]);
            Assert.Equal(600, limits.LimitStop[1]);
            Assert.Equal(15, limits.LimitHöhe[1]);
            Assert.False(limits.LimitIsOn[2]);
            // All six marker switches are compared, so only markers 0 and 2 may be on, and their
            // positions 200 and 500 must be kept.
            Assert.Equal(new[] { true, false, true, false, false, false }, ergebnis.markerLimit.MarkerDaten.MarkerIsOn);
            Assert.Equal(200, ergebnis.markerLimit.MarkerDaten.MarkerPointPosition[0]);
            Assert.Equal(500, ergebnis.markerLimit.MarkerDaten.MarkerPointPosition[2]);
            Assert.Equal(100e6, m_gerät.StartHz);
            Assert.True(m_gerät.Kalibriert);
        }

        [Fact]
        public void ZeitbereichsLimitKommtAlsEntfernungZurück()
        {
            Data data = Verbinden();
            data.Enums.MessModus = MessmodusEnums.Modus.Time;
            data.F1 = 100;
            data.F2 = 1600;
            data.D2 = 20;
            data.Verk = 0.8;
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            MarkerLimit markerLimit = new MarkerLimit();
            markerLimit.LimitDaten.LimitIsOn[0] = true;
            markerLimit.LimitDaten.LimitStart[0] = 2;
            markerLimit.LimitDaten.LimitStop[0] = 8;
            markerLimit.LimitDaten.LimitHöhe[0] = -15;

            SetupSpeichern("Zeit3", data, markerLimit);
            Data andere = new Data();
            MessgeräteParameterZuweisen.S331E(andere);
            KalibrierErgebnis ergebnis = SetupLaden("Zeit3", andere);

            Assert.Equal(MessmodusEnums.Modus.Time, ergebnis.data.Enums.MessModus);
            // In Time mode the limit bounds 2 and 8 are expected back as the same numbers.
            Assert.Equal(2, ergebnis.markerLimit.LimitDaten.LimitStart[0]);
            Assert.Equal(8, ergebnis.markerLimit.LimitDaten.LimitStop[0]);
        }

        [Fact]
        public void SetupOhneLimitGibtKeinLimitZurück()
        {
            Data data = Verbinden();
            // No calibration is run before this store.
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            SetupSpeichern("Leer1", data, new MarkerLimit());
            Data andere = new Data();
            MessgeräteParameterZuweisen.S331E(andere);
            KalibrierErgebnis ergebnis = SetupLaden("Leer1", andere);

            // An empty MarkerLimit must load as six switched-off limit slots; comparing with new
            // bool[6] also fixes the slot count at six.
            Assert.Equal(new bool[6], ergebnis.markerLimit.LimitDaten.LimitIsOn);
        }

        [Fact]
        public void LimitInnerhalbEinesAnderenWirdNichtUmgedreht()
        {
            MarkerLimit markerLimit = new MarkerLimit();
            markerLimit.LimitDaten.LimitIsOn[0] = true;
            markerLimit.LimitDaten.LimitStart[0] = 100;
            markerLimit.LimitDaten.LimitStop[0] = 900;
            markerLimit.LimitDaten.LimitHöhe[0] = -10;
            markerLimit.LimitDaten.LimitIsOn[1] = true;
            markerLimit.LimitDaten.LimitStart[1] = 400;
            markerLimit.LimitDaten.LimitStop[1] = 700;
            markerLimit.LimitDaten.LimitHöhe[1] = -20;

            // Sortieren is called directly on the MarkerLimit, with no observer or simulator
            // involved.
            LimitDaten limits = S331ELimitSortieren.Sortieren(markerLimit).LimitDaten;

            // 400..700 lies inside 100..900, which comes first; nothing of it is left.
            Assert.Equal(new[] { true, false, false, false, false, false }, limits.LimitIsOn);
            Assert.Equal(100, limits.LimitStart[0]);
            Assert.Equal(900, limits.LimitStop[0]);
        }

        [Fact]
        public void TransmissionsKalibrierungKommtAusDerDateiZurück()
        {
            // A unique name in the temp folder; the finally block deletes it even when an assert
            // fails.
            string datei = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ctm");
            try
            {
                Data data = new Data();
                MessgeräteParameterZuweisen.S331E(data);
                data.Enums.MessModus = MessmodusEnums.Modus.Transmission;
                data.F1 = 100;
                data.F2 = 1500;
                MarkerLimit markerLimit = new MarkerLimit();
                markerLimit.LimitDaten.LimitIsOn[0] = true;
                markerLimit.LimitDaten.LimitStart[0] = 200;
                markerLimit.LimitDaten.LimitStop[0] = 900;
                markerLimit.LimitDaten.LimitHöhe[0] = -30;
                markerLimit.MarkerDaten.MarkerIsOn[1] = true;
                markerLimit.MarkerDaten.MarkerPointPosition[1] = 40;
                // Stores limits, markers, data and three calibration values in TM mode; the same
                // null argument is passed to KalLaden below.
                S331eKalSpeichernLaden.KalibrierungSpeichern(datei, markerLimit, data, null, S331EEnum.VnaModus.TM, new[] { -1.5f, -2.5f, -3.5f });

                Data andere = new Data();
                MarkerLimit geladen = new MarkerLimit();
                float[] kalDaten = null;
                bool kalibriert = false;
                // KalLaden fills andere and hands back markers, calibration values and the
                // calibrated flag through its ref parameters.
                S331eKalSpeichernLaden.KalLaden(andere, ref geladen, datei, null, S331EEnum.VnaModus.TM, ref kalDaten, ref kalibriert);

                Assert.True(kalibriert);
                Assert.Equal(new[] { -1.5f, -2.5f, -3.5f }, kalDaten);
                Assert.Equal(MessmodusEnums.Modus.Transmission, andere.Enums.MessModus);
                Assert.Equal(1500, andere.F2);
                // Limit slot 0 is expected on the scalar LimitStart, LimitStop and LimitHöhe
                // fields of Data, with the height keeping its sign, unlike the setup path above.
                Assert.Equal(200, andere.LimitStart);
                Assert.Equal(900, andere.LimitStop);
                Assert.Equal(-30, andere.LimitHöhe);
                Assert.True(geladen.MarkerDaten.MarkerIsOn[1]);
                Assert.Equal(40, geladen.MarkerDaten.MarkerPointPosition[1]);
            }
            finally
            {
                System.IO.File.Delete(datei);
            }
        }

        [Fact]
        public void KalibrierdateiMitAnderemInhaltWirdAbgewiesen()
        {
            string datei = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ctm");
            try
            {
                using (var stream = System.IO.File.Create(datei))
                {
                    // Writes a valid BinaryFormatter stream whose root is a List<string>, so the
                    // file deserializes but holds the wrong type.
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new System.Collections.Generic.List<string> { "Kabel" });
                }
                MarkerLimit markerLimit = new MarkerLimit();
                float[] kalDaten = null;
                bool kalibriert = false;

                // Loading must throw SerializationException rather than return quietly, and
                // kalibriert must stay false.
                Assert.Throws<System.Runtime.Serialization.SerializationException>(() =>
                    S331eKalSpeichernLaden.KalLaden(new Data(), ref markerLimit, datei, null, S331EEnum.VnaModus.TM, ref kalDaten, ref kalibriert));
                Assert.False(kalibriert);
            }
            finally
            {
                System.IO.File.Delete(datei);
            }
        }

        [Fact]
        public void GerätDasNichtAntwortetWirdGemeldetStattZuHängen()
        {
            // The instrument is found on the bus and opens, but no transfer gets through.
            m_gerät.Antwortet = false;
            Starten();

            // Waits up to the limit 120 for InitAbbruch, then for the Init message, which must
            // read Error Init.
            Assert.True(DienstBeobachter.Warten(m_beobachter.InitAbbruch, b => true, 120, "InitAbbruch"));
            Assert.Equal("Error Init", DienstBeobachter.Warten(m_beobachter.Init, s => true, 10, "InitKomplett"));
            // Gives the service half a second after the init failure before asking whether its
            // loop still runs; AsynSchleife must then report false.
            System.Threading.Thread.Sleep(500);
            Assert.False(m_beobachter.Dienst.AsynSchleife());
        }
    }
}
