/*
 * Compares the algorithm database linked to a chosen PLX program against the local golden and seed
 * libraries, shows the outcome as summary counts and tabbed lists, and writes selected groups back
 * into the golden library folder. CompareGoldenLibrary loads the program's database into
 * _selectedDatabase, stores the comparison result in _resultDbManager, and calls
 * CreateConflictListView four times to fill the tabs. Every save handler writes from
 * _resultDbManager into the selected library folder. On success it reloads LocalGoldenLibrary and
 * reruns the comparison, so the tabs reflect the updated library. Double-clicking a row opens
 * AlgoConflictVisualizerWindow, and the header check boxes set or clear a selection flag on every
 * row of one list.
 */
using JPBusinessLayerM.Library;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Algorithm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for GoldenLibraryBuilder.xaml
    /// </summary>
    public partial class GoldenLibraryBuilder : UserControl
    {
        /// <summary>
        /// Selects which collection CreateConflictListView turns into rows and which list, tab
        /// header and count it fills. The first four members all feed ListView_Algorithm. The last
        /// three feed the part-number conflict tab, the two device-type tabs, and the OCV conflict
        /// tab.
        /// </summary>
        private enum ConflictModel
        {
            TotalAlgo,
            AlgoWithPartNum,
            AlgoWithoutPartNum,
            AlgoOcv,
            AlgoPartNumConflict,
            AlgoDeviceConflict,
            AlgoOCVConflict,
        }

        /// <summary>
        /// Outcome of the most recent comparison, and the source for every View and Save handler.
        /// It is null until CompareGoldenLibrary or Combobox_OCVConflictOptions assigns it, and
        /// each comparison replaces it. Those handlers therefore act on whatever comparison ran
        /// last.
        /// </summary>
        private JPBusinessLayerM.Algorithm.AlgoDatabaseManager _resultDbManager = null;
        /// <summary>
        /// Database loaded from the selected program's DatFullPath; the conflict-only save handlers
        /// pass its AlgoMapTable to the writer and test it for null first. OnButtonClick_RenameOcv
        /// also replaces it, with a manager that has only run RenameOCV_Dat. After a rename, the
        /// null test passes even though that manager never took part in a comparison.
        /// </summary>
        private JPBusinessLayerM.Algorithm.AlgoDatabaseManager _selectedDatabase = null;

        /// <summary>
        /// Writes the device-type conflicts into jetAlgoLibPath, using the history folder and the
        /// program database's map table. On success it reloads the golden library and reruns the
        /// comparison. Call it only after a comparison has set both _resultDbManager and
        /// _selectedDatabase.
        /// </summary>
        private void AlgoConflictImplementation(string jetAlgoLibPath, string jetAlgoLibHistoryPath)
        {
            bool successSave =
                    _resultDbManager.WriteAlgoDeviceConflictToJetAlgoLibrary(jetAlgoLibPath, jetAlgoLibHistoryPath,
                    _selectedDatabase.AlgoMapTable);
            if (successSave)
            {
                // Reload must come before CompareGoldenLibrary, because the comparison reads
                // LocalGoldenLibrary.Instance.LibraryManager. Reversed, the new result would still
                // be measured against the library as it was before the write.
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        /// <summary>
        /// Validates the selected program, loads its database, compares it with the golden and seed
        /// libraries, and rebuilds every summary count, list and tab header from the new result. If
        /// no program is selected or its database path is empty, it shows a message and returns. In
        /// that case the previous _selectedDatabase and _resultDbManager stay as they were.
        /// </summary>
        private void CompareGoldenLibrary()
        {
            if (this.UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program to compare golden library.");
                return;
            }
            string filepath = this.UserControl_ProgramBrowser.SelectedProgram.DatFullPath;
            if (filepath == string.Empty)
            {
                MessageBox.Show("This program does not link to any database.");
                return;
            }

            // A fresh manager is created on every run, so no loaded state from an earlier program
            // is reused. LoadDatabaseWithAlternate reads the database at filepath.
            _selectedDatabase = new JPBusinessLayerM.Algorithm.AlgoDatabaseManager();
            _selectedDatabase.LoadDatabaseWithAlternate(filepath);

            // When unlinked algorithms are included, the comparison runs without a PLX parser (a
            // null third argument). Otherwise the program's PLX file is parsed and passed in, and
            // only that branch can load component images.
            if (this.CheckBox_IncludeUnlinkAlgo.IsChecked.Value == true)
            {
                _resultDbManager = LocalGoldenLibrary.Instance.LibraryManager.CompareAlgorithm(_selectedDatabase,
                    LocalSeedLibrary.Instance.LibraryManager, null);
            }
            else
            {
                JPBusinessLayerM.Plx.PlxFileParser plxParser = new JPBusinessLayerM.Plx.PlxFileParser();
                plxParser.LoadFromFile(this.UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);

                if (CheckBox_SaveAlgoImage.IsChecked == true && this.CheckBox_SaveAlgoImage.IsChecked.HasValue == true)
                {
                    // Images are read from two configured ActiveV510Path locations: its RootFolder
                    // with \rep appended (a RootFolder of X:\Root gives X:\Root\rep) and its
                    // AlgorithmImage path. The parser loads them before
                    // _selectedDatabase.LoadComponentImage takes them from the parser.
                    plxParser.LoadComponentImage(JPBusinessLayerM.Application.ConfigReader.Instance.Config.ActiveV510Path.RootFolder
                       + "\\rep", JPBusinessLayerM.Application.ConfigReader.Instance.Config.ActiveV510Path.AlgorithmImage);

                    _selectedDatabase.LoadComponentImage(plxParser);
                }

                _resultDbManager = LocalGoldenLibrary.Instance.LibraryManager.CompareAlgorithm(_selectedDatabase,
                    LocalSeedLibrary.Instance.LibraryManager, plxParser);
            }

            // Three counts come straight from the result: total algorithms, algorithms without a
            // part number, and OCV algorithms.
            var conflictManager = _resultDbManager.AlgoConflictManager;
            this.TextBlock_TotalLoadedAlgo.Text = _resultDbManager.Algorithms.Count.ToString();
            this.TextBlock_TotalAlgoWithoutPartnum.Text = _resultDbManager.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            this.TextBlock_TotalOcvAlgo.Text = _resultDbManager.AlgoMapTable.OcvAlgos.Count.ToString();
            // TotalDeviceConflict comes from the conflict manager.
            // TextBlock_TotalUniqueDeviceConflict is later set to the number of device-conflict
            // rows whose TotalDifferentAlgo is above zero, so the two numbers can differ.
            this.TextBlock_TotalDeviceConflict.Text = conflictManager.TotalDeviceConflict.ToString();
            // These three counts are cleared here and then set again by the matching
            // CreateConflictListView calls below.
            this.TextBlock_TotalAlgoWithPartnum.Text = null;
            this.TextBlock_TotalPartNumberConflict.Text = null;
            this.TextBlock_TotalUniqueDeviceConflict.Text = null;
            // The four calls below set all five lists and their headers again. ListView_Algorithm
            // ends up showing the with-part-number view, whichever View button filled it before.
            this.ListView_Algorithm.ItemsSource = null;
            this.ListView_ConflictAlgorithm.ItemsSource = null;
            this.ListView_ConflictAlgorithmIdentical.ItemsSource = null;
            this.ListView_PartnumConflictAlgorithm.ItemsSource = null;
            this.ListView_OCVConflictAlgorithm.ItemsSource = null;
            this.TabItem_Algorithm.Header = "Algorithm";
            this.TabItem_Conflict.Header = "Device type conflict";
            this.TabItem_PartnumConflict.Header = "Part number conflict";
            this.TabItem_OCVConflict.Header = "OCV already exists";
            this.TabItem_ConflictIdentical.Header = "Device type conflict but identical";
            // Each call focuses its own tab, so after these four calls the OCV conflict tab has
            // focus unless one of the checks below moves it.
            CreateConflictListView(ConflictModel.AlgoWithPartNum, _resultDbManager);
            CreateConflictListView(ConflictModel.AlgoDeviceConflict, _resultDbManager);
            CreateConflictListView(ConflictModel.AlgoPartNumConflict, _resultDbManager);
            CreateConflictListView(ConflictModel.AlgoOCVConflict, _resultDbManager);

            // A later Focus call overrides an earlier one, which gives this priority: the
            // algorithm tab if any algorithm has a part number, else the part-number tab, else the
            // device tab, else the OCV tab. Example: 0 with part number, 2 part-number conflicts
            // and 5 device conflicts leave focus on the part-number tab.
            if (conflictManager.DeviceConflictAlgorithms.Count > 0)
            {
                this.TabItem_Conflict.Focus();
            }
            if (conflictManager.TotalPartNumConflict > 0)
            {
                this.TabItem_PartnumConflict.Focus();
            }
            if (_resultDbManager.AlgoMapTable.AlgoWithPartnum.Count > 0)
            {
                this.TabItem_Algorithm.Focus();
            }
        }


        private void OnButtonClick_CompareGoldenLibrary(object sender, RoutedEventArgs e)
        {
            CompareGoldenLibrary();
        }

        /// <summary>
        /// The View buttons redraw one list from the stored _resultDbManager without rerunning the
        /// comparison. They show the last comparison, or the empty manager created by
        /// Combobox_OCVConflictOptions.
        /// </summary>
        private void OnButtonClick_ViewAnalyzeTotal(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.TotalAlgo, _resultDbManager);
        }

        private void OnButtonClick_ViewAnalyzeWithPartNum(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoWithPartNum, _resultDbManager);
        }

        private void OnButtonClick_ViewAnalyzeWithoutPartNum(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoWithoutPartNum, _resultDbManager);
        }

        private void OnButtonClick_ViewAnalyzeOcv(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoOcv, _resultDbManager);
        }

        private void OnButtonClick_ViewAnalyzePartNumConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoPartNumConflict, _resultDbManager);
        }

        private void OnButtonClick_ViewAnalyzeDeviceConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoDeviceConflict, _resultDbManager);
        }

        private void OnButtonClick_ViewAnalyzeOCVConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoOCVConflict, _resultDbManager);
        }

        /// <summary>
        /// Rewrites OCV names in the selected program's database through RenameOCV_Dat, after the
        /// same program and path checks as CompareGoldenLibrary. It replaces _selectedDatabase but
        /// not _resultDbManager and refreshes no list, so the tabs keep showing the previous
        /// comparison until it is run again.
        /// </summary>
        private void OnButtonClick_RenameOcv(object sender, RoutedEventArgs e)
        {
            if (this.UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program to compare golden library.");
                return;
            }
            string filepath = this.UserControl_ProgramBrowser.SelectedProgram.DatFullPath;
            if (filepath == string.Empty)
            {
                MessageBox.Show("This program does not link to any database.");
                return;
            }

            _selectedDatabase = new JPBusinessLayerM.Algorithm.AlgoDatabaseManager();
            _selectedDatabase.RenameOCV_Dat(filepath);
        }

        /// <summary>
        /// Builds one AlgoConflictListViewModel per entry of the collection chosen by model, sorts
        /// the rows by DeviceName, binds them to the matching list, header and count, then focuses
        /// that tab. count numbers rows in source order before sorting, so the numbers do not
        /// follow the displayed order. Sources B then A show as A(2), B(1).
        /// </summary>
        private void CreateConflictListView(ConflictModel model, JPBusinessLayerM.Algorithm.AlgoDatabaseManager algoDbManager)
        {
            List<AlgoConflictListViewModel> viewModels = new List<AlgoConflictListViewModel>();
            int count = 1;
            switch (model)
            {
                case ConflictModel.TotalAlgo:
                    foreach (var algo in algoDbManager.Algorithms)
                    {
                        int deviceConflictResult = 0;
                        int partNumConflictResult = 0;
                        List<AlgorithmProgramPair> algoProgramPairs = null;
                        // If this algorithm's DeviceName has a device-type conflict, the
                        // conflict's pair count and pairs are taken for the row.
                        if (algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms.ContainsKey(algo.DeviceName)
                            == true)
                        {
                            deviceConflictResult = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[algo.DeviceName].AlgoProgramPairs.Count();
                            algoProgramPairs = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[algo.DeviceName].AlgoProgramPairs;
                        }
                        // Only the first user part number found in PartNumConflictAlgorithms is
                        // used, and its pairs replace any device-conflict pairs taken above;
                        // deviceConflictResult keeps its count. Example: a 3-pair device conflict
                        // plus a 2-pair part-number conflict give counts 3 and 2, and the row
                        // lists the 2 part-number pairs.
                        foreach (var partnum in algo.UserPartNum)
                        {
                            if (algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms.ContainsKey(partnum) == true)
                            {
                                partNumConflictResult = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[partnum].AlgoProgramPairs.Count();
                                algoProgramPairs = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[partnum].AlgoProgramPairs;
                                break;
                            }
                        }

                        // With no conflict of either kind, the row gets a single pair made of the
                        // algorithm and its program name, so it still has something to show.
                        if (algoProgramPairs == null)
                        {
                            algoProgramPairs = new List<AlgorithmProgramPair>();
                            algoProgramPairs.Add(
                                new AlgorithmProgramPair(algo, algoDbManager.GetProgramName(algo)));
                        }

                        // The OCV figure is the total number of OCV conflict entries, not a count
                        // for this algorithm, so every row in this view gets the same value.
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(count,
                            deviceConflictResult, partNumConflictResult,
                            algoDbManager.AlgoConflictManager.OcvConflictAlgorithms.Count(),
                            algoProgramPairs);
                        viewModels.Add(viewModel);
                        count++;
                    }

                    // The header counts every row built, which is one per algorithm in the result;
                    // this view updates no summary text block.
                    var result = viewModels.OrderBy(o => { return o.DeviceName; }).ToList();
                    this.ListView_Algorithm.ItemsSource = result;
                    this.TabItem_Algorithm.Header = "Total Algorithm (" + viewModels.Count.ToString() + ")";
                    this.TabItem_Algorithm.Focus();

                    break;

                case ConflictModel.AlgoWithPartNum:
                    // Each algorithm in the map's with-part-number table becomes one row with zero
                    // conflict counts and a single pair of itself and its program name.
                    foreach (var pair in algoDbManager.AlgoMapTable.AlgoWithPartnum)
                    {
                        List<AlgorithmProgramPair> algoProgramPairs = new List<AlgorithmProgramPair>();
                        algoProgramPairs.Add(
                            new AlgorithmProgramPair(pair.Value, algoDbManager.GetProgramName(pair.Value)));

                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(count,
                                0, 0, 0, algoProgramPairs);
                        viewModels.Add(viewModel);
                        count++;
                    }
                    var listdevices = viewModels.OrderBy(o => { return o.DeviceName; }).ToList();
                    this.ListView_Algorithm.ItemsSource = listdevices;
                    this.TabItem_Algorithm.Header = "New Device Type (" + viewModels.Count.ToString() + ")";
                    this.TabItem_Algorithm.Focus();
                    // Sorting keeps every row, so this equals viewModels.Count.
                    // CompareGoldenLibrary clears this text and then relies on this case to set
                    // it.
                    this.TextBlock_TotalAlgoWithPartnum.Text = listdevices.Count.ToString();
                    break;
                case ConflictModel.AlgoWithoutPartNum:
                    // Builds rows of the same shape as the with-part-number case, but from
                    // AlgoWithoutPartnum. No summary text is updated here.
                    foreach (var pair in algoDbManager.AlgoMapTable.AlgoWithoutPartnum)
                    {
                        List<AlgorithmProgramPair> algoProgramPairs = new List<AlgorithmProgramPair>();
                        algoProgramPairs.Add(
                            new AlgorithmProgramPair(pair.Value, algoDbManager.GetProgramName(pair.Value)));

                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(count,
                                0, 0, 0, algoProgramPairs);
                        viewModels.Add(viewModel);
                        count++;
                    }
                    var list = viewModels.OrderBy(o => { return o.DeviceName; }).ToList();
                    this.ListView_Algorithm.ItemsSource = list;
                    this.TabItem_Algorithm.Header = "New Device Type without part number (" + viewModels.Count.ToString() + ")";
                    this.TabItem_Algorithm.Focus();
                    break;
                case ConflictModel.AlgoOcv:
                    // OCV map entries wrap the algorithm, so rows and program names are taken from
                    // pair.Value.Algo.
                    foreach (var pair in algoDbManager.AlgoMapTable.OcvAlgos)
                    {
                        List<AlgorithmProgramPair> algoProgramPairs = new List<AlgorithmProgramPair>();
                        algoProgramPairs.Add(
                            new AlgorithmProgramPair(pair.Value.Algo, algoDbManager.GetProgramName(pair.Value.Algo)));

                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(count,
                                0, 0, 0, algoProgramPairs);
                        viewModels.Add(viewModel);
                        count++;
                    }

                    var ocvlist = viewModels.OrderBy(o => { return o.DeviceName; }).ToList();
                    this.ListView_Algorithm.ItemsSource = ocvlist;
                    this.TabItem_Algorithm.Header = "New OCV Device Type (" + viewModels.Count.ToString() + ")";
                    this.TabItem_Algorithm.Focus();
                    break;
                // Every OCV conflict becomes a row whose OCV count is its own pair count, and the
                // conflict object is handed to the view model. No rows are filtered out, so the
                // header and TextBlock_TotalOCVConflict show the same number.
                case ConflictModel.AlgoOCVConflict:
                    {
                        List<AlgoConflictListViewModel> conflictViewModel = new List<AlgoConflictListViewModel>();
                        foreach (var conflict in algoDbManager.AlgoConflictManager.OcvConflictAlgorithms)
                        {
                            AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(count,
                                0,
                                0,
                                conflict.Value.AlgoProgramPairs.Count,
                                conflict.Value.AlgoProgramPairs,
                                conflict.Value);
                            conflictViewModel.Add(viewModel);
                            count++;
                        }

                        var list1 = conflictViewModel.OrderBy(o => { return o.DeviceName; }).ToList();
                        this.ListView_OCVConflictAlgorithm.ItemsSource = list1;
                        this.TabItem_OCVConflict.Header = "OCV already exists (" + conflictViewModel.Count.ToString() + ")";
                        this.TabItem_OCVConflict.Focus();
                        TextBlock_TotalOCVConflict.Text = list1.Count.ToString();
                    }
                    break;
                // Rows are split on the view model's TotalDifferentAlgo, and only rows above zero
                // reach the part-number tab and its count. count advances for every conflict, so
                // with three conflicts where the second has no difference, the shown rows are
                // numbered 1 and 3.
                case ConflictModel.AlgoPartNumConflict:
                    {
                        List<AlgoConflictListViewModel> conflictViewModel = new List<AlgoConflictListViewModel>();
                        List<AlgoConflictListViewModel> nonConflictViewModels = new List<AlgoConflictListViewModel>();
                        // both list will only have unique device type
                        foreach (var conflict in algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms)
                        {
                            AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(count,
                                0,
                                conflict.Value.AlgoProgramPairs.Count,
                                0,
                                conflict.Value.AlgoProgramPairs,
                                conflict.Value);
                            if (viewModel.TotalDifferentAlgo > 0)
                            {
                                conflictViewModel.Add(viewModel);
                            }
                            else
                            {
                                nonConflictViewModels.Add(viewModel);
                            }
                            count++;
                        }

                        var list2 = conflictViewModel.OrderBy(o => { return o.DeviceName; }).ToList();
                        this.ListView_PartnumConflictAlgorithm.ItemsSource = list2;
                        this.TabItem_PartnumConflict.Header = "Part number using different device type (" + conflictViewModel.Count.ToString() + ")";
                        this.TabItem_PartnumConflict.Focus();
                        TextBlock_TotalPartNumberConflict.Text = list2.Count.ToString();
                    }
                    break;
                // Uses the same split as the part-number case, but both halves are shown. Rows
                // with differences go to ListView_ConflictAlgorithm and the rest to
                // ListView_ConflictAlgorithmIdentical. TextBlock_TotalUniqueDeviceConflict counts
                // only the rows with differences.
                case ConflictModel.AlgoDeviceConflict:
                    {
                        List<AlgoConflictListViewModel> conflictViewModel = new List<AlgoConflictListViewModel>();
                        List<AlgoConflictListViewModel> nonConflictViewModels = new List<AlgoConflictListViewModel>();
                        // both list will only have unique device type
                        foreach (var conflict in algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms)
                        {
                            AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(count,
                                conflict.Value.AlgoProgramPairs.Count,
                                0,
                                0,
                                conflict.Value.AlgoProgramPairs,
                                conflict.Value);
                            if (viewModel.TotalDifferentAlgo > 0)
                            {
                                conflictViewModel.Add(viewModel);
                            }
                            else
                            {
                                nonConflictViewModels.Add(viewModel);
                            }
                            count++;
                        }

                        var list3 = conflictViewModel.OrderBy(o => { return o.DeviceName; }).ToList();
                        this.ListView_ConflictAlgorithm.ItemsSource = list3;
                        this.TabItem_Conflict.Header = "Device type parameter different from golden library (" + conflictViewModel.Count.ToString() + ")";
                        var list4 = nonConflictViewModels.OrderBy(o => { return o.DeviceName; }).ToList();
                        this.ListView_ConflictAlgorithmIdentical.ItemsSource = list4;
                        this.TabItem_ConflictIdentical.Header = "Device type conflict but parameter identical (" + nonConflictViewModels.Count.ToString() + ")";
                        // Only the differing tab gets focus, even when every row lands in the
                        // identical tab.
                        this.TabItem_Conflict.Focus();
                        TextBlock_TotalUniqueDeviceConflict.Text = list3.Count.ToString();
                    }
                    break;
            }
        }


        /// <summary>
        /// Writes every loaded algorithm of the last comparison into the folder LocalGoldenLibrary
        /// reports as selected at click time.
        /// </summary>
        private void OnButtonClick_SaveTotalLoadedAlgo(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            bool successSave = _resultDbManager.WriteToJetAlgoLibrary(jetAlgoLibPath);
            if (successSave)
            {
                // The recomparison runs before the message. If the program selection was cleared
                // in the meantime, the user first sees CompareGoldenLibrary's prompt and then the
                // export message.
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        /// <summary>
        /// Writes new device types that have part numbers, and also those without one when unlinked
        /// algorithms are included.
        /// </summary>
        private void OnButtonClick_SaveTotalAlgoWithPartnum(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            // With image saving on, the comparison runs again first, so the result written comes
            // from a run that loaded the PLX component images into the program database. If
            // unlinked algorithms are included, that rerun takes the branch that skips images.
            if (CheckBox_SaveAlgoImage.IsChecked == true && this.CheckBox_SaveAlgoImage.IsChecked.HasValue)
            {
                CompareGoldenLibrary();
            }

            bool successSave = _resultDbManager.WriteAlgoWithPartnumToJetAlgoLibrary(jetAlgoLibPath);
            if (CheckBox_IncludeUnlinkAlgo.IsChecked.Value == true)
            {
                // The |= operator does not short-circuit, so the second write always runs, and
                // success means at least one write succeeded. For example, false then true gives
                // true, which triggers the reload.
                successSave |= _resultDbManager.WriteAlgoWithoutPartnumToJetAlgoLibrary(jetAlgoLibPath);
            }

            if (successSave)
            {
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            if (!successSave)
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        private void OnButtonClick_SaveTotalAlgoWithoutPartnum(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            bool successSave = _resultDbManager.WriteAlgoWithoutPartnumToJetAlgoLibrary(jetAlgoLibPath);
            if (successSave)
            {
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }
        /// <summary>
        /// Device-only export needs both the library folder and its history folder from the
        /// selected library entry.
        /// </summary>
        private void OnButtonClick_SaveDeviceConflictOnly(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            string jetAlgoLibHistoryPath = selectedLibraryFolder.LibraryHistoryFolder;
            // The writer takes the program database's map table, so _selectedDatabase must have
            // been set before this point.
            if (_selectedDatabase == null)
            {
                MessageBox.Show("Please compare golden library first.");
                return;
            }
            bool successSave =
                    _resultDbManager.WriteAlgoDeviceConflictToJetAlgoLibrary(jetAlgoLibPath, jetAlgoLibHistoryPath,
                    _selectedDatabase.AlgoMapTable);
            if (successSave)
            {
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        /// <summary>
        /// Alternate-type writes take the golden library's own LibraryMapTable rather than the
        /// program database's map. They do not touch _selectedDatabase, and no check for it is made
        /// here.
        /// </summary>
        private void OnButtonClick_SaveDeviceConflictAsAlternateType(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            bool successSave =
                    _resultDbManager.WriteAlgoDeviceConflictAsAlternateToJetAlgoLibrary(jetAlgoLibPath,
                    LocalGoldenLibrary.Instance.LibraryManager.LibraryMapTable);
            if (successSave)
            {
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        /// <summary>
        /// Writes only the part-number conflicts, matched against the program database's map table,
        /// so a set _selectedDatabase is required as in the device-only export.
        /// </summary>
        private void OnButtonClick_SavePartNumConflictOnly(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            if (_selectedDatabase == null)
            {
                MessageBox.Show("Please compare golden library first.");
                return;
            }
            bool successSave =
                    _resultDbManager.WritePartNumberConflictToJetAlgoLibrary(jetAlgoLibPath,
                    _selectedDatabase.AlgoMapTable);
            if (successSave)
            {
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        /// <summary>
        /// Writes the part-number conflicts as alternate types through
        /// WritePartNumConflictAsAlternateToJetAlgoLibrary, using the golden library's
        /// LibraryMapTable.
        /// </summary>
        private void OnButtonClick_SaveNewAlgoAsAlternateType(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            bool successSave =
                    _resultDbManager.WritePartNumConflictAsAlternateToJetAlgoLibrary(jetAlgoLibPath,
                    LocalGoldenLibrary.Instance.LibraryManager.LibraryMapTable);
            if (successSave)
            {
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        /// <summary>
        /// Writes only the OCV conflicts, again matched against the program database's map table
        /// after the _selectedDatabase check.
        /// </summary>
        private void OnButtonClick_SaveOCVConflictOnly(object sender, RoutedEventArgs e)
        {
            var selectedLibraryFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder;
            string jetAlgoLibPath = selectedLibraryFolder.LibraryFolder;
            if (_selectedDatabase == null)
            {
                MessageBox.Show("Please compare golden library first.");
                return;
            }
            bool successSave =
                    _resultDbManager.WriteOCVConflictToJetAlgoLibrary(jetAlgoLibPath,
                    _selectedDatabase.AlgoMapTable);
            if (successSave)
            {
                LocalGoldenLibrary.Instance.Reload();
                CompareGoldenLibrary();
                MessageBox.Show("Export success to " + jetAlgoLibPath + ".");
            }
            else
            {
                MessageBox.Show("No golden library is saved.");
            }
        }

        /// <summary>
        /// Reloads the golden library from the combo box's current item. Nothing happens when there
        /// is no selection or the item is not a LibraryPath.
        /// </summary>
        private void _ReloadSelectedLibrary()
        {
            var selectedLibrary = this.ComboBox_LibraryRootFolder.SelectedItem as JPBusinessLayerM.Application.LibraryPath;
            if (selectedLibrary != null)
            {
                LocalGoldenLibrary.Instance.Reload(selectedLibrary);
            }
        }

        private void OnButtonClick_ReloadLibrary(object sender, RoutedEventArgs e)
        {
            _ReloadSelectedLibrary();
        }

        /// <summary>
        /// Acts only when an item was added to the selection, and uses the first added item. A
        /// change that only removes items leaves the library as it is.
        /// </summary>
        private void ComboBox_LibraryRootFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var selectedLibrary = e.AddedItems[0] as JPBusinessLayerM.Application.LibraryPath;
                LocalGoldenLibrary.Instance.Reload(selectedLibrary);
            }
        }

        /// <summary>
        /// Applies the chosen option index to every row of ListView_ConflictAlgorithm, the
        /// device-conflict list. Rows opened from that list afterwards start the visualizer with
        /// this option.
        /// </summary>
        private void Combobox_OCVConflictOptions(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combobox = sender as ComboBox;
            // Leaves _resultDbManager non-null, so until a comparison runs the View buttons read
            // an empty manager.
            if (_resultDbManager == null)
            {
                _resultDbManager = new AlgoDatabaseManager();
            }
            // The null check lets this handler run before ListView_ConflictAlgorithm has been
            // assigned.
            if (ListView_ConflictAlgorithm != null)
            {
                List<AlgoConflictListViewModel> list = new List<AlgoConflictListViewModel>();
                foreach (AlgoConflictListViewModel listviewitem in ListView_ConflictAlgorithm.Items)
                {
                    listviewitem.OcvOptionValue = combobox.SelectedIndex;
                    list.Add(listviewitem);
                }
                // The rows are the same objects, but assigning a new list makes the ListView
                // rebuild its rows so the changed OcvOptionValue is displayed.
                ListView_ConflictAlgorithm.ItemsSource = list;
            }
        }

        /// <summary>
        /// Opens a modal visualizer for the row's algorithms with 0 and 0 as the last two
        /// arguments. The conflict lists pass 1 and the row's OcvOptionValue instead.
        /// </summary>
        private void ListView_Algorithm_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListView_Algorithm.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow window = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel selectedItem = ListView_Algorithm.SelectedItem as AlgoConflictListViewModel;
                window.Reset(selectedItem.Algorithms, 0, 0);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Only this list subscribes to Event_OnSaveAndExit, so an option chosen in the window is
        /// written back only for device-type conflicts. Because ShowDialog is modal, SelectedItem
        /// still names the opened row while the dialog is open.
        /// </summary>
        private void ListView_ConflictAlgorithm_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListView_ConflictAlgorithm.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow window = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel selectedItem = ListView_ConflictAlgorithm.SelectedItem as AlgoConflictListViewModel;
                window.Reset(selectedItem.Algorithms, 1, selectedItem.OcvOptionValue);
                window.Event_OnSaveAndExit += OnGetOcvConflictOption;
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Stores the option on the currently selected device-conflict row, then rebinds a copy of
        /// the items so the list shows the new value.
        /// </summary>
        private void OnGetOcvConflictOption(int option)
        {
            AlgoConflictListViewModel selectedItem = ListView_ConflictAlgorithm.SelectedItem as AlgoConflictListViewModel;
            selectedItem.OcvOptionValue = option;
            List<AlgoConflictListViewModel> list = new List<AlgoConflictListViewModel>();
            foreach (AlgoConflictListViewModel listviewitem in ListView_ConflictAlgorithm.Items)
            {
                list.Add(listviewitem);
            }
            ListView_ConflictAlgorithm.ItemsSource = list;
        }

        /// <summary>
        /// The part-number, identical and OCV lists open the same window in the same mode, but do
        /// not subscribe to the save event and take no option back.
        /// </summary>
        private void ListView_PartNumberConflict_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListView_PartnumConflictAlgorithm.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow window = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel selectedItem = ListView_PartnumConflictAlgorithm.SelectedItem as AlgoConflictListViewModel;
                window.Reset(selectedItem.Algorithms, 1, selectedItem.OcvOptionValue);
                window.ShowDialog();
            }
        }

        private void ListView_ConflictAlgorithmIdentical_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListView_ConflictAlgorithmIdentical.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow window = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel selectedItem = ListView_ConflictAlgorithmIdentical.SelectedItem as AlgoConflictListViewModel;
                window.Reset(selectedItem.Algorithms, 1, selectedItem.OcvOptionValue);
                window.ShowDialog();
            }
        }

        private void ListView_OCVConflict_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (ListView_OCVConflictAlgorithm.SelectedItem != null)
            {
                AlgoConflictVisualizerWindow window = new AlgoConflictVisualizerWindow();
                AlgoConflictListViewModel selectedItem = ListView_OCVConflictAlgorithm.SelectedItem as AlgoConflictListViewModel;
                window.Reset(selectedItem.Algorithms, 1, selectedItem.OcvOptionValue);
                window.ShowDialog();
            }
        }

        /// <summary>
        /// Select-all for the OCV conflict list: sets IsConflictAlgoSelected on each row currently
        /// in the list, and the unchecked handler below clears it.
        /// </summary>
        private void CheckBox_OCVConflictAlgo_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_OCVConflictAlgorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsConflictAlgoSelected = true;
            }
        }

        private void CheckBox_OCVConflictAlgo_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_OCVConflictAlgorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsConflictAlgoSelected = false;
            }
        }

        /// <summary>
        /// Select-all for the differing device-conflict list; the identical list has no such
        /// handler here.
        /// </summary>
        private void CheckBox_ConflictAlgo_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_ConflictAlgorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsConflictAlgoSelected = true;
            }
        }

        private void CheckBox_ConflictAlgo_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_ConflictAlgorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsConflictAlgoSelected = false;
            }
        }

        /// <summary>
        /// Select-all for the part-number conflict list, using the same IsConflictAlgoSelected
        /// flag.
        /// </summary>
        private void CheckBox_PartnumConflictAlgo_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_PartnumConflictAlgorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsConflictAlgoSelected = true;
            }
        }

        private void CheckBox_PartnumConflictAlgo_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_PartnumConflictAlgorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsConflictAlgoSelected = false;
            }
        }

        /// <summary>
        /// The algorithm list uses IsAlgorithmSelected instead of IsConflictAlgoSelected.
        /// </summary>
        private void CheckBox_AlgorithmList_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_Algorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsAlgorithmSelected = true;
            }
        }

        private void CheckBox_AlgorithmList_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in ListView_Algorithm.Items)
            {
                AlgoConflictListViewModel viewModel = (AlgoConflictListViewModel)item;
                viewModel.IsAlgorithmSelected = false;
            }
        }

        /// <summary>
        /// Checking the box only shows a reminder; whether images are loaded is decided later from
        /// IsChecked during the comparison and the with-part-number save.
        /// </summary>
        private void CheckBox_SaveImage_Checked(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("Before click Save To Golden Library, please load the board into AOI machine and run inspection once to save all images.");
        }

        private void CheckBox_SaveImage_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// InitializeComponent must run first so the named controls exist. GoldenLibraryPathsV2
        /// needs at least one entry, because the first one becomes the selected path and is loaded
        /// into LocalGoldenLibrary straight away.
        /// </summary>
        public GoldenLibraryBuilder()
        {
            InitializeComponent();
            this.ComboBox_LibraryRootFolder.ItemsSource = JPBusinessLayerM.Application.ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            JPGui.CommonUC.LibraryPathViewModel viewModel = new CommonUC.LibraryPathViewModel();
            viewModel.LibraryPaths = JPBusinessLayerM.Application.ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            viewModel.SelectedLibraryPath = JPBusinessLayerM.Application.ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2[0];
            this.ComboBox_LibraryRootFolder.DataContext = viewModel;
            LocalGoldenLibrary.Instance.Reload(viewModel.SelectedLibraryPath);
            // Shows the same AlgorithmImage path that CompareGoldenLibrary passes to the PLX
            // parser when loading component images.
            this.TextBox_ImagePath.Text = JPBusinessLayerM.Application.ConfigReader.Instance.Config.ActiveV510Path.AlgorithmImage;
        }
    }
}
