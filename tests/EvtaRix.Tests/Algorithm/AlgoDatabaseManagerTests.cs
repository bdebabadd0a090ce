/*
 * The tests check the algorithm database round trip. They write databases with
 * WriteDatabaseAndOCV, load them into a fresh AlgoDatabaseManager with LoadDatabaseWithAlternate,
 * and check its maps, OCV image paths, header check, conflict records and mapping of components to
 * algorithms. The algorithms, databases and programs come from the AlgoTestData helpers, each in a
 * new folder from TestFolder.Create.
 */
using System.IO;
using System.Linq;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Plx;
using Xunit;
using static EvtaRix.Tests.Algorithm.AlgoTestData;

namespace EvtaRix.Tests.Algorithm
{
    public class AlgoDatabaseManagerTests
    {
        [Fact]
        public void WrittenDatabaseLoadsTheSameAlgorithms()
        {
            // Besides its own fields, the resistor carries part numbers P1 and P2, OCV check ocv1
            // (image text "image") and alternate r0603_alt1 (width 950). The Orient0 value and
            // Polarity pair are set so that IsIdentical at the reload also compares them.
            var resistor = Algo("r0603", 900, "P1", "P2").WithOcv("ocv1", 300, "image").WithAlternate("r0603_alt1", 950);
            resistor.Legacy.Orient0[2] = 7;
            resistor.AlgoXmlPairList.Add(new AlgoXmlPair { Name = "Polarity", Xml = "<Mode>2</Mode>" });
            string dat = Path.Combine(TestFolder.Create(), "prog.dat");

            // Database adds r0603, its alternate, its OCV algorithm and c0402, so four device
            // names come back. Names sorts them, so the order in which they load does not matter.
            Assert.True(Database(resistor, Algo("c0402", 500)).WriteDatabaseAndOCV(dat));
            AlgoDatabaseManager loaded = new AlgoDatabaseManager();
            loaded.LoadDatabaseWithAlternate(dat);

            Assert.True(loaded.IsValidDatabaseHeader());
            Assert.Equal(new[] { "c0402", "ocv1", "r0603", "r0603_alt1" }, Names(loaded.Algorithms.Select(a => a.DeviceName)));
            var r = loaded.AlgoMapTable.AlgoWithPartnum["r0603"];
            Assert.True(r.IsIdentical(resistor));
            Assert.False(r.IsIdentical(loaded.AlgoMapTable.AlgoDeviceMap["c0402"]));
            // The part numbers are expected to be joined with ", ".
            Assert.Equal("P1, P2", r.UserPartNumConcat);
            Assert.Same(r, loaded.AlgoMapTable.AlgoPartNumMap["P2"]);
            // c0402 was given no part numbers, so it alone is expected among the algorithms
            // without one.
            Assert.Equal(new[] { "c0402" }, loaded.AlgoMapTable.AlgoWithoutPartnum.Keys);
            // The expected image is a copy in a folder named after the program file, without
            // extension, beside it. It is not the original path that WithOcv created.
            Assert.Equal(Path.Combine(Path.GetDirectoryName(dat), "prog", "ocv1.bmp"), r.OcvAlgorithms["ocv1"].OcvImagePath);
            Assert.True(r.OcvAlgorithms["ocv1"].IsIdentical(resistor.OcvAlgorithms["ocv1"], false));
            Assert.Same(r.OcvAlgorithms["ocv1"], loaded.AlgoMapTable.OcvAlgos["ocv1"]);
            // The alternate's width was set through Legacy.Search[0] in Algo and is expected back
            // as SearchWidth.
            Assert.Equal(950, r.AlternateAlgorithms["r0603_alt1"].Algo.SearchWidth);
            Assert.Equal("r0603_alt1", loaded.AlgoMapTable.AlternateAlgoMap["r0603"].Single().AlternateDeviceName);
            Assert.Equal(dat, loaded.GetProgramName(r));
        }

        [Fact]
        public void ProgramsInOneFolderKeepTheirOwnOcvImages()
        {
            string folder = TestFolder.Create();
            Database(Algo("r0603", 900, "P1").WithOcv("ocv1", 300, "X")).WriteDatabaseAndOCV(Path.Combine(folder, "progX.dat"));
            // Both programs share a folder and the OCV name ocv1 but have different images (X, Y).
            // Each load must still find its own image, which the per-program folder checked above
            // allows.
            Database(Algo("r0603", 900, "P1").WithOcv("ocv1", 300, "Y")).WriteDatabaseAndOCV(Path.Combine(folder, "progY.dat"));

            foreach (string program in new[] { "X", "Y" })
            {
                AlgoDatabaseManager loaded = new AlgoDatabaseManager();
                loaded.LoadDatabaseWithAlternate(Path.Combine(folder, "prog" + program + ".dat"));
                Assert.Equal(program, File.ReadAllText(loaded.AlgoMapTable.OcvAlgos["ocv1"].OcvImagePath));
            }
        }

        [Fact]
        public void BadHeaderIsRefused()
        {
            string folder = TestFolder.Create();
            string dat = Path.Combine(folder, "prog.dat");
            Database(Algo("r0603", 900)).WriteDatabaseAndOCV(dat);
            // The three cases are a database with only its header text changed, a plain text file
            // and a file that does not exist. Each is expected to give an invalid header and no
            // algorithms rather than an exception.
            File.WriteAllText(dat, File.ReadAllText(dat).Replace("EvtaRix Algorithm Database", "Other"));
            File.WriteAllText(Path.Combine(folder, "text.dat"), "not a database");

            foreach (string file in new[] { dat, Path.Combine(folder, "text.dat"), Path.Combine(folder, "none.dat") })
            {
                AlgoDatabaseManager manager = new AlgoDatabaseManager();
                manager.LoadDatabaseWithAlternate(file);
                Assert.False(manager.IsValidDatabaseHeader());
                Assert.Empty(manager.Algorithms);
            }
        }

        [Fact]
        public void LoadingSeveralDatabasesRecordsTheirClashes()
        {
            string folder = TestFolder.Create();
            Database(Algo("r0603", 900, "P1"), Algo("c0402", 500, "P2")).WriteDatabaseAndOCV(Path.Combine(folder, "a.dat"));
            // In b.dat, r0603 matches a.dat (900), c0402 differs (600 against 500), and c0805
            // reuses part number P1.
            Database(Algo("r0603", 900), Algo("c0402", 600), Algo("c0805", 500, "P1")).WriteDatabaseAndOCV(Path.Combine(folder, "b.dat"));

            AlgoDatabaseManager merged = new AlgoDatabaseManager();
            merged.LoadDatabaseWithAlternate(Path.Combine(folder, "a.dat"));
            merged.LoadDatabaseWithAlternate(Path.Combine(folder, "b.dat"));

            AlgoConflictManager conflicts = merged.AlgoConflictManager;
            // The count is 2 from a.dat plus 3 from b.dat, so the second load keeps the
            // duplicates.
            Assert.Equal(5, merged.Algorithms.Count);
            Assert.Equal(new[] { "c0402", "r0603" }, Names(conflicts.DeviceConflictAlgorithms.Keys));
            // Both repeated device names count as conflicts (2), but only c0402 differs in content
            // (1).
            Assert.Equal(2, conflicts.TotalDeviceConflict);
            Assert.Equal(1, conflicts.TotalDifferentConflictDevice);
            // P1 is claimed by r0603 from a.dat, then c0805 from b.dat, in load order.
            Assert.Equal(new[] { "r0603", "c0805" }, conflicts.PartNumConflictAlgorithms["P1"].AlgoProgramPairs.Select(p => p.Algo.DeviceName));
            // Index 1 is the pair from the second load, and only the file name is kept.
            Assert.Equal("b.dat", conflicts.DeviceConflictAlgorithms["c0402"].AlgoProgramPairs[1].ShortDatFilePath);
        }

        [Fact]
        public void MapAlgorithmGivesEachComponentItsAlgorithm()
        {
            var resistor = Algo("r0603", 900);
            var capacitor = Algo("c0402", 500, "P2");
            // R2 has device r0603 but part P2 of the capacitor, and C1 has an unknown device but
            // part P2. The expected result, resistor for R2 and capacitor for C1, means the device
            // type decides first and the part number is used only when it finds nothing. U1
            // matches neither and gets null.
            PlxFileParser plx = PlxOf(new[] { "R1", "r0603", "P1", "" }, new[] { "C1", "n0000", "P2", "" },
                                    new[] { "U1", "n0000", "", "" }, new[] { "R2", "r0603", "P2", "" });

            Database(resistor, capacitor).MapAlgorithm(ref plx);

            Assert.Equal(new[] { resistor, capacitor, null, resistor }, plx.Panel.Boards[0].Components.Select(c => c.Algo));
        }
    }
}
