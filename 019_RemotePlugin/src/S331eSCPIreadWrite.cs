using NationalInstruments.VisaNS;
namespace Remote_Plugin
{
    /// <summary>
    /// Static helpers that wrap every SCPI write and query in a fixed pause before and after. An
    /// error leads to one reconnect through SetNeustart, and then the same call is repeated once.
    /// </summary>
    static class S331eSCPIreadWrite
    {
        private static MessageBasedSession m_ersetzteSession;
        private static MessageBasedSession m_neueSession;
        [System.ThreadStatic] private static bool m_neustartLäuft;

        /// <summary>
        /// A session that a reconnect has replaced stands for the one opened in its place.
        /// </summary>
        public static MessageBasedSession Aktuell(MessageBasedSession basisSession)
        {
            return basisSession != null && basisSession == m_ersetzteSession ? m_neueSession : basisSession;
        }

        /// <summary>
        /// Does nothing when the session is null. Each successful call takes at least 500 ms
        /// because of the two 250 ms pauses.
        /// </summary>
        public static void SCPIWrite(string kommando, MessageBasedSession basisSession)
        {
            basisSession = Aktuell(basisSession);
            if (null != basisSession)
            {
                try
                {
                    System.Threading.Thread.Sleep(250);// The system must wait for a while; otherwise,
                                                       // a freeze can occur.
                    basisSession.Write(kommando);
                    System.Threading.Thread.Sleep(250);
                }
                catch
                {
                    // On an exception the session is reopened and the whole method runs again,
                    // including both pauses; no further reconnect while this one and its repeat run.
                    if (!m_neustartLäuft)
                    {
                        m_neustartLäuft = true;
                        SetNeustart(ref basisSession);
                        SCPIWrite(kommando, basisSession);
                        m_neustartLäuft = false;
                    }
                }
            }
        }
        public static string SCPIreadstring(string kommando, MessageBasedSession basisSession)
        {
            // Stays empty when the session is null, so callers get the empty string rather than an
            // exception.
            string antwort = "";
            basisSession = Aktuell(basisSession);
            if (null != basisSession)
            {
                try
                {
                    System.Threading.Thread.Sleep(250);// The system must wait for a while; otherwise,
                                                       // a freeze can occur.
                    antwort = basisSession.Query(kommando);
                    System.Threading.Thread.Sleep(250);
                }
                catch
                {
                    if (!m_neustartLäuft)
                    {
                        m_neustartLäuft = true;
                        SetNeustart(ref basisSession);
                        antwort = SCPIreadstring(kommando, basisSession);
                        m_neustartLäuft = false;
                    }
                }
            }
            return antwort;
        }
        /// <summary>
        /// Same as SCPIreadstring, but anzahlBytes is passed to Query as the read length.
        /// </summary>
        public static string SCPIreadString(string kommando, int anzahlBytes, MessageBasedSession basisSession)
        {
            string antwort = "";
            basisSession = Aktuell(basisSession);
            if (null != basisSession)
            {
                try
                {
                    System.Threading.Thread.Sleep(250);// The system must wait for a while; otherwise,
                                                       // a freeze can occur.
                    antwort = basisSession.Query(kommando, anzahlBytes);
                    System.Threading.Thread.Sleep(250);
                }
                catch
                {
                    if (!m_neustartLäuft)
                    {
                        m_neustartLäuft = true;
                        SetNeustart(ref basisSession);
                        antwort = SCPIreadString(kommando, anzahlBytes, basisSession);
                        m_neustartLäuft = false;
                    }
                }
            }
            return antwort;
        }
        /// <summary>
        /// Any failure while closing or reopening is swallowed here.
        /// </summary>
        public static void SetNeustart(ref MessageBasedSession basisSession)
        {
            MessageBasedSession ersetzt = basisSession;
            try
            {
                //Getting rid of the instrument resource object..
                VISAClose(basisSession);

                // Create VISA.NET ResourceManager object and use it to open the session
                string[] searchResourceStrings = ResourceManager.GetLocalManager().FindResources("USB0::0x0B5B::?*");
                // Opens the first resource matching the search pattern. An empty result throws and
                // ends in the empty catch.
                basisSession = (MessageBasedSession)ResourceManager.GetLocalManager().Open(searchResourceStrings[0]);

                // Set the timeout for message-based communication if needed:
                basisSession.Timeout = 30000;  // 30 seconds
                m_neueSession = basisSession;
                m_ersetzteSession = ersetzt;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Before the session is released, the analyzer is set back to continuous sweeping with
        /// hold off, high source power and volume 90. These writes run before the null check;
        /// SCPIWrite itself skips a null session.
        /// </summary>
        public static void VISAClose(MessageBasedSession basisSession)
        {
            // Activate the S331E to continious mode so it is possible to 
            // use this device any time
            SCPIWrite(":INITiate:CONTinuous ON", basisSession);
            SCPIWrite(":INITiate:HOLD OFF", basisSession);

            SCPIWrite(":SOURce:POWer HIGH", basisSession);
            SCPIWrite(":BAS:VOL 90", basisSession);

            SCPIWrite(":SWEep:RFIMmunity 0", basisSession);

            try
            {
                if (null == basisSession)
                {
                    return;
                }
                // Clear comes before Dispose, and the 1 s pause follows the release.
                basisSession.Clear();
                basisSession.Dispose();
                System.Threading.Thread.Sleep(1000);
            }
            catch
            {

            }
        }
    }
}
