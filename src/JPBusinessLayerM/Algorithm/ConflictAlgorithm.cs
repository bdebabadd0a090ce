using System.Collections.Generic;
using System.IO;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// Algorithms that clash on a device name, part number or OCV name. The first pair is the
    /// one found first (a compared program's algorithm); library ones have the program name
    /// "Golden Library".
    /// </summary>
    public class ConflictAlgorithm
    {
        public ConflictAlgorithm()
        {
            AlgoProgramPairs = new List<AlgorithmProgramPair>();
        }

        public List<AlgorithmProgramPair> AlgoProgramPairs { get; private set; }

        /// <summary>
        /// Whether a library writer resolves this conflict.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// An algorithm and the database it came from.
    /// </summary>
    public class AlgorithmProgramPair
    {
        public AlgorithmProgramPair(Algorithm algo, string programName)
        {
            Algo = algo;
            FullDatFilePath = programName ?? "";
        }

        public Algorithm Algo { get; private set; }

        /// <summary>
        /// The database file path, or "Golden Library".
        /// </summary>
        public string FullDatFilePath { get; private set; }

        public string ShortDatFilePath
        {
            get { return Path.GetFileName(FullDatFilePath); }
        }
    }
}
