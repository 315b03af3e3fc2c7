/*
 * Checks that the window settings container written with Schreiben comes back from Lesen with its
 * four bounds and its extra plug-in object unchanged, and that Lesen returns null when the file is
 * missing or holds something other than saved settings. Each test instance works on its own
 * temporary file, which Dispose removes afterwards.
 */
using System;
using System.IO;
using Xunit;
using ZendazaControls;

namespace Calvitro.Tests.Zendaza
{
    /// <summary>
    /// Data a plug-in keeps besides the window bounds, like 014's PlotnamenContainer.
    /// </summary>
    [Serializable]
    public class PlugInDaten
    {
        /// <summary>
        /// The class is marked serializable because the round trip expects this object back as the
        /// same type with both fields intact.
        /// </summary>
        public bool PlotnamenKürzen;
        public string Modus;
    }

    public class FensterEinstellungenTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance gives every test its own file, since xUnit builds a new
        /// instance for each test.
        /// </summary>
        private readonly string m_pfad = Path.Combine(Path.GetTempPath(), "zendaza-" + Guid.NewGuid().ToString("N") + ".bin");

        public void Dispose()
        {
            // File.Delete does not throw when the file was never written, as in the null-reading
            // test.
            File.Delete(m_pfad);
        }

        [Fact]
        public void GrößeUndPlugInDatenKommenZurück()
        {
            new FensterGrößeSpeichern.SettingsContainer()
            {
                Left = 120,
                Top = 80.5,
                Breite = 860,
                Höhe = 625,
                SonstigeDaten = new PlugInDaten() { PlotnamenKürzen = true, Modus = "DTF" },
            }.Schreiben(m_pfad);

            FensterGrößeSpeichern.SettingsContainer gelesen = FensterGrößeSpeichern.SettingsContainer.Lesen(m_pfad);

            Assert.Equal(120, gelesen.Left);
            // The fractional Top checks that values are not rounded to whole numbers.
            Assert.Equal(80.5, gelesen.Top);
            Assert.Equal(860, gelesen.Breite);
            Assert.Equal(625, gelesen.Höhe);
            // Assert.IsType demands the exact runtime type and returns the cast object for the
            // field checks.
            PlugInDaten daten = Assert.IsType<PlugInDaten>(gelesen.SonstigeDaten);
            Assert.True(daten.PlotnamenKürzen);
            Assert.Equal("DTF", daten.Modus);
        }

        [Fact]
        public void OhneDateiOderMitDefekterDateiGibtEsNichts()
        {
            // At first nothing has been written yet, so this covers the missing file; the plain
            // text afterwards covers unreadable content.
            Assert.Null(FensterGrößeSpeichern.SettingsContainer.Lesen(m_pfad));

            File.WriteAllText(m_pfad, "keine Einstellungen");
            Assert.Null(FensterGrößeSpeichern.SettingsContainer.Lesen(m_pfad));
        }
    }
}
