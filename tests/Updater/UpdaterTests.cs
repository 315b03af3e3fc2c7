/*
 * Builds a program folder and a source folder under a fresh temp root and points the static
 * App.StartupPath at the program folder. The source holds an unchanged file, a newer version of a
 * changed file, a new file in a subfolder and a delete list. HTTP tests also write
 * FileInfoList.txt, with time, size and MD5 for each file, and serve the source folder through a
 * loopback HttpListener that counts requests per path. The tests check what SeekUpdates lists,
 * that StartUpdate makes the program folder match the source, how ChooseUpdater picks an updater
 * from arguments, and how restart arguments are quoted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Calvitro.Updater;
using Xunit;

namespace Calvitro.Tests.Updater
{
    // One class: the updaters read the static App.StartupPath, so these tests must not run in parallel.
    public class UpdaterTests : IDisposable
    {
        /// <summary>
        /// Exact UTC write times are asserted after the update, so both values carry
        /// DateTimeKind.Utc. The old time lies before the new one.
        /// </summary>
        private static readonly DateTime m_zeitAlt = new DateTime(2024, 1, 10, 8, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime m_zeitNeu = new DateTime(2024, 5, 1, 12, 30, 0, DateTimeKind.Utc);

        private readonly string m_root;
        private readonly string m_programm;
        private readonly string m_quelle;

        public UpdaterTests()
        {
            // xUnit makes a new instance for each test, so each test gets its own root.
            m_root = Path.Combine(Path.GetTempPath(), "UpdaterTests_" + Guid.NewGuid().ToString("N"));
            m_programm = Path.Combine(m_root, "Programm");
            m_quelle = Path.Combine(m_root, "Quelle");
            Directory.CreateDirectory(m_programm);
            Directory.CreateDirectory(Path.Combine(m_quelle, "sub"));
            App.StartupPath = m_programm;

            // Program folder: one unchanged, one old, one to delete
            Schreibe(m_programm, "unveraendert.txt", "bleibt", m_zeitAlt);
            Schreibe(m_programm, "geaendert.txt", "alte Fassung", m_zeitAlt);
            Schreibe(m_programm, "weg.txt", "wird gelöscht", m_zeitAlt);

            // Source: the unchanged file, the new version, a new file in a subfolder, the delete list
            Schreibe(m_quelle, "unveraendert.txt", "bleibt", m_zeitAlt);
            Schreibe(m_quelle, "geaendert.txt", "neue Fassung", m_zeitNeu);
            Schreibe(m_quelle, "sub/neu.txt", "ganz neu", m_zeitNeu);
            // The delete list names weg.txt only. The unchanged file has equal content and time in
            // both folders.
            Schreibe(m_quelle, "DeleteFileList.txt", "weg.txt\n", m_zeitNeu);
        }

        public void Dispose()
        {
            // An IOException during cleanup is ignored so that it cannot fail a test.
            try { Directory.Delete(m_root, true); } catch (IOException) { }
        }

        [Fact]
        public void UpdaterByHttps_FindsNewChangedAndDeletedFiles_AndRunUpdateMirrorsServer()
        {
            // Neither list file is entered in FileInfoList.txt.
            SchreibeFileInfoList("unveraendert.txt", "geaendert.txt", "sub/neu.txt");
            using (var server = new LoopbackServer(m_quelle))
            {
                // With an httpsserver argument and no Path argument, ChooseUpdater is expected to
                // return UpdaterByHttps.
                App.ReadArguments(new[] { "App/Mesprove", "httpsserver/" + server.Url, "KillFiles/DeleteFileList.txt", "messung.gam" });
                var updater = App.ChooseUpdater(out var message);
                Assert.IsType<UpdaterByHttps>(updater);

                updater.SeekUpdates(new BackgroundWorker());

                Assert.False(updater.SeekUpdatesCanceled);
                // 3 equals the two NewFile entries plus one RemoveFile entry.
                Assert.Equal(3, updater.GetNewerFilesCount());
                // HTTP entries carry relative names. Backslashes are turned into slashes so the
                // comparison works on any platform.
                var neu = updater.Infos.Where(i => i.Type == UpdateType.NewFile).Select(i => i.Filename.Replace('\\', '/')).OrderBy(n => n);
                Assert.Equal(new[] { "geaendert.txt", "sub/neu.txt" }, neu);
                var weg = updater.Infos.Single(i => i.Type == UpdateType.RemoveFile);
                // The removal is named by its full path in the program folder.
                Assert.Equal(Path.Combine(m_programm, "weg.txt"), weg.Filename);

                RunUpdate(updater);

                Assert.Equal(string.Empty, updater.Message);
                PrüfeProgrammOrdner();
                // The unchanged file is never requested, so it is skipped before any download.
                Assert.Equal(0, server.Anfragen("/unveraendert.txt"));
            }
        }

        [Fact]
        public void UpdaterByHttps_SameTimeOtherChecksum_IsUpdated()
        {
            // The program copy now has the same time as the source but different content. The MD5
            // in the list alone must mark it for update.
            Schreibe(m_programm, "geaendert.txt", "alte Fassung", m_zeitNeu);
            SchreibeFileInfoList("unveraendert.txt", "geaendert.txt");
            using (var server = new LoopbackServer(m_quelle))
            {
                // An empty delete-list name yields no RemoveFile entry, which Assert.Single below
                // relies on.
                var updater = new UpdaterByHttps(server.Url, string.Empty);
                Assert.True(updater.IsAvailable(out var message), message);

                updater.SeekUpdates(new BackgroundWorker());

                var info = Assert.Single(updater.Infos);
                Assert.Equal(UpdateType.NewFile, info.Type);
                Assert.Equal("geaendert.txt", info.Filename);
            }
        }

        [Fact]
        public void UpdaterByFile_FindsNewChangedAndDeletedFiles_AndRunUpdateMirrorsFolder()
        {
            // The Path folder exists, while the server port has no listener. ChooseUpdater is
            // expected to return UpdaterByFile.
            App.ReadArguments(new[] { "App/Mesprove", "Path/" + m_quelle, "httpsserver/http://127.0.0.1:" + FreierPort(), "KillFiles/DeleteFileList.txt" });
            var updater = App.ChooseUpdater(out var message);
            Assert.IsType<UpdaterByFile>(updater);

            updater.SeekUpdates(new BackgroundWorker());

            Assert.Equal(3, updater.GetNewerFilesCount());
            // The file updater reports full source paths. Ordinal order keeps the comparison
            // stable.
            var neu = updater.Infos.Where(i => i.Type == UpdateType.NewFile).Select(i => i.Filename).OrderBy(n => n, StringComparer.Ordinal);
            Assert.Equal(new[] { Path.Combine(m_quelle, "geaendert.txt"), Path.Combine(m_quelle, "sub", "neu.txt") }, neu);
            var weg = updater.Infos.Single(i => i.Type == UpdateType.RemoveFile);
            Assert.Equal(Path.Combine(m_programm, "weg.txt"), weg.Filename);

            RunUpdate(updater);

            Assert.Equal(string.Empty, updater.Message);
            PrüfeProgrammOrdner();
        }

        [Fact]
        public void UpdaterByFile_EmptyLineInDeleteList_DeletesOnlyListedFiles()
        {
            // A CRLF list with a trailing empty line. That line must not turn into a removal.
            Schreibe(m_quelle, "DeleteFileList.txt", "weg.txt\r\n\r\n", m_zeitNeu);
            // This file exists only in the program folder and must not be listed for removal.
            Schreibe(m_programm, "einstellungen.xml", "eigene", m_zeitAlt);
            var updater = new UpdaterByFile(m_quelle, "DeleteFileList.txt");

            updater.SeekUpdates(new BackgroundWorker());

            var weg = Assert.Single(updater.Infos, i => i.Type == UpdateType.RemoveFile);
            Assert.Equal(Path.Combine(m_programm, "weg.txt"), weg.Filename);
        }

        [Fact]
        public void UpdaterByHttps_EmptyLineInDeleteList_DeletesOnlyListedFiles()
        {
            Schreibe(m_quelle, "DeleteFileList.txt", "weg.txt\r\n\r\n", m_zeitNeu);
            Schreibe(m_programm, "einstellungen.xml", "eigene", m_zeitAlt);
            SchreibeFileInfoList("unveraendert.txt", "geaendert.txt");
            using (var server = new LoopbackServer(m_quelle))
            {
                var updater = new UpdaterByHttps(server.Url, "DeleteFileList.txt");
                Assert.True(updater.IsAvailable(out var message), message);

                updater.SeekUpdates(new BackgroundWorker());

                var weg = Assert.Single(updater.Infos, i => i.Type == UpdateType.RemoveFile);
                Assert.Equal(Path.Combine(m_programm, "weg.txt"), weg.Filename);
            }
        }

        [Fact]
        public void UnreachableServer_IsNotAvailable_WithMessage()
        {
            // The port was free a moment ago, so a connection there is expected to be refused.
            var url = "http://127.0.0.1:" + FreierPort();
            // Both the missing folder and the unreachable server fail, so ChooseUpdater returns
            // null with both messages joined.
            App.ReadArguments(new[] { "App/Mesprove", "Path/" + Path.Combine(m_root, "fehlt"), "httpsserver/" + url, "KillFiles/DeleteFileList.txt" });

            var updater = App.ChooseUpdater(out var message);

            Assert.Null(updater);
            Assert.Contains("Kann Update-Pfad", message);
            Assert.Contains("Update-Server kann nicht erreicht werden :", message);
            Assert.False(new UpdaterByHttps(url, "DeleteFileList.txt").IsAvailable(out var serverMessage));
            Assert.StartsWith("Update-Server kann nicht erreicht werden :", serverMessage);
        }

        [Fact]
        public void RestartArguments_PassOriginalArgumentsThroughEscaped()
        {
            // The quotes around the App name are stripped. "Path/bleibt" does not set UpdatePath
            // here; it is passed on among the restart arguments.
            App.ReadArguments(new[] { "App/\"Mesprove\"", "KillFiles/DeleteFileList.txt", @"C:\Daten\a b.gam", "Path/bleibt", "sagt \"hallo\"", @"C:\Ordner\" });

            Assert.Equal("Mesprove", App.AppName);
            Assert.Equal(string.Empty, App.UpdatePath);
            // Each argument is quoted and inner quotes become a backslash and a quote. The
            // trailing backslash is doubled, so C:\Ordner\ becomes "C:\Ordner\\" and does not
            // escape the closing quote. The App and KillFiles arguments are not passed on.
            Assert.Equal(@"""C:\Daten\a b.gam"" ""Path/bleibt"" ""sagt \""hallo\"""" ""C:\Ordner\\""", App.RestartArguments());
        }

        private void RunUpdate(IUpdater updater)
        {
            // Set by the completion callback. Waiting up to 30 s stops a stalled update from
            // hanging the test.
            var fertig = new ManualResetEventSlim();
            var meldungen = new List<string>();
            Exception fehler = null;
            // Progress can arrive on another thread, so the message list is locked.
            App.StartUpdate(updater,
                (s, e) => { lock (meldungen) meldungen.Add(e.UserState as string); },
                (s, e) => { fehler = e.Error; fertig.Set(); });
            Assert.True(fertig.Wait(TimeSpan.FromSeconds(30)));
            Assert.Null(fehler);
            lock (meldungen)
                Assert.Equal(3, meldungen.Count);
        }

        /// <summary>
        /// After the update, weg.txt is gone, the unchanged file keeps its old time, and the
        /// changed and new files have the source content and time.
        /// </summary>
        private void PrüfeProgrammOrdner()
        {
            Assert.False(File.Exists(Path.Combine(m_programm, "weg.txt")));
            Assert.Equal("bleibt", File.ReadAllText(Path.Combine(m_programm, "unveraendert.txt")));
            Assert.Equal(m_zeitAlt, File.GetLastWriteTimeUtc(Path.Combine(m_programm, "unveraendert.txt")));
            Assert.Equal("neue Fassung", File.ReadAllText(Path.Combine(m_programm, "geaendert.txt")));
            Assert.Equal(m_zeitNeu, File.GetLastWriteTimeUtc(Path.Combine(m_programm, "geaendert.txt")));
            Assert.Equal("ganz neu", File.ReadAllText(Path.Combine(m_programm, "sub", "neu.txt")));
            Assert.Equal(m_zeitNeu, File.GetLastWriteTimeUtc(Path.Combine(m_programm, "sub", "neu.txt")));
            // The full listing proves that nothing else was copied, neither DeleteFileList.txt nor
            // FileInfoList.txt.
            Assert.Equal(new[] { "geaendert.txt", "sub/neu.txt", "unveraendert.txt" },
                Directory.GetFiles(m_programm, "*", SearchOption.AllDirectories)
                    .Select(f => f.Substring(m_programm.Length + 1).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal));
        }

        // FileInfoList.txt: "sub/path" <DateTime.ToBinary()> <size> <md5>
        private void SchreibeFileInfoList(params string[] dateien)
        {
            // Each line has the quoted relative name, the write time from ToBinary, the byte
            // length and the lowercase hex MD5.
            var sb = new StringBuilder();
            foreach (var datei in dateien)
            {
                var pfad = Path.Combine(m_quelle, datei);
                var info = new FileInfo(pfad);
                string md5;
                using (var hash = MD5.Create())
                    md5 = string.Concat(hash.ComputeHash(File.ReadAllBytes(pfad)).Select(b => b.ToString("x2")));
                // ToBinary keeps the UTC kind, so DateTime.FromBinary gives back the same instant.
                sb.AppendFormat("\"{0}\" {1} {2} {3}\n", datei, info.LastWriteTimeUtc.ToBinary(), info.Length, md5);
            }
            // The list is written last, after the files, so the times it records are final.
            File.WriteAllText(Path.Combine(m_quelle, "FileInfoList.txt"), sb.ToString());
        }

        private static void Schreibe(string ordner, string datei, string inhalt, DateTime zeit)
        {
            var pfad = Path.Combine(ordner, datei);
            File.WriteAllText(pfad, inhalt);
            // The write time is set after writing, because writing itself changes it.
            File.SetLastWriteTimeUtc(pfad, zeit);
        }

        private static int FreierPort()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped before returning, so
            // the port is only likely to stay free.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Serves a folder over http on 127.0.0.1
        /// </summary>
        private sealed class LoopbackServer : IDisposable
        {
            private readonly HttpListener m_listener = new HttpListener();
            private readonly Thread m_thread;
            private readonly string m_ordner;
            private readonly Dictionary<string, int> m_anfragen = new Dictionary<string, int>();

            public string Url { get; }

            public LoopbackServer(string ordner)
            {
                m_ordner = ordner;
                Url = "http://127.0.0.1:" + FreierPort();
                // HttpListener prefixes must end with a slash.
                m_listener.Prefixes.Add(Url + "/");
                m_listener.Start();
                // A background thread does not keep the process alive.
                m_thread = new Thread(Bedienen) { IsBackground = true };
                m_thread.Start();
            }

            public int Anfragen(string pfad)
            {
                // Monitor locks are reentrant, so Bedienen can call this while it already holds
                // the lock.
                lock (m_anfragen)
                    return m_anfragen.TryGetValue(pfad, out var n) ? n : 0;
            }

            private void Bedienen()
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once Dispose stops the listener, and that ends the thread.
                    try { context = m_listener.GetContext(); }
                    catch (Exception) { return; }

                    // The path is counted before the lookup, so requests for missing files are
                    // counted too.
                    var pfad = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                    lock (m_anfragen)
                        m_anfragen[pfad] = Anfragen(pfad) + 1;
                    // Trimming the leading slash keeps Path.Combine from treating the path as
                    // rooted.
                    var datei = Path.Combine(m_ordner, pfad.TrimStart('/'));
                    if (File.Exists(datei))
                    {
                        var daten = File.ReadAllBytes(datei);
                        // The length is set before the body is written.
                        context.Response.ContentLength64 = daten.Length;
                        context.Response.OutputStream.Write(daten, 0, daten.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    // Close sends the response, including a 404 with no body.
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                m_listener.Stop();
                m_listener.Close();
                // Waits up to 5 s for the serving thread to leave its loop.
                m_thread.Join(5000);
            }
        }
    }
}
