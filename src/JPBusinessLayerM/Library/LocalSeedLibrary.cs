using JPBusinessLayerM.Application;

namespace JPBusinessLayerM.Library
{
    /// <summary>
    /// The seed library: the algorithms of the configured golden .dat files
    /// (LibraryConfig.GoldenDatFilePaths), which every linked database gets and which are not
    /// taken into the golden library.
    /// </summary>
    public class LocalSeedLibrary
    {
        private static LocalSeedLibrary _instance;

        private LocalSeedLibrary()
        {
            LibraryManager = new AlgoLibraryManager();
            foreach (string datPath in ConfigReader.Instance.LibraryConfig.GoldenDatFilePaths)
            {
                LibraryManager.LoadGoldenDatabase(datPath);
            }
        }

        public static LocalSeedLibrary Instance
        {
            get { return _instance ?? (_instance = new LocalSeedLibrary()); }
        }

        public AlgoLibraryManager LibraryManager { get; private set; }
    }
}
