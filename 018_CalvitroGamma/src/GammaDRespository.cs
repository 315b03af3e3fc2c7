/*
 * Opens and saves the program's own format for DokumentVerwaltung, both entirely through file
 * streams. Saving goes through a temporary file that replaces the target only once it is written.
 * Opening accepts during deserialization only the types that DokumentBinder admits, and maps the
 * result back with LoadMapper. Templates are not offered: SupportOpen and GetFileExtentions answer
 * only when vorlage is false. Every failure is reported through the logger or the message out
 * parameter and never thrown.
 */
using Calvitro.Gamma.DataSerialization;
using Calvitro.Gamma.Serialization.Data;
using Calvitro.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Compression;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The program's own file format *.GammaD: the document mapped by the SaveMapper, written with
    /// the binary formatter into a Deflate stream (as the remote plug-in writes its backups).
    /// </summary>
    internal class GammaDRespository : IDataIORespository, IHasName
    {
        /// <summary>
        /// This is stored without a dot. DokumentVerwaltung.EndungPasst trims dots and ignores
        /// case, so "x.gammad" also matches.
        /// </summary>
        public const string Endung = "GammaD";

        public string Name
        {
            get { return "GammaD-" + GlobalTranslatorService.Translate("Dateien"); }
        }

        public int Order
        {
            // Respositories sorts by ascending Order, so formats with a lower Order are tried
            // before this one.
            get { return 20; }
        }

        public bool SupportSaving
        {
            get { return true; }
        }

        public bool SupportOpen(bool vorlage)
        {
            return !vorlage;
        }

        public IEnumerable<FileExtentionDescription> GetFileExtentions(bool vorlage)
        {
            // With vorlage true nothing is yielded, so IstVorlage never treats a .GammaD file as a
            // template.
            if (!vorlage)
                yield return new FileExtentionDescription(Endung, GlobalTranslatorService.Translate("Gamma Dateien"));
        }

        public bool TryOpen(string storageInfo, bool vorlage, ILogger logger, out Dokument dokument)
        {
            dokument = null;
            // A missing file is logged and gives false instead of causing an exception from
            // File.OpenRead.
            if (!File.Exists(storageInfo))
            {
                logger.Append(string.Format(GlobalTranslatorService.Translate("Datei {0} konnte nicht gefunden werden"), storageInfo), Name);
                return false;
            }
            try
            {
                using (FileStream fileStream = File.OpenRead(storageInfo))
                using (DeflateStream decompressStream = new DeflateStream(fileStream, CompressionMode.Decompress))
                {
                    // The binder is set before Deserialize. A type outside IstDatentyp makes
                    // BindToType throw, and the catch below logs that as a failed open.
                    var serialDokument = (SerialDokument)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new DokumentBinder() }.Deserialize(decompressStream);
                    dokument = new LoadMapper().Transform(serialDokument, storageInfo);
                    return true;
                }
            }
            catch (Exception e)
            {
                // The exception text is appended after a line break, under this format's name as
                // the source.
                logger.Append(string.Format(GlobalTranslatorService.Translate("Öffnen von Datei {0} fehlgeschlagen"), storageInfo) + ":\n" + e.Message, Name);
                return false;
            }
        }

        /// <summary>
        /// Writes into a temporary file first and puts it in place only when complete, so a failed
        /// save leaves the older file as it was.
        /// </summary>
        public bool Save(Dokument dokument, string fileName, string user, DateTime time, out string message)
        {
            // For example, "a.GammaD" is first written as "a.GammaD.tmp".
            string temp = fileName + ".tmp";
            try
            {
                Schreiben(dokument, temp);
                if (File.Exists(fileName))
                {
                    // File.Move throws when the destination exists, so the old file is deleted
                    // only after the temporary file has been written completely.
                    File.Delete(fileName);
                }
                File.Move(temp, fileName);
                message = string.Empty;
                return true;
            }
            catch (Exception e)
            {
                message = e.Message;
                try
                {
                    // Errors from removing the temporary file are swallowed, so the message from
                    // the original failure is kept.
                    File.Delete(temp);
                }
                catch
                {
                }
                return false;
            }
        }

        public bool BackupCopy(Dokument dokument, string fileName, string user, DateTime time)
        {
            string message;
            // The message is discarded, so a backup reports only success or failure.
            return Save(dokument, fileName, user, time, out message);
        }

        private static void Schreiben(Dokument dokument, string fileName)
        {
            SerialDokument serialerDokument = new SaveMapper().Transform(dokument);

            // The inner DeflateStream is disposed first, which writes out the remaining compressed
            // data before the FileStream closes.
            using (FileStream fileStream = File.Create(fileName))
            using (DeflateStream compressStream = new DeflateStream(fileStream, CompressionMode.Compress))
            {
                Calvitro.Serializer.BinaryFormatter.Serialize(compressStream, serialerDokument);
            }
        }

        /// <summary>
        /// Admits on opening only the types that Schreiben puts into a file: the serial classes, their
        /// lists and text tables, numbers, texts, time, colour and images.
        /// </summary>
        private class DokumentBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null when the assembly-qualified name cannot be resolved,
                // and that case is rejected in the same way as a type that is not admitted.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IstDatentyp(type))
                    throw new System.Runtime.Serialization.SerializationException("Type " + typeName + " does not belong in a GammaD file");
                return type;
            }

            private static bool IstDatentyp(Type type)
            {
                // Arrays are judged by their element type. For example, double[][] reduces to
                // double and is admitted.
                if (type.IsArray)
                    return IstDatentyp(type.GetElementType());
                if (type.IsGenericType)
                {
                    Type definition = type.GetGenericTypeDefinition();
                    // The generic definition of EqualityComparer<string>.Default's runtime type is
                    // admitted along with these, because a string-keyed Dictionary carries that
                    // comparer. Every type argument is checked recursively:
                    // List<Dictionary<string, double>> passes, while Dictionary<string, object>
                    // fails on object.
                    return (definition == typeof(Nullable<>) || definition == typeof(List<>) || definition == typeof(Dictionary<,>) || definition == typeof(KeyValuePair<,>)
                        || definition == EqualityComparer<string>.Default.GetType().GetGenericTypeDefinition())
                        && type.GetGenericArguments().All(IstDatentyp);
                }
                // Everything in SerialDokument's assembly is admitted, as is every Image subtype,
                // for example Bitmap.
                return type.Assembly == typeof(SerialDokument).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(DateTime)
                    || type == typeof(System.Drawing.Color) || typeof(System.Drawing.Image).IsAssignableFrom(type);
            }
        }
    }
}
