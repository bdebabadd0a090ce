using JPBusinessLayerM.Algorithm;
using JPGui.AlgorithmUC.AlgoVisualizer;
using System.Windows;
using System.Windows.Controls;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for AlgoViewer.xaml
    /// </summary>
    public partial class AlgoViewer : Window
    {
        /// <summary>
        /// The visualizer is created and given the model, but it is not attached to this window's
        /// content here.
        /// </summary>
        private AlgoVisualizer _algoVisualizer;
        public AlgoViewer(AlgoViewModel algoViewModel)
        {
            InitializeComponent();

            _algoVisualizer = new AlgoVisualizer();
            _algoVisualizer.setModel(algoViewModel);
        }
    }
}
