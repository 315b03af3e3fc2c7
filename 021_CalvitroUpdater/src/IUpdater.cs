/*
 * App chooses a source by IsAvailable and checks SeekUpdatesCanceled and GetNewerFilesCount. It
 * shows Infos, runs RunUpdate, then shows Message.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Calvitro.Updater
  {
  /// <summary>
  /// Quelle für Updates (Server oder Ordner)
  /// </summary>
  internal interface IUpdater  {
    bool IsAvailable(out string message);

    void SeekUpdates(BackgroundWorker worker);

    bool SeekUpdatesCanceled { get; }

    void RunUpdate(BackgroundWorker worker);

    int GetNewerFilesCount();

    IEnumerable<IUpdateInfo> Infos { get; }

    string Message { get; }
    }
  }
