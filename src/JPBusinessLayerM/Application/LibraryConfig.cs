using System.Collections.Generic;

namespace JPBusinessLayerM.Application
{
    /// <summary>
    /// The library settings, libraryConfig.xml.
    /// </summary>
    public class LibraryConfig
    {
        public List<LibraryPath> GoldenLibraryPathsV2 { get; set; } = new List<LibraryPath>();
        public List<V510Database> V510Paths { get; set; } = new List<V510Database>();
        public List<string> GoldenDatFilePaths { get; set; } = new List<string>();
        public OcvRenameSetting OcvRenameSetting { get; set; } = new OcvRenameSetting();
    }

    /// <summary>
    /// A golden library folder and the folder of its algorithm history.
    /// </summary>
    public class LibraryPath
    {
        public string LibraryFolder { get; set; } = "";
        public string LibraryHistoryFolder { get; set; } = "";

        public override string ToString()
        {
            return LibraryFolder;
        }
    }

    /// <summary>
    /// What Rename OCV puts before and after an OCV model name.
    /// </summary>
    public class OcvRenameSetting
    {
        public string OcvPrefix { get; set; } = "";
        public string OcvPostfix { get; set; } = "";
    }
}
