/*
 * Pairs a name with a WPF bitmap image as plain settable data.
 */
using System.Windows.Media.Imaging;

namespace JPGui.AlgorithmUC.AlgoVisualizer
{
    public class OcvAlgoVisualizerViewModel
    {
        public string OcvName { get; set; }
        public BitmapImage OcvImage { get; set; }
    }
}
