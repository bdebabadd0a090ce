using JPBusinessLayerM.Application;

namespace JPBusinessLayerM.Library
{
    /// <summary>
    /// The golden library the screens share: the selected library folder and its loaded
    /// algorithms. It starts on the first configured library, not yet loaded.
    /// </summary>
    public class LocalGoldenLibrary
    {
        private static LocalGoldenLibrary _instance;

        private LocalGoldenLibrary()
        {
            LibraryManager = new AlgoLibraryManager();
            SelectedLibraryFolder = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2.Count > 0
                ? ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2[0] : new LibraryPath();
        }

        public static LocalGoldenLibrary Instance
        {
            get { return _instance ?? (_instance = new LocalGoldenLibrary()); }
        }

        /// <summary>
        /// The loaded library; every reload gives a new one.
        /// </summary>
        public AlgoLibraryManager LibraryManager { get; private set; }

        public LibraryPath SelectedLibraryFolder { get; private set; }

        /// <summary>
        /// Loads the selected library folder again.
        /// </summary>
        public void Reload()
        {
            Reload(SelectedLibraryFolder);
        }

        /// <summary>
        /// Selects the library and loads its folder.
        /// </summary>
        public void Reload(LibraryPath libraryPath)
        {
            AlgoLibraryManager manager = new AlgoLibraryManager();
            manager.LoadLibrary(libraryPath.LibraryFolder);
            SelectedLibraryFolder = libraryPath;
            LibraryManager = manager;
        }
    }
}
