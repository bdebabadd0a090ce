using System.Windows.Controls;

namespace JPGui.AlgorithmUC
{
    /// <summary>
    /// Created by MainGui's hidden Algorithm button; nothing in the program says what it
    /// holds, so it is an empty screen.
    /// </summary>
    public partial class MainAlgo : UserControl
    {
        public MainAlgo()
        {
            InitializeComponent();
        }
    }
}
