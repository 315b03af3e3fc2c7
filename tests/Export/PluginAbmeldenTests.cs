using System;
using System.Reflection;
using Calvitro.Gamma;
using Xunit;

namespace Calvitro.Tests.Export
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
            var plugin = (IPlugin)Activator.CreateInstance(Assembly.Load(assembly).GetType(mainTyp, true));
            plugin.Load(application);
            Assert.NotEmpty(application.Exporte);

            Assert.True(plugin.UnLoad());
            Assert.Empty(application.Exporte);
        }
    }
}
