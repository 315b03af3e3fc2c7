/*
 * Reads AEsmd and AEsmv files for the document I/O layer. TryOpen checks that the file exists,
 * deserializes a SerialDokument graph with BinaryFormatter through a custom binder, and passes it
 * to LoadMapper to build the working Dokument. The repository only reads: SupportSaving is false,
 * and both save methods throw NotSupportedException. Errors are written to the logger under the
 * "AEsmd-Dateien" category and reported as a false return, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using Calvitro;
using Calvitro.Gamma;
using Calvitro.Gamma.SerializationData;
using Calvitro.Gamma.DataSerialization;

namespace Calvitro.Gamma.DataSerialization
{
    internal class DataIORespository : IDataIORespository, IHasName
    {
        /// <summary>
        /// Opening is offered for both templates and ordinary documents; the flag is ignored.
        /// </summary>
        public bool SupportOpen(bool vorlage)
        {
            return true;
        }

        /// <summary>
        /// Returns true with a mapped dokument on success. If the file is missing, or if reading,
        /// deserializing or mapping throws, it logs a translated message and returns false with
        /// dokument still null.
        /// </summary>
        public bool TryOpen(string storageInfo, bool vorlage, Calvitro.Logging.ILogger logger, out Dokument dokument)
        {
            // The out parameter must be assigned on every path, so it starts as null and only gets
            // a value after the mapper returns.
            dokument = null;
            if (!File.Exists(storageInfo))
            {
                logger.Append(string.Format(GlobalTranslatorService.Translate("Datei {0} konnte nicht gefunden werden"), storageInfo), "AEsmd-Dateien");
                return false;
            }
            try
            {
                using (Stream fparam = File.OpenRead(storageInfo))
                {
                    BinaryFormatter loadBinaryFormatter = new BinaryFormatter();
                    // The binder is asked to resolve each assembly and type name stored in the
                    // stream to the type that gets created.
                    loadBinaryFormatter.Binder = new LoadAsmdDeserialisationBinderclass();
                    // The root object of the stream must be a SerialDokument; any other type makes
                    // the cast throw, and the catch below turns that into a false return.
                    SerialDokument serialDokument = (SerialDokument)loadBinaryFormatter.Deserialize(fparam);
                    dokument = new LoadMapper().Transform(serialDokument, storageInfo);
                    return true;
                }
            }
            catch (Exception e)
            {
                // The exception message is appended after the translated text, so the log shows
                // the cause.
                logger.Append(string.Format(GlobalTranslatorService.Translate("Öffnen von Datei {0} fehlgeschlagen"), storageInfo) + ":\n" + e.Message, "AEsmd-Dateien");
                return false;
            }
        }

        /// <summary>
        /// Callers should check this before calling Save or BackupCopy, because both always throw
        /// NotSupportedException.
        /// </summary>
        public bool SupportSaving
        {
            get { return false; }
        }

        public bool BackupCopy(Dokument dokument, string fileName, string user, DateTime time)
        {
            throw new NotSupportedException();
        }

        public bool Save(Dokument dokument, string fileName, string user, DateTime time, out string message)
        {
            throw new NotSupportedException();
        }

        public string Name
        {
            get { return "AEsmd-" + GlobalTranslatorService.Translate("Dateien"); }
        }

        /// <summary>
        /// Yields exactly one extension: AEsmv for templates and AEsmd otherwise, each with a
        /// translated description.
        /// </summary>
        public IEnumerable<FileExtentionDescription> GetFileExtentions(bool vorlage)
        {
            if (vorlage)
                yield return new FileExtentionDescription("AEsmv", GlobalTranslatorService.Translate("AE-Gamma Vorlage Dateien"));
            else
                yield return new FileExtentionDescription("AEsmd", GlobalTranslatorService.Translate("AE-Gamma Dateien"));
        }

        /// <summary>
        /// Die Reihenfolge, in der die IoManager die Dateiformate abarbeiten sollen. 
        /// Formate mit kleiner Zahl werden auch zuerst überprüft und älter Formate haben eine kleinere Zahl
        /// </summary>
        public int Order
        {
            get { return 10; }
        }
    }
}
