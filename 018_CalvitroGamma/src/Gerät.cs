/*
 * Talks to a measuring device over a serial line and feeds its traces into grids.
 * MySerialPort.Connect runs a scan on a background worker that tries the saved COM port and then
 * COM1 to COM10 at 9600 baud. Gerät.GetGerätetyp probes each port with a request, and on a match
 * the device object is created and the port number stored. Replies are read either until silence
 * or until an exact byte count, and ByteKonvertierungen decodes their big-endian numbers and byte
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;
using System.IO.Ports;

namespace Calvitro.Gamma
{
    static class ByteKonvertierungen
    {
        public static int GetInt(byte[] werte, int startindex)
        {
            if (startindex + 4 > werte.Length)
                throw new ArgumentException("Übertragungsfehler, Index + 4 > Bye-Array");

            // Big-endian: bytes 00 00 01 02 give 258. A first byte of 0x80 or more shifts into the
            // sign bit and yields a negative int.
            return werte[startindex] << 24 | werte[startindex + 1] << 16 | werte[startindex + 2] << 8 | werte[startindex + 3];
        }

        public static uint GetUInt(byte[] werte, int startindex)
        {
            if (startindex + 4 > werte.Length)
                throw new ArgumentException("Übertragungsfehler, Index + 4 > Bye-Array");

            return (uint)werte[startindex] << 24 | (uint)werte[startindex + 1] << 16 | (uint)werte[startindex + 2] << 8 | (uint)werte[startindex + 3];
        }

        public static ushort GetUShort(byte[] werte, int startindex)
        {
            if (startindex + 2 > werte.Length)
                throw new ArgumentException("Übertragungsfehler, Index + 2 > Bye-Array");

            return (ushort)(werte[startindex] << 8 | werte[startindex + 1]);
        }

        public static string GetString(byte[] werte, int startindex, int länge)
        {
            if (startindex + länge > werte.Length)
                throw new ArgumentException("Übertragungsfehler, Index + Länge > Bye-Array");

            string text = "";
            // Each byte maps straight to the char with the same code and zero bytes are dropped,
            // so padding in a fixed-length field vanishes. For example, bytes 41 00 42 give "AB".
            for (int i = startindex; i < startindex + länge; i++)
                if (werte[i] > 0)
                    text += ((Char)werte[i]).ToString();
            return text; ;
        }
    }

    /// <summary>
    /// Base for device types. The BackgroundWorker is created with cancellation enabled and exposed
    /// through Worker. The two protected raisers let derived types report each loaded trace and the
    /// end of loading.
    /// </summary>
    abstract class Gerät : IDisposable
    {
        public delegate void TraceLoadedEventHandler(Trace trace);
        public event TraceLoadedEventHandler TraceLoaded;
        public event EventHandler TracesLoadFinished;
        protected string m_name = "";

        private BackgroundWorker m_worker = new BackgroundWorker();

        public BackgroundWorker Worker
        {
            get { return m_worker; }
        }

        private MySerialPort m_port;
        public MySerialPort Port
        {
            get { return m_port; }
        }

        public virtual string Name
        {
            get { return m_name; }
        }
        
        public Gerät(MySerialPort port)
        {
            m_port = port;
            m_worker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Scans this assembly for types whose direct base class is Gerät; types deriving further
        /// down are not considered. For each such type the same one-byte request is sent and the
        /// reply read. The first reply exactly 13 characters long returns the fixed type below,
        /// with that reply left in lesen. Otherwise the result is null and lesen holds the last
        /// reply.
        /// </summary>
        public static Type GetGerätetyp(MySerialPort port, ref string lesen)
        {
            Type[] typen;
            try
            {
                typen = Assembly.GetAssembly(typeof(Gerät)).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Where the assembly's WPF types can't be loaded (Mono), the other types are still listed.
                typen = e.Types;
            }
            foreach (Type typ in typen)
            {
                if (typ != null && typ.BaseType == typeof(Gerät))
                {
                    byte[] lesenDaten = new byte[] { 0x45 };
                    lesen = port.ReadString(lesenDaten);
                    if (lesen.Length == 13)
                        return typeof(AnritsuSiteMaster);
                }
            }
            return null;
        }

        public abstract void GetTraces();

        protected virtual void OnTraceLoaded(Trace trace)
        {
            if (TraceLoaded != null)
                TraceLoaded(trace);
        }

        protected virtual void OnTracesLoadFinished()
        {
            if (TracesLoadFinished != null)
                TracesLoadFinished(this, new EventArgs());
        }

        public abstract void Dispose();
    }

    public static class RS232GridHelper
    {
        /// <summary>
        /// Clears the list first, then adds the Tag of each selected row whose Tag is an
        /// RS232TraceContainer; rows with other tags are skipped.
        /// </summary>
        public static void AuswahlListeFüllen(Gui.Wpf.Controls.CalvitroDataGrid2 rs232Grid, List<Trace> rs232AuswahlListe)
        {
            rs232AuswahlListe.Clear();
            foreach (Gui.Wpf.Controls.CalvitroDataGrid2.Row rows in rs232Grid.Selection.Rows)
            {
                RS232TraceContainer o = rows.Tag as RS232TraceContainer;
                if (o != null)
                    rs232AuswahlListe.Add(o.Tag as Trace);
            }
        }

        public static void RowEinfärben(IEnumerable<Calvitro.Gui.Wpf.Controls.CalvitroDataGrid2.Row> rows)
        {
            // Colours come from the application object. The foreground depends on each row's
            // trace, and the background is the same for every row.
            IApplication appl = Controller.Instance as IApplication;

            foreach (Gui.Wpf.Controls.CalvitroDataGrid2.Row row in rows)
            {
                row.Format.Foreground = appl.ModusFarbeSetzen((row.Tag as RS232TraceContainer).Tag as Trace);
                row.Format.Background = appl.HintergundfarbeSetzen();
            }
        }
    }

    static class RS232ImportFensterLöschen
    {
        public static void Löschen(List<Trace> rs232AuswahlListe, Gui.Wpf.Controls.CalvitroDataGrid2 grid)
        {
            // Rows are walked from the end so RemoveAt does not shift rows still to be visited.
            // Matching compares trace references, and the break leaves the inner loop once the row
            // is gone.
            for (int k = grid.Rows.Count - 1; k >= 0; k--)
                for (int i = 0; i < rs232AuswahlListe.Count; i++)
                    if ((grid.Rows[k].Tag as RS232TraceContainer).Tag == rs232AuswahlListe[i])
                    {
                        grid.Rows.RemoveAt(k);
                        break;
                    }

            rs232AuswahlListe.Clear();
        }
    }

    public class RS232TraceContainer
    {
        public object Tag;

        [Gui.Wpf.Controls.CategoryTranslateable("0__Messplot")]
        [Gui.Wpf.Controls.DisplayNameTranslateable("0__Name")]
        [ReadOnly(true)]
        public string Name { get; set; }

        [Gui.Wpf.Controls.CategoryTranslateable("1__Messplot")]
        [Gui.Wpf.Controls.DisplayNameTranslateable("1__Modus")]
        [ReadOnly(true)]
        public string Modus { get; set; }
        
        [Gui.Wpf.Controls.CategoryTranslateable("2__Datum")]
        [Gui.Wpf.Controls.DisplayNameTranslateable("1__Zeit")]
        [ReadOnly(true)]
        public DateTime Datum { get; set; }

    }

    class MySerialPort
    {
        public event EventHandler ConnectionChanged;

        public bool IsConnected
        {
            get { return m_port.IsOpen; }
        }


        /// <summary>
        /// Replaced by a new SerialPort for each port tried during the scan, so a reference taken
        /// earlier can point to a different object.
        /// </summary>
        public SerialPort m_port = new SerialPort();
        Gerät m_gerät;
        /// <summary>
        /// Timeout is 20 seconds and bounds the wait for a reply's first byte and the silence
        /// allowed in exact-count reads. ReadTimeout is 1000 * 10000 ticks, which is one second,
        /// the gap that ends a reply of unknown length.
        /// </summary>
        public TimeSpan Timeout = new TimeSpan(0, 0, 20);
        public TimeSpan ReadTimeout = new TimeSpan(1000 * 10000);

        public Gerät Gerät
        {
            get { return m_gerät; }
        }

        public MySerialPort()
        {
            
        }

        /// <summary>
        /// The copy shares the same SerialPort and device object rather than creating new ones;
        /// OnConnectionChanged sends such a copy as the sender.
        /// </summary>
        public MySerialPort(MySerialPort port)
        {
            m_port = port.m_port;
            m_gerät = port.m_gerät;
        }

        /// <summary>
        /// Returns at once while the scan runs on a worker thread. ConnectionChanged is raised when
        /// the scan ends, whether or not a device was found, so IsConnected tells the outcome.
        /// </summary>
        public void Connect()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.RunWorkerAsync();
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnConnectionChanged();
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ConnectAsyncron();
        }

        void ConnectAsyncron()
        {
            int port;

            try
            {
                port = Properties.Settings.Default.ComPortNr; ;
            }
            catch
            {
                port = 1;
            }

            // Eleven passes: pass 0 tries the saved port, passes 1 to 10 try COM1 to COM10, and
            // the first port with a recognised device ends the scan.
            for (int j = 0; j <= 10; j++)
            {
                if (!m_port.IsOpen)
                {
                    m_gerät = null;
                    try
                    {

                        int i;
                        if (j == 0)
                            i = port;
                        else
                            i = j;

                        m_port = new SerialPort("COM" + i);


                        // Skips the pass whose number equals the saved port, which pass 0 already
                        // tried. With saved port 3 the order is COM3, COM1, COM2, COM4 and on to
                        // COM10.
                        if (j != port)
                        {
                            m_port.BaudRate = 9600;
                            m_port.Open();
                            string name = "";
                            Type gerätetyp = Gerät.GetGerätetyp(this, ref name);
                            if (gerätetyp != null)
                            {
                                m_gerät = (Gerät)Activator.CreateInstance(gerätetyp, new object[] { name, this });
                                if (m_gerät != null)
                                {
                                    List<string> m_gerätenamen = new List<string>();
                                    if (m_gerät is AnritsuSiteMaster && m_gerätenamen.Contains((m_gerät as AnritsuSiteMaster).Gerät.ToUpper()))
                                    {
                                        byte[] b = m_gerät.Port.ReadBytes(new byte[] { 0xc5, 0x01 });
                                        if (b.Length == 1 && b[0] == 0x00ff)
                                            m_port.BaudRate = 19200;
                                    }
                                    // The working port number is stored for the next scan. A
                                    // failure to save is ignored, and the port stays open for the
                                    // device.
                                    try
                                    {
                                        Properties.Settings.Default.ComPortNr = i;
                                        Properties.Settings.Default.Save();
                                    }
                                    catch
                                    { }
                                    return;
                                }
                            }
                            m_port.Close();
                        }
                        continue;
                    }
                    catch
                    {
                        // Any failure while opening or probing drops the device and closes the
                        // port, and the scan moves on to the next pass.
                        m_gerät = null;
                        try
                        {
                            if (m_port.IsOpen)
                                m_port.Close();
                        }
                        catch
                        { }
                    }
                }
            }
            return;

        }

        public void Close(bool async)
        {
            if (m_port.IsOpen)
            {

                if (m_gerät != null)
                {
                    // A device of that type running at another baud rate is first sent a command,
                    // and the port is set back to 9600, the rate the scan opens ports with, before
                    // the device is disposed.
                    if (m_port.BaudRate != 9600 && m_gerät is AnritsuSiteMaster)
                    {
                        ReadBytes(new byte[] { 0xc5, 0x00 });
                        m_port.BaudRate = 9600;
                    }
                    m_gerät.Dispose();
                }

                try
                {
                    // With async set, the close runs on a task. This method then returns before
                    // the port is actually closed, and exceptions from that task are not caught
                    // here.
                    if (async)
                        new Task(m_port.Close).Start();
                    else
                        m_port.Close();
                }
                catch
                {
                }
                m_gerät = null;

                OnConnectionChanged();
            }
        }

        public void Write(byte[] schreiben)
        {
            m_port.Write(schreiben, 0, schreiben.Length);
        }

        /// <summary>
        /// Sends the request, waits 200 ms, then waits up to Timeout for the first byte. It keeps
        /// reading until no new byte has arrived for ReadTimeout. A device that never answers
        /// yields an empty array after about 20 seconds rather than an exception.
        /// </summary>
        public byte[] ReadBytes(byte[] controlBytes)
        {
            m_port.Write(controlBytes, 0, controlBytes.Length);
            System.Threading.Thread.Sleep(200);
            int i = 0;


            List<byte> bytes = new List<byte>();
            byte[] b = null;
            DateTime zeitStart = DateTime.Now;
            DateTime letzterZeitpunkt = DateTime.Now;
            while (m_port.BytesToRead == 0 && DateTime.Now - zeitStart < Timeout)
            {
                System.Threading.Thread.Sleep(10);
            }

            while (m_port.BytesToRead > 0 || (DateTime.Now - letzterZeitpunkt < ReadTimeout))
            {
                i = m_port.BytesToRead;
                if (i > 0)
                {
                    b = new byte[i];
                    m_port.Read(b, 0, i);
                    bytes.AddRange(b);
                    letzterZeitpunkt = DateTime.Now;
                }
                System.Threading.Thread.Sleep(10);
            }
            b = new byte[bytes.Count];
            bytes.CopyTo(b);
            return b;
        }

        /// <summary>
        /// Unlike the overload above, this one expects an exact reply length and throws
        /// TimeoutException when the device stays silent.
        /// </summary>
        public byte[] ReadBytes(byte[] controlBytes, int anzahlLesen)
        {
            m_port.Write(controlBytes, 0, controlBytes.Length);
            byte[] b = new byte[anzahlLesen];
            ReadBytes(b, 0, anzahlLesen);
            return b;
        }

        public void ReadBytes(byte[] lesen, int offSet, int anzahlLesen)
        {
            int i = 0;
            int j = 0;
            // Blocks until exactly anzahlLesen bytes have arrived. If no new data arrives within
            // Timeout, a TimeoutException is thrown.
            DateTime letzterZeitpunkt = DateTime.Now;
            while (i < anzahlLesen)
            {
                if (m_port.BytesToRead > 0)
                {
                    j = Math.Min(m_port.BytesToRead, anzahlLesen - i);
                    m_port.Read(lesen, offSet + i, j);
                    i += j;
                    letzterZeitpunkt = DateTime.Now;
                }
                else if (DateTime.Now - letzterZeitpunkt > Timeout)
                    throw new TimeoutException();
                System.Threading.Thread.Sleep(10);
            }
        }

        public string ReadString(byte[] controlBytes)
        {
            // Each byte becomes the char with the same code, with no text encoding applied; the
            // probe's 13-character check counts these chars.
            byte[] b = ReadBytes(controlBytes);
            StringBuilder buffer = new StringBuilder(b.Length);
            foreach (byte by in b)
            {
                buffer.Append((char)by);
            }
            return buffer.ToString();
        }

        public void Dispose(bool async)
        {
            Close(async);
        }

        protected virtual void OnConnectionChanged()
        {
            if (ConnectionChanged != null)
                ConnectionChanged(new MySerialPort(this), null);
        }
    }
}
