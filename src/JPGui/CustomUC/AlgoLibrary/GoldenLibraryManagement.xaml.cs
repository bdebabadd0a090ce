/*
 * Shows a summary of the loaded golden algorithm library and a list, sorted by device name, of its
 * algorithms or conflict groups, and lets the user rename OCV algorithms.
 * _RefreshGoldenLibraryInfo takes the shared library manager from LocalGoldenLibrary, fills the
 * count text blocks and lists all algorithms. It runs at construction, when the library browser
 * reports a new library, and after an OCV rename. Each View button calls CreateConflictListView
 * with one ConflictModel, which rebuilds the list from the current AlgoDatabaseManager. Selecting
 * an algorithm in the browser or double-clicking a row opens a modal AlgoVisualizer for that
 * algorithm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JPGui.AlgorithmUC.AlgoVisualizer;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Library;
using JPBusinessLayerM;
using JPGui.CommonUC;
using JPBusinessLayerM.Application;
using System.Resources;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for GoldenLibraryManagement.xaml
    /// </summary>
    public partial class GoldenLibraryManagement : UserControl
    {
        /// <summary>
        /// Selects which source CreateConflictListView turns into rows; each View button passes one
        /// value.
        /// </summary>
        enum ConflictModel
        {
            TotalAlgo = 0,
            AlgoWithPartNum,
            AlgoWithoutPartNum,
            AlgoOcv,
            AlgoPartNumConflict,
            AlgoDeviceConflict,
            AlgoOCVConflict
        }

        /// <summary>
        /// Library whose AlgoDatabaseManager feeds the counts, the list and the double-click
        /// lookup; _RefreshGoldenLibraryInfo points it at the shared LocalGoldenLibrary manager
        /// each time it runs.
        /// </summary>
        AlgoLibraryManager _algoLibrary;

        public GoldenLibraryManagement()
        {
            InitializeComponent();
            _algoLibrary = new AlgoLibraryManager();
            // The browser's events drive this control: a selection opens a visualizer, and a load
            // refreshes every count and the list.
            UserControl_LibraryBrowser.Event_OnAlgoSelected += new LibraryBrowser.EventHandler_OnAlgoSelected(OnAlgoSelected);
            UserControl_LibraryBrowser.Event_OnLibraryLoaded += new LibraryBrowser.EventHandler_OnLibraryLoaded(OnLibraryLoaded);
            // Prefills the OCV rename fields from the library configuration; the rename button
            // reads whatever these boxes hold when it is clicked.
            TextBox_Prefix.Text = ConfigReader.Instance.LibraryConfig.OcvRenameSetting.OcvPrefix;
            TextBox_Postfix.Text = ConfigReader.Instance.LibraryConfig.OcvRenameSetting.OcvPostfix;
            // Runs after the rename fields are set, so the current library's figures are shown
            // before any load event arrives.
            _RefreshGoldenLibraryInfo();
        }

        #region Event Handler

        /// <summary>
        /// Opens the chosen algorithm in a modal visualizer; a null selection does nothing.
        /// </summary>
        private void OnAlgoSelected(LibraryAlgoViewModel selectedAlgo)
        {
            if (selectedAlgo != null)
            {
                AlgoViewModel viewModel = new AlgoViewModel();
                viewModel.Algorithm = selectedAlgo.Algo;
                AlgoVisualizer visualizer = new AlgoVisualizer();
                visualizer.setModel(viewModel);
                visualizer.ShowDialog();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Refresh all the golden library info after update
        /// </summary>
        private void _RefreshGoldenLibraryInfo()
        {
            // Taken from the shared LocalGoldenLibrary on every refresh, so the counts and the
            // list follow whatever library that singleton holds at the time.
            _algoLibrary = LocalGoldenLibrary.Instance.LibraryManager;
            AlgoConflictManager algoConflictManager = _algoLibrary.AlgoDatabaseManager.AlgoConflictManager;

            TextBlock_TotalLoadedAlgo.Text = _algoLibrary.AlgoDatabaseManager.Algorithms.Count.ToString();
            TextBlock_TotalAlgoWithPartnum.Text = _algoLibrary.AlgoDatabaseManager.AlgoMapTable.AlgoWithPartnum.Count.ToString();
            TextBlock_TotalAlgoWithoutPartnum.Text = _algoLibrary.AlgoDatabaseManager.AlgoMapTable.AlgoWithoutPartnum.Count.ToString();
            TextBlock_TotalOcvAlgo.Text = _algoLibrary.AlgoDatabaseManager.AlgoMapTable.OcvAlgos.Count.ToString();

            // Device and part-number conflict totals come from the conflict manager's own
            // counters, while the unique device conflict figure is the number of entries in
            // DeviceConflictAlgorithms, which is keyed by device name.
            TextBlock_TotalDeviceConflict.Text = algoConflictManager.TotalDeviceConflict.ToString();
            TextBlock_TotalPartNumberConflict.Text = algoConflictManager.TotalPartNumConflict.ToString();
            TextBlock_TotalUniqueDeviceConflict.Text = algoConflictManager.DeviceConflictAlgorithms.Count.ToString();
            TextBlock_TotalOcvConflict.Text = algoConflictManager.OcvConflictAlgorithms.Count.ToString();

            // After every refresh the list returns to the all-algorithms view, whichever View
            // button was used last.
            ListView_PartNum.ItemsSource = null;
            CreateConflictListView(ConflictModel.TotalAlgo, _algoLibrary.AlgoDatabaseManager);
            ListView_PartNum.Focus();
		}
		
        /// <summary>
        /// Event handler called when new golden library is loaded
        /// </summary>
		private void OnLibraryLoaded()
        {
            _RefreshGoldenLibraryInfo();
        }

        private void OnButtonClick_ViewAnalyzeDeviceConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoDeviceConflict, _algoLibrary.AlgoDatabaseManager);
        }

        private void OnButtonClick_ViewAnalyzePartNumConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoPartNumConflict, _algoLibrary.AlgoDatabaseManager);
        }

        private void OnButtonClick_ViewAnalyzeOcv(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoOcv, _algoLibrary.AlgoDatabaseManager);
        }

        private void OnButtonClick_ViewAnalyzeWithoutPartNum(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoWithoutPartNum, _algoLibrary.AlgoDatabaseManager);
        }

        private void OnButtonClick_ViewAnalyzeWithPartNum(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoWithPartNum, _algoLibrary.AlgoDatabaseManager);
        }

        private void OnButtonClick_ViewAnalyzeTotal(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.TotalAlgo, _algoLibrary.AlgoDatabaseManager);
        }

        private void OnButtonClick_ViewAnalyzeOcvConflict(object sender, RoutedEventArgs e)
        {
            CreateConflictListView(ConflictModel.AlgoOCVConflict, _algoLibrary.AlgoDatabaseManager);
        }

        private void OnButtonClick_RenameOcv(object sender, RoutedEventArgs e)
        {
            string libFolder = LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder;
            // Renames the OCV algorithms in the selected library folder using the prefix and
            // postfix currently typed in the two text boxes.
            LocalGoldenLibrary.Instance.LibraryManager.RenameOCV(libFolder,
                                                                 TextBox_Prefix.Text, TextBox_Postfix.Text);
            // Reload raises no library-loaded event, so the counts and list are refreshed here.
            LocalGoldenLibrary.Instance.Reload();
            _RefreshGoldenLibraryInfo();
        }

        /// <summary>
        /// Builds one row per item of the source chosen by model and binds the rows, sorted by
        /// device name, to ListView_PartNum. Serial numbers start at 1 and follow source order
        /// before sorting, so the displayed numbers need not run in sequence. Rows from the plain
        /// lists carry zero conflict counts and a single algorithm/program pair; rows from a
        /// conflict group carry the group's pair count in the matching slot. An empty source, or a
        /// model with no case here, binds an empty list.
        /// </summary>
        private void CreateConflictListView(ConflictModel model, AlgoDatabaseManager algoDbManager)
        {
            List<AlgoConflictListViewModel> list = new List<AlgoConflictListViewModel>();
            int serialNum = 1;
            switch (model)
            {
                case ConflictModel.TotalAlgo:
                    foreach (var algo in algoDbManager.Algorithms)
                    {
                        // Create an list item
                        int totalDeviceConflictMaps = 0;
                        int totalPartNumConflictMaps = 0;
                        // OCV conflicts are not counted in the all-algorithms view, so this stays
                        // 0.
                        int totalOcvConflictMaps = 0;
                        List<AlgorithmProgramPair> confictMapList = null;
                        // A device-name conflict supplies the device count and, for now, the pair
                        // list shown in the row.
                        if (algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms.ContainsKey(algo.DeviceName))
                        {
                            totalDeviceConflictMaps = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[algo.DeviceName].AlgoProgramPairs.Count();
                            confictMapList = algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms[algo.DeviceName].AlgoProgramPairs;
                        }
                        // The first user part number found among the part-number conflicts wins:
                        // its count is stored, its pairs replace any device-conflict list, and
                        // later part numbers are not checked. For example, an algorithm with 3
                        // device-conflict pairs and a conflicting part number with 2 pairs gets
                        // counts 3 and 2 and shows the 2 part-number pairs.
                        foreach (var partNum in algo.UserPartNum)
                        {
                            if (algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms.ContainsKey(partNum))
                            {
                                totalPartNumConflictMaps = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[partNum]
                                                                        .AlgoProgramPairs.Count();
                                confictMapList = algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms[partNum].AlgoProgramPairs;
                                break;
                            }
                        }
                        // With no conflict of either kind, the row holds only this algorithm and
                        // its program name.
                        if (confictMapList == null)
                        {
                            confictMapList = new List<AlgorithmProgramPair>();
                            confictMapList.Add(new AlgorithmProgramPair(algo, algoDbManager.GetProgramName(algo)));
                        }
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(serialNum,
                                                                                            totalDeviceConflictMaps,
                                                                                            totalPartNumConflictMaps,
                                                                                            totalOcvConflictMaps,
                                                                                            confictMapList);
                        list.Add(viewModel);
                        serialNum++;
                    }
                    break;
                case ConflictModel.AlgoWithPartNum:
                    // Each map entry's Value is the algorithm itself; the row gets one pair and no
                    // conflict counts.
                    foreach (var algoDevicePair in algoDbManager.AlgoMapTable.AlgoWithPartnum)
                    {
                        List<AlgorithmProgramPair> algoProgramPair = new List<AlgorithmProgramPair>();
                        algoProgramPair.Add(new AlgorithmProgramPair(algoDevicePair.Value, algoDbManager.GetProgramName(algoDevicePair.Value)));
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(serialNum, 0, 0, 0, algoProgramPair);
                        list.Add(viewModel);
                        serialNum++;
                    }
                    break;
                case ConflictModel.AlgoWithoutPartNum:
                    foreach (var algoDevicePair in algoDbManager.AlgoMapTable.AlgoWithoutPartnum)
                    {
                        List<AlgorithmProgramPair> algoProgramPair = new List<AlgorithmProgramPair>();
                        algoProgramPair.Add(new AlgorithmProgramPair(algoDevicePair.Value, algoDbManager.GetProgramName(algoDevicePair.Value)));
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(serialNum, 0, 0, 0, algoProgramPair);
                        list.Add(viewModel);
                        serialNum++;
                    }
                    break;
                case ConflictModel.AlgoOcv:
                    // Here each Value wraps the algorithm in its Algo property.
                    foreach (var algoDevicePair in algoDbManager.AlgoMapTable.OcvAlgos)
                    {
                        List<AlgorithmProgramPair> algoProgramPair = new List<AlgorithmProgramPair>();
                        algoProgramPair.Add(new AlgorithmProgramPair(algoDevicePair.Value.Algo,
                            algoDbManager.GetProgramName(algoDevicePair.Value.Algo)));
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(serialNum, 0, 0, 0, algoProgramPair);
                        list.Add(viewModel);
                        serialNum++;
                    }
                    break;
                case ConflictModel.AlgoPartNumConflict:
                    // One row per conflicting part number, holding every algorithm/program pair of
                    // that group, with the group size as the part-number conflict count.
                    foreach (var partNumConflictPair in algoDbManager.AlgoConflictManager.PartNumConflictAlgorithms)
                    {
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(serialNum, 0,
                            partNumConflictPair.Value.AlgoProgramPairs.Count,0,
                            partNumConflictPair.Value.AlgoProgramPairs);
                        list.Add(viewModel);
                        serialNum++;
                    }
                    break;
                case ConflictModel.AlgoDeviceConflict:
                    // One row per conflicting device name, with the group size in the device
                    // conflict slot.
                    foreach (var deviceConflictPair in algoDbManager.AlgoConflictManager.DeviceConflictAlgorithms)
                    {
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(serialNum,
                            deviceConflictPair.Value.AlgoProgramPairs.Count, 0, 0,
                            deviceConflictPair.Value.AlgoProgramPairs);
                        list.Add(viewModel);
                        serialNum++;
                    }
                    break;
                case ConflictModel.AlgoOCVConflict:
                    // One row per OCV conflict group, with the group size in the OCV conflict
                    // slot.
                    foreach (var ocvConflictPair in algoDbManager.AlgoConflictManager.OcvConflictAlgorithms)
                    {
                        AlgoConflictListViewModel viewModel = new AlgoConflictListViewModel(serialNum, 
                                                                                            0,0,
                                                                                            ocvConflictPair.Value.AlgoProgramPairs.Count,
                                                                                            ocvConflictPair.Value.AlgoProgramPairs);
                        list.Add(viewModel);
                        serialNum++;
                    }
                    break;
            }
            // OrderBy is a stable sort, so rows with the same device name keep their source order.
            var OrderedModelList = list.OrderBy(o => o.DeviceName)
                              .ToList();
            ListView_PartNum.ItemsSource = OrderedModelList;
        }

        /// <summary>
        /// Opens the double-clicked row in the visualizer. The row is matched back to an algorithm
        /// only by device name, taking the first match in Algorithms order; nothing happens when no
        /// row is selected.
        /// </summary>
        private void ListView_PartNum_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selectedItem = ListView_PartNum.SelectedItem as AlgoConflictListViewModel;
            AlgoViewModel viewModel = new AlgoViewModel();
            if (selectedItem != null)
            {
                foreach (var algo in _algoLibrary.AlgoDatabaseManager.Algorithms)
                {
                    if (algo.DeviceName == selectedItem.DeviceName)
                    {
                        viewModel.Algorithm = algo;
                        break;
                    }
                }
                AlgoVisualizer visualizer = new AlgoVisualizer();
                visualizer.setModel(viewModel);
                visualizer.ShowDialog();
            }
        }

        #region Multi-Language
        /// <summary>
        /// Replaces the labels, column headers and button captions with strings from the resource
        /// set named by LanguageSetting.StrLanguage, looked up in the main window's assembly. When
        /// no language is set, the texts from the XAML stay. All seven View buttons share the
        /// GLMan_View string.
        /// </summary>
        void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager resManager = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                TextBlock_GroupTitle.Text = resManager.GetString("MainGui_GoldenLibrary");
                TextBlock_LibraryReport.Text = resManager.GetString("GLMan_LibraryReport");
                TextBlock_TotalAlgoLoaded.Text = resManager.GetString("GLMan_TotalAlgoLoaded");
                TextBlock_HTotalAlgoWithPartnum.Text = resManager.GetString("GLMan_TotalAlgoWithPartnum");
                TextBlock_HTotalAlgoWithoutPartnum.Text = resManager.GetString("GLMan_TotalAlgoWithoutPartnum");
                TextBlock_HTotalOcvAlgo.Text = resManager.GetString("GLMan_TotalOcvAlgo");
                TextBlock_HTotalPartNumberConflict.Text = resManager.GetString("GLMan_TotalPartNumberConflict");
                TextBlock_HTotalDeviceConflict.Text = resManager.GetString("GLMan_TotalDeviceConflict");
                TextBlock_HTotalUniqueDeviceConflict.Text = resManager.GetString("GLMan_TotalUniqueDeviceConflict");
                TextBlock_HTotalOcvConflict.Text = resManager.GetString("GLMan_TotalOcvConflict");
                GVC_Number.Header = resManager.GetString("GLMan_GVC_Number");
                GVC_DeviceName.Header = resManager.GetString("GLMan_GVC_DeviceName");
                GVC_PartNumbers.Header = resManager.GetString("GLMan_GVC_PartNumbers");
                GVC_DeviceConflict.Header = resManager.GetString("GLMan_GVC_DeviceConflict");
                GVC_PartNumConflict.Header = resManager.GetString("GLMan_GVC_PartNumConflict");
                GVC_OCVConflict.Header = resManager.GetString("GLMan_GVC_OCVConflict");
                Button_ViewTotalAlgo.Content = resManager.GetString("GLMan_View");
                Button_ViewTotalAlgoWithPartnum.Content = resManager.GetString("GLMan_View");
                Button_ViewTotalAlgoWithoutPartnum.Content = resManager.GetString("GLMan_View");
                Button_ViewTotalOcvAlgo.Content = resManager.GetString("GLMan_View");
                Button_ViewTotalPartNumberConflict.Content = resManager.GetString("GLMan_View");
                Button_ViewTotalUniqueDeviceConflict.Content = resManager.GetString("GLMan_View");
                Button_ViewTotalOcvConflict.Content = resManager.GetString("GLMan_View");
            }
        }
        #endregion
        /// <summary>
        /// The language is applied on Loaded rather than in the constructor, so the texts are set
        /// again each time WPF raises Loaded for this control.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }
        #endregion
    }
}
