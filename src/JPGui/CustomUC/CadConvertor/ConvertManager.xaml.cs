/*
 * Builds a selector of CAD conversion plugins that are loaded from a Plugins folder beside the
 * running assembly. Each plugin gets a button named after it, and clicking that button shows the
 * plugin's convertor GUI. When a plugin GUI raises OnFileConverted, the convertor view is replaced
 * by a new CadVisualizer showing the parsed result. Button captions and plugin GUIs take their
 * texts from a ResourceManager built from LanguageSetting.StrLanguage.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Resources;

namespace JPGui.CustomUC.CadConvertor
{
    /// <summary>
    /// Interaction logic for ConvertManager.xaml
    /// </summary>
    public partial class ConvertManager : UserControl
    {
        /// <summary>
        /// Plugins keyed by PluginName; the same string becomes the button's Name, which is how
        /// b_Click finds the plugin behind a button.
        /// </summary>
        Dictionary<string, PluginContracts.IPlugin> _plugins;
        /// <summary>
        /// Replaced by a new instance on every conversion, so each result gets a fresh visualizer.
        /// </summary>
        CadVisualizer _cadVisualizer;

        public ConvertManager()
        {
            InitializeComponent();
            _LoadPlugins();
        }

        /// <summary>
        /// Uses each button's Name as the resource key, the same key _LoadPlugins used for the
        /// first caption; a missing key yields null and blanks the caption.
        /// </summary>
        public void UpdateLanguage()
        {
            ResourceManager m_rcManager = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
            foreach (var child in StackPanel_Selection.Children)
            {
                if (child is System.Windows.Controls.Button)
                {
                    ((System.Windows.Controls.Button)child).Content = m_rcManager.GetString(((System.Windows.Controls.Button)child).Name);
                }
            }
        }

        private void b_Click(object sender, RoutedEventArgs e)
        {
            Button sample = sender as Button;
            
            // Only buttons can raise this, but a non-Button sender is ignored rather than thrown
            // on.
            if (sample != null)
            {
                string JCGMName = sample.Name.ToString();

                if (_plugins.ContainsKey(JCGMName))
                {
                    PluginContracts.IPlugin selectedPluginJCGM = _plugins[JCGMName];
                    ConvertorGuiHost.Content = selectedPluginJCGM.ConvertorGui;
                    // Clears any earlier conversion result so only the chosen convertor is shown.
                    CadVisualizerHostControl.Content = null;
                }  
            }               
        }

        /// <summary>
        /// Subscribed to every plugin GUI's OnFileConverted in _LoadPlugins.
        /// </summary>
        private void _onFileConverted(JPBusinessLayerM.Plx.PlxFileParser plxParser)
        {            
            ConvertorGuiHost.Content = null;
            _cadVisualizer = new CustomUC.CadVisualizer();
            _cadVisualizer.LoadPlx(plxParser);
            CadVisualizerHostControl.Content = _cadVisualizer;
        }

        private void _LoadPlugins()
        {            
            ResourceManager m_rcManager = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
            _plugins = new Dictionary<string, PluginContracts.IPlugin>();

            string path = Assembly.GetExecutingAssembly().Location;
            string directory = System.IO.Path.GetDirectoryName(path);
            // Plugins are looked up only in this subfolder of the assembly's own directory.
            string pluginLocation = directory + @"\Plugins";

            ICollection<PluginContracts.IPlugin> plugins = PluginContracts.GenericPluginLoader<PluginContracts.IPlugin>.LoadPlugins(pluginLocation);

            foreach (PluginContracts.IPlugin p in plugins)
            {
                // Dictionary.Add throws on a duplicate PluginName, which aborts the loop and the
                // constructor, leaving later plugins without buttons.
                _plugins.Add(p.PluginName, p);

                Button b = new Button();
                b.MinWidth = 150.0;
                b.MinHeight = 50.0;
                b.Margin = new Thickness(8);
                b.Content = m_rcManager.GetString(p.PluginName);
                b.Name = p.PluginName;
                b.Click += new RoutedEventHandler(b_Click);
                StackPanel_Selection.Children.Add(b);

                PluginContracts.IConvertorGui gui = p.ConvertorGui;
                // This resource manager reflects the language at construction; UserControl_Loaded
                // replaces it with the current one.
                gui.SetResourceManager(m_rcManager);
                gui.OnFileConverted += new PluginContracts.OnFileConvertedHandler(_onFileConverted);
            }
        }

        /// <summary>
        /// Loaded fires each time the control enters the visual tree, so each time it is shown
        /// again the plugin GUIs receive a manager for the language selected since.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ResourceManager m_rcManager = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
            foreach (KeyValuePair<string, PluginContracts.IPlugin> kvpPlugin in _plugins)
            {
                PluginContracts.IConvertorGui gui = kvpPlugin.Value.ConvertorGui;
                gui.SetResourceManager(m_rcManager);                
            }
        }
    }
}
