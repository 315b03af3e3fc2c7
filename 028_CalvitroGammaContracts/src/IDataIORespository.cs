using System;
using System.Collections.Generic;
using Calvitro.Logging;

namespace Calvitro.Gamma
{
    public interface IHasName
    {
        string Name { get; }
    }

    /// <summary>
    /// Opens and saves documents in one file format.
    /// </summary>
    public interface IDataIORespository
    {
        bool SupportSaving { get; }

        /// <summary>
        /// The order in which the formats are tried: lower numbers first.
        /// </summary>
        int Order { get; }

        bool SupportOpen(bool vorlage);

        bool TryOpen(string storageInfo, bool vorlage, ILogger logger, out Dokument dokument);

        bool BackupCopy(Dokument dokument, string fileName, string user, DateTime time);

        bool Save(Dokument dokument, string fileName, string user, DateTime time, out string message);

        IEnumerable<FileExtentionDescription> GetFileExtentions(bool vorlage);
    }

    public class FileExtentionDescription
    {
        public FileExtentionDescription(string extension, string description)
        {
            Extension = extension;
            Description = description;
        }

        public string Extension { get; }

        public string Description { get; }
    }
}
