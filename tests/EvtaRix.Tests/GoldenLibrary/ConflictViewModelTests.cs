using System.Collections.Generic;
using JPBusinessLayerM.Algorithm;
using JPGui.CustomUC.AlgoLibrary;
using Xunit;
using static EvtaRix.Tests.Algorithm.AlgoTestData;

namespace EvtaRix.Tests.GoldenLibrary
{
    public class ConflictViewModelTests
    {
        /// <summary>
        /// The Builder's conflict list counts the pairs after the program's that inspect alike
        /// and those that don't.
        /// </summary>
        [Fact]
        public void ConflictListCountsIdenticalAndDifferentAgainstTheProgramsAlgorithm()
        {
            var pairs = new List<AlgorithmProgramPair>
            {
                new AlgorithmProgramPair(Algo("dev", 900), "prog"),
                new AlgorithmProgramPair(Algo("dev", 800), "Golden Library"),
                new AlgorithmProgramPair(Algo("dev", 900), "other"),
                new AlgorithmProgramPair(Algo("dev", 700), "third"),
            };

            var row = new AlgoConflictListViewModel(1, 1, 0, 0, pairs);

            Assert.Equal(1, row.TotalIdenticalAlgo);
            Assert.Equal(2, row.TotalDifferentAlgo);
        }

        /// <summary>
        /// The conflict visualizer's row for the program's algorithm names its OCV checks and
        /// alternates as the library's (unmarked), changed or new.
        /// </summary>
        [Fact]
        public void CompareRowMarksOcvAndAlternatesAgainstTheLibrary()
        {
            var program = Algo("dev", 900).WithOcv("same", 100, "img").WithOcv("changed", 200, "new img").WithOcv("added", 300, "x")
                .WithAlternate("altSame", 10).WithAlternate("altChanged", 20).WithAlternate("altAdded", 30);
            var library = Algo("dev", 900).WithOcv("same", 100, "img").WithOcv("changed", 200, "old img")
                .WithAlternate("altSame", 10).WithAlternate("altChanged", 25);
            var golden = new AlgorithmProgramPair(library, "Golden Library");

            var row = new AlgoCompareViewModel(new AlgorithmProgramPair(program, "prog"), 1, golden);

            Assert.Equal("same, changed(modified),added(new), ", row.OCVName);
            Assert.Equal("altSame, altChanged(modified), altAdded(new), ", row.AlternateName);
            Assert.Equal(900, row.SearchAreaWidth);
        }
    }
}
