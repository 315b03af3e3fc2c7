/*
 * Round-trips the checksum helper on temporary files written in code page 1252. A freshly stamped
 * file must pass the check. One changed digit without a new stamp must fail it, and umlauts must
 * not disturb it.
 */
using System.IO;
using System.Text;
using Prüfsumme;
using Xunit;

namespace Calvitro.Tests.Helpers
{
    public class ChecksummeTests
    {
        [Fact]
        public void ErstellteChecksummeWirdBestätigtUndGeänderterTextFällt()
        {
            string datei = Path.GetTempFileName();
            // The text is written in code page 1252, and the edit below reads and writes it in the
            // same encoding.
            File.WriteAllText(datei, "NAME=Test\r\nCHECKSUM=0000000000\r\nP1=1.5\r\nP2=-2.25\r\n", Encoding.GetEncoding(1252));

            Checksumme.ChecksummeInDateiErstellen(datei);
            Assert.True(Checksumme.ChecksummeÜberprüfen(datei));

            // Only -2.25 becomes -2.35 and the file is not stamped again, so the old stamp no
            // longer fits the text.
            File.WriteAllText(datei, File.ReadAllText(datei, Encoding.GetEncoding(1252)).Replace("P2=-2.25", "P2=-2.35"), Encoding.GetEncoding(1252));
            Assert.False(Checksumme.ChecksummeÜberprüfen(datei));
            File.Delete(datei);
        }

        [Fact]
        public void TextMitUmlautenWirdBestätigt()
        {
            string datei = Path.GetTempFileName();
            // In code page 1252 each umlaut is one byte, and this text is mostly such characters.
            File.WriteAllText(datei, "N\r\nCHECKSUM=0000000000\r\nÄÖÜÄÖÜÄÖÜÄÖÜ\r\n", Encoding.GetEncoding(1252));

            Checksumme.ChecksummeInDateiErstellen(datei);
            Assert.True(Checksumme.ChecksummeÜberprüfen(datei));
            File.Delete(datei);
        }
    }
}
