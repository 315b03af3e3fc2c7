/*
 * Tests the MS46121 driver through BackgroundService against SimulierterIviServer, whose static
 * settings choose the model, the number of units and whether it answers. Most tests connect
 * through a DienstBeobachter, send measurement data and parameters, calibrate, and then read a
 * curve or inspect what the server's channel recorded. The order used throughout is
 * MessDatenSetzen_Async, then SetParameterAsync, then calibration. Other tests save and reload a
 * setup, calibrate a B model for transmission, and check that a server which never answers ends
 * initialisation with an error.
 */
using System;
using System.Linq;
using AnvnaSimulation;
using Remote_Plugin;
using Xunit;

namespace Calvitro.Tests.RemoteInstrument
{
    /// <summary>
    /// 019's MS46121A driver through BackgroundService against the simulated IVI server behind the
    /// ANVNA stand-in (stubs/ANVNA).
    /// </summary>
    public class MS46121DienstTests : IDisposable
    {
        /// <summary>
        /// Created per test, either in Verbinden or directly; it stays null in a test that fails
        /// before that point, hence the null check in Dispose.
        /// </summary>
        private DienstBeobachter m_beobachter;

        /// <summary>
        /// The server settings are static and some tests change them, so xUnit's per-test
        /// construction resets them to one answering MS46121A.
        /// </summary>
        public MS46121DienstTests()
        {
            SimulierterIviServer.Läuft = true;
            SimulierterIviServer.Antwortet = true;
            SimulierterIviServer.Modell = "MS46121A";
            SimulierterIviServer.AnzahlEinheiten = 1;
        }

        public void Dispose()
        {
            m_beobachter?.Dispose();
        }

        private Data Verbinden()
        {
            m_beobachter = new DienstBeobachter(MessgeräteTyp.BenutztesGerät.MS46121);
            string antwort = m_beobachter.Verbinden();
            // The reply is seven comma-separated fields, with the model first and the serial
            // 1402001 last.
            Assert.Equal("MS46121A,0,0,0,0,0,1402001", antwort);
            // The same reply string sets the device parameters in the observer's Data, which the
            // tests then change.
            MessgeräteParameterZuweisen.MS46121AB(m_beobachter.Data, antwort);
            return m_beobachter.Data;
        }

        [Fact]
        public void VerbindenGibtTypUndSeriennummer()
        {
            Verbinden();
            Assert.False(m_beobachter.Dienst.Gerät.Abbruch());
            Assert.Equal(1402001, m_beobachter.Dienst.Gerät.SeriennummerCH1());
        }

        [Fact]
        public void DtfMitF1F2ErreichtDasGerätUndZeigtDieFehlerstelle()
        {
            Data data = Verbinden();
            data.Enums.MessModus = MessmodusEnums.Modus.DTF;
            data.F1 = 200;
            data.F2 = 1700;
            data.D2 = 20;
            data.Verk = 0.8;
            data.DBM = 0.2;
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            Assert.True(m_beobachter.Kalibrieren());

            float[] kurve = m_beobachter.Messkurve(MessmodusEnums.Modus.DTF, 30);

            Kanal kanal = SimulierterIviServer.Kanal1;
            // F1 and F2 reach the channel multiplied by 1e6: 200 becomes 200e6 Hz and 1700 becomes
            // 1700e6 Hz.
            Assert.Equal(200e6, kanal.StartHz);
            Assert.Equal(1700e6, kanal.StopHz);
            Assert.Equal(1001u, kanal.Punkte);
            Assert.Equal(1000, kanal.IfBandbreite);
            Spur tdr = kanal.Spur(2);
            Assert.Equal((uint)ANVNA.VAL_ANRITSU_VNA_TIMEDOMAIN_TYPE_TIMEBANDPASS, tdr.ZeitbereichTyp);
            Assert.Equal(20, tdr.ZeitbereichStop);
            // The velocity factor Verk 0.8 is sent as 1 / 0.64 = 1.5625 on trace 2, compared to 9
            // decimal places.
            Assert.Equal(1 / (0.8 * 0.8), tdr.Dielektrizität, 9);
            Assert.Equal(1001, kurve.Length);
            int spitze = Array.IndexOf(kurve, kurve.Max());
            // The peak index is scaled to the range 0 to D2: for example, index 500 of 1001 points
            // gives 500 * 20 / 1000 = 10, which must lie within 0.3 of the fault position.
            double ort = spitze * 20.0 / (kurve.Length - 1);
            Assert.InRange(ort, SimulierterIviServer.Kabel.Fehlerort - 0.3, SimulierterIviServer.Kabel.Fehlerort + 0.3);
            // DistanceAuslesen adds 2 · dB/m · distance for the way to the fault and back.
            Assert.InRange(kurve.Max(), 0.8 * SimulierterIviServer.Kabel.Fehlerreflexion, 1.2 * SimulierterIviServer.Kabel.Fehlerreflexion);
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

            Assert.True(m_beobachter.Kalibrieren());

            Assert.True(SimulierterIviServer.Kanal1.Kalibriert);
            float[] kurve = m_beobachter.Messkurve(MessmodusEnums.Modus.RTL, 30);
            Assert.Equal(1001, kurve.Length);
            // After calibration the RTL curve has 1001 points, all between 0 and 0.5.
            Assert.All(kurve, g => Assert.InRange(g, 0f, 0.5f));
        }

        [Fact]
        public void SetupMitLimitsUndMarkernKommtZurück()
        {
            Data data = Verbinden();
            data.Enums.MessModus = MessmodusEnums.Modus.RTL;
            data.F1 = 300;
            data.F2 = 1300;
            data.Top = 0;
            data.Bottom = -40;
            data.DBM = 0.25;
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            Assert.True(m_beobachter.Kalibrieren());
            MarkerLimit markerLimit = new MarkerLimit();
            // Only slots 0 and 3 of the limits and slots 1 and 5 of the markers are set, so the
            // round trip also shows that unset slots come back empty.
            markerLimit.LimitDaten.LimitIsOn[0] = true;
            markerLimit.LimitDaten.LimitStart[0] = 400;
            markerLimit.LimitDaten.LimitStop[0] = 600;
            markerLimit.LimitDaten.LimitHöhe[0] = -15;
            markerLimit.LimitDaten.LimitIsOn[3] = true;
            markerLimit.LimitDaten.LimitStart[3] = 700;
            markerLimit.LimitDaten.LimitStop[3] = 900;
            markerLimit.LimitDaten.LimitHöhe[3] = -20;
            markerLimit.MarkerDaten.MarkerIsOn[1] = true;
            markerLimit.MarkerDaten.MarkerPointPosition[1] = 250;
            markerLimit.MarkerDaten.MarkerIsOn[5] = true;
            markerLimit.MarkerDaten.MarkerPointPosition[5] = 800;
            // Six hex characters from a new Guid give each run its own setup name.
            string name = "Kabel" + Guid.NewGuid().ToString("N").Substring(0, 6);

            m_beobachter.Dienst.KalSpeichernAsync(name, data, markerLimit);
            DateTime ende = DateTime.Now.AddSeconds(30);
            // Polls every 100 ms until the server lists the name or 30 seconds pass; the loop does
            // not fail on its own.
            while (!SimulierterIviServer.GespeicherteNamen.Contains(name) && DateTime.Now < ende)
            {
                System.Threading.Thread.Sleep(100);
            }
            // The Data passed to the load has the DTF mode and only the model as its reply, so
            // RTL, the range and the scale asserted below must come from the saved setup.
            Data andere = new Data();
            MessgeräteParameterZuweisen.MS46121AB(andere, "MS46121A");
            andere.Enums.MessModus = MessmodusEnums.Modus.DTF;
            m_beobachter.Dienst.KalLadenAsync(andere, name);
            KalibrierErgebnis ergebnis = DienstBeobachter.Warten(m_beobachter.KalGelesen, k => true, 30, "CalKomplettGelesen");

            Assert.Equal(MessmodusEnums.Modus.RTL, ergebnis.data.Enums.MessModus);
            Assert.Equal(300, ergebnis.data.F1);
            Assert.Equal(1300, ergebnis.data.F2);
            Assert.Equal(0, ergebnis.data.Top);
            Assert.Equal(-40, ergebnis.data.Bottom);
            Assert.Equal(0.25, ergebnis.data.DBM);
            Assert.True(ergebnis.data.KalOn);
            LimitDaten limits = ergebnis.markerLimit.LimitDaten;
            // Each array has six slots; unset limits read back as false and 0.
            Assert.Equal(new[] { true, false, false, true, false, false }, limits.LimitIsOn);
            Assert.Equal(new double[] { 400, 0, 0, 700, 0, 0 }, limits.LimitStart);
            Assert.Equal(new double[] { 600, 0, 0, 900, 0, 0 }, limits.LimitStop);
            Assert.Equal(new double[] { -15, 0, 0, -20, 0, 0 }, limits.LimitHöhe);
            Assert.Equal(new[] { false, true, false, false, false, true }, ergebnis.markerLimit.MarkerDaten.MarkerIsOn);
            Assert.Equal(250, ergebnis.markerLimit.MarkerDaten.MarkerPointPosition[1]);
            Assert.Equal(800, ergebnis.markerLimit.MarkerDaten.MarkerPointPosition[5]);
            Assert.True(SimulierterIviServer.Kanal1.Kalibriert);
        }

        [Fact]
        public void TransmissionEinesMS46121BFolgtDerKurve()
        {
            SimulierterIviServer.Modell = "MS46121B";
            // Two units with the B model; this test calibrates with KalTransmissionAsync instead
            // of the observer's Kalibrieren.
            SimulierterIviServer.AnzahlEinheiten = 2;
            m_beobachter = new DienstBeobachter(MessgeräteTyp.BenutztesGerät.MS46121);
            string antwort = m_beobachter.Verbinden();
            Assert.StartsWith("MS46121B", antwort);
            Data data = m_beobachter.Data;
            MessgeräteParameterZuweisen.MS46121AB(data, antwort);
            data.Enums.MessModus = MessmodusEnums.Modus.Transmission;
            data.F1 = 100;
            data.F2 = 3000;
            m_beobachter.Dienst.MessDatenSetzen_Async(data);
            m_beobachter.Dienst.SetParameterAsync(data);
            m_beobachter.Dienst.KalTransmissionAsync(data);
            // The thru step waits up to 60 seconds for KalFertig, then the status must report
            // calibration on.
            DienstBeobachter.Warten(m_beobachter.KalFertig, b => true, 60, "thru");
            Assert.True(DienstBeobachter.Warten(m_beobachter.KalStatus, b => true, 30, "KalStatusKomplett"));
            Assert.True(SimulierterIviServer.Kanal1.Kalibriert);

            float[] kurve = m_beobachter.Messkurve(MessmodusEnums.Modus.Transmission, 30);

            // Without the smoothing of the A model every point keeps its own value.
            Assert.Equal(1001, kurve.Length);
            // More than 100 distinct values among the 1001 points show that the curve varies point
            // by point.
            Assert.True(kurve.Distinct().Count() > 100);
        }

        [Fact]
        public void ServerDerNichtAntwortetWirdGemeldetStattZuHängen()
        {
            // With the server silent, constructing the observer is enough to start the connection
            // attempt, so Verbinden is not called.
            SimulierterIviServer.Antwortet = false;
            m_beobachter = new DienstBeobachter(MessgeräteTyp.BenutztesGerät.MS46121);

            Assert.True(DienstBeobachter.Warten(m_beobachter.InitAbbruch, b => true, 30, "InitAbbruch"));
            // Initialisation aborts first and then reports "Error Init" as its reply.
            Assert.Equal("Error Init", DienstBeobachter.Warten(m_beobachter.Init, s => true, 10, "InitKomplett"));
            System.Threading.Thread.Sleep(500);
            // After a half-second pause the service's loop must report false.
            Assert.False(m_beobachter.Dienst.AsynSchleife());
        }
    }
}
