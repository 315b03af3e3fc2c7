using System;
using Calvitro.Gamma;
using VnaImportHelfer;
using Xunit;

namespace Calvitro.Tests.Import
{
    /// <summary>
    /// 022: what the .vna readers call on a line of the file.
    /// </summary>
    public class HelferTests
    {
        [Fact]
        public void DatumszeileEinerVnaDateiGibtDieZeit()
        {
            var trace = new Trace(new Datensatz(new Dokument()));
            // The fourth number is not part of the time.
            Helfer.DatumUhrzeit(trace, "2020-2-23-7-12-1-4");
            Assert.Equal(new DateTime(2020, 2, 23, 12, 1, 4), trace.Zeit);
        }
    }
}
