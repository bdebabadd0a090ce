/*
 * A dialog that turns one of four corners of the panel's bounding box into an origin offset. Each
 * button stores the negated corner coordinates in OffsetX and OffsetY and then closes, so the
 * caller reads them after the dialog returns. If the dialog is closed any other way, the offsets
 * keep whatever values they already had.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Plx;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for ResetBoardOrigin.xaml
    /// </summary>
    public partial class ResetBoardOrigin
    {
        public int OffsetX { get; set; }
        public int OffsetY { get; set; }
        private PlxPanelViewModel _plxPanel;
        public ResetBoardOrigin(PlxPanelViewModel plxPanel)
        {
            InitializeComponent();
            _plxPanel = plxPanel;
        }

        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage,
                 typeof(MainWindow).Assembly);

                this.TextBlock_Title.Header = rm.GetString("ResetBoardOrigin");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        private void OnButtonClick_ResetTLOrigin(object sender, RoutedEventArgs e)
        {
            // With no board list, nothing is set and the dialog stays open.
            if (_plxPanel.Boards == null)
            {
                return;
            }
            
            // Negating the corner means that shifting by these offsets moves the corner to 0,0.
            // For example, a Left of 2000 and a Top of -500 give an OffsetX of -2000 and an
            // OffsetY of 500.
            OffsetX = -_plxPanel.PanelBound.Left;
            OffsetY = -_plxPanel.PanelBound.Top;
            this.Close();
        }

        private void OnButtonClick_ResetBLOrigin(object sender, RoutedEventArgs e)
        {
            if (_plxPanel.Boards == null)
            {
                return;
            }
            
            OffsetX = -_plxPanel.PanelBound.Left;
            OffsetY = -_plxPanel.PanelBound.Bottom;
            this.Close();
        }

        private void OnButtonClick_ResetBROrigin(object sender, RoutedEventArgs e)
        {
            if (_plxPanel.Boards == null)
            {
                return;
            }
            
            OffsetX = -_plxPanel.PanelBound.Right;
            OffsetY = -_plxPanel.PanelBound.Bottom;
            this.Close();
        }

        private void OnButtonClick_ResetTROrigin(object sender, RoutedEventArgs e)
        {
            if (_plxPanel.Boards == null)
            {
                return;
            }
            
            OffsetX = -_plxPanel.PanelBound.Right;
            OffsetY = -_plxPanel.PanelBound.Top;
            this.Close();
        }
    }
}
