/*
 * Checks how AlgorithmLinker matches the components of a PLX list to algorithms, and how
 * GenerateLinkedResult turns those matches into one database. Link takes the component list, a
 * golden library loaded from a folder and a program database, and optionally part numbers to leave
 * out of the library match. It leaves its outcome in the LinkedPartNum, LinkedPartNumFromDat,
 * LinkedShapeCode and UnlinkedPartNum maps. GenerateLinkedResult is called after Link and merges
 * those algorithms with the ones in a seed library.
 */
using System.IO;
using System.Linq;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Library;
using Xunit;
using static EvtaRix.Tests.Algorithm.AlgoTestData;

namespace EvtaRix.Tests.Algorithm
{
    public class AlgorithmLinkerTests
    {
        [Fact]
        public void LinkFindsAlgorithmsAndGenerateLinkedResultHoldsThem()
        {
            string folder = TestFolder.Create();
            Database(Algo("r0603", 900, "P1").WithOcv("ocv1", 100, "image"), Algo("0805", 800)).WriteToJetAlgoLibrary(folder);
            AlgoLibraryManager golden = new AlgoLibraryManager();
            golden.LoadLibrary(folder);
            AlgoLibraryManager seed = new AlgoLibraryManager();
            string seedDat = Path.Combine(folder, "seed.dat");
            Database(Algo("default", 1, "P8"), Algo("0805", 2)).WriteDatabaseAndOCV(seedDat);
            seed.LoadGoldenDatabase(seedDat);
            var plx = PlxOf(new[] { "R1", "", "P1", "0603" }, new[] { "R2", "", "P1", "0603" }, new[] { "C1", "", "P2", "0805" },
                          new[] { "C2", "", "P3", "0805" }, new[] { "U1", "", "P4", "qfp" }, new[] { "U2", "", "P5", "qfp" });

            AlgorithmLinker linker = new AlgorithmLinker();
            // P1 matches the library's r0603 by part number. P5 matches only the program
            // database's u100. P2 and P3 fall back to their shape code 0805, which names a library
            // device. P4's shape qfp matches nothing.
            linker.Link(plx, golden, Database(Algo("u100", 700, "P5")));

            Assert.Equal(2, linker.LinkedPartNum["P1"].Components.Count);
            Assert.Equal("u100", linker.LinkedPartNumFromDat["P5"].Algo.DeviceName);
            Assert.Equal(new[] { "C1", "C2" }, linker.LinkedShapeCode["0805"].Components.Select(c => c.ReferenceDesignator));
            Assert.Equal(new[] { "P4" }, linker.UnlinkedPartNum.Keys);
            Assert.Null(linker.UnlinkedPartNum["P4"].Algo);

            // The seed's 0805 (width 2) and the library's 0805 (width 800) share a name, and P3
            // maps to width 800, so it gets the library's version. The seed's default keeps no
            // user part number, so the seed's P8 is not in the part number map.
            AlgoDatabaseManager result = linker.GenerateLinkedResult(seed);
            AlgoMapTable map = result.AlgoMapTable;
            Assert.Equal(new[] { "0805", "default", "ocv1", "r0603", "u100" }, Names(map.AlgoDeviceMap.Keys));
            Assert.Equal(new[] { "P1", "P2", "P3", "P5" }, Names(map.AlgoPartNumMap.Keys));
            Assert.Equal(800, map.AlgoPartNumMap["P3"].SearchWidth);
            Assert.Empty(map.AlgoDeviceMap["default"].UserPartNum);
            Assert.Equal(new[] { "ocv1" }, map.OcvAlgos.Keys);
        }

        [Fact]
        public void IgnoredPartNumberKeepsTheProgramDatabasesAlgorithm()
        {
            string folder = TestFolder.Create();
            Database(Algo("r0603", 900, "P1"), Algo("c0805", 800, "P2")).WriteToJetAlgoLibrary(folder);
            AlgoLibraryManager golden = new AlgoLibraryManager();
            golden.LoadLibrary(folder);
            var plx = PlxOf(new[] { "R1", "", "P1", "0603" }, new[] { "C1", "", "P2", "0805" });

            AlgorithmLinker linker = new AlgorithmLinker();
            // P1 is in the ignore list, so it keeps the program database's r0603 with width 300
            // instead of the library's 900. P2 still takes the library's 800.
            linker.Link(plx, golden, Database(Algo("r0603", 300, "P1"), Algo("c0805", 200, "P2")), new[] { "P1" });

            AlgoMapTable map = linker.GenerateLinkedResult(new AlgoLibraryManager()).AlgoMapTable;
            Assert.Equal(300, map.AlgoPartNumMap["P1"].SearchWidth);
            Assert.Equal(800, map.AlgoPartNumMap["P2"].SearchWidth);
        }
    }
}
