using System;
using System.IO;
using PluginContracts;
using Xunit;

namespace EvtaRix.Tests.Plugins
{
    public class GenericPluginLoaderTests
    {
        /// <summary>
        /// The Plugins folder the build fills beside JPGui.exe (same configuration as the tests).
        /// </summary>
        [Fact]
        public void FindsTheStandInPluginInJPGuiPluginsFolder()
        {
            string root = TestFolder.RepositoryRoot();
            string outDir = AppDomain.CurrentDomain.BaseDirectory.Substring(Path.Combine(root, "tests", "EvtaRix.Tests").Length);

            IPlugin plugin = Assert.Single(GenericPluginLoader<IPlugin>.LoadPlugins(Path.Combine(Path.Combine(root, "src", "JPGui") + outDir, "Plugins")));

            Assert.Equal("Generic_Convertor", plugin.PluginName);
        }
    }
}
