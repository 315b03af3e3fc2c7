
/*
 * Translate returns its argument unchanged, without any lookup.
 */
namespace Calvitro.Updater
  {
  class Translator
    {
    internal static string Translate(string text)
      {
      return text;
      }
    }
  }
