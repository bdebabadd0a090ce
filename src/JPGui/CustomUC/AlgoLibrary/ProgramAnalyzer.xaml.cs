/*
 * Lets the user browse a folder tree of .plx programs, collect some of them into a selection list,
 * and load the .dat database that each program maps to, so their algorithms can be analyzed alone,
 * merged, or compared against a golden library. The tree is filled lazily: each folder gets a
 * placeholder child, and its real contents are read only when it is first expanded. Each analyze
 * handler replaces _algoManagerMerged and writes summary counts into the text blocks. The view
 * buttons turn that same manager into list rows by ConflictModel, the save buttons export it to a
 * chosen folder, and double-clicking a row opens it in a visualizer. An analyze handler therefore
 * has to run before any view, save or row double-click that reads _algoManagerMerged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Forms = System.Windows.Forms;
using Path = System.IO.Path;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for ProgramAnalyzer.xaml
    /// </summary>
    /// 
    /// This class is used for compare between golde library and selected database.
    /// Each time we analyze a goldlibrary, we must verify every dat file.
    /// 1. header tag must be sama as current dat tag version
    /// 2. all available algorithm must be extracted to analyze
    /// 

    public partial class ProgramAnalyzer : UserControl
    {
        /// <summary>
        /// Chooses which branch CreateConflictListView takes. The first three members after
        /// TotalAlgo and the OCV member fill the Algorithm tab, while the two conflict members fill
        /// the two conflict tabs instead.
        /// </summary>
        private enum ConflictModel
        {
            TotalAlgo = 0,
            AlgoWithPartNum,
            AlgoWithoutPartNum,
            AlgoOcv,
            AlgoPartNumConflict,
            AlgoDeviceConflict
        }

        /// <summary>
        /// Placeholder child put under every unexpanded folder item so the tree shows an expand
        /// arrow. _OnTreeViewFolderExpand finds it by reference and swaps it for the real contents.
        /// </summary>
        private object _dummyNode = null;
        private string _libraryRootPath;
        private bool _isSelectFolder;
        private bool _isSelectFile;
        /// <summary>
        /// Programs the user double-clicked into the selection list. It is a plain List bound as
        /// ItemsSource, so it raises no change notifications, and every add or remove is followed
        /// by an explicit Items.Refresh().
        /// </summary>
        private List<SelectedProgramViewModel> _selectedProgram;
        /// <summary>
        /// Result of the last analyze handler. The view, save and row double-click handlers all
        /// read it, and it stays null until one of those handlers has run.
        /// </summary>
        private JPBusinessLayerM.Algorithm.AlgoDatabaseManager _algoManagerMerged;
        /// <summary>
        /// Resolves a program name to its .dat path. Every tree file item gets its DatFullPath from
        /// this map when the item is created.
        /// </summary>
        private JPBusinessLayerM.Algorithm.DatabaseMap _databaseMap;

        public ProgramAnalyzer()
        {
            InitializeComponent();
            // The tree starts from the active configuration's CAD folder. That path is not
            // necessarily the first combo box entry that UserControl_Loaded selects.
            _libraryRootPath = JPBusinessLayerM.Application.ConfigReader.Instance.Config.ActiveV510Path.CadFolder;
            _isSelectFolder  = false;
            _isSelectFile    = false;


            // The list is created and bound once and is never replaced, so later handlers only
            // mutate it and refresh the view.
            _selectedProgram             = new List<SelectedProgramViewModel>();
            ListView_SelectedProgram.ItemsSource = _selectedProgram;

            // The map is always built from the first configured V510 path, so
            // LibraryConfig.V510Paths needs at least one entry. An empty list makes indexing [0]
            // throw and the control fails to construct.
            _databaseMap = new JPBusinessLayerM.Algorithm.DatabaseMap(JPBusinessLayerM.Application.ConfigReader.Instance.LibraryConfig.V510Paths[0]);
        }

        /// <summary>
        /// Runs on every load. The combo box is cleared first so that a repeated Loaded event does
        /// not duplicate the path entries.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ComboBox_LibraryRootPath.Items.Clear();

            List<JPBusinessLayerM.Application.V510Database> v510DatabaseFolders = JPBusinessLayerM.Application.ConfigReader.Instance.LibraryConfig.V510Paths;
            foreach (JPBusinessLayerM.Application.V510Database v510Folder in v510DatabaseFolders)
            {
                ComboBox_LibraryRootPath.Items.Add(v510Folder.CadFolder);
            }
            ComboBox_LibraryRootPath.SelectedIndex = 0;

            // Loads the tree from _libraryRootPath as set in the constructor, not from the combo
            // box selection. The combo text is only used once Refresh is pressed.
            _LoadDatabases(_libraryRootPath);
        }

        /// <summary>
        /// Rebuilds the top level of the tree from one folder. Subfolders are added first, then
        /// .plx files, so folders always appear above files. The tree is cleared before the
        /// existence check, so a missing or mistyped path leaves it empty instead of showing the
        /// previous folder.
        /// </summary>
        private void _LoadDatabases(string folderPath)
        {
            bool isExist = System.IO.Directory.Exists(folderPath);
            TreeView_Library.Items.Clear();
            if (isExist)
            {
                string[] subdirectoryEntries = System.IO.Directory.GetDirectories(folderPath);
                foreach (string subdirectory in subdirectoryEntries)
                {
                    TreeViewItem item = new TreeViewItem();

                    // The folder path is passed as both leading arguments. _OnTreeViewFolderExpand
                    // later reads it back through PlxFullPath to list the folder's contents.
                    SelectedProgramViewModel header = new SelectedProgramViewModel(subdirectory, subdirectory, true);
                    item.Header = header;

                    // The header object is stored in Tag as well. Handlers cast Tag back to
                    // SelectedProgramViewModel, so Tag must always hold one.
                    item.Tag = header;
                    item.FontWeight = FontWeights.Normal;

                    // Only the placeholder goes in now. The folder's real children are read on
                    // first expand, which avoids walking the whole directory tree up front.
                    item.Items.Add(_dummyNode);
                    item.Expanded += new RoutedEventHandler(_OnTreeViewFolderExpand);

                    TreeView_Library.Items.Add(item);
                }

                string[] plxFiles = System.IO.Directory.GetFiles(folderPath);
                foreach (string plxFullPath in plxFiles)
                {
                    // Only *.plx file is allowed to insert. No need to create dump folder check.
                    string fileExtension = System.IO.Path.GetExtension(plxFullPath).ToLower();
                    // The extension is lower-cased before the comparison, so "A.PLX" and "a.plx"
                    // both match. Every other file type is skipped.
                    if (fileExtension == ".plx")
                    {
                        TreeViewItem item = new TreeViewItem();
                        SelectedProgramViewModel header = new SelectedProgramViewModel(plxFullPath, string.Empty, false);
                        // The .dat path comes from the program name through the database map, not
                        // from the .plx location. Several .plx files can therefore resolve to the
                        // same .dat path, which OnButtonClick_AnalyzeAlgorithm dedupes.
                        string datFullPath = _databaseMap.GetDatabaseFullPath(header.PlxProgramName);
                        header.DatFullPath = datFullPath;

                        item.Header = header;

                        item.Tag = header;
                        item.FontWeight = FontWeights.Normal;
                        // Only file items get the double-click handler. Folder items only expand
                        // and can never enter the selection list this way.
                        item.MouseDoubleClick += new MouseButtonEventHandler(_OnTreeViewItemDoubleClick);

                        TreeView_Library.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a double-clicked .plx item to the selection list.
        /// </summary>
        private void _OnTreeViewItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Returns unless the item raising the event is the currently selected one, so only a
            // double-click on the selected item adds anything.
            if ((sender is TreeViewItem) && (!((TreeViewItem)sender).IsSelected))
            {
                return;
            }
            TreeViewItem item = (TreeViewItem)sender;
            SelectedProgramViewModel treeViewFileItem = (SelectedProgramViewModel)item.Tag;

            // The Tag holds the same header object every time, so double-clicking the same item
            // again finds it already present and adds nothing.
            if (!_selectedProgram.Contains(treeViewFileItem))
            {
                _selectedProgram.Add(treeViewFileItem);
                // Needed because a List gives the ListView no notification that an item was added.
                ListView_SelectedProgram.Items.Refresh();
            }
        }

        /// <summary>
        /// Fills a folder's children the first time it is expanded.
        /// </summary>
        private void _OnTreeViewFolderExpand(object sender, RoutedEventArgs e)
        {
            TreeViewItem parentItem = (TreeViewItem)sender;

            // Loads only while the sole child is the placeholder. After loading, the placeholder
            // is gone, so later expansions skip this block, and a folder that turned out empty
            // keeps zero children and is not reread.
            if ((parentItem.Items.Count == 1) && (parentItem.Items[0] == _dummyNode))
            {
                // The placeholder is removed before listing. If GetDirectories or GetFiles throws,
                // the exception is swallowed, and the folder keeps whatever children were added
                // before the failure, with no way to retry by expanding again.
                parentItem.Items.Clear();
                try
                {
                    // The folder path comes from the header's PlxFullPath, which _LoadDatabases
                    // and this method set to the folder path for folder items.
                    string folderPath = ((SelectedProgramViewModel)parentItem.Tag).PlxFullPath;
                    string[] subdirectoryEntries = System.IO.Directory.GetDirectories(folderPath);
                    foreach (string subdirectory in subdirectoryEntries)
                    {
                        TreeViewItem item = new TreeViewItem();

                        // Nested folders are built the same way, with a placeholder and this same
                        // handler, so any depth loads lazily one level at a time.
                        SelectedProgramViewModel header = new SelectedProgramViewModel(subdirectory, subdirectory, true);
                        item.Header = header;
                        item.Tag = header;
                        item.FontWeight = FontWeights.Normal;

                        item.Items.Add(_dummyNode);
                        item.Expanded += new RoutedEventHandler(_OnTreeViewFolderExpand);

                        parentItem.Items.Add(item);
                    }

                    string[] plxFiles = System.IO.Directory.GetFiles(folderPath);
                    foreach (string plxFullPath in plxFiles)
                    {
                        // Only *.plx file is allowed to insert. No need to create dump folder check.
                        string fileExtension = System.IO.Path.GetExtension(plxFullPath).ToLower();
                        if (fileExtension == ".plx")
                        {
                            TreeViewItem item = new TreeViewItem();
                            SelectedProgramViewModel header = new SelectedProgramViewModel(plxFullPath, string.Empty, false);
                            // Mirrors the file branch of _LoadDatabases, so nested .plx items also
                            // carry a resolved .dat path and accept double-clicks.
                            header.DatFullPath = _databaseMap.GetDatabaseFullPath(header.PlxProgramName);
                            item.Header = header;
                            item.Tag = header;
                            item.FontWeight = FontWeights.Normal;
                            item.MouseDoubleClick += new MouseButtonEventHandler(_OnTreeViewItemDoubleClick);

                            parentItem.Items.Add(item);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void _OnTreeViewFolderSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView treeView = (TreeView)sender;
            // A null SelectedItem, as when the tree is cleared, ends the handler before the Tag
            // cast.
            TreeViewItem item = (TreeViewItem)treeView.SelectedItem;
            if (item == null)
            {
                return;
            }

            // The direct cast throws if an item's Tag is not a SelectedProgramViewModel. Every
            // item built in this class sets one.
            SelectedProgramViewModel treeViewFileItem = (SelectedProgramViewModel)item.Tag;
            if (treeViewFileItem != null)
            {
                item.IsSelected = true;
            }
        }
        

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
            Forms.FolderBrowserDialog dlg = new Forms.FolderBrowserDialog();
            Forms.DialogResult result     = dlg.ShowDialog();
            // Yes and OK are both treated as acceptance. Cancel and every other result leave the
            // root path and the tree unchanged.
            if ((result == Forms.DialogResult.Yes) || (result == Forms.DialogResult.OK))
            {
                // The combo text is updated too, so a later Refresh reloads the browsed folder
                // instead of the old one.
                ComboBox_LibraryRootPath.Text = dlg.SelectedPath;
                _libraryRootPath              = dlg.SelectedPath;
                _LoadDatabases(_libraryRootPath);
            }
        }

        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Takes whatever text the combo box holds, including a typed path. A path that does
            // not exist empties the tree.
            _libraryRootPath = ComboBox_LibraryRootPath.Text;
            _LoadDatabases(_libraryRootPath);
        }

        /// <summary>
        /// Option 1 button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonClick_ViewAnalyzeTotal(object sender, RoutedEventArgs e)
        {
            // Each of these six buttons only picks a ConflictModel and passes the shared merged
            // manager.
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
        /// Builds list rows for one view of the given manager and sets the matching tabs and
        /// headers. Expects an analyze handler to have set _algoManagerMerged already. counter
        /// numbers the rows from 1 in the order the source collection is enumerated.
        /// </summary>
        private void CreateConflictListView(ConflictModel model, JPBusinessLayerM.Algorithm.AlgoDatabaseManager algoDbManager)
        {
            List<AlgoConflictListViewModel> viewAlgos = new List<AlgoConflictListViewModel>();
            int counter = 1;
            switch (model)
            {
                case ConflictModel.TotalAlgo:
                    #region Conflict Model : All Algo
                    // Builds one row per loaded algorithm. A device-name conflict supplies the
                    // total option count and options. Then the first of the algorithm's part
                    // numbers found among the part-number conflicts supplies the part-number count
                    // and replaces the options. For example, device "X" with 3 conflicting pairs
                    // and part numbers ["A","B"], where only "B" conflicts with 2 pairs, gives
                    // optionTotal 3, optionPartnum 2, and B's 2 pairs as options.
                    foreach (var algo in algoDbManager.Algorithms)
                    {
                        int optionTotal = 0;

                        List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair> options = null;
                        if (algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms.ContainsKey(algo.DeviceName))
                        {
                            optionTotal = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[algo.DeviceName].AlgoProgramPairs.Count();
                            options     = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[algo.DeviceName].AlgoProgramPairs;
                        }

                        int optionPartnum = 0;
                        foreach (string partNum in algo.UserPartNum)
                        {
                            if (algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms.ContainsKey(partNum))
                            {
                                optionPartnum = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[partNum].AlgoProgramPairs.Count();
                                options       = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[partNum].AlgoProgramPairs;
                                // Stops at the first conflicting part number, so any later
                                // conflicting part numbers of the same algorithm are not reflected
                                // in the row.
                                break;
                            }
                        }

                        // With neither kind of conflict, the row shows just the algorithm itself
                        // paired with its program name, and both counts stay 0.
                        if (options == null)
                        {
                            options = new List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair>();
                            options.Add(new JPBusinessLayerM.Algorithm.AlgorithmProgramPair(algo, algoDbManager.GetProgramName(algo)));
                        }

                        AlgoConflictListViewModel vAlgo = new AlgoConflictListViewModel(counter, optionTotal, optionPartnum, 0, options);
                        viewAlgos.Add(vAlgo);
                        counter++;
                    }

                    // Only the Algorithm tab header shows the count, and the other two headers go
                    // back to their plain text.
                    ListView_Algorithm.ItemsSource         = viewAlgos;
                    // viewAlgos.Count() equals the number of algorithms, one row each.
                    TabItem_Algorithm.Header               = "Algorithm (" + viewAlgos.Count().ToString() + ")";
                    TabItem_Conflict.Header                = "Conflict Algorithm";
                    TabItem_ConflictIdentical.Header       = "Conflict but identical";
                    #endregion
                    break;

                case ConflictModel.AlgoWithPartNum:
                    #region Conflict Model : With Partnum
                    // Each entry of the with-part-number table becomes a single-option row with
                    // all counts 0. The two cases after this one do the same with the other
                    // tables.
                    foreach (KeyValuePair<string, JPBusinessLayerM.Algorithm.Algorithm> pair in algoDbManager.AlgoMapTable.AlgoWithPartnum)
                    {
                        List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair> options = new List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair>();
                        options.Add(new JPBusinessLayerM.Algorithm.AlgorithmProgramPair(pair.Value, algoDbManager.GetProgramName(pair.Value)));

                        AlgoConflictListViewModel vAlgo = new AlgoConflictListViewModel(counter, 0, 0, 0, options);
                        viewAlgos.Add(vAlgo);
                        counter++;
                    }

                    ListView_Algorithm.ItemsSource         = viewAlgos;
                    TabItem_Algorithm.Header               = "Algorithm (" + viewAlgos.Count().ToString() + ")";
                    TabItem_Conflict.Header                = "Conflict Algorithm";
                    TabItem_ConflictIdentical.Header       = "Conflict but identical";
                    #endregion
                    break;

                case ConflictModel.AlgoWithoutPartNum:
                    #region Conflict Model : Without Partnum
                    foreach (KeyValuePair<string, JPBusinessLayerM.Algorithm.Algorithm> pair in algoDbManager.AlgoMapTable.AlgoWithoutPartnum)
                    {
                        List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair> options = new List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair>();
                        options.Add(new JPBusinessLayerM.Algorithm.AlgorithmProgramPair(pair.Value, algoDbManager.GetProgramName(pair.Value)));

                        AlgoConflictListViewModel vAlgo = new AlgoConflictListViewModel(counter, 0, 0, 0, options);
                        viewAlgos.Add(vAlgo);
                        counter++;
                    }

                    ListView_Algorithm.ItemsSource         = viewAlgos;
                    TabItem_Algorithm.Header               = "Algorithm (" + viewAlgos.Count().ToString() + ")";
                    TabItem_Conflict.Header                = "Conflict Algorithm";
                    TabItem_ConflictIdentical.Header       = "Conflict but identical";
                    #endregion
                    break;

                case ConflictModel.AlgoOcv:
                    #region Conflict Model : OCV
                    foreach (KeyValuePair<string, JPBusinessLayerM.Algorithm.OcvAlgorithm> pair in algoDbManager.AlgoMapTable.OcvAlgos)
                    {
                        List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair> options = new List<JPBusinessLayerM.Algorithm.AlgorithmProgramPair>();
                        // OCV entries wrap an algorithm, so the pair is built from pair.Value.Algo
                        // rather than from the entry itself.
                        options.Add(new JPBusinessLayerM.Algorithm.AlgorithmProgramPair(pair.Value.Algo, algoDbManager.GetProgramName(pair.Value.Algo)));

                        AlgoConflictListViewModel vAlgo = new AlgoConflictListViewModel(counter, 0, 0, 0, options);
                        viewAlgos.Add(vAlgo);
                        counter++;
                    }

                    ListView_Algorithm.ItemsSource         = viewAlgos;
                    TabItem_Algorithm.Header               = "Algorithm (" + viewAlgos.Count().ToString() + ")";
                    TabItem_Conflict.Header                = "Conflict Algorithm";
                    TabItem_ConflictIdentical.Header       = "Conflict but identical";
                    #endregion
                    break;

                case ConflictModel.AlgoPartNumConflict:
                    #region Conflict Model : Conflict Partnum
                    // Part-number conflicts are split by the row's TotalDifferentAlgo. Rows with
                    // any differing option go to the Conflict tab, and the rest go to the
                    // identical tab.
                    List<AlgoConflictListViewModel> diffOption   = new List<AlgoConflictListViewModel>();
                    List<AlgoConflictListViewModel> identicalOption = new List<AlgoConflictListViewModel>();
                    foreach (KeyValuePair<string, JPBusinessLayerM.Algorithm.ConflictAlgorithm> pair in algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms)
                    {
                        // The pair count goes into the part-number count slot here. The device
                        // case below puts it in the total slot instead.
                        AlgoConflictListViewModel vAlgo = new AlgoConflictListViewModel(counter, 0, pair.Value.AlgoProgramPairs.Count, 0, pair.Value.AlgoProgramPairs);
                        if(vAlgo.TotalDifferentAlgo > 0)
                            diffOption.Add(vAlgo);
                        else
                            identicalOption.Add(vAlgo);

                        // counter runs across both lists, so row numbers in each tab can skip
                        // values. If rows 1 and 3 differ and row 2 is identical, the Conflict tab
                        // shows 1 and 3 and the identical tab shows 2.
                        counter++;
                    }

                    ListView_ConflictAlgorithm.ItemsSource         = diffOption;
                    TabItem_Conflict.Header                        = "Conflict Algorithm (" + diffOption.Count().ToString() + ")";
                    ListView_ConflictAlgorithmIdentical.ItemsSource = identicalOption;
                    TabItem_ConflictIdentical.Header                = "Conflict but identical (" + identicalOption.Count().ToString() + ")";
                    // The Algorithm header loses its count here, while its ListView keeps the rows
                    // from any earlier view.
                    TabItem_Algorithm.Header                       = "Algorithm";
                    #endregion
                    break;

                case ConflictModel.AlgoDeviceConflict:
                    #region Conflict Model : Conflict Device
                    List<AlgoConflictListViewModel> deviceDifferent  = new List<AlgoConflictListViewModel>();
                    List<AlgoConflictListViewModel> deviceIdentical = new List<AlgoConflictListViewModel>();
                    // Same split as the part-number case, applied to conflicts keyed by device
                    // name.
                    foreach (KeyValuePair<string, JPBusinessLayerM.Algorithm.ConflictAlgorithm> pair in algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms)
                    {
                        AlgoConflictListViewModel vAlgo = new AlgoConflictListViewModel(counter, pair.Value.AlgoProgramPairs.Count, 0, 0, pair.Value.AlgoProgramPairs);
                        if (vAlgo.TotalDifferentAlgo > 0)
                            deviceDifferent.Add(vAlgo);
                        else
                            deviceIdentical.Add(vAlgo);

                        counter++;
                    }

                    ListView_ConflictAlgorithm.ItemsSource          = deviceDifferent;
                    TabItem_Conflict.Header                         = "Conflict Algorithm (" + deviceDifferent.Count().ToString() + ")";
                    ListView_ConflictAlgorithmIdentical.ItemsSource = deviceIdentical;
                    TabItem_ConflictIdentical.Header                = "Conflict but identical (" + deviceIdentical.Count().ToString() + ")";
                    TabItem_Algorithm.Header                        = "Algorithm";
                    #endregion
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// button handle function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonClick_AnalyzeCompareGoldenLibrary(object sender, RoutedEventArgs e)
        {
            long invalidDb                               = 0;
            JPBusinessLayerM.Algorithm.AlgoDatabaseManager algoDbManagerTemp = new JPBusinessLayerM.Algorithm.AlgoDatabaseManager();
            foreach (SelectedProgramViewModel treeVewItem in _selectedProgram)
            {
                // Folder entries are skipped. Only file items carry a .dat path.
                if (!treeVewItem.IsFolder)
                {
                    algoDbManagerTemp.LoadDatabaseWithAlternate(treeVewItem.DatFullPath);
                    if (!algoDbManagerTemp.IsValidDatabaseHeader())
                    {
                        invalidDb++;
                    }
                }
            }

            JPBusinessLayerM.Library.AlgoLibraryManager algoLibraryManager = new JPBusinessLayerM.Library.AlgoLibraryManager();
            algoLibraryManager.LoadLibrary(JPBusinessLayerM.Library.LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder);
            // The comparison result replaces _algoManagerMerged, so every later view, save or row
            // double-click works on the compared set.
            _algoManagerMerged = algoLibraryManager.CompareAlgorithm(algoDbManagerTemp);

            JPBusinessLayerM.Algorithm.AlgoConflictManager conflictManager = _algoManagerMerged.AlgoConflictManager;
            TextBlock_TotalLoadedAlgo.Text                = _algoManagerMerged.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text           = _algoManagerMerged.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text        = _algoManagerMerged.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text                   = _algoManagerMerged.AlgoMapTable.OcvAlgos.Count.ToString();
            TextBlock_TotalDeviceConflict.Text            = conflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text        = conflictManager.TotalPartNumConflict.ToString();
            // The unique device conflict count is the number of device keys. TotalDeviceConflict
            // comes from the conflict manager itself.
            TextBlock_TotalUniqueDeviceConflict.Text      = conflictManager.DeviceConflictAlgorithms.Count.ToString();
        }

        private void OnButtonClick_DeleteSelectedDatabase(object sender, RoutedEventArgs e)
        {
            // Removes the highlighted row. With nothing selected, SelectedItem is null and
            // List.Remove finds nothing to remove.
            SelectedProgramViewModel selectedItem = (SelectedProgramViewModel)ListView_SelectedProgram.SelectedItem;
            _selectedProgram.Remove(selectedItem);
            ListView_SelectedProgram.Items.Refresh();
        }

        /// <summary>
        /// Uses every top-level .plx item of the tree that is not in the selection as the golden
        /// set, loads the selected programs separately, and compares the two.
        /// </summary>
        private void OnButtonClick_AnalyzeAlgorithm(object sender, RoutedEventArgs e)
        {

            JPBusinessLayerM.Library.AlgoLibraryManager algoLibraryManager = new JPBusinessLayerM.Library.AlgoLibraryManager();
            List<string> loadedDb = new List<string>();
            // Only TreeView_Library.Items is walked, which holds the top-level entries. Files
            // inside expanded subfolders are not loaded as golden databases.
            foreach (TreeViewItem treeVewItem in TreeView_Library.Items)
            {
                SelectedProgramViewModel data = (SelectedProgramViewModel)treeVewItem.Tag;
                // Skips folders, programs already in the selection, and items whose .dat path is
                // empty. It also skips any .dat path already loaded, since several .plx files can
                // map to the same .dat path.
                if (!data.IsFolder &&
                    !_selectedProgram.Contains(data) &&
                    data.DatFullPath != string.Empty &&
                    !loadedDb.Contains(data.DatFullPath))
                {

                    algoLibraryManager.LoadGoldenDatabase(data.DatFullPath);
                    loadedDb.Add(data.DatFullPath);
                }
            }

            JPBusinessLayerM.Algorithm.AlgoDatabaseManager algoDbManager = new JPBusinessLayerM.Algorithm.AlgoDatabaseManager();
            foreach (SelectedProgramViewModel selectedProg in _selectedProgram)
            {
                // Selected programs with an empty .dat path are skipped here as well. No header
                // validation is done on this path.
                if (!selectedProg.IsFolder && selectedProg.DatFullPath != string.Empty)
                {
                    algoDbManager.LoadDatabaseWithAlternate(selectedProg.DatFullPath);
                }
            }
            _algoManagerMerged = algoLibraryManager.CompareAlgorithm(algoDbManager);

            JPBusinessLayerM.Algorithm.AlgoConflictManager conflictManager = _algoManagerMerged.AlgoConflictManager;
            TextBlock_TotalLoadedAlgo.Text                = _algoManagerMerged.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text           = _algoManagerMerged.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text        = _algoManagerMerged.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text                   = _algoManagerMerged.AlgoMapTable.OcvAlgos.Count.ToString();
            TextBlock_TotalDeviceConflict.Text            = conflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text        = conflictManager.TotalPartNumConflict.ToString();
            TextBlock_TotalUniqueDeviceConflict.Text      = conflictManager.DeviceConflictAlgorithms.Count.ToString();
        }

        /// <summary>
        /// Merges the selected programs' databases into a fresh manager with no golden library
        /// comparison. It reports how many loads failed the header check.
        /// </summary>
        private void OnButtonClick_AnalyzeMergeAlgorithm(object sender, RoutedEventArgs e)
        {
            long invalidDb                               = 0;
            // The manager is replaced before loading, so the results of an earlier analysis are
            // discarded even if no program is selected.
            _algoManagerMerged = new JPBusinessLayerM.Algorithm.AlgoDatabaseManager();
            foreach (SelectedProgramViewModel treeVewItem in _selectedProgram)
            {
                if (!treeVewItem.IsFolder)
                {
                    _algoManagerMerged.LoadDatabaseWithAlternate(treeVewItem.DatFullPath);
                    // IsValidDatabaseHeader is checked right after each load, so each invalid file
                    // adds one to the count.
                    if (!_algoManagerMerged.IsValidDatabaseHeader())
                    {
                        invalidDb++;
                    }
                }
            }
            
            // The message is shown only when at least one header failed. The summary is filled in
            // either way.
            if (invalidDb > 0)
            {
                MessageBox.Show("Found " + invalidDb.ToString() + " invalid .dat file header tag.");
            }

            JPBusinessLayerM.Algorithm.AlgoConflictManager conflictManager = _algoManagerMerged.AlgoConflictManager;
            TextBlock_TotalLoadedAlgo.Text                = _algoManagerMerged.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text           = _algoManagerMerged.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text        = _algoManagerMerged.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text                   = _algoManagerMerged.AlgoMapTable.OcvAlgos.Count.ToString();
            TextBlock_TotalDeviceConflict.Text            = conflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text        = conflictManager.TotalPartNumConflict.ToString();
            TextBlock_TotalUniqueDeviceConflict.Text      = conflictManager.DeviceConflictAlgorithms.Count.ToString();
        }

        /// <summary>
        /// Merges every top-level .plx item in the tree into a fresh manager, whether or not it is
        /// selected. Files in subfolders are not included, and unlike the merge handler, no message
        /// reports invalid headers.
        /// </summary>
        private void OnButtonClick_AnalyzeAllAlgorithm(object sender, RoutedEventArgs e)
        {
            long invalidDb                               = 0;
            _algoManagerMerged = new JPBusinessLayerM.Algorithm.AlgoDatabaseManager();
            foreach (TreeViewItem treeVewItem in TreeView_Library.Items)
            {
                SelectedProgramViewModel data = (SelectedProgramViewModel)treeVewItem.Tag;
                if (!data.IsFolder)
                {
                    // Unlike OnButtonClick_AnalyzeAlgorithm, there is no empty-path check, so
                    // every top-level file item's DatFullPath is passed on as is.
                    _algoManagerMerged.LoadDatabaseWithAlternate(data.DatFullPath);
                    if (!_algoManagerMerged.IsValidDatabaseHeader())
                    {
                        invalidDb++;
                    }
                }
            }

            JPBusinessLayerM.Algorithm.AlgoConflictManager conflictManager = _algoManagerMerged.AlgoConflictManager;
            TextBlock_TotalLoadedAlgo.Text                = _algoManagerMerged.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text           = _algoManagerMerged.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text        = _algoManagerMerged.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text                   = _algoManagerMerged.AlgoMapTable.OcvAlgos.Count.ToString();
            TextBlock_TotalDeviceConflict.Text            = conflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text        = conflictManager.TotalPartNumConflict.ToString();
            TextBlock_TotalUniqueDeviceConflict.Text      = conflictManager.DeviceConflictAlgorithms.Count.ToString();
        }

        private void TreeView1_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Exports the whole merged manager. The folder dialog starts at the selected golden
        /// library folder.
        /// </summary>
        private void OnButtonClick_SaveTotalLoadedAlgo(object sender, RoutedEventArgs e)
        {
            string exportFolder = JPBusinessLayerM.Library.LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder;

            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath                             = exportFolder;
            Forms.DialogResult result                    = dlg.ShowDialog();
            if ((result == Forms.DialogResult.Yes) || (result == Forms.DialogResult.OK))
            {
                exportFolder         = dlg.SelectedPath;
                // Any file anywhere below the chosen folder, including in subfolders, counts as
                // not empty and triggers the confirmation.
                bool isExportFolderEmpty = !System.IO.Directory.EnumerateFiles(exportFolder, "*", System.IO.SearchOption.AllDirectories).Any();
                if (!isExportFolderEmpty)
                {
                    MessageBoxResult msgBoxResult = MessageBox.Show("Folder already have algorithm. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Answering No ends the export with no message and nothing written.
                    if (msgBoxResult == MessageBoxResult.Yes)
                    {
                        _algoManagerMerged.WriteToJetAlgoLibrary(exportFolder);
                        MessageBox.Show("Export success to " + exportFolder + ".");
                    }
                }
                else
                {
                    _algoManagerMerged.WriteToJetAlgoLibrary(exportFolder);
                    MessageBox.Show("Export success to " + exportFolder + ".");
                }
            }
        }

        /// <summary>
        /// Same flow as the full export, but only algorithms that have a part number are written.
        /// </summary>
        private void OnButtonClick_SaveTotalAlgoWithPartnum(object sender, RoutedEventArgs e)
        {
            string exportFolder = JPBusinessLayerM.Library.LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder;

            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath                             = exportFolder;
            Forms.DialogResult result                    = dlg.ShowDialog();
            if ((result == Forms.DialogResult.Yes) || (result == Forms.DialogResult.OK))
            {
                exportFolder         = dlg.SelectedPath;
                bool isExportFolderEmpty = !System.IO.Directory.EnumerateFiles(exportFolder, "*", System.IO.SearchOption.AllDirectories).Any();
                if (!isExportFolderEmpty)
                {
                    MessageBoxResult msgBoxResult = MessageBox.Show("Folder already have algorithm. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (msgBoxResult == MessageBoxResult.Yes)
                    {
                        _algoManagerMerged.WriteAlgoWithPartnumToJetAlgoLibrary(exportFolder);
                        MessageBox.Show("Export success to " + exportFolder + ".");
                    }
                }
                else
                {
                    _algoManagerMerged.WriteAlgoWithPartnumToJetAlgoLibrary(exportFolder);
                    MessageBox.Show("Export success to " + exportFolder + ".");
                }
            }
        }

        /// <summary>
        /// Same flow again, writing only the algorithms without a part number.
        /// </summary>
        private void OnButtonClick_SaveTotalAlgoWithoutPartnum(object sender, RoutedEventArgs e)
        {
            string exportFolder = JPBusinessLayerM.Library.LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder;

            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath                             = exportFolder;
            Forms.DialogResult result                    = dlg.ShowDialog();
            if ((result == Forms.DialogResult.Yes) || (result == Forms.DialogResult.OK))
            {
                exportFolder         = dlg.SelectedPath;
                bool isExportFolderEmpty = !System.IO.Directory.EnumerateFiles(exportFolder, "*", System.IO.SearchOption.AllDirectories).Any();
                if (!isExportFolderEmpty)
                {
                    MessageBoxResult msgBoxResult = MessageBox.Show("Folder already have algorithm. Do you want to continue?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (msgBoxResult == MessageBoxResult.Yes)
                    {
                        _algoManagerMerged.WriteAlgoWithoutPartnumToJetAlgoLibrary(exportFolder);
                        MessageBox.Show("Export success to " + exportFolder + ".");
                    }
                }
                else
                {
                    _algoManagerMerged.WriteAlgoWithoutPartnumToJetAlgoLibrary(exportFolder);
                    MessageBox.Show("Export success to " + exportFolder + ".");
                }
            }
        }

        /// <summary>
        /// Deletes the folder itself together with all of its files and subfolders, not just its
        /// contents.
        /// </summary>
        private void ClearFolder(string FolderName)
        {
            System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(FolderName);

            dir.Delete(true);
        }

        /// <summary>
        /// Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_Algorithm_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Rows from the Algorithm tab open with 0 for both extra arguments. ShowDialog blocks
            // until the visualizer closes.
            if (ListView_Algorithm.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow conflictView = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)ListView_Algorithm.SelectedItem;
                conflictView.Reset(viewModel.Algorithms, 0, 0);
                conflictView.ShowDialog();
            }
        }

        private void ListView_ConflictAlgorithm_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListView_ConflictAlgorithm.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow conflictView = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)ListView_ConflictAlgorithm.SelectedItem;
                // The two conflict tabs pass 1 and the row's OcvOptionValue, so both open the
                // visualizer the same way.
                conflictView.Reset(viewModel.Algorithms, 1, viewModel.OcvOptionValue);
                conflictView.ShowDialog();
            }
        }

        private void ListView_ConflictAlgorithmIdentical_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListView_ConflictAlgorithmIdentical.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow conflictView = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)ListView_ConflictAlgorithmIdentical.SelectedItem;
                conflictView.Reset(viewModel.Algorithms, 1, viewModel.OcvOptionValue);
                conflictView.ShowDialog();
            }
        }
    }
}
