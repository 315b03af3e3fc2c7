/*
 * Keeps the bitmap export settings in an XML file in the application's local path, alongside the
 * per-user application settings. Speichern copies the width, height and format from
 * Properties.Settings.Default into a SettingsContainer and serializes it. Laden reads the file
 * back and copies the values into Properties.Settings.Default. The dialog calls Laden when it
 * opens and Speichern when it closes.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Calvitro.Gamma.ExportBitmap
{
    static class SettingsImArbeitsOrdnerSichern
    {
        /// <summary>
        /// The path is built once, on first use of the class, and stays fixed from then on.
        /// </summary>
        static string m_pfad = Main.Application.LocalPath() +
                               Path.DirectorySeparatorChar +
                               "settingsBitmapExport.bin";

        public static void Speichern()
        {
            var settings = new SettingsContainer();
            settings.ExportBreite = Properties.Settings.Default.ExportBreite;
            settings.ExportHöhe = Properties.Settings.Default.ExportHöhe;
            settings.BitMappTyp = Properties.Settings.Default.BitMappTyp;

            var formatter = new XmlSerializer(typeof(SettingsContainer));
            // FileMode.Create replaces any existing file entirely.
            using (Stream stream = new FileStream(m_pfad, FileMode.Create, FileAccess.Write))
            {
                formatter.Serialize(stream, settings);
            }
        }

        public static void Laden()
        {
            var settings = new SettingsContainer();
            // Any failure, such as a missing file or invalid XML, returns before the copy below
            // and leaves the current settings unchanged.
            try
            {
                var formatter = new XmlSerializer(typeof(SettingsContainer));
                using (Stream stream = new FileStream(m_pfad, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // While reading the file, DTDs are rejected and no external resources are
                        // resolved.
                        var readerSettings = new XmlReaderSettings
                        {
                            DtdProcessing = DtdProcessing.Prohibit,
                            XmlResolver = null
                        };
                        using (XmlReader reader = XmlReader.Create(stream, readerSettings))
                        {
                            settings = (SettingsContainer)formatter.Deserialize(reader);
                        }

                    }
                    catch
                    {
                        return;
                    }
                }

            }
            catch
            {
                return;
            }

            Properties.Settings.Default.ExportBreite = settings.ExportBreite;
            Properties.Settings.Default.ExportHöhe = settings.ExportHöhe;
            Properties.Settings.Default.BitMappTyp = settings.BitMappTyp;
        }
    }


    /// <summary>
    /// Public fields with the same types as the settings properties, so that XmlSerializer can
    /// write and read them.
    /// </summary>
    [System.Serializable]
    public class SettingsContainer
    {
        public decimal ExportBreite;
        public decimal ExportHöhe;
        public int BitMappTyp;
    }
}
