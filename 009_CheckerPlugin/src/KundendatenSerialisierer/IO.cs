/*
 * Stores a whole list of Kundendaten as one binary file with BinaryFormatter and reads it back as
 * the same list type, so KundendatenLaden only understands files written by KundendatenSpeichern.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CheckerKonfigurator;

namespace KundendatenSerialisierer
{
    /// <summary>
    /// Liest und schreibt die Kundenprojekte (.knd) binär.
    /// </summary>
    public static class IO
    {
        /// <summary>
        /// Null, wenn die Datei fehlt.
        /// </summary>
        public static List<Kundendaten> KundendatenLaden(string pfad)
        {
            // A missing file is not an error; the caller gets null and must check for it.
            if (!File.Exists(pfad))
                return null;

            using (FileStream stream = File.OpenRead(pfad))
            {
                // If the file holds a different object type, the cast throws instead of returning
                // null.
                return (List<Kundendaten>)new BinaryFormatter().Deserialize(stream);
            }
        }

        public static void KundendatenSpeichern(List<Kundendaten> kundendaten, string pfad)
        {
            // Creates the target folder first so a new path works; File.Create then replaces any
            // existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(pfad));
            using (FileStream stream = File.Create(pfad))
            {
                new BinaryFormatter().Serialize(stream, kundendaten);
            }
        }
    }
}
