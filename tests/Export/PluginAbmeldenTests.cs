/*
 * Checks that unloading an export plug-in takes back the export it registered with the host and
 * reports success. Each case loads the plug-in into a FakeApplication through ExportTestHelfer,
 * sees its export in the host's list, then calls UnLoad.
 */
using Xunit;

namespace Calvitro.Tests.Exporter
{
    public class PluginAbmeldenTests
    {
        /// <summary>
        /// The main window closes only when every plug-in's UnLoad reports true (PluginManager.UnloadPlugins).
        /// </summary>
        [Theory]
        [InlineData("Calvitro.Gamma.ExportVNA.plugin", "Calvitro.Gamma.ExportVNA.Main")]
        [InlineData("Calvitro.Gamma.ExportBitmap.plugin", "Calvitro.Gamma.ExportBitmap.Main")]
        public void AbmeldenNimmtDenExportZurückUndLässtDasProgrammSchließen(string assembly, string mainTyp)
        {
            var application = new FakeApplication();
            var plugin = ExportTestHelfer.PluginLaden(assembly, mainTyp, application);
            // Loading must have registered an export, or the empty check after UnLoad would prove
            // nothing.
            Assert.NotEmpty(application.Exporte);

            Assert.True(plugin.UnLoad());
            Assert.Empty(application.Exporte);
        }
    }
}
