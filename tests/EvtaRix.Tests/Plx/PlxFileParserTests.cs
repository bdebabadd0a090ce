/*
 * Saves a two-board placement program with PlxFileParser and loads it back. It checks the header
 * rows, fiducials, components and extended properties, along with the bounds derived on load, the
 * part-number map and a panel's corner-board lookup. NewProgram builds the program in memory from
 * view models. Each test writes to its own new temp folder.
 */
using System.IO;
using System.Linq;
using EvtaRix.DataLayer;
using JPBusinessLayerM.Plx;
using Xunit;

namespace EvtaRix.Tests.Plx
{
    public class PlxFileParserTests
    {
        /// <summary>
        /// Text fields and orientation are all derived from numberId, so a field swapped or dropped
        /// on load shows as a mismatch. For example, numberId 2 gives device n2, shape S2 and
        /// orientation 180.
        /// </summary>
        private static PlxComponentViewModel NewComponent(int numberId, int boardId, string refdes, string partNumber, int x, int y)
        {
            Component component = new Component
            {
                DeviceType = "n" + numberId, Machine = "mc-1", Shape = "S" + numberId, PartNumber = partNumber,
                ReferenceDesignator = refdes, ReferenceDesignator2 = refdes + "b", X = x, Y = y, Orientation = 90 * numberId
            };
            return new PlxComponentViewModel(new PlxComponent { Component = component }) { NumberId = numberId, BoardId = boardId };
        }

        private static PlxFiducialViewModel NewFiducial(int numberId, int boardId, int x, int y)
        {
            // As NewProgram uses it, board id 0 marks a panel-wide fiducial, while the boards are
            // numbered from 1.
            return new PlxFiducialViewModel(new PlxFiducial { BoardId = boardId, Fiducial = new Fiducial { X = x, Y = y } }) { NumberId = numberId };
        }

        /// <summary>
        /// Two boards of two components (part numbers P1, P2, P1, P2), one local fiducial each and
        /// two global fiducials.
        /// </summary>
        private static PlxFileParser NewProgram()
        {
            PlxFileParser parser = new PlxFileParser { Row1 = "header 1", Row2 = "header 2" };
            parser.Panel.Fiducials.Add(NewFiducial(1, 0, -5000, 40000));
            parser.Panel.Fiducials.Add(NewFiducial(2, 0, 95000, -3000));
            for (int b = 0; b < 2; b++)
            {
                PlxBoardViewModel board = new PlxBoardViewModel();
                // Board b is shifted 50000 to the right. Board 0 holds R1 at (10000, 20000) and C1
                // at (30000, 5000), and board 1 holds the same parts at x 60000 and 80000.
                // Component numberIds run from 1 to 4 across both boards.
                board.Components.Add(NewComponent(2 * b + 1, b + 1, "R1", "P1", 10000 + 50000 * b, 20000));
                board.Components.Add(NewComponent(2 * b + 2, b + 1, "C1", "P2", 30000 + 50000 * b, 5000));
                board.Fiducials.Add(NewFiducial(b + 1, b + 1, 2000 + 50000 * b, 1000));
                parser.Panel.Boards.Add(board);
            }
            return parser;
        }

        private static void AssertSameFiducials(PlxFiducialViewModel[] expected, PlxFiducialViewModel[] actual)
        {
            // Anonymous objects compare by value, so separately built view models match when their
            // number, board and position agree.
            Assert.Equal(expected.Select(f => new { f.NumberId, f.BoardId, f.X, f.Y }), actual.Select(f => new { f.NumberId, f.BoardId, f.X, f.Y }));
        }

        [Fact]
        public void SavedProgramLoadsBackTheSame()
        {
            PlxFileParser saved = NewProgram();
            string file = Path.Combine(TestFolder.Create(), "Board.plx");
            saved.SaveToFile(file);

            PlxFileParser loaded = new PlxFileParser();
            Assert.True(loaded.LoadFromFile(file));

            // RawPlxFile keeps the full path, while ProgramName is the file name without its
            // extension.
            Assert.Equal(file, loaded.RawPlxFile);
            Assert.Equal("Board", loaded.ProgramName);
            Assert.Equal("header 1", loaded.Row1);
            Assert.Equal("header 2", loaded.Row2);
            AssertSameFiducials(saved.Panel.Fiducials.ToArray(), loaded.Panel.Fiducials.ToArray());
            Assert.Equal(2, loaded.Panel.Boards.Count);
            for (int b = 0; b < 2; b++)
            {
                // Components are compared field by field and in order, again through
                // value-comparing anonymous projections.
                var expected = saved.Panel.Boards[b].Components.Select(c => new
                {
                    c.NumberId, c.BoardId, c.BoardIndex, c.ReferenceDesignator, c.ReferenceDesignator2, c.DeviceType,
                    c.PartNumber, c.Machine, c.Shape, c.X, c.Y, c.Orientation
                });
                var actual = loaded.Panel.Boards[b].Components.Select(c => new
                {
                    c.NumberId, c.BoardId, c.BoardIndex, c.ReferenceDesignator, c.ReferenceDesignator2, c.DeviceType,
                    c.PartNumber, c.Machine, c.Shape, c.X, c.Y, c.Orientation
                });
                Assert.Equal(expected, actual);
                AssertSameFiducials(saved.Panel.Boards[b].Fiducials.ToArray(), loaded.Panel.Boards[b].Fiducials.ToArray());
            }

            // Bounds on load: each component a 1000 µm square about its position, boards and panel
            // around them.
            PlxComponentViewModel first = loaded.Panel.Boards[0].Components[0];
            // Worked example: R1 at (10000, 20000) gives x 9500 to 10500, with a top of 20500
            // above a bottom of 19500.
            Assert.Equal(new[] { 9500, 20500, 10500, 19500 },
                new[] { first.ComponentBound.Left, first.ComponentBound.Top, first.ComponentBound.Right, first.ComponentBound.Bottom });
            // Board 1 spans R1's square at (60000, 20000) and C1's square at (80000, 5000). The
            // panel joins both boards, so its left is board 0's 9500. The global fiducials at x
            // -5000 and 95000 lie outside this bound, so they are not counted.
            Assert.Equal(new[] { 59500, 20500, 80500, 4500 }, new[] { loaded.Panel.Boards[1].BoardBound.Left,
                loaded.Panel.Boards[1].BoardBound.Top, loaded.Panel.Boards[1].BoardBound.Right, loaded.Panel.Boards[1].BoardBound.Bottom });
            Assert.Equal(new[] { 9500, 20500, 80500, 4500 }, new[] { loaded.Panel.PanelBound.Left, loaded.Panel.PanelBound.Top,
                loaded.Panel.PanelBound.Right, loaded.Panel.PanelBound.Bottom });
        }

        [Fact]
        public void ExtendedPropertiesComeBackFromTheEPlxFile()
        {
            PlxFileParser saved = NewProgram();
            // Only the first component of board 1 gets extended properties, and they are written
            // to a separate .eplx file beside the .plx.
            saved.Panel.Boards[1].Components[0].ExtendProperties.ExtendPropertiesList.Add(new ExtendProperty { Header = "Value", Value = "10k" });
            saved.Panel.Boards[1].Components[0].ExtendProperties.ExtendPropertiesList.Add(new ExtendProperty { Header = "Tolerance", Value = "1%" });
            string folder = TestFolder.Create();
            saved.SaveToFile(Path.Combine(folder, "Board.plx"));
            saved.SaveToEPlxFile(Path.Combine(folder, "Board.eplx"));

            PlxFileParser loaded = new PlxFileParser();
            // Only the .plx path is passed in, yet the properties written by SaveToEPlxFile are
            // expected to come back with it.
            Assert.True(loaded.LoadFromFile(Path.Combine(folder, "Board.plx")));

            Assert.Equal(new[] { "Value=10k", "Tolerance=1%" },
                loaded.Panel.Boards[1].Components[0].ExtendProperties.ExtendPropertiesList.Select(p => p.Header + "=" + p.Value));
            // Same reference designator on the other board: its own (empty) properties.
            Assert.Empty(loaded.Panel.Boards[0].Components[0].ExtendProperties.ExtendPropertiesList);
        }

        [Fact]
        public void LoadedProgramMapsComponentsByPartNumber()
        {
            string file = Path.Combine(TestFolder.Create(), "Board.plx");
            NewProgram().SaveToFile(file);
            PlxFileParser loaded = new PlxFileParser();
            loaded.LoadFromFile(file);

            // Four components span both boards. The map groups them by part number, with P1
            // holding R1 of board 1 (numberId 1) and R1 of board 2 (numberId 3), in that order.
            Assert.Equal(4, loaded.TotalComponents);
            Assert.Equal(new[] { "P1", "P2" }, loaded.PartNumComponentMap.Keys.OrderBy(k => k));
            Assert.Equal(new[] { 1, 3 }, loaded.PartNumComponentMap["P1"].Select(c => c.NumberId));
        }

        [Fact]
        public void MissingOrMalformedFileDoesNotLoad()
        {
            string folder = TestFolder.Create();
            // A single loose line, not in the layout SaveToFile writes, must be rejected.
            File.WriteAllText(Path.Combine(folder, "Bad.plx"), "R1 10000 20000 90 P1");
            PlxFileParser parser = new PlxFileParser();

            Assert.False(parser.LoadFromFile(Path.Combine(folder, "Missing.plx")));
            Assert.False(parser.LoadFromFile(Path.Combine(folder, "Bad.plx")));
            // A failed load does not record the path it tried.
            Assert.Equal("", parser.RawPlxFile);
        }

        [Fact]
        public void CornerBoardsFollowTheBoardPositions()
        {
            // 2 rows x 3 columns, Y up: row 0 at the top.
            PlxPanelViewModel panel = new PlxPanelViewModel();
            // The board at row r and column c has R1 at (1000 + 60000c, 40000 - 50000r) and C1 at
            // (41000 + 60000c, 10000 - 50000r). Boards are added row by row, left to right, with Y
            // falling as the row number grows.
            for (int row = 0; row < 2; row++)
            {
                for (int column = 0; column < 3; column++)
                {
                    PlxBoardViewModel board = new PlxBoardViewModel();
                    board.Components.Add(NewComponent(1, 0, "R1", "P1", 1000 + 60000 * column, 40000 - 50000 * row));
                    board.Components.Add(NewComponent(2, 0, "C1", "P2", 41000 + 60000 * column, 10000 - 50000 * row));
                    panel.Boards.Add(board);
                }
            }

            // The list index is 3r + c, so Boards[0] is the top-left board, Boards[2] is row 0
            // column 2, and Boards[5] is row 1 column 2.
            Assert.Same(panel.Boards[0], panel.TopLeftBoard);
            Assert.Same(panel.Boards[2], panel.TopRightBoard);
            Assert.Same(panel.Boards[5], panel.BottomRightBoard);
        }
    }
}
