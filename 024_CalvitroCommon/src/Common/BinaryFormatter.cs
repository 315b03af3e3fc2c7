using System.IO;

namespace Calvitro.Serializer
{
    /// <summary>
    /// Static access to the framework's binary formatter.
    /// </summary>
    public static class BinaryFormatter
    {
        public static void Serialize(Stream stream, object graph)
        {
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, graph);
        }
    }
}
