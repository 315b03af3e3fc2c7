/*
 * One entry of an update: what kind of change, and which file.
 */
namespace Calvitro.Updater
  {
  internal interface IUpdateInfo  {
    UpdateType Type { get; }

    string Filename { get; }
    }
  }
