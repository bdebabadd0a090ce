using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvtaRix.DataLayer;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Plx;

namespace EvtaRix.Tests.Algorithm
{
    /// <summary>
    /// Algorithms, databases and programs for the algorithm and library tests.
    /// </summary>
    internal static class AlgoTestData
    {
        public static JPBusinessLayerM.Algorithm.Algorithm Algo(string deviceName, int searchWidth, params string[] partNums)
        {
            var algo = new JPBusinessLayerM.Algorithm.Algorithm { DeviceName = deviceName };
            algo.Legacy.Search[0] = searchWidth;
            algo.UserPartNum.AddRange(partNums);
            return algo;
        }

        /// <summary>
        /// Gives the algorithm an OCV check of its own algorithm, whose image is a file holding the text.
        /// </summary>
        public static JPBusinessLayerM.Algorithm.Algorithm WithOcv(this JPBusinessLayerM.Algorithm.Algorithm algo, string ocvName, int searchWidth, string imageText)
        {
            string image = Path.Combine(TestFolder.Create(), ocvName + ".bmp");
            File.WriteAllText(image, imageText);
            algo.OcvAlgorithms[ocvName] = new OcvAlgorithm(Algo(ocvName, searchWidth), image);
            return algo;
        }

        public static JPBusinessLayerM.Algorithm.Algorithm WithAlternate(this JPBusinessLayerM.Algorithm.Algorithm algo, string altName, int searchWidth)
        {
            algo.AlternateAlgorithms[altName] = new AltAlgorithm(Algo(altName, searchWidth),
                new AlternateAlgo { DeviceName = algo.DeviceName, AlternateDeviceName = altName });
            return algo;
        }

        /// <summary>
        /// A database of the algorithms with their OCV checks and alternates, added as Program
        /// Algorithm Assignment adds them.
        /// </summary>
        public static AlgoDatabaseManager Database(params JPBusinessLayerM.Algorithm.Algorithm[] algos)
        {
            AlgoDatabaseManager database = new AlgoDatabaseManager();
            foreach (var algo in algos)
            {
                database.AddAlgorithm(algo);
                foreach (AltAlgorithm alt in algo.AlternateAlgorithms.Values)
                {
                    database.AddAlgorithm(alt.Algo);
                }
                foreach (OcvAlgorithm ocv in algo.OcvAlgorithms.Values)
                {
                    database.AddAlgorithm(ocv.Algo);
                    database.AddOcvImgPath(ocv.OcvImagePath, ocv.OcvModelName);
                }
                if (algo.AlternateAlgorithms.Count > 0)
                {
                    database.AlgoMapTable.AlternateAlgoMap.Add(algo.DeviceName, algo.AlternateAlgorithms.Values.Select(a => a.AltFile).ToList());
                }
            }
            return database;
        }

        /// <summary>
        /// A one-board program of components (reference designator, device type, part number,
        /// shape), written to a file and loaded.
        /// </summary>
        public static PlxFileParser PlxOf(params string[][] components)
        {
            PlxFileParser plx = new PlxFileParser();
            PlxBoardViewModel board = new PlxBoardViewModel();
            foreach (string[] c in components)
            {
                board.Components.Add(new PlxComponentViewModel(new PlxComponent { Component = new Component
                {
                    ReferenceDesignator = c[0], DeviceType = c[1], PartNumber = c[2], Shape = c[3]
                } }) { BoardId = 1 });
            }
            plx.Panel.Boards.Add(board);
            string file = Path.Combine(TestFolder.Create(), "prog.plx");
            plx.SaveToFile(file);
            plx.LoadFromFile(file);
            return plx;
        }

        public static List<string> Names(IEnumerable<string> keys)
        {
            return keys.OrderBy(k => k).ToList();
        }
    }
}
