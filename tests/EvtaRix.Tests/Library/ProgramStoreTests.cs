/*
 * Checks that ProgramStore.SaveToFile lets an IOException reach the caller when its configured
 * save path lies beneath a regular file rather than a folder.
 */
using System.IO;
using JPBusinessLayerM.Application;
using JPGui.CommonUC;
using Xunit;

namespace EvtaRix.Tests.Library
{
    /// <summary>
    /// Tests in the same xUnit collection run one at a time, which matters because this test
    /// changes the shared ConfigReader.Instance settings.
    /// </summary>
    [Collection("Configuration")]
    public class ProgramStoreTests
    {
        [Fact]
        public void FailedSaveReachesTheCaller()
        {
            string blockingFile = Path.Combine(TestFolder.Create(), "config");
            // An empty file named "config" blocks the path below, since "config/syncPrograms.xml"
            // cannot be created beneath a file.
            File.WriteAllText(blockingFile, "");
            ConfigReader.Instance.Config.LibrarySyncProgramFilePath = Path.Combine(blockingFile, "syncPrograms.xml");
            ProgramStore store = new ProgramStore();

            Assert.Throws<IOException>(() => store.SaveToFile());
        }
    }
}
