/*
 * Lets the user pick a PLX program, list its part numbers with their reference designator, shape
 * and device type, and write a DAT database of algorithms assigned to them.
 * LoadPartNumberComponent fills the shared fields: _selectedDatabase from the program's own DAT
 * file, _plxParser from the PLX file, _algoDic as the source of algorithms to copy, and
 * _partNumberListView as the rows. A save needs that load to have run first. It clones algorithms
 * for the selected rows into _selectedDatabase, rewrites device types in the parsed PLX, merges
 * seed algorithms from a golden source, writes both files and reloads the list. When the saved
 * program matches the board template reported by the V510 COM wrapper, the machine database is
 * remapped to the new file.
 */
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Library;
using JPGui.CommonUC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for ProgramAlgorithmAssignment.xaml
    /// </summary>
    public partial class ProgramAlgorithmAssignment : UserControl
    {
        /// <summary>
        /// Database built from the selected program's DAT file; new algorithms are added here, and
        /// it is the database written on save.
        /// </summary>
        AlgoDatabaseManager _selectedDatabase = null;
        /// <summary>
        /// Parsed PLX program; its part-number map feeds the rows, and its component device types
        /// are rewritten before it is saved back.
        /// </summary>
        PlxFileParser _plxParser = null;
        /// <summary>
        /// One row per part number in the PLX; it stays null until the first load, which the save
        /// and header-checkbox handlers test for.
        /// </summary>
        List<AlgorithmAssignmentListViewModel> _partNumberListView = null;
        /// <summary>
        /// Source algorithms keyed by device name, taken from the last ticked source checkbox; a
        /// row whose device type is not in the program database is cloned from here.
        /// </summary>
        Dictionary<string, Algorithm> _algoDic = null;

        /// <summary>
        /// Rebuilds the shared state from the selected program and the chosen algorithm source,
        /// then shows the rows sorted by reference designator. It shows a message and returns early
        /// when no program is selected or a needed DAT path is empty.
        /// </summary>
        private void LoadPartNumberComponent()
        {
            // Row numbers start at 1 and follow the order of the PLX part-number map, not the
            // final sorted order.
            int runningNumber = 1;
            //1. load plx file
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program to assign algorithm.");
                return;
            }
            // A fresh database is made on each load, so earlier in-memory additions are dropped;
            // with no DAT path nothing is loaded into it.
            _selectedDatabase = new AlgoDatabaseManager();
            string datFile = UserControl_ProgramBrowser.SelectedProgram.DatFullPath;
            // Shows the program's DAT path; the program-DAT branch below reads it back from this
            // box.
            TextBox_ProgramDATFilePath.Text = datFile;
            if (datFile != string.Empty)
            {
                //2. load dat file
                _selectedDatabase.LoadDatabaseWithAlternate(datFile);
            }

            _plxParser = new PlxFileParser();
            _plxParser.LoadFromFile(UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);

            //3. Prepare listview
            List<string> algoList = new List<string>();
            _algoDic = new Dictionary<string, Algorithm>();
            // The three source checks run in order and each one overwrites _algoDic, so if several
            // are ticked the last wins: golden library over golden DAT over program DAT. With none
            // ticked the dictionary stays empty and every row gets an empty algorithm list.
            if (CheckBox_UseProgramDATFile.IsChecked == true)
            {
                // The box was set from the program's DAT path just above, so this loads that file
                // again into a separate manager, and _algoDic does not belong to
                // _selectedDatabase.
                datFile = TextBox_ProgramDATFilePath.Text;
                if (datFile == string.Empty)
                {
                    MessageBox.Show("Please input DAT file.");
                    return;
                }
                AlgoDatabaseManager algoTable = new AlgoDatabaseManager();
                algoTable.LoadDatabaseWithAlternate(datFile);
                _algoDic = algoTable.AlgoMapTable.AlgoDeviceMap;
            }
            if (CheckBox_UseGoldenDATFile.IsChecked == true)
            {
                datFile = ComboBox_DATFilePath.Text;
                if (datFile == string.Empty)
                {
                    MessageBox.Show("Please input DAT file.");
                    return;
                }
                AlgoDatabaseManager algoTable = new AlgoDatabaseManager();
                algoTable.LoadDatabaseWithAlternate(datFile);
                _algoDic = algoTable.AlgoMapTable.AlgoDeviceMap;
            }
            if (CheckBox_UseGoldenLibrary.IsChecked == true)
            {
                // Takes the library's map by reference, so _algoDic is the library's own
                // dictionary and not a copy.
                _algoDic = LocalGoldenLibrary.Instance.LibraryManager.AlgoDatabaseManager.AlgoMapTable.AlgoDeviceMap;
            }

            foreach (var pair in _algoDic)
            {
                algoList.Add(pair.Key);
            }
            // Every row gets the same alphabetically sorted list of device names as its choices.
            var sortedAlgoList = algoList.OrderBy(o => o).ToList();

            _partNumberListView = new List<AlgorithmAssignmentListViewModel>();
            // Each part number becomes one row described by its first component, so every part
            // number is assumed to have at least one component.
            foreach (var pair in _plxParser.PartNumComponentMap)
            {
                AlgorithmAssignmentListViewModel vm = new AlgorithmAssignmentListViewModel(runningNumber);
                vm.PartNumbers = pair.Key;
                vm.RefDes = pair.Value[0].ReferenceDesignator;
                vm.ShapeCode = pair.Value[0].Shape;
                vm.DeviceType = pair.Value[0].DeviceType;
                vm.AlgoList = sortedAlgoList;
                // Rows start selected, so a save acts on all of them unless the user clears some.
                vm.IsAlgorithmSelected = true;
                _partNumberListView.Add(vm);
                runningNumber++;
            }

            // This sorted copy is used only for display; _partNumberListView keeps the unsorted
            // order, and both lists hold the same row objects.
            var sortedNewList = _partNumberListView.OrderBy(o => o.RefDes).ToList();
            ListView_PartNumber.ItemsSource = sortedNewList;
            TabItem_PartNumberList.Header = "Part Number List";
        }

        public ProgramAlgorithmAssignment()
        {
            InitializeComponent();

            ComboBox_LibraryRootFolder.ItemsSource = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;

            LibraryPathViewModel libraryPathVM = new LibraryPathViewModel();
            libraryPathVM.LibraryPaths = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            // Takes the first configured golden library path, so the configuration needs at least
            // one entry or this index throws.
            libraryPathVM.SelectedLibraryPath = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2[0];
            ComboBox_LibraryRootFolder.DataContext = libraryPathVM;

            // Loads the golden library at construction, so the golden-library source has data
            // before any selection change.
            LocalGoldenLibrary.Instance.Reload(libraryPathVM.SelectedLibraryPath);

            ComboBox_DATFilePath.ItemsSource = ConfigReader.Instance.LibraryConfig.GoldenDatFilePaths;
        }

        private void OnButtonClick_ShowComponent(object sender, RoutedEventArgs e)
        {
            LoadPartNumberComponent();
        }

        /// <summary>
        /// Asks for a target path and writes the database there. Only if that write reports success
        /// is the parsed PLX saved back over its original file.
        /// </summary>
        private void _SaveIntoDatFile(AlgoDatabaseManager algoManager)
        {
            System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
            saveDlg.Filter = "DAT File|*.dat";
            saveDlg.Title = "Save as *.dat file";

            string initFileName = string.Empty;
            var program = UserControl_ProgramBrowser.SelectedProgram;
            // Defaults the dialog to the PLX folder and the program's DAT file name, or to the PLX
            // file name when there is no DAT path. Example: boardA.plx in folder D:\p with no DAT
            // gives folder D:\p and name boardA.
            if (program != null && !program.IsFolder)
            {
                saveDlg.InitialDirectory = System.IO.Path.GetDirectoryName(program.PlxFullPath);
                initFileName = System.IO.Path.GetFileNameWithoutExtension(program.PlxFullPath);
                string filename = System.IO.Path.GetFileNameWithoutExtension(program.DatFullPath);
                if (filename == string.Empty)
                {
                    saveDlg.FileName = initFileName;
                }
                else
                {
                    saveDlg.FileName = filename;
                }
            }
            if (saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (algoManager.WriteDatabaseAndOCV(saveDlg.FileName))
                {
                    // The PLX is rewritten only after the DAT write succeeds, so a failed export
                    // leaves the PLX file untouched.
                    _plxParser.SaveToFile(UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);
                    //Map COM to database using the parent folder and the file name
                    string tempPath = saveDlg.FileName;
                    // Builds a parent-folder/file key from the chosen path. Example:
                    // D:\Data\Lib\board.dat gives justFileName board.dat, fileRemovePath
                    // D:\Data\Lib, fileDirectoryName Lib and tempPath Lib/board.dat.
                    string justFileName = tempPath.Substring(tempPath.LastIndexOf("\\") + 1);
                    string fileRemovePath = tempPath.Substring(0, tempPath.LastIndexOf("\\"));
                    string fileDirectoryName = fileRemovePath.Substring(fileRemovePath.LastIndexOf("\\") + 1);
                    tempPath = fileDirectoryName + "/" + justFileName;

                    //if the currently avaiable plx is same with current V510 plx, remap the current V510 database
                    string plxCurrentProgram = UserControl_ProgramBrowser.SelectedProgram.PlxProgramName;
                    string plxTemplateProgram = V510Machine.Instance.V510ComWrapper.Board().GetBoardTemplate();
                    // When the names differ, the files are still written, but the machine is left
                    // alone and neither the text box nor the browser's recorded DAT path changes.
                    if (String.Equals(plxCurrentProgram, plxTemplateProgram))
                    {
                        V510Machine.Instance.V510ComWrapper.Database().MapCurrentTemplateToDatabase(tempPath);
                        TextBox_ProgramDATFilePath.Text = saveDlg.FileName;
                        // initFileName is the PLX file name without extension, used as the key
                        // under which the browser records the DAT path.
                        UserControl_ProgramBrowser.SetDatPathForProgram(initFileName, saveDlg.FileName);
                    }

                    MessageBox.Show("Export success to " + saveDlg.FileName + ".");
                }
            }
        }

        /// <summary>
        /// Runs the full save sequence on the loaded rows. After the program check it does nothing
        /// if no list has been loaded yet.
        /// </summary>
        private void OnButtonClick_SaveNewAlgo(object sender, RoutedEventArgs e)
        {
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program.");
                return;
            }
            if (_partNumberListView != null)
            {
                // Order matters: _AssignAlgoToPLX looks part numbers up in the database, so the
                // cloned algorithms must be added first.
                _CreateNewDatFile();
                _AssignAlgoToPLX();

                if (CheckBox_UseGoldenDATFile.IsChecked == true)
                {
                    var datFile = ComboBox_DATFilePath.Text;
                    if (datFile == string.Empty)
                    {
                        MessageBox.Show("Please input DAT file.");
                        // Returning here happens after the database and PLX were changed in
                        // memory, but before anything has been written.
                        return;
                    }
                    AlgoDatabaseManager datManager = new AlgoDatabaseManager();
                    datManager.LoadDatabaseWithAlternate(datFile);
                    // Golden DAT and golden library are merged independently, so both add seeds
                    // when both are ticked.
                    AddSeedAlgo(_selectedDatabase, datManager);
                }
                if (CheckBox_UseGoldenLibrary.IsChecked == true)
                {
                    AddSeedAlgo(_selectedDatabase, LocalGoldenLibrary.Instance.LibraryManager.AlgoDatabaseManager);
                }

                _SaveIntoDatFile(_selectedDatabase);
                // The reload rebuilds everything from disk even when the save dialog was
                // cancelled, which discards the unsaved in-memory changes.
                LoadPartNumberComponent();
            }
        }

        /// <summary>
        /// Copies each seed algorithm and alternate list whose device name the target lacks; names
        /// already present keep the target's version. Example: seed {a, b} and target {b} adds only
        /// a.
        /// </summary>
        public void AddSeedAlgo(AlgoDatabaseManager algoDBManager, AlgoDatabaseManager seedAlgoDBManager)
        {
            Dictionary<string, Algorithm> seedAlgoMap = seedAlgoDBManager.AlgoMapTable.AlgoDeviceMap;
            Dictionary<string, Algorithm> algoMap = algoDBManager.AlgoMapTable.AlgoDeviceMap;

            foreach (var pair in seedAlgoMap)
            {
                string deviceName = pair.Key;
                if (!algoMap.ContainsKey(deviceName))
                {
                    // The seed's own object is passed on, not a clone, so clearing its user part
                    // numbers changes the seed database as well.
                    Algorithm algo = seedAlgoMap[deviceName];
                    algo.UserPartNum.Clear();
                    algoDBManager.AddAlgorithm(algo);
                }
            }

            Dictionary<string, List<AlternateAlgo>> altAlgoMap = seedAlgoDBManager.AlgoMapTable.AlternateAlgoMap;
            foreach (var pair in altAlgoMap)
            {
                string deviceName = pair.Key;
                if (!algoDBManager.AlgoMapTable.AlternateAlgoMap.ContainsKey(deviceName))
                {
                    // The alternate list is both keyed by device name and appended to the flat
                    // AlternateAlgoList, keeping the two collections in step.
                    algoDBManager.AlgoMapTable.AlternateAlgoMap.Add(deviceName, altAlgoMap[deviceName]);
                    algoDBManager.AlgoMapTable.AlternateAlgoList.AddRange(altAlgoMap[deviceName]);
                }
            }
        }

        /// <summary>
        /// Writes a device type into every PLX component of each qualifying row. It uses the device
        /// name of the algorithm that now owns the part number, or n0000 when the database has none
        /// for it.
        /// </summary>
        private void _AssignAlgoToPLX()
        {
            foreach (var vm in _partNumberListView)
            {
                // Rows that are unselected or whose device type is n0000 or empty leave their
                // components unchanged; the map check skips part numbers missing from the PLX.
                if (vm.IsAlgorithmSelected && vm.DeviceType != "n0000" && vm.DeviceType != "" &&
                    _plxParser.PartNumComponentMap.ContainsKey(vm.PartNumbers))
                {
                    List<PlxComponentViewModel> vmList = _plxParser.PartNumComponentMap[vm.PartNumbers];
                    if (_selectedDatabase.AlgoMapTable.AlgoPartNumMap.ContainsKey(vm.PartNumbers))
                    {
                        Algorithm algo = _selectedDatabase.AlgoMapTable.AlgoPartNumMap[vm.PartNumbers];
                        foreach (PlxComponentViewModel plxVM in vmList)
                        {
                            plxVM.DeviceType = algo.DeviceName;
                        }
                    }
                    else
                    {
                        foreach (PlxComponentViewModel plxVM in vmList)
                        {
                            plxVM.DeviceType = "n0000";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each selected row with a device type other than n0000 or empty, gives the part
        /// number its own renamed copy of an algorithm. The copy comes from _selectedDatabase when
        /// the device name exists there, otherwise from _algoDic; device types found in neither are
        /// skipped.
        /// </summary>
        private void _CreateNewDatFile()
        {
            foreach (var vm in _partNumberListView)
            {
                if (vm.IsAlgorithmSelected && vm.DeviceType != "n0000" && vm.DeviceType != "")
                {
                    string deviceType = vm.DeviceType;
                    if (_selectedDatabase.AlgoMapTable.AlgoDeviceMap.ContainsKey(deviceType))
                    {
                        //Make a replica
                        Algorithm algo = _selectedDatabase.AlgoMapTable.AlgoDeviceMap[deviceType].Clone();

                        bool IsPartNumberSame = false;
                        foreach (string partNum in algo.UserPartNum)
                        {
                            //if current part number same with algo user part number
                            if (partNum.Equals(vm.PartNumbers))
                            {
                                IsPartNumberSame = true;
                            }
                        }
                        // If the part number already belongs to this algorithm nothing changes, so
                        // re-saving an unchanged assignment adds no new copy.
                        if (!IsPartNumberSame)
                        {
                            //delete the part number from **any* other algorithms if exist
                            if (_selectedDatabase.AlgoMapTable.AlgoPartNumMap.ContainsKey(vm.PartNumbers))
                            {
                                // Unlinks the part number from the algorithm that owns it now, on
                                // the object and through the database, before it is attached to
                                // the copy.
                                Algorithm tempAlgo = _selectedDatabase.AlgoMapTable.AlgoPartNumMap[vm.PartNumbers];
                                for (int i = 0; i < tempAlgo.UserPartNum.Count(); i++)
                                {
                                    string part = tempAlgo.UserPartNum[i];
                                    if (vm.PartNumbers == part)
                                    {
                                        tempAlgo.UserPartNum.Remove(part);
                                    }
                                }
                                _selectedDatabase.DeletePartNumberFromDatabase(vm.PartNumbers);
                            }

                            //Modify part number and device name 
                            algo.UserPartNum.Clear();
                            algo.RenamePartNumber(vm.PartNumbers);

                            // The new name is the first character of the device type plus the part
                            // number, lower-cased and cut to 25 characters. Example: device type
                            // Res0603 and part number AB-12 give rab-12.
                            string devicename = (vm.DeviceType[0] + vm.PartNumbers).ToLower();
                            devicename = devicename.Substring(0, (devicename.Length >= 25) ? 25 : devicename.Length); 
                            algo.RenameDeviceName(devicename);

                            // Adds a numeric suffix while the name is already taken in the target
                            // database.
                            _RenameDeviceNameUntilUnused(algo, vm);
                            AddAlgorithmIntoDatabase(algo);
                        }
                    }
                    else
                    {
                        // Device types found only in the source dictionary are cloned without
                        // checking whether the part number already belongs to them.
                        if (_algoDic.ContainsKey(deviceType))
                        {
                            if (_selectedDatabase.AlgoMapTable.AlgoPartNumMap.ContainsKey(vm.PartNumbers))
                            {
                                Algorithm tempAlgo = _selectedDatabase.AlgoMapTable.AlgoPartNumMap[vm.PartNumbers];
                                for (int i = 0; i < tempAlgo.UserPartNum.Count(); i++)
                                {
                                    string part = tempAlgo.UserPartNum[i];
                                    if (vm.PartNumbers == part)
                                    {
                                        tempAlgo.UserPartNum.Remove(part);
                                    }
                                }
                                _selectedDatabase.DeletePartNumberFromDatabase(vm.PartNumbers);
                            }

                            Algorithm algo = _algoDic[deviceType].Clone();
                            algo.UserPartNum.Clear();
                            algo.RenamePartNumber(vm.PartNumbers);
                            // As in the branch above, the name is renamed with a counter until it
                            // is unused in the target database.
                            string devicename = (vm.DeviceType[0] + vm.PartNumbers).ToLower();
                            devicename = devicename.Substring(0, (devicename.Length >= 25) ? 25 : devicename.Length); 
                            algo.RenameDeviceName(devicename);
                            _RenameDeviceNameUntilUnused(algo, vm);
                            AddAlgorithmIntoDatabase(algo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves an unused name as it is; otherwise it tries counters from 1 and shortens the base
        /// so the name stays within 25 characters. Example: rab-12 taken gives rab-121, then
        /// rab-122; a 30-character base with suffix 1 is cut to 24 characters plus 1.
        /// </summary>
        private void _RenameDeviceNameUntilUnused(Algorithm algo, AlgorithmAssignmentListViewModel vm)
        {
            int runningNumber = 0;
            while (_selectedDatabase.AlgoMapTable.AlgoDeviceMap.ContainsKey(algo.DeviceName))//rename the device name
            {
                runningNumber++;
                string suffix = runningNumber.ToString();
                string devicename = (vm.DeviceType[0] + vm.PartNumbers).ToLower();
                devicename = devicename.Substring(0, Math.Min(devicename.Length, 25 - suffix.Length)) + suffix;
                algo.RenameDeviceName(devicename);
            }
        }

        /// <summary>
        /// Adds the algorithm and what it references: each alternate algorithm with its alternate
        /// file, the OCV algorithms of each alternate with their image path and model name, then
        /// the algorithm's own OCV algorithms.
        /// </summary>
        private void AddAlgorithmIntoDatabase(Algorithm algo)
        {
            _selectedDatabase.AddAlgorithm(algo);

            if (algo.AlternateAlgorithms != null)
            {
                List<AlternateAlgo> altAlgoList = new List<AlternateAlgo>();

                foreach (var pair in algo.AlternateAlgorithms)
                {
                    altAlgoList.Add(pair.Value.AltFile);
                    _selectedDatabase.AlgoMapTable.AlternateAlgoList.Add(pair.Value.AltFile);

                    _selectedDatabase.AddAlgorithm(pair.Value.Algo);

                    if (pair.Value.Algo.OcvAlgorithms != null)
                    {
                        foreach (var ocvPair in pair.Value.Algo.OcvAlgorithms)
                        {
                            _selectedDatabase.AddAlgorithm(ocvPair.Value.Algo);
                            _selectedDatabase.AddOcvImgPath(ocvPair.Value.OcvImagePath, ocvPair.Value.OcvModelName);
                        }
                    }
                }

                // An existing alternate list for this device name is kept, though its files were
                // still appended to the flat AlternateAlgoList above.
                if (!_selectedDatabase.AlgoMapTable.AlternateAlgoMap.ContainsKey(algo.DeviceName))
                {
                    _selectedDatabase.AlgoMapTable.AlternateAlgoMap.Add(algo.DeviceName, altAlgoList);
                }
            }

            if (algo.OcvAlgorithms != null)
            {
                foreach (var pair in algo.OcvAlgorithms)
                {
                    _selectedDatabase.AddAlgorithm(pair.Value.Algo);
                    _selectedDatabase.AddOcvImgPath(pair.Value.OcvImagePath, pair.Value.OcvModelName);
                }
            }
        }

        /// <summary>
        /// Reloads the golden library from the combo box's current item; with no selection the
        /// library stays as it is.
        /// </summary>
        private void _ReloadSelectedLibrary()
        {
            LibraryPath selectedLibPath = (LibraryPath)ComboBox_LibraryRootFolder.SelectedItem;
            if (selectedLibPath != null)
            {
                LocalGoldenLibrary.Instance.Reload(selectedLibPath);
            }
        }

        private void OnButtonClick_ReloadLibrary(object sender, RoutedEventArgs e)
        {
            _ReloadSelectedLibrary();
        }

        /// <summary>
        /// Reloads on each newly selected path; a change that only removes the selection has no
        /// added item and does nothing.
        /// </summary>
        private void ComboBox_LibraryRootFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                LibraryPath libPath = (LibraryPath)e.AddedItems[0];
                LocalGoldenLibrary.Instance.Reload(libPath);
            }
        }

        /// <summary>
        /// Header checkbox ticks or clears every row. Resetting ItemsSource redraws the rows, since
        /// the cell bindings may not refresh on their own. Before data is loaded it does nothing.
        /// </summary>
        private void CheckBox_AlgorithmList_Checked(object sender, RoutedEventArgs e)
        {
            if (_partNumberListView == null)
            {
                return;
            }
            foreach (var vm in _partNumberListView)
            {
                vm.IsAlgorithmSelected = true;
            }
            var sortedNewList = _partNumberListView.OrderBy(o => o.RefDes).ToList();
            ListView_PartNumber.ItemsSource = sortedNewList;
        }

        /// <summary>
        /// Mirrors the header check handler: it clears every row's selection and resets ItemsSource
        /// to redraw the rows.
        /// </summary>
        private void CheckBox_AlgorithmList_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_partNumberListView == null)
            {
                return;
            }
            foreach (var vm in _partNumberListView)
            {
                vm.IsAlgorithmSelected = false;
            }
            var sortedNewList = _partNumberListView.OrderBy(o => o.RefDes).ToList();
            ListView_PartNumber.ItemsSource = sortedNewList;
        }

        /// <summary>
        /// Enables the path box and fills it with the selected program's DAT path; the null check
        /// makes this a no-op while the text box does not exist yet.
        /// </summary>
        private void CheckBox_UseProgramDATFile_Check(object sender, RoutedEventArgs e)
        {
            if (TextBox_ProgramDATFilePath != null)
            {
                TextBox_ProgramDATFilePath.IsEnabled = true;
                //show the DAT file path of the selected program
                if (UserControl_ProgramBrowser.SelectedProgram != null)
                {
                    var program = UserControl_ProgramBrowser.SelectedProgram;
                    TextBox_ProgramDATFilePath.Text = program.DatFullPath;
                }
            }
        }

        /// <summary>
        /// Disables both DAT path inputs and the browse button.
        /// </summary>
        private void CheckBox_UseDATFile_Unchecked(object sender, RoutedEventArgs e)
        {
            if (ComboBox_DATFilePath != null)
            {
                ComboBox_DATFilePath.IsEnabled = false;
                TextBox_ProgramDATFilePath.IsEnabled = false;
                Button_LoadDATFIle.IsEnabled = false;
            }
        }

        /// <summary>
        /// Enables the golden DAT combo box and the browse button, but not the program path box.
        /// </summary>
        private void CheckBox_UseDATFile_Check(object sender, RoutedEventArgs e)
        {
            if (ComboBox_DATFilePath != null)
            {
                ComboBox_DATFilePath.IsEnabled = true;
                Button_LoadDATFIle.IsEnabled = true;
            }
        }

        /// <summary>
        /// Puts the chosen file into the golden DAT combo box and reloads the list at once; a
        /// cancelled dialog changes nothing.
        /// </summary>
        private void OnButtonClick_LoadDATFile(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();

            openFileDialog1.Filter = "DAT File|*.dat";
            openFileDialog1.Multiselect = false;
            openFileDialog1.Title = "Load from *.DAT file";

            var ShowFileDialog = openFileDialog1.ShowDialog();
            // Both Yes and OK count as confirmation.
            if (ShowFileDialog == System.Windows.Forms.DialogResult.Yes || ShowFileDialog == System.Windows.Forms.DialogResult.OK)//DR-633
            {
                //Get the DAT file path
                ComboBox_DATFilePath.Text = openFileDialog1.FileName;
                LoadPartNumberComponent();
            }
        }

        /// <summary>
        /// Asks the machine to reload its program only for a non-zero access level and only when
        /// the selected program is the current board template. Each outcome is reported in a
        /// message box.
        /// </summary>
        private void OnButtonClick_UpdateProgram(object sender, RoutedEventArgs e)
        {
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program.");
                return;
            }

            if (V510Machine.Instance.V510ComWrapper.GS1().getUserAccessLevel() != 0) //if current user is not operator
            {
                //only if current selected program viewing is same with V510, Reload program available
                string plxCurrentProgram = UserControl_ProgramBrowser.SelectedProgram.PlxProgramName;
                string plxTemplateProgram = V510Machine.Instance.V510ComWrapper.Board().GetBoardTemplate();
                if (String.Equals(plxCurrentProgram, plxTemplateProgram))
                {
                    // ReloadProgram fills outStr with its status text, which is then shown as it
                    // is.
                    string outStr = "";
                    V510Machine.Instance.V510ComWrapper.GS1().ReloadProgram(ref outStr);
                    MessageBox.Show(outStr, "Reload Status");
                }
                else
                {
                    MessageBox.Show("Current selected program not same with V510 program. Parameter not reload.", "Reload Status");
                }
            }
            else
            {
                MessageBox.Show("Reload program not available at Operator mode.", "Reload Status");
            }
        }
    }
}
