/*
 * Updates the application folder by mirroring a directory tree, the update path, onto
 * App.StartupPath. SeekUpdates first reads an optional kill-list file that names files or folders
 * to delete. It then walks the update tree recursively and records each source file whose target
 * is missing or has a different UTC write time. RunUpdate needs the collections that SeekUpdates
 * fills: it deletes the kill-list entries, then copies the recorded files, reports progress
 * through the BackgroundWorker and collects errors as text instead of throwing. Infos exposes the
 * same collections as IUpdateInfo entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace Calvitro.Updater 
  {
  /// <summary>
  /// Ermittelt Updates über einen Pfad.
  /// </summary>
  internal class UpdaterByFile : IUpdater  {
    /// <summary>
    /// Error text gathered during SeekUpdates and RunUpdate; this class never clears it, so
    /// repeated runs keep appending.
    /// </summary>
    public string Messages => this.m_sbMessages.ToString();

    public bool SeekUpdatesCanceled => this.m_canceled;

    /// <summary>
    /// Maps each source file in the update tree to the full local path it will be copied to;
    /// GetNewerFiles fills it and RunUpdate reads it.
    /// </summary>
    private readonly Dictionary<FileInfo,string> m_dictCopyFiles = new Dictionary<FileInfo,string>();

    /// <summary>
    /// Full paths to delete, compared case-insensitively, so the same file listed with different
    /// casing is stored once.
    /// </summary>
    private readonly HashSet<string> m_killFiles = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
    private readonly string m_updatePath;
    /// <summary>
    /// The kill-list file's full path inside the update folder, or empty when no name was given;
    /// GetNewerFiles compares against it so the list itself is never queued for copying.
    /// </summary>
    private readonly string m_killFileName;

    private readonly StringBuilder m_sbMessages = new StringBuilder();

    public UpdaterByFile(string updatePath, string killFileName)  {
      this.m_updatePath = updatePath;
      if(!string.IsNullOrWhiteSpace(killFileName))
        this.m_killFileName = Path.Combine(updatePath, killFileName);
      else
        this.m_killFileName = string.Empty;
      }

    public bool IsAvailable(out string message)  {
      if(string.IsNullOrWhiteSpace(this.m_updatePath)) {
        message = string.Format(Translator.Translate("Es wurde kein Update-Pfad angegeben"));
        return false;
        }
      else if(!Directory.Exists(this.m_updatePath)) {
        message = string.Format(Translator.Translate("Kann Update-Pfad '{0}' nicht finden."), this.m_updatePath);
        return false;
        }

      message = string.Empty;
      return true;
      }

    /// <summary>
    /// The total comes from GetNewerFilesCount before anything runs, and progress is reported
    /// before it is incremented; with 2 deletions and 3 copies the texts run from 0 of 5 to 4 of 5.
    /// The percent argument is always 0, and the text travels as UserState.
    /// </summary>
    public void RunUpdate(BackgroundWorker worker)  {
      var anzahl = this.GetNewerFilesCount();
      var progress=0;

      // Zuerst löschen
      foreach(var datei in this.m_killFiles)
        try  {
          var file = new FileInfo(datei);
          worker.ReportProgress(0, string.Format(Translator.Translate("lösche {0} von {1} '{2}'"), progress, anzahl, file.Name));
          ++progress;
          
          // A read-only flag is cleared first because FileInfo.Delete fails on read-only files;
          // any exception is logged for that file and the loop continues with the next one.
          if(file.IsReadOnly)
            file.IsReadOnly = false;
          
          file.Delete();
          }
        catch(Exception ex) {
          this.m_sbMessages.AppendLine(string.Format(Translator.Translate("Fehler beim Löschen von Datei '{0}':"), datei));
          this.m_sbMessages.Append("    ");
          this.m_sbMessages.AppendLine(ex.Message);
          }

      // Copies start only after every deletion. GetNewerFiles has already removed each copy target
      // from the kill list, so nothing copied here was just deleted.
      foreach(var file in this.m_dictCopyFiles)
        try  {
          worker.ReportProgress(0, string.Format(Translator.Translate("kopiere {0} von {1} '{2}'"), progress, anzahl, file.Key.Name));
          ++progress;

          this.CopyFile(file.Key, file.Value);
          }
        catch(Exception ex) {
          this.m_sbMessages.AppendLine(string.Format(Translator.Translate("Fehler beim Kopieren von Datei '{0}':"), file.Key.Name));
          this.m_sbMessages.Append("    ");
          this.m_sbMessages.AppendLine(ex.Message);
          }
      }

    /// <summary>
    /// The target directory is the text before the last separator, so "C:\App\sub\x.dll" gives
    /// "C:\App\sub". Missing directories are created through Helper.ErstellePath, a read-only
    /// target is made writable, and CopyTo with overwrite set to true replaces an existing file.
    /// </summary>
    void CopyFile(FileInfo file, string destination)  {
      // Zielpfad ermitteln
      var destinationDirectory = "";
      for(var i = destination.Length - 1; i >= 0; --i)
        if(destination[i] == Path.DirectorySeparatorChar || destination[i] == Path.AltDirectorySeparatorChar) {
          destinationDirectory = destination.Substring(0, i);
          break;
          }

      // Zielverzeichnis erstellen
      if(!Directory.Exists(destinationDirectory))
        Helper.ErstellePath(destinationDirectory);

      // Schreibschutz ausschalten
      if(File.Exists(destination)) {
        var copyTo = new FileInfo(destination);
        if(copyTo.IsReadOnly)
          copyTo.IsReadOnly = false;
        }


      // Datei kopieren
      file.CopyTo(destination, true);
      return;
      }

    /// <summary>
    /// The number of pending copies plus deletions; it is 0 until SeekUpdates has filled the
    /// collections.
    /// </summary>
    public int GetNewerFilesCount()
    {
      return this.m_dictCopyFiles.Count + this.m_killFiles.Count;
    }

    /// <summary>
    /// Must run before RunUpdate and Infos. The kill list is read with Encoding.Default. Each
    /// trimmed, non-empty line is combined with App.StartupPath, and lines that resolve outside
    /// that folder are skipped. An existing file is added directly, an existing directory adds
    /// every file beneath it, and names that exist as neither are ignored. A read error is logged,
    /// and the scan of the update tree still runs.
    /// </summary>
    public void SeekUpdates(BackgroundWorker worker)  {
      this.m_canceled = false;

      // Soll laufende Anwendung beendet werden?
      if(!string.IsNullOrWhiteSpace(this.m_killFileName) && File.Exists(this.m_killFileName))
        try  {
          using(var reader = new StreamReader(File.OpenRead(this.m_killFileName), Encoding.Default)) {
            while(!reader.EndOfStream) {
              var file = reader.ReadLine().Trim();
              if(string.IsNullOrEmpty(file))
                continue;
              var fileName = System.IO.Path.Combine(App.StartupPath, file);
              if(!IsInsideStartupPath(fileName))
                continue;
              if(File.Exists(fileName)) {
                if(!this.m_killFiles.Contains(fileName))
                  this.m_killFiles.Add(fileName);
                }
              else if(Directory.Exists(fileName)) {
                foreach(var f in Directory.GetFiles(fileName, "*", SearchOption.AllDirectories))
                  if(!this.m_killFiles.Contains(f))
                    this.m_killFiles.Add(f);
                }
              }
            }
          }
        catch(Exception ex) {
          this.m_sbMessages.AppendLine(String.Format(Translator.Translate("Fehler beim Laden der Datei mit den Informationen zu den zu löschenden Dateien: {0}"), ex.Message));
          }

      GetNewerFiles("", worker);
      return;
      }

    /// <summary>
    /// Set by GetNewerFiles when the worker has a pending cancellation, exposed as
    /// SeekUpdatesCanceled, and reset at the start of each SeekUpdates.
    /// </summary>
    bool m_canceled = false;

    /// <summary>
    /// Resolves both paths to full form and trims trailing separators, then accepts the path if it
    /// equals the base or starts with the base plus a separator, ignoring case. With base C:\App,
    /// C:\App\a.dll passes, but C:\AppX\a.dll and C:\App\..\b.dll fail. An empty StartupPath falls
    /// back to the current directory, and any exception counts as outside.
    /// </summary>
    private static bool IsInsideStartupPath(string path)  {
      try  {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(App.StartupPath) ? Directory.GetCurrentDirectory() : App.StartupPath)
          .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        return string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase)
          || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
      catch(Exception) {
        return false;
        }
      }

    /// <summary>
    /// subPath is relative to both roots: hauptpfad is the matching folder under App.StartupPath
    /// and quellpfad the one under the update path. Cancellation is checked on entry and before
    /// each file. On cancel the walk stops with m_canceled set, and entries already collected are
    /// kept.
    /// </summary>
    void GetNewerFiles(string subPath, BackgroundWorker worker)  {
      if(worker.CancellationPending) {
        this.m_canceled = true;
        return;
        }

      var hauptpfad = string.IsNullOrWhiteSpace(subPath) ? App.StartupPath : Path.Combine(App.StartupPath, subPath);
      var quellpfad = string.IsNullOrWhiteSpace(subPath) ? m_updatePath : Path.Combine(this.m_updatePath, subPath);
      // The running executable is excluded from copying; forward slashes are normalized so the
      // comparison below sees the same separators.
      var ignoreFile = App.ExecutablePath.Replace('/', Path.DirectorySeparatorChar);
      if(Directory.Exists(quellpfad)) {
        var directory = new DirectoryInfo(quellpfad);

        // Alle Dateien
        foreach(var file in directory.GetFiles()) {
          if(worker.CancellationPending) {
            this.m_canceled = true;
            return;
            }

          // Liegt in der Update-Datei
          if(string.Equals(Path.Combine(quellpfad, file.Name), this.m_killFileName, StringComparison.InvariantCultureIgnoreCase))
            continue;   // Keine kopieren

          // Start-Datei nicht überschreiben
          var ziel = Path.Combine(hauptpfad, file.Name);

          // Ziel aus KillListe löschen
          if(this.m_killFiles.Contains(ziel))
            this.m_killFiles.Remove(ziel);

          // The kill-list removal above happens before this check, so the executable is never
          // deleted when the update tree contains it, even though it is not copied.
          if(string.Equals(ziel, ignoreFile, StringComparison.InvariantCultureIgnoreCase))
            continue;   // Keine kopieren

          // A target is queued when it is missing or when its UTC write time differs in either
          // direction, not only when it is older; sizes and contents are not compared.
          var destination = new FileInfo(ziel);

          // Datei neu
          if(!destination.Exists  )
            this.m_dictCopyFiles.Add(file, destination.FullName);

          // Älter als Update-Datei
          else if(destination.LastWriteTimeUtc != file.LastWriteTimeUtc)
            this.m_dictCopyFiles.Add(file, destination.FullName);
          }

        // Alle Unterpfade
        foreach(var subdir in directory.GetDirectories())
          this.GetNewerFiles(Path.Combine(subPath, subdir.Name), worker);
        }

      return;
      }

    /// <summary>
    /// Rebuilt on every enumeration from the current collections: copies first, as NewFile entries
    /// holding the source's full path, then deletions as RemoveFile entries.
    /// </summary>
    public IEnumerable<IUpdateInfo> Infos {
      get {

        foreach(var file in this.m_dictCopyFiles.Keys)
          yield return new UpdateInfo(UpdateType.NewFile, file.FullName);

        foreach(var file in this.m_killFiles)
          yield return new UpdateInfo(UpdateType.RemoveFile, file);
        }
      }

    /// <summary>
    /// Returns the same accumulated text as Messages.
    /// </summary>
    public string Message => this.m_sbMessages.ToString();
    }
  }
