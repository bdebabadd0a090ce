/*
 * Asks for two whole-number quantities, loading its button, labels and error prefix from a
 * language resource set on load. The save click parses the Y box into Row and the X box into
 * Column and then closes; bad input keeps the window open with a message.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    /// <summary>
    /// BoardDuplicate.xaml 的互動邏輯
    /// </summary>
    public partial class BoardDuplicate : Window
    {
        private string message1;

        public int Row
        {
            get;
            set;
        }

        public int Column
        {
            get;
            set;
        }

        /// <summary>
        /// 建構
        /// </summary>
        public BoardDuplicate()
        {
            InitializeComponent();
        }

        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                System.Resources.ResourceManager RM = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                this.Save.Content = RM.GetString("BoardDupli_Btn_Save");
                this.BoardDupli_Lb_X.Text = RM.GetString("BoardDupli_Lb_X");
                this.BoardDupli_Lb_Y.Text = RM.GetString("BoardDupli_Lb_Y");
                // Prefix for the parse-error message; it stays null when no language is set, so
                // only the exception text shows.
                this.message1 = RM.GetString("BoardDupli_message1");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        private void OnButtonClick_OK(object sender, RoutedEventArgs e)
        {
            try
            {
                // Row is set before Column is parsed, so an invalid X value still leaves Row
                // updated.
                this.Row = Int32.Parse(this.TextBox_YQuantity.Text);
                this.Column = Int32.Parse(this.TextBox_XQuantity.Text);

                // Reached only when both parses succeed; a failure skips closing so the input can
                // be corrected.
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this.message1 + ex.Message);
            }
        }
    }
}
