using System.Collections.Generic;
using System.Linq;
using JPBusinessLayerM.Library;
using JPBusinessLayerM.Plx;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// Links the part numbers of a program to algorithms: those of the golden library by part
    /// number, else those of the program's own database by part number, else those of the golden
    /// library named after the parts' shape code; the rest stay unlinked (untrained). Then builds
    /// the program's new database from the links.
    /// </summary>
    public class AlgorithmLinker
    {
        #region Constructor

        public AlgorithmLinker()
        {
            LinkedPartNum = new Dictionary<string, ComponentsAlgoPair>();
            LinkedPartNumFromDat = new Dictionary<string, ComponentsAlgoPair>();
            LinkedShapeCode = new Dictionary<string, ComponentsAlgoPair>();
            UnlinkedPartNum = new Dictionary<string, ComponentsAlgoPair>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Golden library algorithms by part number.
        /// </summary>
        public Dictionary<string, ComponentsAlgoPair> LinkedPartNum { get; private set; }

        /// <summary>
        /// The program database's algorithms by part number.
        /// </summary>
        public Dictionary<string, ComponentsAlgoPair> LinkedPartNumFromDat { get; private set; }

        /// <summary>
        /// Golden library algorithms by shape code.
        /// </summary>
        public Dictionary<string, ComponentsAlgoPair> LinkedShapeCode { get; private set; }

        /// <summary>
        /// Components without an algorithm, by part number.
        /// </summary>
        public Dictionary<string, ComponentsAlgoPair> UnlinkedPartNum { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Part numbers in <paramref name="ignoredPartNumbers"/> (a program's ignored sync part
        /// numbers) are not looked up in the golden library: they keep the program database's.
        /// </summary>
        public void Link(PlxFileParser plxFile, AlgoLibraryManager goldenLibrary, AlgoDatabaseManager programDatabase, ICollection<string> ignoredPartNumbers = null)
        {
            AlgoMapTable library = goldenLibrary.LibraryMapTable;
            foreach (KeyValuePair<string, List<PlxComponentViewModel>> pair in plxFile.PartNumComponentMap)
            {
                Algorithm algo;
                string shape = pair.Value[0].Shape ?? "";
                bool ignored = ignoredPartNumbers != null && ignoredPartNumbers.Contains(pair.Key);
                if (!ignored && library.AlgoPartNumMap.TryGetValue(pair.Key, out algo))
                {
                    _Add(LinkedPartNum, pair.Key, algo, pair.Value);
                }
                else if (programDatabase.AlgoMapTable.AlgoPartNumMap.TryGetValue(pair.Key, out algo))
                {
                    _Add(LinkedPartNumFromDat, pair.Key, algo, pair.Value);
                }
                else if (!ignored && library.AlgoDeviceMap.TryGetValue(shape, out algo))
                {
                    _Add(LinkedShapeCode, shape, algo, pair.Value);
                }
                else
                {
                    _Add(UnlinkedPartNum, pair.Key, null, pair.Value);
                }
            }
        }

        /// <summary>
        /// A new database of copies of the linked algorithms, each used by its linked part
        /// numbers too, with their OCV checks and alternates, and of the seed library's
        /// algorithms of other names without part numbers.
        /// </summary>
        public AlgoDatabaseManager GenerateLinkedResult(AlgoLibraryManager seedLibrary)
        {
            Dictionary<string, Algorithm> linked = new Dictionary<string, Algorithm>();
            foreach (KeyValuePair<string, ComponentsAlgoPair> pair in LinkedPartNum.Concat(LinkedPartNumFromDat).Concat(LinkedShapeCode))
            {
                Algorithm algo;
                if (!linked.TryGetValue(pair.Value.Algo.DeviceName, out algo))
                {
                    algo = pair.Value.Algo.Clone();
                    linked.Add(algo.DeviceName, algo);
                }
                algo.UserPartNum.AddRange(pair.Value.Components.Select(c => c.PartNumber).Distinct().Except(algo.UserPartNum).ToList());
            }

            AlgoDatabaseManager result = new AlgoDatabaseManager();
            foreach (Algorithm algo in linked.Values)
            {
                result.AddWithSubs(algo, string.Empty);
            }
            foreach (Algorithm seed in seedLibrary.AlgoDatabaseManager.MainAlgorithms.ToList())
            {
                if (!result.AlgoMapTable.AlgoDeviceMap.ContainsKey(seed.DeviceName))
                {
                    Algorithm algo = seed.Clone();
                    algo.UserPartNum.Clear();
                    result.AddWithSubs(algo, string.Empty);
                }
            }
            return result;
        }

        #endregion

        #region Private Methods

        private static void _Add(Dictionary<string, ComponentsAlgoPair> links, string key, Algorithm algo, List<PlxComponentViewModel> components)
        {
            if (!links.ContainsKey(key))
            {
                links.Add(key, new ComponentsAlgoPair(algo));
            }
            links[key].Components.AddRange(components);
        }

        #endregion
    }
}
