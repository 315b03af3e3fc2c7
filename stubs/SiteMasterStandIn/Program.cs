// Part of the stand-in for the handheld analyser on the serial port (see SiteMaster.cs): puts a SiteMaster on a
// pseudo-terminal and answers the program's requests there until it is stopped.
using System;
using System.Threading;

namespace SiteMasterStandIn
{
    public sealed class SiteMasterAmPort : IDisposable
    {
        private readonly SiteMaster m_gerät;
        private readonly Pty m_pty;
        private readonly Thread m_thread;
        private volatile bool m_stop;

        public SiteMaster Gerät
        {
            get { return m_gerät; }
        }

        public string SlavePfad
        {
            get { return m_pty.SlavePfad; }
        }

        /// <summary>
        /// Opens a pseudo-terminal, links portLink (e.g. "COM3") to it and starts answering.
        /// </summary>
        public SiteMasterAmPort(SiteMaster gerät, string portLink)
        {
            m_gerät = gerät;
            m_pty = new Pty(portLink);
            m_thread = new Thread(Bedienen) { IsBackground = true, Name = "SiteMasterStandIn" };
            m_thread.Start();
        }

        private void Bedienen()
        {
            while (!m_stop)
            {
                foreach (byte b in m_pty.Lesen(100))
                {
                    byte[] antwort = m_gerät.Empfangen(b);
                    if (antwort != null)
                        m_pty.Schreiben(antwort);
                }
            }
        }

        public void Dispose()
        {
            m_stop = true;
            m_thread.Join();
            m_pty.Dispose();
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "COM1";
            using (SiteMasterAmPort standIn = new SiteMasterAmPort(SiteMaster.MitMessungen(), port))
            {
                Console.WriteLine("Site Master stand-in on " + standIn.SlavePfad + ", linked as " + port + "; Enter ends it.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
