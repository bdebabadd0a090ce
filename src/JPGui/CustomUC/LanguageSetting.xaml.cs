/*
 * A combo box control that turns the selected item's name into a resource base name and keeps it
 * in a static field. Other screens read that name through StrLanguage to build a ResourceManager.
 * After each selection, the control asks the attached MainGui to refresh its text.
 */
using System.Windows;
using System.Windows.Controls;
using JPGui.EvtaRixGui;
using System.Resources;

namespace JPGui.CustomUC
{
    /// <summary>
    /// LanguageSetting.xaml 的互動邏輯
    /// </summary>
    public partial class LanguageSetting : UserControl
    {
        /// <summary>
        /// Static, so every instance and every screen shares one value; it stays null until a
        /// selection is made or the setter is used.
        /// </summary>
        private static string strLanguage;

        /// <summary>
        /// Stays true while InitializeComponent runs, so selection events raised during XAML
        /// loading do not set a language.
        /// </summary>
        private bool boolInit = true;
        JPGui.EvtaRixGui.MainGui mainGUI;
        public LanguageSetting()
        {
            InitializeComponent();
            boolInit = false;
        }

        public void SetGui(JPGui.EvtaRixGui.MainGui main)
        {
            mainGUI = main;
        }

        private void LanguagesSetting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Set_Language();

            if (mainGUI != null)
            {
                mainGUI.Update_Language();
            }
            
        }

        private void Set_Language()
        {
            if (!boolInit)
            {
                // Assumes the selected item is a ComboBoxItem; an item named "en" would give
                // "JPGui.Resources.Languages.en".
                strLanguage = "JPGui.Resources.Languages." + ((ComboBoxItem)LanguagesSetting.SelectedItem).Name.ToString();
                
            }
        }

        #region Get_Strings

        public static string StrLanguage
        {
            get { return LanguageSetting.strLanguage; }
            set { LanguageSetting.strLanguage = value; }
        }
        #endregion
    }
}
