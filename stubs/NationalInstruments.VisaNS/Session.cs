// Stand-in for NationalInstruments.VisaNS.Session, MessageBasedSession and VisaException (NI-VISA .NET). A session
// passes each message to its simulated instrument, which answers from its state. A query that the instrument
// leaves unanswered throws a timeout error at once instead of waiting Timeout milliseconds.
using System;
using NationalInstruments.VisaNS.Simulation;

namespace NationalInstruments.VisaNS
{
    public abstract class Session : IDisposable
    {
        private readonly string m_ressourcenname;
        private bool m_geschlossen;

        protected Session(string resourceName)
        {
            m_ressourcenname = resourceName;
        }

        public string ResourceName => m_ressourcenname;

        public int Timeout { get; set; } = 2000;

        protected void PrüfenOffen()
        {
            if (m_geschlossen)
            {
                throw new ObjectDisposedException(GetType().Name, "The session has been closed.");
            }
        }

        public void Dispose()
        {
            m_geschlossen = true;
        }
    }

    public class MessageBasedSession : Session
    {
        private readonly SimuliertesS331E m_gerät;
        private readonly long m_verbindung;

        internal MessageBasedSession(string resourceName, SimuliertesS331E gerät) : base(resourceName)
        {
            m_gerät = gerät;
            m_verbindung = gerät.Verbindung;
        }

        public void Write(string buffer)
        {
            Verbindung();
            m_gerät.Empfangen(buffer);
        }

        public string ReadString()
        {
            Verbindung();
            string antwort = m_gerät.Senden();
            if (antwort == null)
            {
                throw new VisaException(VisaException.Timeout, "Timeout expired before operation completed.");
            }
            return antwort;
        }

        public string Query(string writeBuffer)
        {
            Write(writeBuffer);
            return ReadString();
        }

        /// <summary>
        /// Reads at most bufferSize characters of the answer; the rest stays in the instrument's output.
        /// </summary>
        public string Query(string writeBuffer, int bufferSize)
        {
            Write(writeBuffer);
            Verbindung();
            string antwort = m_gerät.Senden(bufferSize);
            if (antwort == null)
            {
                throw new VisaException(VisaException.Timeout, "Timeout expired before operation completed.");
            }
            return antwort;
        }

        /// <summary>
        /// Device clear: the instrument drops its pending output.
        /// </summary>
        public void Clear()
        {
            Verbindung();
            m_gerät.Löschen();
        }

        private void Verbindung()
        {
            PrüfenOffen();
            // A session opened before the instrument went away stays dead, also when it comes back.
            if (!m_gerät.Angeschlossen || m_gerät.Verbindung != m_verbindung)
            {
                throw new VisaException(VisaException.ConnectionLost, "The connection for the given session has been lost.");
            }
            if (!m_gerät.Antwortet)
            {
                throw new VisaException(VisaException.Timeout, "Timeout expired before operation completed.");
            }
        }
    }

    public class VisaException : Exception
    {
        public const int Timeout = unchecked((int)0xBFFF0015);
        public const int ResourceNotFound = unchecked((int)0xBFFF0011);
        public const int ConnectionLost = unchecked((int)0xBFFF00A6);

        public VisaException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
