/*
 * Shows a list of components in a list view and localizes its labels when the window loads.
 * Window_Loaded calls Set_Language, which reads display strings from a resource set selected by
 * LanguageSetting.StrLanguage. SetComponentData binds a collection supplied by the caller as the
 * list's item source.
 */
namespace JPGui.CustomUC.Imager
{
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;

    /// <summary>
    /// Component Browser
    /// </summary>
    public partial class ComponentBrowser
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ComponentBrowser()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// set language 
        /// </summary>
        private void Set_Language()
        {
            // When no language is set, the texts and headers keep the values from the XAML markup.
            if (LanguageSetting.StrLanguage != null)
            {
                // The resource base name comes from LanguageSetting.StrLanguage and is looked up
                // in the assembly that contains MainWindow.
                System.Resources.ResourceManager MainWindowLag =
                        new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                this.ComponentView.Text = MainWindowLag.GetString("ComponentBrowser_componentViewer");
                this.NUMBER.Header = MainWindowLag.GetString("CadVis__FGV_LocalNo");
                this.REFDES.Header = MainWindowLag.GetString("CadVis_CGV_REFDES");
                this.IMAGE.Header = MainWindowLag.GetString("ComponentBrowser_Image");
                // The red, green and blue image columns reuse the same header string as the plain
                // image column.
                this.IMAGE_RED.Header = MainWindowLag.GetString("ComponentBrowser_Image");
                this.IMAGE_GREEN.Header = MainWindowLag.GetString("ComponentBrowser_Image");
                this.IMAGE_BLUE.Header = MainWindowLag.GetString("ComponentBrowser_Image");
            }
        }

        /// <summary>
        /// window loaded
        /// </summary>
        /// <param name="sender">event caller</param>
        /// <param name="e">event data</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           // Runs at load time, when InitializeComponent has already created the named controls
           // that Set_Language writes to.
           Set_Language();
        }

        /// <summary>
        /// Set Component Data
        /// </summary>
        /// <param name="componentList">Component List</param>
            public void SetComponentData(ObservableCollection<ComponentBrowserVM> componentList)
        {
            // The collection itself is stored, not a copy, so the list shows items the caller
            // later adds or removes.
            this._componentList = componentList;
            this.ListView_Component.ItemsSource = this._componentList;
        }

        /// <summary>
        /// component list
        /// </summary>
        private ObservableCollection<ComponentBrowserVM> _componentList;
    }
}
