/*
 * Builds the per-user folder path: LocalApplicationData, then a fixed company folder, then the
 * entry assembly's title. The folder is created if it is missing, and the path is returned.
 */
using System;
using System.IO;
using System.Reflection;

namespace Calvitro.Gamma
{
    public static class PfadLocalApplicationData
    {
        public static string PfadApplicationData()
        {
            string _firmenname = "Engineering";

            foreach (char c in Path.GetInvalidFileNameChars())
            {
                _firmenname.Replace(c, '_');
            }

            // Without an entry assembly or title attribute this is null, and string concatenation
            // treats it as empty. The path then ends with the company folder plus a separator.
            string _programname = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) +
                Path.DirectorySeparatorChar + _firmenname + Path.DirectorySeparatorChar + _programname;

            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(path);
            }
            return path;

        }
    }
}
