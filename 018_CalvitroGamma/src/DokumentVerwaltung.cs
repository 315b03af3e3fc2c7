using Calvitro.Collections;
using Calvitro.CommandStacking;
using Calvitro.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calvitro.Gamma
{
    /// <summary>
    /// The open documents of the program with one undo stack each, their unsaved marks, and the
    /// registered file formats that open and save them. The part of the Controller that needs
    /// nothing from WPF.
    /// </summary>
    internal class DokumentVerwaltung
    {
        private static DokumentVerwaltung m_instance;

        private readonly ListWithEvents<Dokument> m_dokumente = new ListWithEvents<Dokument>();
        private readonly Dictionary<Dokument, ICommandStack> m_commandStacks = new Dictionary<Dokument, ICommandStack>();
        private readonly List<IDataIORespository> m_respositories = new List<IDataIORespository>();

        public static DokumentVerwaltung Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new DokumentVerwaltung();
                }
                return m_instance;
            }
        }

        public DokumentVerwaltung()
        {
            RegisterDatenIORespository(new GammaDRespository());
        }

        public IEnumerableWithEvents<Dokument> Dokumente
        {
            get { return m_dokumente; }
        }

        /// <summary>
        /// While set, changes do not mark documents as unsaved (used while a document is taken
        /// apart on closing).
        /// </summary>
        public bool UngespeichertLöschenMarkierenEventSperren { get; set; }

        public void DokumentsAdd(Dokument dokument)
        {
            if (dokument != null && !m_dokumente.Contains(dokument))
            {
                m_dokumente.Add(dokument);
            }
        }

        public bool DokumentsContains(Dokument dokument)
        {
            return m_dokumente.Contains(dokument);
        }

        public void DokumentsRemove(Dokument dokument)
        {
            if (m_dokumente.Remove(dokument))
            {
                m_commandStacks.Remove(dokument);
            }
        }

        public ICommandStack GetCommandStack(Dokument dokument)
        {
            if (dokument == null)
            {
                return new CommandStackDummy();
            }
            ICommandStack commandStack;
            if (!m_commandStacks.TryGetValue(dokument, out commandStack))
            {
                commandStack = new CommandStack();
                m_commandStacks.Add(dokument, commandStack);
            }
            return commandStack;
        }

        /// <summary>
        /// Marks the document that holds the given document, data set, trace, marker or limit.
        /// </summary>
        public void DokumentAlsUngespeichertMarkieren(object item)
        {
            if (UngespeichertLöschenMarkierenEventSperren)
            {
                return;
            }
            Dokument dokument = GetDokument(item);
            if (dokument != null)
            {
                dokument.DokumentNichtGespeichert = true;
            }
        }

        public void DokumentUngespeichertMarkierenAufheben(Dokument dokument)
        {
            if (dokument != null)
            {
                dokument.DokumentNichtGespeichert = false;
            }
        }

        private static Dokument GetDokument(object item)
        {
            if (item is Dokument)
                return (Dokument)item;
            if (item is Datensatz)
                return ((Datensatz)item).GetDokument();
            if (item is Trace)
                return ((Trace)item).GetDokument();
            if (item is Marker)
                return ((Marker)item).GetDokument();
            if (item is Limit)
                return ((Limit)item).GetDokument();
            return null;
        }

        public IEnumerable<Datensatz> GetAllDatensätze()
        {
            return m_dokumente.SelectMany(d => d.Datensätze).ToList();
        }

        public IEnumerable<Trace> GetAllTraces()
        {
            return m_dokumente.SelectMany(d => d.Datensätze).SelectMany(d => d.Traces).ToList();
        }

        #region Dateiformate

        public void RegisterDatenIORespository(IDataIORespository respository)
        {
            if (respository != null && !m_respositories.Contains(respository))
            {
                m_respositories.Add(respository);
            }
        }

        /// <summary>
        /// The registered formats by ascending Order.
        /// </summary>
        public IEnumerable<IDataIORespository> Respositories
        {
            get { return m_respositories.OrderBy(r => r.Order).ToList(); }
        }

        private static bool EndungPasst(IDataIORespository respository, string endung, bool vorlage)
        {
            return respository.GetFileExtentions(vorlage).Any(f => string.Equals(f.Extension.TrimStart('.'), endung, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Whether the file is a template for the format whose extension fits.
        /// </summary>
        public bool IstVorlage(string storageInfo)
        {
            string endung = Path.GetExtension(storageInfo).TrimStart('.');
            return !Respositories.Any(r => EndungPasst(r, endung, false)) && Respositories.Any(r => EndungPasst(r, endung, true));
        }

        /// <summary>
        /// Opens the file through the formats whose extension fits, in their order, and adds the
        /// document unmarked. Returns null (with the reasons in the logger) if none could.
        /// </summary>
        public Dokument OpenDokument(string storageInfo, bool vorlage, ILogger logger)
        {
            string endung = Path.GetExtension(storageInfo).TrimStart('.');
            bool passend = false;
            foreach (var respository in Respositories)
            {
                if (!respository.SupportOpen(vorlage) || !EndungPasst(respository, endung, vorlage))
                {
                    continue;
                }
                passend = true;
                Dokument dokument;
                if (respository.TryOpen(storageInfo, vorlage, logger, out dokument) && dokument != null)
                {
                    DokumentsAdd(dokument);
                    DokumentUngespeichertMarkierenAufheben(dokument);
                    return dokument;
                }
            }
            if (!passend)
            {
                logger.Append(string.Format(GlobalTranslatorService.Translate("Für Datei {0} gibt es kein passendes Dateiformat"), storageInfo), GlobalTranslatorService.Translate("Öffnen"));
            }
            return null;
        }

        /// <summary>
        /// The format that saves files with the extension of fileName, or null.
        /// </summary>
        public IDataIORespository GetSaveRespository(string fileName)
        {
            string endung = Path.GetExtension(fileName ?? string.Empty).TrimStart('.');
            return Respositories.FirstOrDefault(r => r.SupportSaving && EndungPasst(r, endung, false));
        }

        /// <summary>
        /// Saves the document under fileName through the format of its extension; on success the
        /// document is stored there and no longer marked unsaved.
        /// </summary>
        public bool Speichern(Dokument dokument, string fileName, string user, out string message)
        {
            IDataIORespository respository = GetSaveRespository(fileName);
            if (respository == null)
            {
                message = string.Format(GlobalTranslatorService.Translate("Für Datei {0} gibt es kein passendes Dateiformat"), fileName);
                return false;
            }
            if (!respository.Save(dokument, fileName, user, DateTime.Now, out message))
            {
                return false;
            }
            dokument.StorageInfo = fileName;
            DokumentUngespeichertMarkierenAufheben(dokument);
            return true;
        }

        #endregion

        /// <summary>
        /// The traces grouped by the measurement kinds of the colour settings, each group in the
        /// given order.
        /// </summary>
        public List<Trace> MessModusSortieren(List<Trace> traces)
        {
            return traces.OrderBy(t => MessModusFarben.Gruppe(t)).ToList();
        }
    }
}
