using System.Windows;

namespace JPGui
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The first window comes from StartupUri in App.xaml, so nothing starts here.
        /// </summary>
        public App()
        {
        }
    }
}
