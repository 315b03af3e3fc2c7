/*
 * Sets up the WPF application by installing handlers that show unhandled exceptions in an error
 * dialog and by creating the controller. On startup it also checks whether the configured number
 * of days since the last update has passed. If so, UpdateMe records today as the last update and
 * downloads the updater executable from the configured HTTPS server into the program folder. It
 * then starts the updater with arguments naming this process, the server, a delete list and the
 * original command line, and waits for it to exit. Download or start failures are shown in a
 * message box and end only the update attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

using System.Diagnostics;
using System.Reflection;
using System.IO;
using Forms = System.Windows.Forms;


namespace Mesprove
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Filled on the first StartupPath read and reused afterwards.
        /// </summary>
        private static string m_startupPathCache = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Exceptions on the UI thread are marked handled after they are shown, so the
            // application keeps running.
            this.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);

            // This handler only shows the error; in .NET it cannot stop the process from
            // terminating.
            System.AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledExeption);

            // The controller is created before the update check and before base.OnStartup runs.
            Calvitro.Gamma.Controller.Instance = new Calvitro.Gamma.ControllerWpf();

            // An UpdateDays value of zero or less turns off the automatic check.
            if (Calvitro.Gamma.Properties.Settings.Default.UpdateDays > 0)
            {
                // Only dates are compared. For example, with a LastUpdate three days ago and
                // UpdateDays 3, the check is 3 >= 3, so the update runs.
                if ((DateTime.Now.Date - Calvitro.Gamma.Properties.Settings.Default.LastUpdate.Date).TotalDays >= Calvitro.Gamma.Properties.Settings.Default.UpdateDays)
                {
                    // Passing true makes startup block until the updater process exits.
                    UpdateMe(true, e.Args);
                }
            }
            
            base.OnStartup(e);
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            Calvitro.Gui.Wpf.Controls.ErrorMessageBox.Show(e.Exception);
        }

        private void CurrentDomain_UnhandledExeption(object sender, UnhandledExceptionEventArgs e)
        {
            Exception err = e.ExceptionObject as Exception;

            if (err != null)
            {
                Calvitro.Gui.Wpf.Controls.ErrorMessageBox.Show(err);
            }
        }

        public static string StartupPath          
        { 
            get 
            {
                if (m_startupPathCache == null)
                {
                    m_startupPathCache = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);                    
                }

                return m_startupPathCache;
            } 
        }

        public static void UpdateMe(bool wait, string[] Args)
        {
            // LastUpdate is saved before the download, so a failed attempt still counts and the
            // next check waits another UpdateDays.
            Calvitro.Gamma.Properties.Settings.Default.LastUpdate = DateTime.Now.Date;
            Calvitro.Gamma.Properties.Settings.Default.Save();

            string updaterFilename = "Updater.exe";
            string httpsSource = Calvitro.Gamma.Properties.Settings.Default.UpdateServer;
            string killfilesFileName = "DeleteFileList.txt";
            string startupPath = StartupPath;

            if (UpdateFileHttps(updaterFilename, startupPath, httpsSource))
            {
                // When waiting, an empty source path is passed, so no Path argument is sent; only
                // non-waiting calls pass the UpdatePath setting.
                RunUpdater(startupPath, updaterFilename, killfilesFileName, wait ? string.Empty : Calvitro.Gamma.Properties.Settings.Default.UpdatePath, httpsSource, wait, Args);
            }
        }

        private static bool UpdateFileHttps(string filename, string destinationPath, string sourcePath)
        {
            try
            {
                // This forces TLS 1.2 for the whole process before the download starts.
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                using (System.Net.WebClient Client = new System.Net.WebClient())
                {
                    // NoCacheNoStore fetches the updater from the server instead of reusing a
                    // cached copy.
                    Client.CachePolicy =
                        new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

                    // The URL is the server setting, a slash and the file name; the file is
                    // written next to the running assembly.
                    Client.DownloadFile(
                        sourcePath + "/" + filename,
                        System.IO.Path.Combine(destinationPath, filename));
                }
            }
            catch (Exception e)
            {
                Forms.MessageBox.Show("Fehler beim Update: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the path of the source file to the locale. Make sure you use / instead of \
        /// </summary>
        /// <param name="startupPath"></param>
        /// <param name="updaterFilename"></param>
        /// <param name="killFilesFileName"></param>
        /// <returns></returns>
        public static bool RunUpdater(string startupPath, string updaterFilename, string killFilesFileName, string sourcePath, string sourcePathHttps, bool wait, IEnumerable<string> startArgs)
        {
            try
            {
                Process process = new Process();

                StringBuilder args = new StringBuilder();
                // Arguments take the form Key/"value", and App carries the current process name.
                args.Append(string.Format(" App/\"{0}\"", Process.GetCurrentProcess().ProcessName));
                if (!string.IsNullOrWhiteSpace(sourcePath))
                {
                    args.Append(string.Format(" Path/\"{0}\"", sourcePath));
                }
                if (!string.IsNullOrWhiteSpace(sourcePathHttps))
                {
                    args.Append(string.Format(" httpsserver/\"{0}\"", sourcePathHttps));
                }
                if (!string.IsNullOrWhiteSpace(killFilesFileName))
                {
                    args.Append(string.Format(" KillFiles/\"{0}\"", killFilesFileName));
                }

                if(startArgs != null)
                {
                    foreach (var arg in startArgs)
                    {
                        // Each quote preceded by n backslashes becomes 2n backslashes plus an
                        // escaped quote, and trailing backslashes are doubled so they do not
                        // escape the closing quote. For example, a"b becomes a\"b and C:\dir\
                        // becomes C:\dir\\ before being wrapped in quotes.
                        string escaped = Regex.Replace(arg ?? string.Empty, @"(\\*)""", @"$1$1\""");
                        escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
                        args.Append(string.Format(" \"{0}\"", escaped));
                    }
                }

                process.StartInfo.FileName = Path.Combine(startupPath, updaterFilename);
                process.StartInfo.Arguments = args.ToString();
                process.StartInfo.UseShellExecute = true;
                process.StartInfo.RedirectStandardOutput = false;
                process.Start();

                // Only a waiting call blocks until the updater has exited; otherwise the method
                // returns right after the start.
                if (wait)
                {
                    process.WaitForExit();
                }
            }
            catch(Exception exc)
            {                
                // Start errors are shown and reported as false; UpdateMe does not look at this
                // result.
                Forms.MessageBox.Show("Fehler Updater " + exc); 
                return false; 
            }

            return true;            
        }
    }
}
