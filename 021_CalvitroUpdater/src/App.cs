/*
 * Runs the update as a WPF application that has no main window. It reads the command line, picks a
 * source through IUpdater, shows the search and the list of changes, closes the running program,
 * installs behind a progress window and starts the program again. ReadArguments fills the static
 * argument properties, and the later steps read them, so it has to run first. Any exception thrown
 * by Update ends in an error box, and the application then shuts down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Calvitro.Updater
  {
  /// <summary>
  /// Start des Updaters:
  /// Updater.exe App/"Prozessname" [Path/"Update-Ordner"] httpsserver/"Url" KillFiles/"Datei" "Startargumente des Programms" ...
  /// Nur Main und die Fenster-Methoden benutzen WPF, der Rest läuft auch ohne.
  /// </summary>
  internal static class App  {
    private const string Titel = "Updates";

    /// <summary>
    /// Directory of the updater's own assembly. RestartApp looks for the program's exe here and
    /// also uses it as the working directory.
    /// </summary>
    public static string StartupPath { get; internal set; } = Path.GetDirectoryName(typeof(App).Assembly.Location);

    public static string ExecutablePath { get; internal set; } = typeof(App).Assembly.Location;

    internal static string AppName { get; private set; } = string.Empty;

    internal static string UpdatePath { get; private set; } = string.Empty;

    internal static string HttpsServer { get; private set; } = string.Empty;

    internal static string KillFiles { get; private set; } = string.Empty;

    internal static List<string> StartArgs { get; } = new List<string>();

    [STAThread]
    public static void Main(string[] args)  {
      // Explicit shutdown keeps the application running while one dialog closes and the next one
      // opens. Only the Startup handler ends it.
      var application = new Application() { ShutdownMode = ShutdownMode.OnExplicitShutdown };
      application.Resources = (ResourceDictionary)Application.LoadComponent(new Uri("/Updater;component/src/Resources.xaml", UriKind.Relative));
      application.Startup += (sender, e) => {
        try  {
          Update(e.Args);
          }
        catch(Exception ex) {
          MessageBox.Show(ex.Message, Titel, MessageBoxButton.OK, MessageBoxImage.Error);
          }
        // Shutdown runs after a normal end and after a shown error alike.
        Application.Current.Shutdown();
        };
      application.Run();
      }

    /// <summary>
    /// Liest die benannten Argumente; alle ab dem ersten unbenannten sind die Startargumente des Programms.
    /// </summary>
    internal static void ReadArguments(string[] args)  {
      // Everything is reset first, so a second call keeps no values or start arguments from an
      // earlier one.
      AppName = UpdatePath = HttpsServer = KillFiles = string.Empty;
      StartArgs.Clear();

      foreach(var arg in args) {
        string wert;
        // Once an unnamed argument has been seen, every later argument is passed on unchanged,
        // even one that looks like a named argument. For example, App/Foo x Path/y gives AppName
        // Foo and the start arguments x and Path/y.
        if(StartArgs.Count > 0)
          StartArgs.Add(arg);
        else if((wert = GetValue(arg, "App/")) != null)
          AppName = wert;
        else if((wert = GetValue(arg, "Path/")) != null)
          UpdatePath = wert;
        else if((wert = GetValue(arg, "httpsserver/")) != null)
          HttpsServer = wert;
        else if((wert = GetValue(arg, "KillFiles/")) != null)
          KillFiles = wert;
        else
          StartArgs.Add(arg);
        }
      }

    private static string GetValue(string arg, string name)  {
      // Names match without regard to case. A non-matching argument gives null. A match gives the
      // rest of the argument with its leading and trailing quotes removed, so App/"My App" gives
      // My App. A bare App/ gives an empty string, which still counts as a match.
      if(!arg.StartsWith(name, StringComparison.OrdinalIgnoreCase))
        return null;
      return arg.Substring(name.Length).Trim('"');
      }

    /// <summary>
    /// Erst der Update-Ordner, dann der Server: der erste erreichbare wird benutzt.
    /// </summary>
    internal static IUpdater ChooseUpdater(out string message)  {
      var updaters = new List<IUpdater>();
      if(!string.IsNullOrWhiteSpace(UpdatePath))
        updaters.Add(new UpdaterByFile(UpdatePath, KillFiles));
      // The HTTPS source is also added when no folder was given. With neither argument set, an
      // HTTPS updater with an empty server address is still tried.
      if(!string.IsNullOrWhiteSpace(HttpsServer) || updaters.Count == 0)
        updaters.Add(new UpdaterByHttps(HttpsServer, KillFiles));

      var messages = new StringBuilder();
      foreach(var updater in updaters) {
        if(updater.IsAvailable(out var meldung)) {
          message = string.Empty;
          return updater;
          }
        // Each unavailable source adds its reason. When no source is available, the reasons come
        // back one per line and null is returned.
        messages.AppendLine(meldung);
        }

      message = messages.ToString().TrimEnd();
      return null;
      }

    /// <summary>
    /// Führt das Update im Hintergrund aus
    /// </summary>
    internal static BackgroundWorker StartUpdate(IUpdater updater, ProgressChangedEventHandler progress, RunWorkerCompletedEventHandler completed)  {
      var worker = new BackgroundWorker() { WorkerReportsProgress = true };
      // RunUpdate runs on a worker thread. Any exception it throws reaches the completed handler
      // as the Error of the event arguments.
      worker.DoWork += (sender, e) => updater.RunUpdate(worker);
      worker.ProgressChanged += progress;
      worker.RunWorkerCompleted += completed;
      worker.RunWorkerAsync();
      return worker;
      }

    /// <summary>
    /// Beendet das Programm: mit Hauptfenster wird es geschlossen, ohne (es wartet beim Start auf den Updater) beendet.
    /// </summary>
    internal static bool CloseApp()  {
      // With no program named there is nothing to close, so the update may go on.
      if(string.IsNullOrWhiteSpace(AppName))
        return true;

      var self = Process.GetCurrentProcess().Id;
      foreach(var process in Process.GetProcessesByName(AppName))
        using(process) {
          // The updater's own process is skipped in case it carries the same name.
          if(process.Id == self)
            continue;

          // If the close request can be sent, the program gets 30 seconds to exit, and false stops
          // the whole update if it is still running. Otherwise, for example when there is no main
          // window, the program is killed and waited for with no time limit.
          if(process.CloseMainWindow()) {
            if(!process.WaitForExit(30000))
              return false;
            }
          else {
            process.Kill();
            process.WaitForExit();
            }
          }
      return true;
      }

    internal static string RestartArguments()  {
      var args = new StringBuilder();
      foreach(var arg in StartArgs) {
        // Each argument is quoted for the Windows command line. Backslashes before a quote are
        // doubled and the quote is escaped, and trailing backslashes are doubled because a closing
        // quote follows them. For example, a\"b becomes "a\\\"b" and C:\dir\ becomes "C:\dir\\".
        var escaped = Regex.Replace(arg, @"(\\*)""", @"$1$1\""");
        escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        args.Append(string.Format(" \"{0}\"", escaped));
        }
      return args.ToString().TrimStart();
      }

    internal static void RestartApp()  {
      if(string.IsNullOrWhiteSpace(AppName))
        return;

      // Starts AppName.exe from the updater's own directory and passes on the kept start
      // arguments.
      Process.Start(new ProcessStartInfo(Path.Combine(StartupPath, AppName + ".exe"), RestartArguments()) { UseShellExecute = true, WorkingDirectory = StartupPath });
      }

    private static void Update(string[] args)  {
      ReadArguments(args);

      var updater = ChooseUpdater(out var message);
      if(updater == null) {
        MessageBox.Show(message, Titel);
        return;
        }

      new WindowFindUpdates(updater).ShowDialog();
      // A cancelled search or zero newer files ends here, before the program is closed.
      if(updater.SeekUpdatesCanceled || updater.GetNewerFilesCount() == 0)
        return;

      new DialogUpdateInfos(updater.Infos).ShowDialog();

      // The program has to be gone before its files are replaced. If it does not close, nothing is
      // installed or restarted.
      if(!CloseApp()) {
        MessageBox.Show(string.Format(Translator.Translate("'{0}' wurde nicht beendet, das Update wird nicht ausgeführt."), AppName), Titel);
        return;
        }

      var fehler = ShowProgress(updater);
      if(fehler != null)
        MessageBox.Show(fehler.Message, Titel, MessageBoxButton.OK, MessageBoxImage.Error);
      if(!string.IsNullOrWhiteSpace(updater.Message))
        MessageBox.Show(updater.Message, Titel);

      // The program is restarted even after an error during installation.
      RestartApp();
      }

    private static Exception ShowProgress(IUpdater updater)  {
      var text = new TextBlock() { Margin = new Thickness(10), MinWidth = 300 };
      var window = new Window() { Title = Titel, Content = text, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterScreen };
      BackgroundWorker worker = null;
      Exception fehler = null;

      // The worker starts only once the window has loaded, so the progress text has a visible
      // window to appear in.
      window.Loaded += (sender, e) => worker = StartUpdate(updater,
        (s, p) => text.Text = p.UserState as string,
        (s, c) => {
          fehler = c.Error;
          worker = null;
          window.Close();
          });
      // Closing is refused while the worker runs. The completion handler sets worker to null
      // before it calls Close, so that close goes through.
      window.Closing += (sender, e) => e.Cancel = worker != null;
      // This blocks until the completion handler closes the window, so fehler is already set when
      // it is returned.
      window.ShowDialog();
      return fehler;
      }
    }
  }
