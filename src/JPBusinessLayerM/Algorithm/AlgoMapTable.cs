using System.Collections.Generic;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// The look-ups of an algorithm database. AlgoWithPartnum, AlgoWithoutPartnum and OcvAlgos
    /// hold its algorithms (its new ones, in a comparison result) by device name.
    /// </summary>
    public class AlgoMapTable
    {
        public Dictionary<string, Algorithm> AlgoWithPartnum { get; } = new Dictionary<string, Algorithm>();

        public Dictionary<string, Algorithm> AlgoWithoutPartnum { get; } = new Dictionary<string, Algorithm>();

        /// <summary>
        /// Every algorithm by device name (the first one of a name).
        /// </summary>
        public Dictionary<string, Algorithm> AlgoDeviceMap { get; } = new Dictionary<string, Algorithm>();

        /// <summary>
        /// The algorithm of each part number (the first one using it).
        /// </summary>
        public Dictionary<string, Algorithm> AlgoPartNumMap { get; } = new Dictionary<string, Algorithm>();

        public Dictionary<string, OcvAlgorithm> OcvAlgos { get; } = new Dictionary<string, OcvAlgorithm>();

        /// <summary>
        /// The alternate list entries by the device name of the algorithm they belong to.
        /// </summary>
        public Dictionary<string, List<AlternateAlgo>> AlternateAlgoMap { get; } = new Dictionary<string, List<AlternateAlgo>>();

        public List<AlternateAlgo> AlternateAlgoList { get; } = new List<AlternateAlgo>();
    }
}
