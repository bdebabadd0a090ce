/*
 * Holds one history entry: the zip's name without extension, its full path, its last-write time
 * and the selection flag the window acts on.
 */
using System;

namespace JPGui.AlgorithmUC.AlgoVisualizer
{
    public class AlgorithmHistoryViewModel
    {
        public string Name { get; set; }

        public string FullFileName { get; set; }

        public DateTime RevisionDate { get; set; }

        public int ControlID { get; set; }

        public bool IsCheckedID { get; set; }

    }
}
