using System.IO;

namespace ZendazaControls
{
    internal static class DateiDialogHelfer
    {
        /// <summary>
        /// The folder a stored path points to: the path itself when it is a folder, else the folder
        /// of the file; null when neither exists.
        /// </summary>
        internal static string Ordner(string pfad)
        {
            if (string.IsNullOrEmpty(pfad))
            {
                return null;
            }
            if (Directory.Exists(pfad))
            {
                return pfad;
            }
            string ordner = Path.GetDirectoryName(pfad);
            if (!string.IsNullOrEmpty(ordner) && Directory.Exists(ordner))
            {
                return ordner;
            }
            return null;
        }

        /// <summary>
        /// One entry per pattern, e.g. { "*.bmp", "*.png" } gives "*.bmp|*.bmp|*.png|*.png".
        /// With <paramref name="alleZuerst"/> an entry with all patterns comes first.
        /// </summary>
        internal static string FilterText(string[] muster, bool alleZuerst)
        {
            if (muster == null || muster.Length == 0)
            {
                return "*.*|*.*";
            }
            string filter = string.Empty;
            if (alleZuerst && muster.Length > 1)
            {
                string alle = string.Join(";", muster);
                filter = alle + "|" + alle;
            }
            foreach (string eintrag in muster)
            {
                filter += (filter.Length > 0 ? "|" : string.Empty) + eintrag + "|" + eintrag;
            }
            return filter;
        }
    }
}
