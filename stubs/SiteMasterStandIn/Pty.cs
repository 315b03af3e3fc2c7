// Part of the stand-in for the handheld analyser on the serial port (see SiteMaster.cs): the pseudo-terminal
// that takes the place of the RS232 cable. The program opens the slave side under a port name of its own
// (a link such as ./COM3 to /dev/pts/N), the stand-in reads and writes the master side.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace SiteMasterStandIn
{
    public sealed class Pty : IDisposable
    {
        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const short POLLIN = 1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int Fd;
            public short Events;
            public short REvents;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string pfad, int flags);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] puffer, IntPtr anzahl);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] puffer, IntPtr anzahl);
        [DllImport("libc", SetLastError = true)] private static extern int poll([In, Out] PollFd[] fds, uint anzahl, int timeout);
        [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int wann, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int symlink(string ziel, string link);
        [DllImport("libc", SetLastError = true)] private static extern int unlink(string pfad);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr readlink(string pfad, byte[] puffer, IntPtr größe);

        private int m_master = -1;
        private int m_slave = -1;
        private readonly string m_link;

        public string SlavePfad { get; private set; }

        public string Link
        {
            get { return m_link; }
        }

        /// <summary>
        /// Opens a pseudo-terminal in raw mode and, when link is given, makes link point to its slave side. The
        /// stand-in keeps the slave open itself, so the master side stays usable while the program closes and
        /// reopens the port.
        /// </summary>
        public Pty(string link)
        {
            m_master = posix_openpt(O_RDWR | O_NOCTTY);
            if (m_master < 0 || grantpt(m_master) != 0 || unlockpt(m_master) != 0)
                throw new IOException("Kein Pseudo-Terminal: Fehler " + Marshal.GetLastWin32Error());
            SlavePfad = Marshal.PtrToStringAnsi(ptsname(m_master));
            m_slave = open(SlavePfad, O_RDWR | O_NOCTTY);
            if (m_slave < 0)
                throw new IOException(SlavePfad + " lässt sich nicht öffnen: Fehler " + Marshal.GetLastWin32Error());
            byte[] termios = new byte[256];
            if (tcgetattr(m_slave, termios) == 0)
            {
                cfmakeraw(termios);
                tcsetattr(m_slave, 0, termios);
            }

            if (link != null)
            {
                m_link = Path.GetFullPath(link);
                if (IstLink(m_link))
                    unlink(m_link);
                else if (File.Exists(m_link) || Directory.Exists(m_link))
                    throw new IOException(m_link + " gibt es schon");
                if (symlink(SlavePfad, m_link) != 0)
                    throw new IOException(m_link + " lässt sich nicht anlegen: Fehler " + Marshal.GetLastWin32Error());
            }
        }

        private static bool IstLink(string pfad)
        {
            return (long)readlink(pfad, new byte[4096], (IntPtr)4096) >= 0;
        }

        /// <summary>
        /// Waits up to timeoutMs for bytes from the program; returns them, or an empty array.
        /// </summary>
        public byte[] Lesen(int timeoutMs)
        {
            PollFd[] fds = { new PollFd { Fd = m_master, Events = POLLIN } };
            if (poll(fds, 1, timeoutMs) <= 0 || (fds[0].REvents & POLLIN) == 0)
                return new byte[0];
            byte[] puffer = new byte[4096];
            long n = (long)read(m_master, puffer, (IntPtr)puffer.Length);
            if (n <= 0)
                return new byte[0];
            byte[] gelesen = new byte[n];
            Array.Copy(puffer, gelesen, n);
            return gelesen;
        }

        public void Schreiben(byte[] daten)
        {
            int geschrieben = 0;
            while (geschrieben < daten.Length)
            {
                byte[] rest = new byte[daten.Length - geschrieben];
                Array.Copy(daten, geschrieben, rest, 0, rest.Length);
                long n = (long)write(m_master, rest, (IntPtr)rest.Length);
                if (n <= 0)
                    throw new IOException("Schreiben auf " + SlavePfad + ": Fehler " + Marshal.GetLastWin32Error());
                geschrieben += (int)n;
            }
        }

        public void Dispose()
        {
            if (m_link != null && IstLink(m_link))
                unlink(m_link);
            if (m_slave >= 0)
                close(m_slave);
            if (m_master >= 0)
                close(m_master);
            m_slave = -1;
            m_master = -1;
        }
    }
}
