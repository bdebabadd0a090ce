/*
 * Pairs a golden-library and a local-library component bitmap as settable properties with no
 * logic.
 */
using System.Windows.Media.Imaging;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class AlgoConflictComponentImageViewModel
    {
        public BitmapImage GoldenLibraryComponentImage { get; set; }
        public BitmapImage LocalLibraryComponentImage { get; set; }
    }
}
