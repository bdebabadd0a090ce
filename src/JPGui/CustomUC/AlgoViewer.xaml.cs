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
        /// The visualizer is created and given the model; its view becomes this window's content
        /// and its own window is never shown.
        /// </summary>
        private AlgoVisualizer _algoVisualizer;
        public AlgoViewer(AlgoViewModel algoViewModel)
        {
            InitializeComponent();

            _algoVisualizer = new AlgoVisualizer();
            _algoVisualizer.setModel(algoViewModel);

            object view = _algoVisualizer.Content;
            _algoVisualizer.Content = null;
            _algoVisualizer.Close();
            Content = view;
            DataContext = algoViewModel;
        }
    }
}
