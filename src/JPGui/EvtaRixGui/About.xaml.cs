/*
 * Builds an About window whose constructor assembles version text from the running assembly's file
 * version and from the engine versions reported by the shared V510Machine wrapper, and marks
 * whether the machine is OLP. On load, it replaces the window title with a localized string when a
 * language is set.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Application;
using System.Reflection;
using System.Diagnostics;
using JPGui.CustomUC;
using System.Resources;

namespace JPGui.EvtaRixGui
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();

            // Reads the file version from the executing assembly's file on disk, not from its
            // assembly version attribute.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
            string jpVersion = fileVersionInfo.FileVersion;

            string currentAoiEngineVersion = V510Machine.Instance.V510ComWrapper.GetAoiEngineVersion();
            string supported2DVersion = V510Machine.Instance.V510ComWrapper.GetJPToEngineVersion2D();
            string supported3DVersion = V510Machine.Instance.V510ComWrapper.GetJPToEngineVersion3D();

            TextBlock_Version.Text = "\nEvtaRix version : " + jpVersion +
                "\nCurrent AOInEngine version : " + currentAoiEngineVersion;

            // Appends the machine type right after the engine version, on the same line.
            if (V510Machine.Instance.V510ComWrapper.isOLP())
            {
                TextBlock_Version.Text += " (OLP Machine)";
            }
            else
            {
                TextBlock_Version.Text += " (Online Machine)";
            }


            TextBlock_Version.Text += "\n\nNote: To Enable Gantry, Multiple Boards feature, AoiEngine version must be version " +
                    supported2DVersion + " or " + supported3DVersion;
        }

        /// <summary>
        /// Localizes only the title; if LanguageSetting.StrLanguage is null, the XAML title stays.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager resources = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                Window_AboutTitle.Title = resources.GetString("About_TitleName");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }
    }
}
