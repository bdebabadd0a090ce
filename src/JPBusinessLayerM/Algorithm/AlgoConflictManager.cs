using System.Collections.Generic;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// The clashes found while algorithms were loaded into a database or compared with a library.
    /// </summary>
    public class AlgoConflictManager
    {
        #region Public Properties

        /// <summary>
        /// Algorithms sharing a device name, by that name.
        /// </summary>
        public Dictionary<string, ConflictAlgorithm> DeviceConflictAlgorithms { get; } = new Dictionary<string, ConflictAlgorithm>();

        /// <summary>
        /// Algorithms of other device names using a part number, by that part number.
        /// </summary>
        public Dictionary<string, ConflictAlgorithm> PartNumConflictAlgorithms { get; } = new Dictionary<string, ConflictAlgorithm>();

        /// <summary>
        /// Algorithms whose OCV checks share a name, by that name.
        /// </summary>
        public Dictionary<string, ConflictAlgorithm> OcvConflictAlgorithms { get; } = new Dictionary<string, ConflictAlgorithm>();

        /// <summary>
        /// Number of algorithms found clashing on a device name with an earlier one.
        /// </summary>
        public int TotalDeviceConflict { get; private set; }

        /// <summary>
        /// Number of part number clashes found.
        /// </summary>
        public int TotalPartNumConflict { get; private set; }

        /// <summary>
        /// Number of those device clashes whose parameters differ.
        /// </summary>
        public int TotalDifferentConflictDevice { get; private set; }

        #endregion

        #region Internal Methods

        internal void AddDeviceConflict(AlgorithmProgramPair first, AlgorithmProgramPair other)
        {
            _Add(DeviceConflictAlgorithms, first.Algo.DeviceName, first, other);
            TotalDeviceConflict++;
            if (!first.Algo.IsIdentical(other.Algo))
            {
                TotalDifferentConflictDevice++;
            }
        }

        internal void AddPartNumConflict(string partNum, AlgorithmProgramPair first, AlgorithmProgramPair other)
        {
            _Add(PartNumConflictAlgorithms, partNum, first, other);
            TotalPartNumConflict++;
        }

        internal void AddOcvConflict(string ocvName, AlgorithmProgramPair first, AlgorithmProgramPair other)
        {
            _Add(OcvConflictAlgorithms, ocvName, first, other);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Starts the conflict of the key with both pairs, or adds the other pair to it.
        /// </summary>
        private static void _Add(Dictionary<string, ConflictAlgorithm> conflicts, string key,
                                 AlgorithmProgramPair first, AlgorithmProgramPair other)
        {
            ConflictAlgorithm conflict;
            if (!conflicts.TryGetValue(key, out conflict))
            {
                conflict = new ConflictAlgorithm();
                conflict.AlgoProgramPairs.Add(first);
                conflicts.Add(key, conflict);
            }
            conflict.AlgoProgramPairs.Add(other);
        }

        #endregion
    }
}
