/*
 * The kind of an update entry: a new file or a file to remove.
 */
namespace Calvitro.Updater
  {
  internal enum UpdateType  {
    NewFile,
    RemoveFile
    }
  }
