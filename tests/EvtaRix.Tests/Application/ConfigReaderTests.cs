/*
 * Checks that ConfigReader, given a folder, reads config.xml into Config and libraryConfig.xml
 * into LibraryConfig, and that a folder without these files gives default settings instead of
 * failing.
 */
using System.IO;
using JPBusinessLayerM.Application;
using Xunit;

namespace EvtaRix.Tests.Application
{
    public class ConfigReaderTests
    {
        [Fact]
        public void ReadsBothFilesOfTheFolder()
        {
            string folder = TestFolder.Create();
            File.WriteAllText(Path.Combine(folder, "config.xml"),
                "<Config><CadStorePath>D:\\cad</CadStorePath><GantryTopRightXPos>120</GantryTopRightXPos>" +
                "<ActiveV510Path><CadFolder>D:\\v510\\cad</CadFolder></ActiveV510Path></Config>");
            // Each list here holds one entry, so every Assert.Single below also checks that
            // nothing was read twice or dropped.
            File.WriteAllText(Path.Combine(folder, "libraryConfig.xml"),
                "<LibraryConfig><GoldenLibraryPathsV2><LibraryPath><LibraryFolder>D:\\lib</LibraryFolder>" +
                "<LibraryHistoryFolder>D:\\lib\\history</LibraryHistoryFolder></LibraryPath></GoldenLibraryPathsV2>" +
                "<V510Paths><V510Database><CadFolder>E:\\cad</CadFolder></V510Database></V510Paths>" +
                "<GoldenDatFilePaths><string>D:\\golden.dat</string></GoldenDatFilePaths>" +
                "<OcvRenameSetting><OcvPrefix>P_</OcvPrefix><OcvPostfix>_S</OcvPostfix></OcvRenameSetting></LibraryConfig>");

            ConfigReader reader = new ConfigReader(folder);

            Assert.Equal("D:\\cad", reader.Config.CadStorePath);
            // The text 120 is read as a number.
            Assert.Equal(120, reader.Config.GantryTopRightXPos);
            Assert.Equal("D:\\v510\\cad", reader.Config.ActiveV510Path.CadFolder);
            Assert.Equal("D:\\lib\\history", Assert.Single(reader.LibraryConfig.GoldenLibraryPathsV2).LibraryHistoryFolder);
            // A V510Paths entry prints as its CadFolder, which is how the test reads it.
            Assert.Equal("E:\\cad", Assert.Single(reader.LibraryConfig.V510Paths).ToString());
            Assert.Equal("D:\\golden.dat", Assert.Single(reader.LibraryConfig.GoldenDatFilePaths));
            Assert.Equal("P_", reader.LibraryConfig.OcvRenameSetting.OcvPrefix);
            Assert.Equal("_S", reader.LibraryConfig.OcvRenameSetting.OcvPostfix);
        }

        [Fact]
        public void MissingFilesGiveEmptySettings()
        {
            // The new folder holds neither file, yet strings come back empty and lists come back
            // empty, not null.
            ConfigReader reader = new ConfigReader(TestFolder.Create());

            Assert.Equal("", reader.Config.CadStorePath);
            Assert.Empty(reader.LibraryConfig.V510Paths);
        }
    }
}
