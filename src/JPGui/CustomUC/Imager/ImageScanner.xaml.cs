using System.Windows.Controls;

namespace JPGui.CustomUC.Imager
{
    /// <summary>
    /// Created by MainGui's hidden Image Scanner button; nothing in the program says what it
    /// holds, so it is an empty screen.
    /// </summary>
    public partial class ImageScanner : UserControl
    {
        public ImageScanner()
        {
            InitializeComponent();
        }
    }
}
