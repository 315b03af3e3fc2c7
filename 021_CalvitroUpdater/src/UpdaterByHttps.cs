/*
 * Follows the same update flow, but the source is a web location read with WebClient over TLS 1.2
 * with caching disabled. IsAvailable must succeed first: it downloads FileInfoList.txt and fills
 * m_fileDescriptions and m_version, which SeekUpdates then walks. SeekUpdates loads the optional
 * kill list from the server and queues each listed file whose local copy is missing or has a
 * different UTC write time or MD5 checksum. RunUpdate deletes the kill-list files and downloads
 * the queued ones. Server paths use '/' and are turned into local paths by UpdatePathToFilePath.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Net.Cache;
using System.ComponentModel;

namespace Calvitro.Updater
  {
  /// <summary>
  /// Ermittelt Updates über https
  /// </summary>
  internal class UpdaterByHttps : IUpdater {
    private readonly string m_path;
    private readonly string m_killFileName;
    private bool m_canceled = false;
    /// <summary>
    /// Null until IsAvailable succeeds; SeekUpdates enumerates it directly, so IsAvailable must
    /// have run first.
    /// </summary>
    private List<UpdateFileDescription> m_fileDescriptions;
    /// <summary>
    /// Taken from a "Version N" line of the listing; any value above 0 makes CopyFile request
    /// lower-cased server paths, and it stays 0 when no such line appears.
    /// </summary>
    private int m_version = 0;

    public string Message => this.m_sbMessages.ToString();

    /// <summary>
    /// Keys are the parsed descriptions, compared by reference; values are the full local paths to
    /// write.
    /// </summary>
    private readonly Dictionary<UpdateFileDescription, string> m_dictCopyFiles = new Dictionary<UpdateFileDescription, string>();

    private readonly HashSet<string> m_killFiles = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

    private readonly StringBuilder m_sbMessages = new StringBuilder();

    public UpdaterByHttps(string path, string killFileName)
    {
      this.m_path = path;
      // Stored as a server-relative name; unlike the folder updater it is not combined with the
      // base path here.
      this.m_killFileName = killFileName;
      return;
    }

    public bool SeekUpdatesCanceled
    {
      get
      {
        return this.m_canceled;
      }
    }

    /// <summary>
    /// NewFile entries show the server path with local separators, relative rather than full;
    /// RemoveFile entries follow with full local paths.
    /// </summary>
    public IEnumerable<IUpdateInfo> Infos {
      get {

        foreach(var file in this.m_dictCopyFiles.Keys)
          yield return new UpdateInfo(UpdateType.NewFile, this.UpdatePathToFilePath(file.SubPath));

        foreach(var file in this.m_killFiles)
          yield return new UpdateInfo(UpdateType.RemoveFile, file);
        }
      }

    public int GetNewerFilesCount()
    {
      return this.m_dictCopyFiles.Count + this.m_killFiles.Count;
    }

    public bool IsAvailable(out string message) {
      if(!string.IsNullOrWhiteSpace(this.m_path)) {
        try {
          // The listing URL is the base path plus "/FileInfoList.txt"; any download or parse error
          // becomes a false result, with the exception text appended to the message.
          ReadFileDescriptions(this.m_path + "/" + "FileInfoList.txt", out this.m_fileDescriptions, out this.m_version);
          }
        catch(Exception ex) {
          message = Translator.Translate("Update-Server kann nicht erreicht werden") + " :" + ex.Message;
          return false;
          }

        message=string.Empty;
        return true;
        }

      message = Translator.Translate("Es wurde kein Update-Server angegeben.");
      return false;
      }

    /// <summary>
    /// One line of the listing: a server-relative path with '/' separators, the last write time,
    /// the size, and a checksum string that SeekUpdates compares with the local MD5.
    /// </summary>
    private class UpdateFileDescription  {
      public string SubPath { get; }
      public DateTime LastModifiedUtc { get; }
      public long FileSize { get; }
      public string Checksum { get; }
      public bool SourceContains { get; set; } = false;

      public UpdateFileDescription(string subPath, DateTime lastModifiedUtc, long fileSize, string checksum)
      {
        this.SubPath=subPath;
        this.LastModifiedUtc=lastModifiedUtc;
        this.Checksum=checksum;
        this.FileSize=fileSize;
        this.SourceContains=false;
      }
    }

    /// <summary>
    /// A file line is a quoted path without inner quotes, then two integers separated by
    /// whitespace, then the rest of the line as the checksum; for example "lib/a.dll" &lt;date&gt;
    /// 2048 &lt;checksum&gt; gives the path lib/a.dll and size 2048.
    /// </summary>
    private static readonly Regex m_regFileInfo = new Regex("\"([^\"]+)\"\\s+(\\d+)\\s+(\\d+)\\s+(.+)", RegexOptions.Compiled);
    /// <summary>
    /// Only lines that fail the file pattern are tested here; a later version line overwrites an
    /// earlier one.
    /// </summary>
    private static readonly Regex m_regVersion = new Regex("Version (\\d+)", RegexOptions.Compiled);

    private static void ReadFileDescriptions(string fileInfoPath, out List<UpdateFileDescription> descriptions, out int version) {
      // https überhaupt zulässig
      ServicePointManager.Expect100Continue=true;
      // Sets TLS 1.2 for the whole process through ServicePointManager before any request is made.
      ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls12;

      descriptions = new List<UpdateFileDescription>();
      version = 0;

      // With NoCacheNoStore every request goes to the server, so a changed listing is seen on the
      // next check.
      using(var webClient = new WebClient() {CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) }) {

        var data = webClient.DownloadData(fileInfoPath);
        if(data != null) {
          using(var mem = new MemoryStream(data))
          using(var reader = new StreamReader(mem)) {
            while(!reader.EndOfStream) {
              var line = reader.ReadLine();
              var match = m_regFileInfo.Match(line);
              if(match.Success) {
                descriptions.Add(
                  new UpdateFileDescription(
                    match.Groups[1].Value,
                    DateTime.FromBinary(long.Parse(match.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture)),
                    long.Parse(match.Groups[3].Value, System.Globalization.CultureInfo.InvariantCulture),
                    match.Groups[4].Value
                  ));
                }
              else if((match=m_regVersion.Match(line)).Success)
                version=int.Parse(match.Groups[1].Value);
              }
            }
          }
        }
      }

    /// <summary>
    /// Update ausführen
    /// </summary>
    /// <param name="worker"></param>
    public void RunUpdate(BackgroundWorker worker) {
      // Clears earlier messages, so after RunUpdate, Message holds only this run's errors.
      this.m_sbMessages.Clear();
      // Progress works as in the folder updater: the total is fixed before the loops and each text
      // shows the count before incrementing, so 5 entries run from 0 of 5 to 4 of 5.
      var anzahl = this.GetNewerFilesCount();
      var progress = 0;

      // Zuerst löschen
      foreach(var datei in this.m_killFiles)
        try {
          var file = new FileInfo(datei);
          worker.ReportProgress(0, string.Format(Translator.Translate("lösche {0} von {1} '{2}'"), progress, anzahl, file.Name));
          ++progress;

          // A read-only flag is cleared before deleting; an exception is logged for that path and
          // the next entry is processed.
          if(file.IsReadOnly)
            file.IsReadOnly = false;

          file.Delete();
          }
        catch(Exception ex) {
          this.m_sbMessages.AppendLine(string.Format(Translator.Translate("Fehler beim Löschen von Datei '{0}':"), datei));
          this.m_sbMessages.Append("    ");
          this.m_sbMessages.AppendLine(ex.Message);
          }


      // https überhaupt zulässig
      ServicePointManager.Expect100Continue=true;
      // TLS 1.2 is set again before the downloads, and one WebClient with caching disabled is
      // shared by all files.
      ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls12;

      using(var webClient = new WebClient() { CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) })
        foreach(var file in this.m_dictCopyFiles) {
          try {
            worker.ReportProgress(0, string.Format(Translator.Translate("kopiere {0} von {1} '{2}'"), progress, anzahl, this.UpdatePathToFilePath(file.Key.SubPath)));
            ++progress;

            // A failed download is logged under the file's local-style relative path, and the loop
            // continues with the next file.
            this.CopyFile(file.Key, file.Value, webClient);
            }
          catch(Exception ex) {
            this.m_sbMessages.AppendLine(string.Format(Translator.Translate("Fehler beim Kopieren von Datei '{0}':"), this.UpdatePathToFilePath(file.Key.SubPath)));
            this.m_sbMessages.Append("    ");
            this.m_sbMessages.AppendLine(ex.Message);
            }
          }
      }

    /// <summary>
    /// The directory is derived as in the folder updater: the text before the last separator is
    /// created if missing, and a read-only target is made writable before the download overwrites
    /// it.
    /// </summary>
    private void CopyFile(UpdateFileDescription file, string destination, WebClient webClient) {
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
        var destFileInfo = new FileInfo(destination);
        if(destFileInfo.IsReadOnly)
          destFileInfo.IsReadOnly=false;
        }


      // Datei kopieren
      var source = file.SubPath;
      // With a version above 0 the server is asked for the lower-cased path, so SubPath
      // "Lib/A.dll" requests ".../lib/a.dll" while the local file keeps its listed casing.
      if(this.m_version > 0)
        source=source.ToLower();
      // After the download, the listed UTC write time is set on the file, so the next SeekUpdates
      // finds matching times and goes on to the checksum test.
      webClient.DownloadFile(this.m_path + "/" + source, destination);

      // Änderungszeit setzen
      File.SetLastWriteTimeUtc(destination, file.LastModifiedUtc);

      return;
      }

    /// <summary>
    /// Sucht nach Dateien mit neuerem Datum oder Prüfsumme als im Download-Path vorhanden.
    /// </summary>
    /// <param name="worker"></param>
    public void SeekUpdates(BackgroundWorker worker) {
      // Cancellation is checked only before each listed file, not while the kill list is
      // downloaded and read.
      this.m_canceled = false;

      // https überhaupt zulässig
      ServicePointManager.Expect100Continue=true;
      ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls12;

      using(var webClient = new WebClient() { CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) }) {

        // Soll laufende Anwendung beendet werden?
        if(!string.IsNullOrWhiteSpace(this.m_killFileName))
          try {
            // The kill list is fetched from the base path plus '/' plus its name; any download or
            // read error is logged and the scan of the listed files still runs.
            var data = webClient.DownloadData(this.m_path + "/" + this.m_killFileName);
            if(data != null) {
              using(var mm = new MemoryStream(data))
              using(var reader = new StreamReader(mm)) {
                while(!reader.EndOfStream) {
                  var file = reader.ReadLine();
                  if(string.IsNullOrWhiteSpace(file))
                    continue;
                  // Each non-blank line is a server-style path converted to local separators and
                  // resolved under App.StartupPath; lines outside that folder are skipped,
                  // existing files are added, and existing directories add every file beneath
                  // them.
                  var fileName = System.IO.Path.Combine(App.StartupPath, this.UpdatePathToFilePath(file));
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
            }
          catch(Exception ex) {
            this.m_sbMessages.AppendLine(String.Format("Fehler beim Laden der Datei mit den Informationen zu den zu löschenden Dateien: {0}", ex.Message));
            }


        // Entries are matched against the kill-list name by their raw SubPath, so the list file
        // itself is never queued; listed paths that resolve outside App.StartupPath are also
        // skipped.
        var hauptpfad = App.StartupPath;
        var ignoreFile = App.ExecutablePath.Replace('/', Path.DirectorySeparatorChar);

        // Alle Dateien
        foreach(var file in this.m_fileDescriptions) {


          if(worker.CancellationPending) {
            this.m_canceled=true;
            return;
            }

          // Liegt in der Update-Datei
          if(string.Equals(file.SubPath, this.m_killFileName, StringComparison.InvariantCultureIgnoreCase))
            continue;   // Keine kopieren

          // Start-Datei nicht überschreiben
          var ziel = Path.Combine(hauptpfad, this.UpdatePathToFilePath(file.SubPath));

          // Nur Ziele innerhalb des Programmordners
          if(!IsInsideStartupPath(ziel))
            continue;

          // Ziel aus KillListe löschen
          if(this.m_killFiles.Contains(ziel))
            this.m_killFiles.Remove(ziel);

          // As in the folder updater, the executable is removed from the kill list before this
          // check, so it is neither deleted nor downloaded.
          if(string.Equals(ziel, ignoreFile, StringComparison.InvariantCultureIgnoreCase))
            continue;   // Keine kopieren

          // When the write times match, the local file is hashed with MD5 and compared as a
          // case-sensitive string with Checksum, so a file with equal time but other content is
          // still queued; because || stops early, the hash runs only when the times agree.
          var destination = new FileInfo(ziel);

          // Datei neu
          if(!destination.Exists)
            this.m_dictCopyFiles.Add(file, destination.FullName);

          // Älter als Update-Datei
          else if(destination.LastWriteTimeUtc != file.LastModifiedUtc
              || (ChecksumHelper.CalculateMD5(ziel) != file.Checksum)) // Prüfsumme vergleichen
            this.m_dictCopyFiles.Add(file, destination.FullName);
          }
        }
      return;
      }

    /// <summary>
    /// Only swaps '/' for the platform separator, so "lib/x.dll" becomes "lib\x.dll" on Windows;
    /// casing and other characters are kept.
    /// </summary>
    private string UpdatePathToFilePath(string ftpPath) {
      return ftpPath.Replace('/', Path.DirectorySeparatorChar);
      }

    /// <summary>
    /// The same containment test as in the folder updater: full paths, trailing separators trimmed,
    /// a case-insensitive match on the base or the base plus a separator, and any error counts as
    /// outside.
    /// </summary>
    private static bool IsInsideStartupPath(string path) {
      try {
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
    }   // UpdaterByHttps
  }
