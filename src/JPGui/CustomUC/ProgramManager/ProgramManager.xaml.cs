/*
 * Shows a browsable tree of a library folder on disk, listing subfolders and .plx files, and swaps
 * the control's content to a CAD viewer or a BOM comparison view for a chosen file. The root path
 * comes from configuration and can be replaced by browsing, or by editing the text box and
 * refreshing. Top-level nodes are built at once, while each folder's children are loaded on its
 * first expansion by replacing a placeholder child. Selection changes record the chosen path and
 * whether it is a file or a folder. The right-click menu and its actions read that shared state,
 * so they act on whatever was last selected.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Application;
using TelviVio;

namespace JPGui.CustomUC.ProgramManager
{
    /// <summary>
    /// Interaction logic for ProgramManager.xaml
    /// </summary>
    public partial class ProgramManager : UserControl
    {
        /// <summary>
        /// Placeholder child put under folder nodes that are not yet loaded so they show an
        /// expander; _OnTreeViewFolderExpand compares against it to tell an unpopulated folder.
        /// </summary>
        private object _dummyNode = null;
        private string _libraryRootPath;
        /// <summary>
        /// Path of the last selected node, set on selection change and read by the context menu
        /// actions; reset to empty after a delete.
        /// </summary>
        private string _currentSelectedFilePath = "";
        /// <summary>
        /// Created on the first double-click and reused afterwards, so one viewer instance is shown
        /// each time a file is opened.
        /// </summary>
        private CadVisualizer _cadVisualizer;
        /// <summary>
        /// Created on the first BOM import and reused for later imports.
        /// </summary>
        private PlxFileComparator _plxFileComparator;
        /// <summary>
        /// Set as a pair on each selection and used to choose which context menu a right-click
        /// shows; both false means nothing has been selected yet, or a delete has just rebuilt the
        /// tree.
        /// </summary>
        private bool _isSelectFolder;
        private bool _isSelectFile;

        public ProgramManager()
        {
            InitializeComponent();
            _isSelectFolder = false;
            _isSelectFile = false;
            // The root is read once here; Browse and Refresh may replace it later.
            _libraryRootPath = ConfigReader.Instance.Config.CadStorePath;
        }

        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Put the items in the TreeView.
            TextBox_LibraryRootPath.Text = _libraryRootPath;
            _LoadDatabases(_libraryRootPath);
        }

        /// <summary>
        /// Rebuilds only the top level: each subfolder becomes a collapsed node with a placeholder
        /// child, and each .plx file becomes a leaf that opens on double-click. A missing root
        /// folder is created first, so a new path gives an empty tree instead of an error.
        /// </summary>
        private void _LoadDatabases(string folderPath)
        {
            Directory.CreateDirectory(folderPath);
            TreeView_Library.Items.Clear();
            // Add a node for each folder in the root directory.
            foreach (string s in Directory.GetDirectories(folderPath))
            {
                TreeViewItem item = new TreeViewItem();
                TreeViewFileItem fileItem = new TreeViewFileItem() { FullPath = s, IsFolder = true };
                item.Header = fileItem;
                item.Tag = fileItem;
                item.FontWeight = FontWeights.Normal;
                item.Items.Add(_dummyNode);
                // This handler fills the node with its real children on first expansion.
                item.Expanded += new RoutedEventHandler(_OnTreeViewFolderExpand);
                TreeView_Library.Items.Add(item);
            }

            foreach (string s in Directory.GetFiles(_libraryRootPath))
            {
                // Lower-casing makes the match case-insensitive, so Part.PLX is listed as well.
                string extension = Path.GetExtension(s).ToLower();
                if (extension == ".plx")
                {
                    TreeViewItem item = new TreeViewItem();
                    TreeViewFileItem fileItem = new TreeViewFileItem() { FullPath = s, IsFolder = false };
                    item.Header = fileItem;
                    item.Tag = fileItem;
                    item.FontWeight = FontWeights.Normal;
                    item.MouseDoubleClick += _OnTreeViewItemDoubleClick;
                    TreeView_Library.Items.Add(item);
                }
            }
        }

        private void _OnTreeViewItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicks on an item that is not the selected one are ignored.
            if ((sender is TreeViewItem) && (!((TreeViewItem)sender).IsSelected))
            {
                return;
            }
            TreeViewItem tvItem = (TreeViewItem)sender;
            TreeViewFileItem tvFileItem = (TreeViewFileItem)tvItem.Tag;
            using (var myStream = File.Open(tvFileItem.FullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
            }
            PlxFileParser parser = new PlxFileParser();
            string plxFilePath = tvFileItem.FullPath;

            if (_cadVisualizer == null)
            {
                _cadVisualizer = new CadVisualizer();
            }
            // The viewer is set as ProgramManager_UserControl's content even when parsing fails;
            // in that case nothing is loaded into it.
            ProgramManager_UserControl.Content = _cadVisualizer;
            if (parser.LoadFromFile(plxFilePath))
            {
                _cadVisualizer.LoadPlx(parser);
            }
        }

        private void _OnTreeViewFolderExpand(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            // Expanded is a bubbling routed event, so expanding a subfolder also reaches the
            // handlers of its ancestors; only a node still holding just the placeholder is
            // populated, and nodes already loaded are left alone.
            if (item.Items.Count == 1 && item.Items[0] == _dummyNode)
            {
                // The placeholder is removed before enumerating, so if enumeration throws, the
                // node stays empty and the count check stops later expansions from trying again.
                item.Items.Clear();
                try
                {
                    // find subdirectory
                    string path = ((TreeViewFileItem)item.Tag).FullPath;
                    foreach (string s in Directory.GetDirectories(path))
                    {
                        TreeViewItem subItem = new TreeViewItem();
                        TreeViewFileItem fileItem = new TreeViewFileItem() { FullPath = s, IsFolder = true };
                        subItem.Header = fileItem;
                        subItem.Tag = fileItem;
                        subItem.FontWeight = FontWeights.Normal;
                        subItem.Items.Add(_dummyNode);
                        subItem.Expanded += new RoutedEventHandler(_OnTreeViewFolderExpand);
                        item.Items.Add(subItem);
                    }

                    // Find plx file
                    foreach (string s in Directory.GetFiles(path))
                    {
                        string extension = Path.GetExtension(s).ToLower();
                        if (extension == ".plx")
                        {
                            TreeViewItem subItem = new TreeViewItem();
                            TreeViewFileItem fileItem = new TreeViewFileItem() { FullPath = s, IsFolder = false };
                            subItem.Header = fileItem;
                            subItem.Tag = fileItem;
                            subItem.FontWeight = FontWeights.Normal;
                            subItem.MouseDoubleClick += _OnTreeViewItemDoubleClick;
                            item.Items.Add(subItem);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Records the selected node's path and kind for the context menu and its actions; a null
        /// selection or a node without a TreeViewFileItem tag leaves the previous state untouched.
        /// </summary>
        private void _OnTreeViewFolderSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tView = (TreeView)sender;
            TreeViewItem selectedTreeViewItem = (TreeViewItem)tView.SelectedItem;
            if (selectedTreeViewItem == null)
                return;
            TreeViewFileItem fileItem = (TreeViewFileItem)selectedTreeViewItem.Tag;
            if (fileItem == null)
                return;
            if (fileItem.IsFolder)
            {
                _isSelectFolder = true;
                _isSelectFile = false;
            }
            else
            {
                _isSelectFolder = false;
                _isSelectFile = true;
            }
            _currentSelectedFilePath = fileItem.FullPath;
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog FBD = new System.Windows.Forms.FolderBrowserDialog();

            System.Windows.Forms.DialogResult result = FBD.ShowDialog();

            // Yes is accepted as well as OK; any other result, such as Cancel, leaves the current
            // root and tree unchanged.
            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
            {
                TextBox_LibraryRootPath.Text = FBD.SelectedPath;
                _libraryRootPath = FBD.SelectedPath;
                _LoadDatabases(_libraryRootPath);
            }
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Whatever is typed becomes the new root before the reload runs, and a failed reload
            // is reported in a message box.
            _libraryRootPath = TextBox_LibraryRootPath.Text;
            try
            {
                _LoadDatabases(_libraryRootPath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chooses a menu from the last selection: a file gets BOM import and active-program
        /// update, and a folder gets delete. Items are rebuilt on every right-click, so each menu
        /// item has exactly one click handler.
        /// </summary>
        private void TreeView1_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((_isSelectFolder == false) && (_isSelectFile) && (FileContextMenu != null))
            {
                FileContextMenu.Items.Clear();
                MenuItem importBOM = new MenuItem();
                importBOM.Header = "Import New BOM";
                importBOM.Click += new RoutedEventHandler(MenuItemClick_ImportBOM);
                FileContextMenu.Items.Add(importBOM);

                MenuItem updateActiveProgram = new MenuItem();
                updateActiveProgram.Header = "Update Active Program";
                updateActiveProgram.Click += new RoutedEventHandler(MenuItemClick_UpdateActiveProgram);
                FileContextMenu.Items.Add(updateActiveProgram);

                FileContextMenu.IsOpen = true;
            }

            if ((_isSelectFolder == true) && (_isSelectFile == false) && (FileContextMenu != null))
            {
                FileContextMenu.Items.Clear();
                MenuItem deleteProgram = new MenuItem();
                deleteProgram.Header = "Delete Program";
                deleteProgram.Click += new RoutedEventHandler(MenuItemClick_DeleteProgram);
                FileContextMenu.Items.Add(deleteProgram);
                FileContextMenu.IsOpen = true;
            }
        }
        /// <summary>
        /// Switches the content to the comparator and loads the selected .plx into it when parsing
        /// succeeds, then asks for a new BOM file whether or not loading worked.
        /// </summary>
        private void MenuItemClick_ImportBOM(object sender, RoutedEventArgs e)
        {
            if (_plxFileComparator == null)
            {
                _plxFileComparator = new PlxFileComparator();
            }

            PlxFileParser parser = new PlxFileParser();
            ProgramManager_UserControl.Content = _plxFileComparator;
            string plxFilePath = _currentSelectedFilePath;

            if (parser.LoadFromFile(plxFilePath))
            {
                _plxFileComparator.LoadPlx(parser);
            }

            _plxFileComparator.BrowseNewBomFile();
        }

        /// <summary>
        /// Copies the selected file by name into the configured active CAD folder, overwriting an
        /// existing file only after the user confirms; for example, C:\Lib\A\Part.plx goes to
        /// CadFolder\Part.plx.
        /// </summary>
        private void MenuItemClick_UpdateActiveProgram(object sender, RoutedEventArgs e)
        {
            string fileName = System.IO.Path.GetFileName(_currentSelectedFilePath);
            string targetPath = ConfigReader.Instance.Config.ActiveV510Path.CadFolder + "\\" + fileName;

            if (System.IO.File.Exists(targetPath))
            {
                MessageBoxResult result = MessageBox.Show("Program already exist. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    File.Copy(_currentSelectedFilePath, targetPath, true);
                    MessageBox.Show("Program update successfully.");
                }
            }
            else
            {
                File.Copy(_currentSelectedFilePath, targetPath, true);
                MessageBox.Show("Program update successfully.");
            }
        }

        /// <summary>
        /// Deletes the selected folder and everything under it after confirmation, then reloads the
        /// tree from the root whether or not the delete succeeded.
        /// </summary>
        private void MenuItemClick_DeleteProgram(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show("Are you sure want to delete program : " + _currentSelectedFilePath + "?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    ClearFolder(_currentSelectedFilePath);
                    MessageBox.Show("Program delete successfully.");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }

                // Rebuilding collapses the tree, so the selection flags and path are cleared as
                // well.
                _isSelectFolder = false;
                _isSelectFile = false;
                _currentSelectedFilePath = "";
                _LoadDatabases(_libraryRootPath);
            }
        }

        /// <summary>
        /// Recursive delete: the folder is removed together with all its files and subfolders.
        /// </summary>
        private void ClearFolder(string FolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderName);
            dir.Delete(true);
        }
    }
}
