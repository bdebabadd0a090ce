/*
 * Lets the user browse a folder tree of .dat algorithm databases, pick some of them, merge them
 * into one AlgoDatabaseManager and view counts and conflict lists for the result. The tree is
 * built from the library root path: folder nodes load their children lazily when first expanded,
 * and double-clicking a file node adds it to the selected list. The analyze buttons (selected
 * files, root-level files, or a comparison against the golden library) each replace
 * _algoManagerMerged. The view, export, write-to-library and detail handlers then read that shared
 * manager. A right-click menu acts on the last tree selection, offering delete for a folder and
 * save-as-library for a file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Library;
using System.IO;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using TreeView = System.Windows.Controls.TreeView;
using MenuItem = System.Windows.Controls.MenuItem;


namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for AlgoAnalyzer.xaml
    /// </summary>
    public partial class AlgoAnalyzer : UserControl
    {
        /// <summary>
        /// Chooses which list CreateConflictListView builds from the merged manager; each member
        /// maps to one view button.
        /// </summary>
        private enum ConflictModel
        {
            TotalAlgo, AlgoWithPartNum, AlgoWithoutPartNum, AlgoOcv, AlgoPartNumConflict, AlgoDeviceConflict
        };

        /// <summary>
        /// Placeholder child put under folders that have not been expanded yet, so they show an
        /// expander. It is never assigned, so the placeholder is a null entry, and
        /// _OnTreeViewFolderExpand recognises an unexpanded folder by comparing against this value.
        /// </summary>
        private object _dummyNode;
        /// <summary>
        /// Root folder the tree is built from; set from config, the browse dialog or the text box,
        /// and reused to rebuild the tree after a delete.
        /// </summary>
        private string _libraryRootPath;
        /// <summary>
        /// Full path of the last tree item selected; the context-menu delete and save-as handlers
        /// act on this path.
        /// </summary>
        private string _currentSelectedFilePath = "";
        /// <summary>
        /// Manager used only by the save-as-library menu action; a new instance is created on each
        /// use.
        /// </summary>
        private AlgoDatabaseManager _algoManager;

        /// <summary>
        /// These two flags are set by selection changes and are never both true. They decide which
        /// context menu appears; while both are false, right-click shows nothing.
        /// </summary>
        private bool _isSelectFolder;
        private bool _isSelectFile;

        /// <summary>
        /// Backing list for ListView_SelectedDatabase. A plain List raises no change notifications,
        /// so every add or remove must be followed by Items.Refresh.
        /// </summary>
        List<TreeViewFileItem> _selectedDatabase = null;

        /// <summary>
        /// Result of the last analysis or golden-library comparison. It stays null until one runs,
        /// and the view, export and detail handlers all read it.
        /// </summary>
        private AlgoDatabaseManager _algoManagerMerged;

        public AlgoAnalyzer()
        {
            InitializeComponent();

            // Default root is the CAD folder of the active configuration.
            _libraryRootPath = JPBusinessLayerM.Application.ConfigReader.Instance.Config.ActiveV510Path.CadFolder;
            _isSelectFolder = false;
            _isSelectFile = false;
            _selectedDatabase = new List<TreeViewFileItem>();
            // The list view binds to the same list instance, so later edits to _selectedDatabase
            // show after a refresh without rebinding.
            ListView_SelectedDatabase.ItemsSource = _selectedDatabase;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox_LibraryRootPath.Text = _libraryRootPath;
            // Builds the first level of the tree once the control is loaded.
            _LoadDatabases(_libraryRootPath);
        }

        /// <summary>
        /// Rebuilds the top level of the tree from folderPath, adding subfolders first and then the
        /// files. Deeper levels are filled only when a folder is expanded.
        /// </summary>
        private void _LoadDatabases(string folderPath)
        {
            TreeView_Library.Items.Clear();
            // A folder that does not exist leaves the tree empty.
            if (!Directory.Exists(folderPath))
                return;

            List<string> strFolders = new List<string>(Directory.GetDirectories(folderPath));
            foreach (var strFolder in strFolders)
            {
                var itemFolderNode = new TreeViewItem();
                var itemFile = new TreeViewFileItem{FullPath = strFolder, IsFolder = true};
                itemFolderNode.Header = itemFile;
                itemFolderNode.Tag =  itemFile;
                itemFolderNode.FontWeight = FontWeights.Normal;
                // Gives the folder an expander without reading its contents yet; the real children
                // replace this entry on first expand.
                itemFolderNode.Items.Add(_dummyNode);
                itemFolderNode.Expanded += _OnTreeViewFolderExpand;

                TreeView_Library.Items.Add(itemFolderNode);
            }

            List<string> strFiles = new List<string>(Directory.GetFiles(folderPath));
            foreach (var strFile in strFiles)
            {
                // The comparison is exact and case-sensitive, so a file ending in ".DAT" is not
                // listed.
                if(Path.GetExtension(strFile) == ".dat")
                {
                    var itemFileNode = new TreeViewItem();
                    var itemFile = new TreeViewFileItem { FullPath = strFile, IsFolder = false };
                    itemFileNode.Header = itemFile;
                    itemFileNode.Tag =  itemFile;
                    itemFileNode.FontWeight = FontWeights.Normal;
                    // Only file nodes take a double-click handler, so double-clicking a folder
                    // adds nothing to the selection.
                    itemFileNode.MouseDoubleClick += _OnTreeViewItemDoubleClick;

                    TreeView_Library.Items.Add(itemFileNode);
                }
            }
        }

        /// <summary>
        /// Walks folder recursively and adds every subfolder node and every .dat file beneath it
        /// straight to the top level of the tree, so nested items appear flat rather than under
        /// their parents. Each recursion level has its own try, so a failure shows a message box
        /// and stops only that level.
        /// </summary>
        private void LoadDatFile(string folder)
        {
            try
            {
                List<string> strFolders = new List<string>(Directory.GetDirectories(folder));
                foreach (var strFolder in strFolders)
                {
                    var itemFolderNode = new TreeViewItem();
                    var itemFile = new TreeViewFileItem { FullPath = strFolder, IsFolder = true };
                    itemFolderNode.Header = itemFile;
                    itemFolderNode.Tag = itemFile;
                    itemFolderNode.FontWeight = FontWeights.Normal;
                    itemFolderNode.Items.Add(_dummyNode);
                    itemFolderNode.Expanded += _OnTreeViewFolderExpand;

                    TreeView_Library.Items.Add(itemFolderNode);

                    List<string> strFiles = new List<string>(Directory.GetFiles(strFolder));
                    foreach (var strFile in strFiles)
                    {
                        if (Path.GetExtension(strFile) == ".dat")
                        {
                            var itemFileNode = new TreeViewItem();
                            var itemFile2 = new TreeViewFileItem { FullPath = strFile, IsFolder = false };
                            itemFileNode.Header = itemFile2;
                            itemFileNode.Tag = itemFile2;
                            itemFileNode.FontWeight = FontWeights.Normal;
                            itemFileNode.MouseDoubleClick += _OnTreeViewItemDoubleClick;

                            TreeView_Library.Items.Add(itemFileNode);
                        }
                    }

                    // Recursion goes one level deeper for each subfolder; the recursion ends at
                    // folders that have no subfolders.
                    LoadDatFile(strFolder);
                }
            }
            catch
            (Exception ge)
            {
                MessageBox.Show("Load Database Fail : " + ge.Message);
            }
        }

        /// <summary>
        /// Adds the double-clicked file node's item to the selected-database list.
        /// </summary>
        private void _OnTreeViewItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on an item that is not selected is ignored; a sender that is not a
            // TreeViewItem passes this test but then fails the cast below.
            if (sender is TreeViewItem && ((TreeViewItem)sender).IsSelected == false)
            {
                return;
            }

            TreeViewItem item = (TreeViewItem)sender;
            var file = (TreeViewFileItem)item.Tag;
            // Skips items already in the list, as judged by List.Contains on the TreeViewFileItem.
            if (_selectedDatabase.Contains(file) == false)
            {
                _selectedDatabase.Add(file);
                // Needed because the bound List gives the list view no notice of the add.
                ListView_SelectedDatabase.Items.Refresh();
            }
        }

        /// <summary>
        /// Fills a folder node with its subfolders and .dat files the first time it is expanded.
        /// </summary>
        private void _OnTreeViewFolderExpand(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            // The node still holds only the placeholder, so it has never been filled. After
            // filling, this test fails and later expands reuse the loaded children. An empty
            // folder ends with zero children and is not reread.
            if (item.Items.Count == 1 && item.Items[0] == _dummyNode)
            {
                // The placeholder is removed before the real children are added so that it never
                // shows as an item.
                item.Items.Clear();

                try
                {
                    string strPath = ((TreeViewFileItem)item.Tag).FullPath;

                    var strFolders = Directory.GetDirectories(strPath);
                    foreach (var strFolder in strFolders)
                    {
                        var itemFolderNode = new TreeViewItem();
                        var itemFile = new TreeViewFileItem { FullPath = strFolder, IsFolder = true };
                        itemFolderNode.Header = itemFile;
                        itemFolderNode.Tag = itemFile;
                        itemFolderNode.FontWeight = FontWeights.Normal;
                        // New subfolders get their own placeholder and handler, so each level
                        // loads lazily in the same way.
                        itemFolderNode.Items.Add(_dummyNode);
                        itemFolderNode.Expanded += _OnTreeViewFolderExpand;

                        item.Items.Add(itemFolderNode);
                    }

                    List<string> strFiles = new List<string>(System.IO.Directory.GetFiles(strPath));
                    foreach (var strFile in strFiles)
                    {
                        if (System.IO.Path.GetExtension(strFile) == ".dat")
                        {
                            var itemFileNode = new TreeViewItem();
                            var itemFile = new TreeViewFileItem { FullPath = strFile, IsFolder = false };
                            itemFileNode.Header = itemFile;
                            itemFileNode.Tag = itemFile;
                            itemFileNode.FontWeight = FontWeights.Normal;
                            itemFileNode.MouseDoubleClick += _OnTreeViewItemDoubleClick;

                            item.Items.Add(itemFileNode);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Records what the user selected so the right-click menu and the delete and save-as
        /// actions know their target.
        /// </summary>
        private void _OnTreeViewFolderSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tree = (TreeView)sender;
            TreeViewItem item = (TreeViewItem)tree.SelectedItem;

            // SelectedItem can be null when the selection is cleared, for example when the tree is
            // rebuilt.
            if (item == null)
            {
                return;
            }

            TreeViewFileItem tag = (TreeViewFileItem)item.Tag;

            // The two branches set the flags as opposites, so exactly one of them is true after
            // any tagged selection.
            if (tag != null)
            {
                if (tag.IsFolder)
                {
                    _isSelectFolder = true;
                    _isSelectFile = false;
                    _currentSelectedFilePath = tag.FullPath;
                }
                else
                {
                    _isSelectFolder = false;
                    _isSelectFile = true;
                    _currentSelectedFilePath = tag.FullPath;
                }
                item.IsSelected = true;
            }
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            // A Windows Forms dialog is used here; the using aliases at the top keep the WPF types
            // as the defaults for the other names.
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            DialogResult result = dlg.ShowDialog();
            // Only an accepted dialog changes the root; cancelling leaves the current tree as it
            // is.
            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
            {
                TextBox_LibraryRootPath.Text = dlg.SelectedPath;
                _libraryRootPath = dlg.SelectedPath;
                _LoadDatabases(_libraryRootPath);
            }
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Takes whatever is typed in the box; a path that does not exist gives an empty tree.
            _libraryRootPath = TextBox_LibraryRootPath.Text;
            _LoadDatabases(_libraryRootPath);
        }

        /// <summary>
        /// Each of the six view handlers passes the shared merged manager; before any analysis it
        /// is null and the list stays unchanged.
        /// </summary>
        private void OnButtonClick_ViewAnalyzeTotal(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.TotalAlgo, _algoManagerMerged);
        }

        private void OnButtonClick_ViewAnalyzeWithPartNum(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoWithPartNum, _algoManagerMerged);
        }

        private void OnButtonClick_ViewAnalyzeWithoutPartNum(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoWithoutPartNum, _algoManagerMerged);
        }

        private void OnButtonClick_ViewAnalyzeOcv(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoOcv, _algoManagerMerged);
        }

        private void OnButtonClick_ViewAnalyzePartNumConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoPartNumConflict, _algoManagerMerged);
        }

        private void OnButtonClick_ViewAnalyzeDeviceConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoDeviceConflict, _algoManagerMerged);
        }

        /// <summary>
        /// Builds a numbered row list for the chosen model and replaces the conflict list view's
        /// source. Numbers start at 1 and rise by one per row.
        /// </summary>
        private void CreateConflictListView(ConflictModel model, AlgoDatabaseManager algoDbManager)
        {
            // With no analysis run yet there is nothing to show, so the previous list is kept.
            if (algoDbManager == null)
            {
                return;
            }

            var resultViewModels = new List<AlgoConflictListViewModel>();
            int ordinalCounter = 1;
            switch (model)
            {
                // One row per loaded algorithm. A device-name conflict sets the device count and
                // the shown pairs. The first user part number with a conflict then sets the
                // part-number count and replaces the pairs. For example, a device conflict with 3
                // pairs and a part-number conflict with 2 pairs give counts 3 and 2 and show the 2
                // part-number pairs.
                case ConflictModel.TotalAlgo:
                    foreach (var a in algoDbManager.Algorithms)
                    {
                        int countDevice = 0;
                        int countPartNum = 0;
                        int countOcv = 0;
                        List<AlgorithmProgramPair> algoProgramPairs = null;

                        if (algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms.ContainsKey(a.DeviceName))
                        {
                            countDevice = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[a.DeviceName].AlgoProgramPairs.Count();
                            algoProgramPairs = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[a.DeviceName].AlgoProgramPairs;
                        }

                        foreach (var pairNum in a.UserPartNum)
                        {
                            if (algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms.ContainsKey(pairNum))
                            {
                                countPartNum = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[pairNum].AlgoProgramPairs.Count();
                                algoProgramPairs = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[pairNum].AlgoProgramPairs;
                                // Only the first conflicting part number is counted; any later
                                // ones are not looked at.
                                break;
                            }
                        }

                        // An algorithm in no conflict is shown as a single pair of itself and its
                        // program name.
                        if (algoProgramPairs == null)
                        {
                            algoProgramPairs = new List<AlgorithmProgramPair>();
                            algoProgramPairs.Add(new AlgorithmProgramPair(a, algoDbManager.GetProgramName(a)));
                        }

                        var model1 = new AlgoConflictListViewModel(ordinalCounter, countDevice, countPartNum, countOcv, algoProgramPairs);
                        resultViewModels.Add(model1);
                        ordinalCounter++;
                    }
                break;
                case ConflictModel.AlgoWithPartNum:
                    // Each entry of the part-number map becomes one row holding just its
                    // algorithm, with all counts zero.
                    foreach (var pair in algoDbManager.AlgoMapTable.AlgoWithPartnum)
                    {
                        var algoProgramPairs = new List<AlgorithmProgramPair>();
                        algoProgramPairs.Add(new AlgorithmProgramPair(pair.Value, algoDbManager.GetProgramName(pair.Value)));
                        var model1 = new AlgoConflictListViewModel(ordinalCounter, 0, 0, 0, algoProgramPairs);
                        resultViewModels.Add(model1);
                        ordinalCounter++;
                    }
                break;
                case ConflictModel.AlgoWithoutPartNum:
                    foreach (var pair in algoDbManager.AlgoMapTable.AlgoWithoutPartnum)
                    {
                        var algoProgramPairs = new List<AlgorithmProgramPair>();
                        algoProgramPairs.Add(new AlgorithmProgramPair(pair.Value, algoDbManager.GetProgramName(pair.Value)));
                        var model1 = new AlgoConflictListViewModel(ordinalCounter, 0, 0, 0, algoProgramPairs);
                        resultViewModels.Add(model1);
                        ordinalCounter++;
                    }
                break;
                case ConflictModel.AlgoOcv:
                    // The OCV map holds wrapper values, so the algorithm is taken from .Algo.
                    foreach (var pair in algoDbManager.AlgoMapTable.OcvAlgos)
                    {
                        var algoProgramPairs = new List<AlgorithmProgramPair>();
                        algoProgramPairs.Add(new AlgorithmProgramPair(pair.Value.Algo, algoDbManager.GetProgramName(pair.Value.Algo)));
                        var model1 = new AlgoConflictListViewModel(ordinalCounter, 0, 0, 0, algoProgramPairs);
                        resultViewModels.Add(model1);
                        ordinalCounter++;
                    }
                break;
                case ConflictModel.AlgoPartNumConflict:
                    // One row per conflicting part number; the part-number count is the number of
                    // pairs sharing it.
                    foreach (var pair in algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms)
                    {
                        var model1 = new AlgoConflictListViewModel(ordinalCounter, 0, pair.Value.AlgoProgramPairs.Count, 0, pair.Value.AlgoProgramPairs);
                        resultViewModels.Add(model1);
                        ordinalCounter++;
                    }
                break;
                case ConflictModel.AlgoDeviceConflict:
                    // One row per conflicting device name, with the device count set to its pair
                    // count.
                    foreach (var pair in algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms)
                    {
                        var model1 = new AlgoConflictListViewModel(ordinalCounter, pair.Value.AlgoProgramPairs.Count, 0, 0, pair.Value.AlgoProgramPairs);
                        resultViewModels.Add(model1);
                        ordinalCounter++;
                    }
                    ordinalCounter++;
                break;
            }
            // A fresh list is assigned each time, so the list view rebuilds from it without a
            // refresh call.
            ListView_PartNum.ItemsSource = resultViewModels;
            
        }

        /// <summary>
        /// Merges every selected file into a new manager, then compares it with the golden library
        /// loaded from the configured folder. The manager returned by the comparison becomes the
        /// shared result behind the summary counts and view buttons.
        /// </summary>
        private void OnButtonClick_AnalyzeCompareGoldenLibrary(object sender, RoutedEventArgs e)
        {
            long invalidDatabase = 0;
            //First Merge all selected database
            var mergingManagerAlgo = new AlgoDatabaseManager();
            
            foreach (var database in _selectedDatabase)
            {

                // Folder entries in the selection are skipped; only files are loaded.
                if (database.IsFolder == false)
                {
                    mergingManagerAlgo.LoadDatabaseWithAlternate(database.FullPath);
                    // The header is checked after each load, so each failing file adds one to the
                    // count.
                    if (mergingManagerAlgo.IsValidDatabaseHeader() == false)
                    {
                        invalidDatabase++;
                    }
                }
            }

            var goldenLibraryManager = new AlgoLibraryManager();
            goldenLibraryManager.LoadLibrary(LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder);
            // From here on the view, export and detail actions work on the comparison result, not
            // on the plain merge.
            _algoManagerMerged = goldenLibraryManager.CompareAlgorithm(mergingManagerAlgo);

            var conflictManager = _algoManagerMerged.AlgoConflictManager;
            TextBlock_TotalLoadedAlgo.Text = _algoManagerMerged.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text = _algoManagerMerged.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text = _algoManagerMerged.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text = _algoManagerMerged.AlgoMapTable.OcvAlgos.Count.ToString();
            TextBlock_TotalDeviceConflict.Text = conflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text = conflictManager.TotalPartNumConflict.ToString();
            TextBlock_TotalUniqueDeviceConflict.Text = conflictManager.DeviceConflictAlgorithms.Count.ToString();
        }

        /// <summary>
        /// Removes the item selected in the list view from the selection. When nothing is selected
        /// the item is null, Remove finds nothing and the list is unchanged.
        /// </summary>
        private void OnButtonClick_DeleteSelectedDatabase(object sender, RoutedEventArgs e)
        {
            var database = (TreeViewFileItem)ListView_SelectedDatabase.SelectedItem;
            _selectedDatabase.Remove(database);
            ListView_SelectedDatabase.Items.Refresh();
        }

        /// <summary>
        /// Starts a new shared manager and loads every selected file into it in list order, so the
        /// summary reflects only the current selection.
        /// </summary>
        private void OnButtonClick_AnalyzeAlgorithm(object sender, RoutedEventArgs e)
        {
            long invalidDatabase = 0;
            _algoManagerMerged = new AlgoDatabaseManager();
            foreach (var database in _selectedDatabase)
            {
                if (database.IsFolder == false)
                {
                    _algoManagerMerged.LoadDatabaseWithAlternate(database.FullPath);
                    if (_algoManagerMerged.IsValidDatabaseHeader() == false)
                    {
                        invalidDatabase++;
                    }
                }
            }

            // Invalid headers are reported as one count, and loading still goes ahead with all
            // files.
            if (invalidDatabase > 0)
            {
                MessageBox.Show("Found " + invalidDatabase + " invalid .dat file header tag.");
            }


            // All seven summary fields are filled from the merged manager and its conflict
            // manager, in the same way as after the golden-library compare.
            var conflictManager = _algoManagerMerged.AlgoConflictManager;
            TextBlock_TotalLoadedAlgo.Text = _algoManagerMerged.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text = _algoManagerMerged.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text = _algoManagerMerged.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text = _algoManagerMerged.AlgoMapTable.OcvAlgos.Count.ToString();
            TextBlock_TotalDeviceConflict.Text = conflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text = conflictManager.TotalPartNumConflict.ToString();
            TextBlock_TotalUniqueDeviceConflict.Text = conflictManager.DeviceConflictAlgorithms.Count.ToString();
        }

        /// <summary>
        /// Merges the .dat files shown at the top level of the tree. Files inside folders sit under
        /// their folder node, not in TreeView_Library.Items, so they are not included even if the
        /// folder is expanded.
        /// </summary>
        private void OnButtonClick_AnalyzeAllAlgorithm(object sender, RoutedEventArgs e)
        {
            long invalidDatabase = 0;
            _algoManagerMerged = new AlgoDatabaseManager();

            TreeViewFileItem item1;
            foreach (TreeViewItem item in TreeView_Library.Items)
            {
                // Every top-level node is built with a TreeViewFileItem tag, so this cast holds
                // for items made by _LoadDatabases.
                item1 = (TreeViewFileItem)item.Tag;

                if (item1.IsFolder == false)
                {
                    _algoManagerMerged.LoadDatabaseWithAlternate(item1.FullPath);
                    if (_algoManagerMerged.IsValidDatabaseHeader() == false)
                    {
                        invalidDatabase++;
                    }
                }
            }

            var conflictManager = _algoManagerMerged.AlgoConflictManager;
            TextBlock_TotalLoadedAlgo.Text = _algoManagerMerged.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text = _algoManagerMerged.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text = _algoManagerMerged.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text = _algoManagerMerged.AlgoMapTable.OcvAlgos.Count.ToString();
            TextBlock_TotalDeviceConflict.Text = conflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text = conflictManager.TotalPartNumConflict.ToString();
            TextBlock_TotalUniqueDeviceConflict.Text = conflictManager.DeviceConflictAlgorithms.Count.ToString();
        }

        /// <summary>
        /// Exports the shared merged manager, together with its OCV data, to a .dat file the user
        /// picks. Nothing happens before an analysis has run.
        /// </summary>
        private void OnButtonClick_WriteToFile(object sender, RoutedEventArgs e)
        {
            if (_algoManagerMerged == null)
            {
                return;
            }

            SaveFileDialog saveDialog = new SaveFileDialog();

            saveDialog.Filter = "DAT File|*.dat";

            saveDialog.Title = "Save as *.dat file";

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                // A success message is shown only when the write reports true; a failure gives no
                // message here.
                if (_algoManagerMerged.WriteDatabaseAndOCV(saveDialog.FileName))
                {
                    MessageBox.Show("Export success to " + saveDialog.FileName + ".");
                }
            }
        }

        /// <summary>
        /// Shows a one-item context menu chosen by the last selection: save-as for a file, delete
        /// for a folder. The menu items are cleared and rebuilt on each right-click, so each Click
        /// handler is added once per menu.
        /// </summary>
        private void TreeView1_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isSelectFolder == false && _isSelectFile == true && FileContextMenu != null)
            {
                FileContextMenu.Items.Clear();

                MenuItem menuSaveAs = new MenuItem();
                menuSaveAs.Header = "Save As Algorithm Library";
                menuSaveAs.Click += MenuItemClick_SaveAsAlgorithmLibrary;
                FileContextMenu.Items.Add(menuSaveAs);
                FileContextMenu.IsOpen = true;
            }

            if (_isSelectFolder == true && _isSelectFile == false && FileContextMenu != null)
            {
                FileContextMenu.Items.Clear();

                MenuItem spaceDeleteLibrary = new MenuItem();
                spaceDeleteLibrary.Header = "Delete Library";
                spaceDeleteLibrary.Click += MenuItemClick_DeleteLibrary;
                FileContextMenu.Items.Add(spaceDeleteLibrary);
                FileContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes the selected folder and everything in it, and
        /// reloads the tree from the root.
        /// </summary>
        private void MenuItemClick_DeleteLibrary(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Are you sure want to delete library : " + _currentSelectedFilePath + "?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                ClearFolder(_currentSelectedFilePath);
                MessageBox.Show("Library delete successfully.");
                _LoadDatabases(_libraryRootPath);
            }
            
        }

        void ClearFolder(string FolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderName);

            // Passing true deletes all files and subfolders recursively; a missing or locked
            // folder throws from here.
            dir.Delete(true);
        }

        /// <summary>
        /// Loads the selected .dat file and writes it as an algorithm library to a folder the user
        /// picks, starting from the configured golden library folder.
        /// </summary>
        private void MenuItemClick_SaveAsAlgorithmLibrary(object sender, RoutedEventArgs e)
        {
            _algoManager = new AlgoDatabaseManager();
            _algoManager.LoadDatabaseWithAlternate(_currentSelectedFilePath);

            //Read from config 
            string goldenLibraryFilePath = LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder;

            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.SelectedPath = goldenLibraryFilePath;
            DialogResult result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
            {
                goldenLibraryFilePath = dlg.SelectedPath;
                string subFolder = Path.GetFileNameWithoutExtension(_currentSelectedFilePath);

                // Searches every subfolder for any file at all; one file anywhere makes the folder
                // count as not empty, which triggers the overwrite question.
                bool isLibraryFolderEmpty = !Directory.EnumerateFiles(goldenLibraryFilePath, "*", System.IO.SearchOption.AllDirectories).Any();
                if (isLibraryFolderEmpty == false)
                {
                    var resultMessage = MessageBox.Show("Folder already have algorithm. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Answering No skips the write entirely.
                    if (resultMessage == MessageBoxResult.Yes)
                    {
                        bool success = _algoManager.WriteToJetAlgoLibrary(goldenLibraryFilePath);
                        if (success)
                        {
                            MessageBox.Show("Export success to " + goldenLibraryFilePath + ".");
                        }
                    }
                }
                else
                {
                    bool success = _algoManager.WriteToJetAlgoLibrary(goldenLibraryFilePath);
                    if (success)
                    {
                        MessageBox.Show("Export success to " + goldenLibraryFilePath + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Opens a viewer for the first merged algorithm whose device name matches the
        /// double-clicked row. If none matches, the viewer gets the view model with Algorithm left
        /// as constructed.
        /// </summary>
        private void ListView_PartNum_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = (AlgoConflictListViewModel)ListView_PartNum.SelectedItem;
            var algoViewModel = new AlgoViewModel();
            if (item != null)
            {
                foreach (var algorithm in _algoManagerMerged.Algorithms)
                {
                    if (algorithm.DeviceName == item.DeviceName)
                    {
                        algoViewModel.Algorithm = algorithm;
                        break;
                    }
                }

                var algoViewer = new AlgoViewer(algoViewModel);
                algoViewer.ShowDialog();
            }
        }

        /// <summary>
        /// Writes the shared merged manager straight into the configured golden library folder,
        /// without a folder prompt or a message.
        /// </summary>
        private void OnButtonClick_WriteToLibrary(object sender, RoutedEventArgs e)
        {
            if (_algoManagerMerged == null)
            {
                return;
            }

            string goldenLibraryFilePath = LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder;
            _algoManagerMerged.WriteToJetAlgoLibrary(goldenLibraryFilePath);
        }
    }
}
