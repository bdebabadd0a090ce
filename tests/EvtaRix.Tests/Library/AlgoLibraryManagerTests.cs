/*
 * Checks AlgoLibraryManager against a golden library folder. CompareAlgorithm sorts a program
 * database's algorithms into new ones and into device, part number and OCV conflicts, and the
 * AlgoDatabaseManager it returns writes the selected ones back into the folder. Each write test
 * compares first, marks entries with IsSelected, calls the writers, then reloads the folder to see
 * what they stored. RenameOCV renames OCV models in place.
 */
using System.IO;
using System.Linq;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Library;
using JPGui.CustomUC.AlgoLibrary;
using Xunit;
using static EvtaRix.Tests.Algorithm.AlgoTestData;

namespace EvtaRix.Tests.Library
{
    public class AlgoLibraryManagerTests
    {
        /// <summary>
        /// A library folder of: same (as the program's), changed (other parameters than the
        /// program's), owner (of part number P9) and reader (with the OCV check ocvA).
        /// </summary>
        private static string _Library()
        {
            string folder = TestFolder.Create();
            Assert.True(Database(Algo("same", 900), Algo("changed", 900), Algo("owner", 700, "P9"),
                                 Algo("reader", 500).WithOcv("ocvA", 100, "library image")).WriteToJetAlgoLibrary(folder));
            return folder;
        }

        private static AlgoLibraryManager _Load(string folder)
        {
            AlgoLibraryManager library = new AlgoLibraryManager();
            library.LoadLibrary(folder);
            return library;
        }

        /// <summary>
        /// A program database of new ones (with and without part number, with a new OCV check)
        /// and clashing ones (device names same and changed, part number P9, OCV check ocvA).
        /// </summary>
        private static AlgoDatabaseManager _Program()
        {
            return Database(Algo("same", 900), Algo("changed", 800), Algo("other", 600, "P9"), Algo("new1", 400, "P1"),
                            Algo("new2", 300).WithOcv("ocvB", 200, "new image"), Algo("ocvuser", 300, "P3").WithOcv("ocvA", 100, "program image"));
        }

        [Fact]
        public void CompareAlgorithmSortsTheProgramsAlgorithms()
        {
            AlgoDatabaseManager result = _Load(_Library()).CompareAlgorithm(_Program());

            AlgoConflictManager conflicts = result.AlgoConflictManager;
            // ocvuser counts as new with a part number although its OCV check clashes. other is
            // left out of the new ones because the library's owner holds its part number P9.
            Assert.Equal(new[] { "new1", "ocvuser" }, Names(result.AlgoMapTable.AlgoWithPartnum.Keys));
            Assert.Equal(new[] { "new2" }, result.AlgoMapTable.AlgoWithoutPartnum.Keys);
            // ocvA clashes with the library, so only ocvB is a new OCV check.
            Assert.Equal(new[] { "ocvB" }, result.AlgoMapTable.OcvAlgos.Keys);
            // same is also a device conflict, although its parameters match the library's.
            Assert.Equal(new[] { "changed", "same" }, Names(conflicts.DeviceConflictAlgorithms.Keys));
            // Each conflict lists the program's algorithm first and the library's after it, and
            // the library's is marked with Golden Library as its path.
            Assert.Equal(new[] { "other", "owner" }, conflicts.PartNumConflictAlgorithms["P9"].AlgoProgramPairs.Select(p => p.Algo.DeviceName));
            Assert.Equal(new[] { "ocvuser", "reader" }, conflicts.OcvConflictAlgorithms["ocvA"].AlgoProgramPairs.Select(p => p.Algo.DeviceName));
            Assert.Equal("Golden Library", conflicts.OcvConflictAlgorithms["ocvA"].AlgoProgramPairs[1].FullDatFilePath);
            // Only changed differs from its library version, so one device conflict is counted as
            // different.
            Assert.Equal(1, conflicts.TotalDifferentConflictDevice);
            // The Builder splits device conflicts into identical and different ones.
            Assert.Equal(0, new AlgoConflictListViewModel(1, 2, 0, 0, conflicts.DeviceConflictAlgorithms["same"].AlgoProgramPairs).TotalDifferentAlgo);
            Assert.Equal(1, new AlgoConflictListViewModel(1, 2, 0, 0, conflicts.DeviceConflictAlgorithms["changed"].AlgoProgramPairs).TotalDifferentAlgo);
        }

        [Fact]
        public void CompareLeavesOutSeedAlgorithmsAndThoseTheProgramDoesNotUse()
        {
            AlgoLibraryManager seed = new AlgoLibraryManager();
            string seedDat = Path.Combine(TestFolder.Create(), "seed.dat");
            Database(Algo("new2", 1)).WriteDatabaseAndOCV(seedDat);
            seed.LoadGoldenDatabase(seedDat);
            var plx = PlxOf(new[] { "R1", "new2", "", "" }, new[] { "R2", "n0000", "P1", "" }, new[] { "R3", "same", "", "" });

            // Only algorithms that a component uses are kept, matched by device name or by part
            // number, and seed ones drop out. new2 is named by R1 but is in the seed. new1 is
            // reached through R2's part number P1, and same through R3's device name. changed,
            // other and ocvuser are used by no component.
            AlgoDatabaseManager result = _Load(_Library()).CompareAlgorithm(_Program(), seed, plx);

            Assert.Equal(new[] { "new1", "same" }, Names(result.Algorithms.Select(a => a.DeviceName)));
        }

        [Fact]
        public void NewAlgorithmWritersAddTheSelectedOnes()
        {
            string folder = _Library();
            AlgoDatabaseManager result = _Load(folder).CompareAlgorithm(_Program());
            // Clearing IsSelected keeps ocvuser out of the library.
            result.AlgoMapTable.AlgoWithPartnum["ocvuser"].IsSelected = false;

            Assert.True(result.WriteAlgoWithPartnumToJetAlgoLibrary(folder));
            Assert.True(result.WriteAlgoWithoutPartnumToJetAlgoLibrary(folder));

            AlgoLibraryManager library = _Load(folder);
            // After reloading, the library holds its four devices plus new1 and new2, and no
            // ocvuser.
            Assert.Equal(new[] { "changed", "new1", "new2", "owner", "reader", "same" }, Names(library.LibraryMapTable.AlgoWithPartnum.Keys.Concat(library.LibraryMapTable.AlgoWithoutPartnum.Keys)));
            Assert.True(library.LibraryMapTable.AlgoDeviceMap["new2"].OcvAlgorithms["ocvB"].IsIdentical(_Program().AlgoMapTable.OcvAlgos["ocvB"], false));
        }

        [Fact]
        public void DeviceConflictWritersReplaceKeepingHistoryOrAddAnAlternate()
        {
            string folder = _Library();
            string history = TestFolder.Create();
            AlgoLibraryManager library = _Load(folder);
            AlgoDatabaseManager program = _Program();
            AlgoDatabaseManager result = library.CompareAlgorithm(program);
            // Nothing is selected yet, so the writer returns false.
            Assert.False(result.WriteAlgoDeviceConflictToJetAlgoLibrary(folder, history, program.AlgoMapTable));
            result.AlgoConflictManager.DeviceConflictAlgorithms["changed"].IsSelected = true;

            // As an alternate, the program's changed is stored under the library's changed as
            // changed_alt1, with the program's width 800.
            Assert.True(result.WriteAlgoDeviceConflictAsAlternateToJetAlgoLibrary(folder, library.LibraryMapTable));
            Assert.Equal(800, _Load(folder).LibraryMapTable.AlgoDeviceMap["changed"].AlternateAlgorithms["changed_alt1"].Algo.SearchWidth);

            // Replacing then gives changed the program's version, with width 800 and no
            // alternates, so the alternate added above is gone. A single zip holding
            // jp_changed.alg is left in history/changed.
            Assert.True(result.WriteAlgoDeviceConflictToJetAlgoLibrary(folder, history, program.AlgoMapTable));
            var changed = _Load(folder).LibraryMapTable.AlgoDeviceMap["changed"];
            Assert.Equal(800, changed.SearchWidth);
            Assert.Empty(changed.AlternateAlgorithms);
            string zip = Directory.GetFiles(Path.Combine(history, "changed")).Single();
            Assert.StartsWith("changed_", Path.GetFileName(zip));
            string restored = TestFolder.Create();
            DotNetZip.Zip.UnZipFolder(zip, restored);
            Assert.True(File.Exists(Path.Combine(restored, "jp_changed.alg")));
        }

        [Fact]
        public void PartNumberAndOcvConflictWritersGiveTheProgramsVersion()
        {
            string folder = _Library();
            AlgoLibraryManager library = _Load(folder);
            AlgoDatabaseManager program = _Program();
            AlgoDatabaseManager result = library.CompareAlgorithm(program);
            result.AlgoConflictManager.PartNumConflictAlgorithms["P9"].IsSelected = true;
            result.AlgoConflictManager.OcvConflictAlgorithms["ocvA"].IsSelected = true;

            // The alternate writer stores the program's other under owner as owner_alt1 with width
            // 600, before P9 is moved to other.
            Assert.True(result.WritePartNumConflictAsAlternateToJetAlgoLibrary(folder, library.LibraryMapTable));
            // P9 then points to other, and owner loses it from its user part numbers.
            Assert.True(result.WritePartNumberConflictToJetAlgoLibrary(folder, program.AlgoMapTable));
            // The library's reader gets the program's version of ocvA.
            Assert.True(result.WriteOCVConflictToJetAlgoLibrary(folder, program.AlgoMapTable));

            AlgoMapTable map = _Load(folder).LibraryMapTable;
            Assert.Equal("other", map.AlgoPartNumMap["P9"].DeviceName);
            Assert.Empty(map.AlgoDeviceMap["owner"].UserPartNum);
            Assert.Equal(600, map.AlgoDeviceMap["owner"].AlternateAlgorithms["owner_alt1"].Algo.SearchWidth);
            Assert.True(map.AlgoDeviceMap["reader"].OcvAlgorithms["ocvA"].IsIdentical(program.AlgoMapTable.OcvAlgos["ocvA"], false));
        }

        [Fact]
        public void RenameOcvGivesEachModelItsDefaultNameOnce()
        {
            string folder = _Library();

            // Runs twice on the same folder: ocvA gets the suffix _default once, not twice, and
            // its image file still holds the library image's text.
            new AlgoLibraryManager().RenameOCV(folder, "", "_default");
            new AlgoLibraryManager().RenameOCV(folder, "", "_default");

            OcvAlgorithm ocv = _Load(folder).LibraryMapTable.AlgoDeviceMap["reader"].OcvAlgorithms["ocvA_default"];
            Assert.Equal("ocvA_default", ocv.OcvModelName);
            Assert.Equal("library image", File.ReadAllText(ocv.OcvImagePath));
        }
    }
}
