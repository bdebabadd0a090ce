/*
 * Checks that ProgramLinkSetting saves to the file named in the shared configuration, and that
 * ProgramLinkManager reads every saved setting back.
 */
using System.IO;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Library;
using Xunit;

namespace EvtaRix.Tests.Library
{
    /// <summary>
    /// Tests that change the shared configuration run alone.
    /// </summary>
    [CollectionDefinition("Configuration", DisableParallelization = true)]
    public class ConfigurationCollection
    {
    }

    /// <summary>
    /// The test points ConfigReader.Instance at a new file, so it sits in the Configuration
    /// collection, where DisableParallelization stops other tests from running at the same time.
    /// </summary>
    [Collection("Configuration")]
    public class ProgramLinkSettingTests
    {
        [Fact]
        public void SavedSettingIsReadBack()
        {
            ConfigReader.Instance.Config.LibrarySyncProgramFilePath = Path.Combine(TestFolder.Create(), "config", "syncPrograms.xml");
            ProgramLinkSetting setting = new ProgramLinkSetting { PlxFullPath = Path.Combine("cad", "board.plx"), LibraryPath = "lib1" };
            setting.SaveToFile();
            new ProgramLinkSetting { PlxFullPath = "other.plx" }.SaveToFile();
            setting.AutoSync = true;
            setting.IgnoreSyncPartNumber.Add("P1");
            // Saving board.plx again replaces its entry instead of adding a new one, so the
            // manager finds two settings, holding the later values.
            setting.SaveToFile();

            ProgramLinkManager manager = new ProgramLinkManager();

            // Settings are looked up by the PLX file's name, without folder or extension.
            ProgramLinkSetting read = manager.GetSetting("board");
            Assert.Equal(2, manager.ProgramLinkSettings.Count);
            Assert.True(read.AutoSync);
            Assert.Equal("lib1", read.LibraryPath);
            Assert.Equal(new[] { "P1" }, read.IgnoreSyncPartNumber);
            Assert.Null(manager.GetSetting("none"));
        }
    }
}
