using System.IO;
using System.Linq;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Plx;

namespace JPBusinessLayerM.Library
{
    /// <summary>
    /// A golden library: the algorithms of a library folder (one folder jp_name per algorithm,
    /// holding jp_name.alg and its images) or of golden .dat files, and the comparison of a
    /// program's database with them.
    /// </summary>
    public class AlgoLibraryManager
    {
        /// <summary>
        /// The program name of every library algorithm.
        /// </summary>
        internal const string GoldenLibraryName = "Golden Library";

        public AlgoLibraryManager()
        {
            AlgoDatabaseManager = new AlgoDatabaseManager();
        }

        public AlgoDatabaseManager AlgoDatabaseManager { get; private set; }

        public AlgoMapTable LibraryMapTable
        {
            get { return AlgoDatabaseManager.AlgoMapTable; }
        }

        /// <summary>
        /// Adds the algorithms of the library folder (none when it is missing).
        /// </summary>
        public void LoadLibrary(string libraryFolder)
        {
            if (Directory.Exists(libraryFolder))
            {
                foreach (string folder in Directory.GetDirectories(libraryFolder, "jp_*").OrderBy(f => f))
                {
                    AlgoDatabaseManager.Load(Path.Combine(folder, Path.GetFileName(folder) + ".alg"), GoldenLibraryName);
                }
            }
        }

        /// <summary>
        /// Adds the algorithms of a golden .dat file.
        /// </summary>
        public void LoadGoldenDatabase(string datPath)
        {
            AlgoDatabaseManager.Load(datPath, GoldenLibraryName);
        }

        public AlgoDatabaseManager CompareAlgorithm(AlgoDatabaseManager algoDbManager)
        {
            return CompareAlgorithm(algoDbManager, null, null);
        }

        /// <summary>
        /// Sorts the program's algorithms against this library (see AlgoDatabaseManager's
        /// comparison result), leaving out the seed library's device names and, when a program
        /// is given, the algorithms none of its components uses.
        /// </summary>
        public AlgoDatabaseManager CompareAlgorithm(AlgoDatabaseManager algoDbManager, AlgoLibraryManager seedLibrary, PlxFileParser plxFile)
        {
            AlgoDatabaseManager result = new AlgoDatabaseManager();
            var used = plxFile == null ? null
                : plxFile.Panel.Boards.SelectMany(b => b.Components).Select(algoDbManager.Find).Where(a => a != null).ToList();
            foreach (var algo in algoDbManager.MainAlgorithms.ToList())
            {
                if ((used == null || used.Contains(algo))
                    && (seedLibrary == null || !seedLibrary.LibraryMapTable.AlgoDeviceMap.ContainsKey(algo.DeviceName)))
                {
                    result.AddCompared(algo, algoDbManager.GetProgramName(algo), AlgoDatabaseManager);
                }
            }
            return result;
        }

        /// <summary>
        /// Gives every OCV model of the library folder's algorithms the name prefix + name +
        /// postfix, unless it already has it.
        /// </summary>
        public void RenameOCV(string libraryFolder, string prefix, string postfix)
        {
            if (Directory.Exists(libraryFolder))
            {
                foreach (string folder in Directory.GetDirectories(libraryFolder, "jp_*"))
                {
                    AlgoDatabaseManager manager = new AlgoDatabaseManager { OcvPrefix = prefix, OcvPostfix = postfix };
                    manager.RenameOCV_Dat(Path.Combine(folder, Path.GetFileName(folder) + ".alg"));
                }
            }
        }
    }
}
