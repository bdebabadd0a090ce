/*
 * Code-behind for a window that sets up duplicating a board along X and Y, with direction,
 * quantity and pitch fields for each axis. When loaded, it replaces the text of its labels,
 * headers and buttons with strings for the selected language.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
using JPBusinessLayer;
using JPCore;


namespace JPGui.CustomUC
{
    /// <summary>
    /// DuplicateBoard.xaml 的交互逻辑
    /// </summary>
    public partial class DuplicateBoard : Window
    {

        /// <summary>
        /// 初始化基本信息
        /// </summary>
        public DuplicateBoard()
        {
            InitializeComponent();
        }
        
        //show language
        private void Set_Language()
        {
            // When no language resource name is set, the controls keep the text given in XAML.
            if (LanguageSetting.StrLanguage != null)
            {
                // The resource base name comes from LanguageSetting and is looked up in the
                // assembly that holds MainWindow; a key missing from that resource yields null
                // text.
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
               
                this.DuplicateMultiBoa.Header = rm.GetString("DuplicateBoa_Header");
                this.DupliXDirec.Header = rm.GetString("MultiBoa_RowCol_DuplicateXDir");
                this.Direction.Text = rm.GetString("MultiBoa_RowCol_Direction");
                this.ToRight.Content = rm.GetString("MultiBoa_RowCol_ToRight");
                this.ToLeft.Content = rm.GetString("MultiBoa_RowCol_ToLeft");
                this.XQuantity.Text = rm.GetString("MultiBoa_RowCol_XQuantity");
                this.XPitch.Text = rm.GetString("MultiBoa_RowCol_XPitch"); 
                this.DupliYDirec.Header = rm.GetString("MultiBoa_RowCol_DuplicateYDir");
                // Both direction labels share the same resource key.
                this.Direction1.Text = rm.GetString("MultiBoa_RowCol_Direction");
                this.ToBottom.Content = rm.GetString("MultiBoa_RowCol_ToBottom");
                this.ToTop.Content = rm.GetString("MultiBoa_RowCol_ToTop");
                this.YQuantity.Text = rm.GetString("MultiBoa_RowCol_YQuantity");
                this.YPitch.Text = rm.GetString("MultiBoa_RowCol_YPitch");
                this.Duplicate_Board.Content = rm.GetString("DuplicateBoa_DupBoard");
                
            }
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the window's named controls exist, so they can be relabelled.
            Set_Language();
        }

        private void OnButtonClick_Duplicate(object sender, RoutedEventArgs e)
        {


        }
    }
}
