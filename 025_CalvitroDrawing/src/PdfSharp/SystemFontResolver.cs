/*
 * Resolves a requested family and style to a TrueType file path for PdfSharp, and GetFont later
 * reads that path back as the face name. Font folders are scanned once per resolver, on the first
 * resolve. Each request matches files whose normalized names start with the family, reads bold and
 * italic from the rest of the name, and falls back to a regular face with simulated styles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using global::PdfSharp.Fonts;

namespace Calvitro.Drawing.PdfSharp
{
    /// <summary>
    /// Finds TrueType files in the system font folders by file name: the family name without
    /// blanks, then "bold"/"bd" and "italic"/"oblique"/"i". A family that is not there falls back
    /// to Arial, then DejaVu Sans or Liberation Sans.
    /// </summary>
    internal class SystemFontResolver : IFontResolver
    {
        /// <summary>
        /// Tried in this order after the requested family; stored already normalized.
        /// </summary>
        private static readonly string[] s_ersatzFamilien = { "arial", "dejavusans", "liberationsans" };
        private readonly Lazy<List<string>> m_dateien = new Lazy<List<string>>(FontDateienSuchen);

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            foreach (string familie in new[] { Normieren(familyName) }.Concat(s_ersatzFamilien))
            {
                // Prefix match on normalized names: "DejaVu Sans" becomes "dejavusans", which
                // matches DejaVuSans.ttf and DejaVuSans-BoldOblique.ttf.
                List<string> kandidaten = m_dateien.Value.Where(f => Normieren(Path.GetFileNameWithoutExtension(f)).StartsWith(familie)).ToList();
                if (kandidaten.Count == 0)
                {
                    continue;
                }
                string passend = kandidaten
                    .Where(f => IstFett(f, familie) == isBold && IstKursiv(f, familie) == isItalic)
                    .OrderBy(f => f.Length)
                    .FirstOrDefault();
                if (passend != null)
                {
                    return new FontResolverInfo(passend);
                }
                // No file has the asked style, so take the shortest regular file, or else the
                // shortest file of any style, and let PdfSharp simulate whatever the file lacks.
                // Example: bold italic is asked and only arial.ttf and arialbd.ttf exist;
                // arial.ttf is chosen with both simulations on.
                string normal = kandidaten.Where(f => !IstFett(f, familie) && !IstKursiv(f, familie)).OrderBy(f => f.Length).FirstOrDefault()
                    ?? kandidaten.OrderBy(f => f.Length).First();
                return new FontResolverInfo(normal, isBold && !IstFett(normal, familie), isItalic && !IstKursiv(normal, familie));
            }
            return null;
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }

        private static string Normieren(string name)
        {
            return name.Replace(" ", "").Replace("-", "").Replace("_", "").ToLowerInvariant();
        }

        private static string Suffix(string datei, string familie)
        {
            string name = Normieren(Path.GetFileNameWithoutExtension(datei));
            // Whatever follows the family in the normalized file name: for "arialbi" with family
            // "arial" this is "bi". An exact match gives an empty suffix, which counts as regular.
            return name.Length > familie.Length ? name.Substring(familie.Length) : "";
        }

        private static bool IstFett(string datei, string familie)
        {
            string suffix = Suffix(datei, familie);
            return suffix.Contains("bold") || suffix.StartsWith("bd") || suffix == "b" || suffix == "bi";
        }

        private static bool IstKursiv(string datei, string familie)
        {
            string suffix = Suffix(datei, familie);
            return suffix.Contains("italic") || suffix.Contains("oblique") || suffix == "i" || suffix == "bi" || suffix == "z" || suffix == "bdi";
        }

        private static List<string> FontDateienSuchen()
        {
            var ordner = new List<string>
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
            };
            var dateien = new List<string>();
            foreach (string o in ordner.Where(o => !string.IsNullOrEmpty(o) && Directory.Exists(o)))
            {
                try
                {
                    // A folder that throws is skipped from there on. Where file names are
                    // case-insensitive both patterns return the same files, which Distinct below
                    // merges.
                    dateien.AddRange(Directory.GetFiles(o, "*.ttf", SearchOption.AllDirectories));
                    dateien.AddRange(Directory.GetFiles(o, "*.TTF", SearchOption.AllDirectories));
                }
                catch (Exception)
                {
                }
            }
            return dateien.Distinct().ToList();
        }
    }
}
