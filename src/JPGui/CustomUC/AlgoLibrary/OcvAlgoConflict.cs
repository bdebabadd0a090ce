/*
 * Plain data holders for OCV conflict display: a named OCV image, and a struct pairing the
 * golden-library and local-library OCV names and images for comparison.
 */
using System.Windows.Media.Imaging;
using JPBusinessLayerM.Algorithm;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class OcvAlgoConflict
    {        
        public string OcvName { get; set; }
        public BitmapImage OcvImage { get; set; }           
    }

    public struct ocvAlgoConflictVisualizerViewModel
    {
        public string GoldenLibraryOcvName { get; set; }
        public string LocalLibraryOcvName { get; set; }

        public BitmapImage GoldenLibraryOcvImage { get; set;}
        public BitmapImage LocalLibraryOcvImage { get; set; }        
    }
}
