/*
 * Runs the device import end to end over a pseudo-terminal: SiteMasterAmPort serves a SiteMaster
 * with stored measurements, MySerialPort connects and detects the device, and GetTraces turns the
 * measurements into traces. The constructor clears the synchronization context and sets the port
 * number before each test. StandInStarten has to run before Verbinden, and each event-driven step
 * is awaited with a ManualResetEvent for up to 60 s. Two tests switch the device off, once before
 * connecting and once after the first trace, to check how connecting and importing end without
 * answers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Calvitro.Gamma;
using SiteMasterStandIn;
using Xunit;

namespace Calvitro.Tests.Device
{
    /// <summary>
    /// The "GerätImport" path of 018 against the Site Master stand-in on a pseudo-terminal, reached as port
    /// "COM7" (a link in the working directory: Mono opens a port name as a path). Mono needs the dllmap in
    /// stubs/SiteMasterStandIn/mono-config to open a pseudo-terminal as a serial port.
    /// </summary>
    public class GerätImportTests : IDisposable
    {
        /// <summary>
        /// Used both for the settings value and for the COM7 link name, so the two agree.
        /// </summary>
        private const int PortNr = 7;
        private static readonly TimeSpan Warten = TimeSpan.FromSeconds(60);

        /// <summary>
        /// Taken before the constructor clears the context, so Dispose can restore it.
        /// </summary>
        private readonly SynchronizationContext m_kontext = SynchronizationContext.Current;
        private SiteMasterAmPort m_standIn;

        public GerätImportTests()
        {
            // the BackgroundWorkers of MySerialPort and AnritsuSiteMaster report on the thread pool, as in a plain program
            SynchronizationContext.SetSynchronizationContext(null);
            // Matches the COM7 link that StandInStarten creates in the working directory.
            Calvitro.Gamma.Properties.Settings.Default.ComPortNr = PortNr;
        }

        public void Dispose()
        {
            if (m_standIn != null)
                m_standIn.Dispose();
            SynchronizationContext.SetSynchronizationContext(m_kontext);
        }

        private SiteMaster StandInStarten(SiteMaster gerät)
        {
            // Serves the device on a link named COM7 in the working directory.
            m_standIn = new SiteMasterAmPort(gerät, Path.Combine(Directory.GetCurrentDirectory(), "COM" + PortNr));
            // A test open of the slave side makes a missing Mono setting fail here with
            // instructions instead of during connecting; the probe port is closed again before the
            // test connects.
            using (SerialPort probe = new SerialPort(m_standIn.SlavePfad))
            {
                try
                {
                    probe.Open();
                }
                catch (IOException e)
                {
                    throw new InvalidOperationException("Mono cannot open the pseudo-terminal as a serial port (" + e.Message
                        + "); copy stubs/SiteMasterStandIn/mono-config to ~/.mono/config", e);
                }
            }
            return gerät;
        }

        private static MySerialPort Verbinden(MySerialPort port)
        {
            // Only the first ConnectionChanged counts here; the sender is returned, or null if it
            // is no MySerialPort.
            MySerialPort gemeldet = null;
            ManualResetEvent fertig = new ManualResetEvent(false);
            port.ConnectionChanged += (sender, e) =>
            {
                gemeldet = sender as MySerialPort;
                fertig.Set();
            };
            port.Connect();
            // Fails the test if no event arrives within 60 s.
            Assert.True(fertig.WaitOne(Warten), "ConnectionChanged");
            return gemeldet;
        }

        [Fact]
        public void Import_liest_die_gespeicherten_Messungen_des_Geräts()
        {
            SiteMaster gerät = StandInStarten(SiteMaster.MitMessungen());
            MySerialPort port = new MySerialPort();

            MySerialPort verbunden = Verbinden(port);
            try
            {
                Assert.True(verbunden.IsConnected);
                AnritsuSiteMaster siteMaster = Assert.IsType<AnritsuSiteMaster>(verbunden.Gerät);
                Assert.Equal("S331D", siteMaster.Gerät);
                Assert.Equal("3.21", siteMaster.SoftwareVersion);

                List<Trace> traces = new List<Trace>();
                ManualResetEvent fertig = new ManualResetEvent(false);
                // Traces arrive one at a time through TraceLoaded; TracesLoadFinished marks the
                // end and is awaited below.
                siteMaster.TraceLoaded += trace => traces.Add(trace);
                siteMaster.TracesLoadFinished += (sender, e) => fertig.Set();
                siteMaster.GetTraces();
                Assert.True(fertig.WaitOne(Warten), "TracesLoadFinished");

                Assert.Equal(new[] { "SEKTOR A RL", "SEKTOR A VSWR", "BAND 1800" }, traces.Select(t => t.Name));
                Assert.Equal(new[] { MeasurementModes.LogMag, MeasurementModes.VSWR, MeasurementModes.NF_Signalquellen },
                             traces.Select(t => t.MeasurementMode.Mode).ToArray());
                Assert.IsType<TraceAnlyzer>(traces[2]);
                // Traces arrive in the order of the device's stored measurements, so index k pairs
                // each trace with its measurement.
                for (int k = 0; k < traces.Count; k++)
                {
                    Trace trace = traces[k];
                    GespeicherteMessung messung = gerät.Messungen[k];
                    Assert.Equal(messung.Zeit, trace.Zeit);
                    Assert.Equal("20534117", trace.SerialNumber);
                    // The device reports start and stop in Hz, and the trace keeps them in MHz.
                    Assert.Equal(messung.StartHz / 1e6, trace.Start, 6);
                    Assert.Equal(messung.StopHz / 1e6, trace.End, 6);
                    Assert.Equal(messung.Punkte, trace.AnzahlPoints);

                    double[] werte = messung.Werte(gerät.Messobjekt);
                    // Analyzer traces get a tolerance of 1e-3 and the others 1e-4; phases are only
                    // checked for non-analyzer traces, within 0.1.
                    double auflösung = messung.IstAnalysator ? 1e-3 : 1e-4;
                    for (int i = 0; i < werte.Length; i++)
                        Assert.InRange(trace.GammaPoints[i], werte[i] - auflösung, werte[i] + auflösung);
                    if (!messung.IstAnalysator)
                    {
                        double[] phasen = messung.Phasen(gerät.Messobjekt);
                        for (int i = 0; i < phasen.Length; i++)
                            Assert.InRange(trace.PhasePoints[i], phasen[i] - 0.1, phasen[i] + 0.1);
                    }
                }
                Assert.True(traces[0].Cal);
                Assert.False(traces[1].Cal);
                // the stand-in sweeps from start to stop; its CW flag (byte 196, bit 1) is clear
                Assert.False(traces[0].CWmode);
            }
            finally
            {
                // Closing in finally frees the port even when an assertion fails; IsConnected is
                // checked after that.
                port.Close(false);
            }
            Assert.False(port.IsConnected);
        }

        [Fact]
        public void Ohne_antwortendes_Gerät_kein_Gerätetyp()
        {
            SiteMaster gerät = StandInStarten(SiteMaster.MitMessungen());
            // The device is off before connecting, so detection gets no reply; the one-second
            // timeout keeps the wait short.
            gerät.Eingeschaltet = false;
            MySerialPort port = new MySerialPort();
            port.Timeout = TimeSpan.FromSeconds(1);

            MySerialPort gemeldet = Verbinden(port);

            Assert.False(gemeldet.IsConnected);
            Assert.Null(gemeldet.Gerät);
        }

        [Fact]
        public void Gerät_während_der_Übertragung_ausgeschaltet_bricht_den_Import_ab()
        {
            SiteMaster gerät = StandInStarten(SiteMaster.MitMessungen());
            MySerialPort port = new MySerialPort();
            port.Timeout = TimeSpan.FromSeconds(1);
            AnritsuSiteMaster siteMaster = (AnritsuSiteMaster)Verbinden(port).Gerät;

            List<Trace> traces = new List<Trace>();
            bool beendet = false;
            ManualResetEvent getrennt = new ManualResetEvent(false);
            // Added after connecting, so it catches the disconnect once the device stops
            // answering.
            port.ConnectionChanged += (sender, e) => getrennt.Set();
            siteMaster.TracesLoadFinished += (sender, e) => beendet = true;
            siteMaster.TraceLoaded += trace =>
            {
                traces.Add(trace);
                // The device stops answering right after the first trace, so only that trace
                // arrives, the load never reports finished, and the port no longer holds a device.
                gerät.Eingeschaltet = false;
            };
            siteMaster.GetTraces();

            Assert.True(getrennt.WaitOne(Warten), "ConnectionChanged");
            Assert.Equal(new[] { "SEKTOR A RL" }, traces.Select(t => t.Name));
            Assert.False(beendet);
            Assert.Null(port.Gerät);
        }
    }
}
