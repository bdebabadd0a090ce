/*
 * Lists the algorithms of a golden library chosen from configured root paths and reports the
 * user's choice to the host through delegate fields. Selecting a path in the combo, or pressing
 * refresh, reloads the LocalGoldenLibrary singleton and rebuilds the tree with one item per entry
 * of its algorithm map. Each tree item carries a LibraryAlgoViewModel as both Header and Tag, and
 * SelectedAlgo and the double-click handler read it back from the Tag. Two value converters turn
 * that view model into an icon and a header text. LibraryPathViewModel is a plain holder for the
 * path list and the chosen path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Library;
using JPBusinessLayerM.Application;
using JPGui.CustomUC;

namespace JPGui.CommonUC
{
    /// <summary>
    /// Interaction logic for LibraryBrowser.xaml
    /// </summary>
    public partial class LibraryBrowser : UserControl
    {
        /// <summary>
        /// Expects at least one configured library path, because index 0 throws on an empty list.
        /// The combo's SelectedItem binding selects the first path, which loads that library.
        /// </summary>
        public LibraryBrowser()
        {
            InitializeComponent();
            // The combo's items and the view model's LibraryPaths refer to the same configured
            // list.
            this.ComboBox_LibraryRootFolder.ItemsSource = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            LibraryPathViewModel libPathViewModel = new LibraryPathViewModel();
            libPathViewModel.LibraryPaths = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            libPathViewModel.SelectedLibraryPath = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2[0];
            this.ComboBox_LibraryRootFolder.DataContext = libPathViewModel;
        }

        public LibraryAlgoViewModel SelectedAlgo
        {
            get
            {
                if (this.TreeView_Library.SelectedItem != null)
                {
                    // This cast holds because _LoadLibrary adds only TreeViewItems whose Tag is a
                    // LibraryAlgoViewModel.
                    var viewModel = (LibraryAlgoViewModel)((TreeViewItem)(this.TreeView_Library.SelectedItem)).Tag;
                    return viewModel;
                }
                else
                {
                    return null;
                }                
            }

        }

        public delegate void EventHandler_OnAlgoSelected(LibraryAlgoViewModel selectedAlgo);
        /// <summary>
        /// Invoked without a null check, so a handler must be attached before any item can be
        /// double-clicked.
        /// </summary>
        public EventHandler_OnAlgoSelected Event_OnAlgoSelected;

        public delegate void EventHandler_OnLibraryLoaded();
        /// <summary>
        /// Raised only after a reload has filled the tree without error.
        /// </summary>
        public EventHandler_OnLibraryLoaded Event_OnLibraryLoaded;
        
        private void _OnTreeViewItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // we need to check this, because event bubble up TreeView parents
            if (sender is TreeViewItem && !((TreeViewItem)sender).IsSelected)
                return;

            // we first check "selected" item
            TreeViewItem item = (TreeViewItem)sender;
            var algoData = (LibraryAlgoViewModel)(item.Tag);
            Event_OnAlgoSelected(algoData);
        }

        private void _LoadLibrary(LibraryPath libraryPath)
        {
            try
            {
                // If Reload throws, the catch runs before Clear and the previous items stay in the
                // tree; a failure later can leave the tree partly filled.
                JPBusinessLayerM.Library.LocalGoldenLibrary.Instance.Reload(libraryPath);
                this.TreeView_Library.Items.Clear();
                foreach (var algoKV in LocalGoldenLibrary.Instance.LibraryManager.LibraryMapTable.AlgoDeviceMap)
                {
                    TreeViewItem algoItem = new TreeViewItem();
                                       
                    var viewModel = new LibraryAlgoViewModel(algoKV.Value);
                    // Header and Tag hold the same object: the header is what is displayed, and
                    // the Tag is what selection reads back.
                    algoItem.Header = viewModel;
                    algoItem.Tag = viewModel;

                    algoItem.FontWeight = FontWeights.Normal;
                    algoItem.MouseDoubleClick += _OnTreeViewItemDoubleClick;
                    this.TreeView_Library.Items.Add(algoItem);
                }

                if (Event_OnLibraryLoaded != null)
                    Event_OnLibraryLoaded();
            }
            catch (Exception ex)
            {
                // Any failure while loading or building the tree is shown to the user and not
                // rethrown.
                System.Windows.MessageBox.Show("Load Library Fail : " + ex.Message);
            }
        }

        private void _ReloadSelectedLibrary()
        {
            // With no selection this is null, and nothing is reloaded; both the refresh button and
            // a combo selection change come through here.
            var curLibraryPath = (LibraryPath)ComboBox_LibraryRootFolder.SelectedItem;
            if (curLibraryPath != null)
                _LoadLibrary(curLibraryPath);
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {            
            _ReloadSelectedLibrary();
        }

        private void ComboBox_LibraryRootFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _ReloadSelectedLibrary();
        }

        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                // StrLanguage is used as the resource base name, looked up in MainWindow's
                // assembly; GetString returns null when the key is missing.
                System.Resources.ResourceManager resource = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                this.TextBlock_Library.Text = resource.GetString("LibraryBrowser_Library");
                
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Language text is reapplied on every Loaded event, not just the first one.
            Set_Language();

        }
    }

    /// <summary>
    /// Wraps one library algorithm for display. IsFolder is false from the constructor and changes
    /// only through its setter.
    /// </summary>
    public class LibraryAlgoViewModel
    {
        public LibraryAlgoViewModel(Algorithm algo)
        {
            _algo = algo;
            _isFolder = false;
        }

        #region Property
        private bool _isFolder;
        public bool IsFolder
        {
            get
            {
                return _isFolder;
            }
            set
            {
                _isFolder = value;
            }
        }

        private Algorithm _algo;
        public Algorithm Algo
        {
            get
            {
                return _algo;
            }
        }

        public string AlgoName
        {
            get
            {
                // The displayed name is the algorithm's DeviceName.
                return Algo.DeviceName;
            }
        }


        #endregion Property
    }

    /// <summary>
    /// Picks a folder icon or an algorithm icon from relative resource URIs; any value that is not
    /// a LibraryAlgoViewModel makes the as-cast null and the property access throw.
    /// </summary>
    public class LibraryAlgoVMIconConverter : System.Windows.Data.IValueConverter
    {
        public static LibraryAlgoVMIconConverter Instance = new LibraryAlgoVMIconConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value as LibraryAlgoViewModel).IsFolder)
            {
                Uri iconSource = new Uri("../Resources/Flaticon/32x32/folder.png", UriKind.RelativeOrAbsolute);
                BitmapImage iconBitmap = new BitmapImage(iconSource);
                return iconBitmap;
            }
            else
            {
                Uri iconSource = new Uri("../Resources/Flaticon/32x32/ic.png", UriKind.RelativeOrAbsolute);
                BitmapImage iconBitmap = new BitmapImage(iconSource);
                return iconBitmap;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: converting back always throws.
            throw new NotSupportedException("Cannot convert back");
        }
    }

    public class LibraryAlgoVMHeaderConverter : System.Windows.Data.IValueConverter
    {
        public static LibraryAlgoVMHeaderConverter Instance = new LibraryAlgoVMHeaderConverter();

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both branches return AlgoName, so folders and algorithms get the same header text.
            if ((value as LibraryAlgoViewModel).IsFolder)
            {
                string algoName = (value as LibraryAlgoViewModel).AlgoName;
                
                return algoName;
            }
            else
            {
                string algoName = (value as LibraryAlgoViewModel).AlgoName;
                return algoName;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Cannot convert back");
        }
    }

    /// <summary>
    /// No change notification is raised, so later assignments are not seen by bindings that have
    /// already read these properties.
    /// </summary>
    public class LibraryPathViewModel
    {
        
        public LibraryPathViewModel()
        {
        }

        private List<LibraryPath> _libraryPaths;
        public List<LibraryPath> LibraryPaths
        {
            get
            {
                return _libraryPaths;
            }
            set
            {
                _libraryPaths = value;
            }
        }

        private LibraryPath _selectedLibraryPath;
        public LibraryPath SelectedLibraryPath
        {
            get
            {
                return _selectedLibraryPath;
            }
            set
            {
                _selectedLibraryPath = value;
            }
        }
    }
}
