/*
 * Pins down how the splitting helper breaks a line into fields, and how the number helper pulls a
 * signed decimal with a comma out of text.
 */
using ZeichenKettenZerlegen;
using Xunit;

namespace Calvitro.Tests.Helpers
{
    public class ZerlegenTests
    {
        [Fact]
        public void ZeileWirdInFelderZerlegtMitLeeremLetztenFeld()
        {
            // Worked trace: the quotes are dropped, the empty field between ",," is skipped, "/"
            // splits 1.5 from 2.5, and the comma inside "-3,0" still splits it. The trailing line
            // end leaves one final empty field.
            var felder = Zerlegen.ZeichenketteInListeZerlegen("\"Freq\",,1.5/2.5,\"-3,0\"\r\n");
            Assert.Equal(new[] { "Freq", "1.5", "2.5", "-3", "0", "" }, felder);
        }

        [Fact]
        public void BuchstabeAußerhalbAsciiTrenntNicht()
        {
            // The non-ASCII letter č stays part of its field instead of acting as a separator.
            Assert.Equal(new[] { "Kočka", "1.5" }, Zerlegen.ZeichenketteInListeZerlegen("Kočka,1.5"));
        }

        [Fact]
        public void ZahlenMitKommaUndVorzeichen()
        {
            // "-12,5" is read with the comma as decimal point, giving -12.5; text without digits
            // yields 0.
            Assert.Equal(-12.5, Zerlegen.NurZahlenMitKommaUndVorzeichen("U=-12,5 V"));
            Assert.Equal(0, Zerlegen.NurZahlenMitKommaUndVorzeichen("kein Wert"));
        }
    }
}
