using System;
using System.IO;
using System.Security.Cryptography;

namespace Calvitro.Updater
  {
  internal static class ChecksumHelper  {
    /// <summary>
    /// MD5-Prüfsumme einer Datei als Hex-Zeichenkette in Kleinbuchstaben (wie md5sum), so wie sie in FileInfoList.txt steht
    /// </summary>
    public static string CalculateMD5(string path)  {
      using(var md5 = MD5.Create())
      using(var stream = File.OpenRead(path))
        return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
      }
    }
  }
