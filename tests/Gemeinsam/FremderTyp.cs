using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Calvitro.Tests
{
    /// <summary>
    /// A serializable type that no file of the program holds. It notes when the binary formatter
    /// builds one, so a test sees whether a reader let it in.
    /// </summary>
    [Serializable]
    public class FremderTyp
    {
        [ThreadStatic]
        public static bool Erzeugt;

        [OnDeserialized]
        private void Gelesen(StreamingContext context)
        {
            Erzeugt = true;
        }

        public static void Schreiben(Stream stream)
        {
            Erzeugt = false;
            new BinaryFormatter().Serialize(stream, new FremderTyp());
        }
    }
}
