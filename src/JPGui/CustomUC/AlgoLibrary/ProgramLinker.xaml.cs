/*
 * User control that links PLX programs to a library folder and keeps a link setting for each
 * program, holding an auto-sync flag and the part numbers excluded from sync. Choosing a V510 root
 * rebuilds the DatabaseMap and fills the tree with one item per .plx file. Clicking an item makes
 * it the current program, creates a default setting if it has none, parses its PLX file and builds
 * the ignore-list rows. The checkbox, the library combo and the part-number buttons then edit that
 * current setting and save it after each change.
 */
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Library;
using JPBusinessLayerM.Plx;
using JPGui.CommonUC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for ProgramLinker.xaml
    /// </summary>
    public partial class ProgramLinker : UserControl
    {
        public delegate void EventHandler_OnProgramSelected(ProgramViewModel selectedProgram);
        public EventHandler_OnProgramSelected Event_OnProgramSelected;

        /// <summary>
        /// Resolves a program name to its database path; it is rebuilt whenever a V510 root is
        /// loaded, so lookups refer to the root whose programs are listed.
        /// </summary>
        private DatabaseMap _databaseMap;
        /// <summary>
        /// Program whose setting the controls edit. It is null until the first tree item is
        /// clicked, and the editing handlers guard on it or on the parser and ignore list, which
        /// the same click sets.
        /// </summary>
        private ProgramLinkViewModel _currentSelectedProgram;
        /// <summary>
        /// Rows of the ignore list view, numbered from 1. The view shows this same List object, so
        /// in-place changes need Items.Refresh to appear.
        /// </summary>
        private List<PartNumberViewModel> _currentIgnorePartnumList;
        /// <summary>
        /// Parsed PLX of the current program. Its PartNumComponentMap supplies the components
        /// behind each part-number row, and while it is null no part numbers can be added.
        /// </summary>
        private PlxFileParser _currentPlxParser;

        public ProgramLinker()
        {
            InitializeComponent();

            // Indexing the first configured V510 path means the configuration must list at least
            // one, or the constructor throws.
            _databaseMap = new DatabaseMap(ConfigReader.Instance.LibraryConfig.V510Paths[0]);

            ComboBox_ProgramRootFolder.ItemsSource = ConfigReader.Instance.LibraryConfig.V510Paths;
            V510PathViewModel vm = new V510PathViewModel();
            vm.V510Paths = ConfigReader.Instance.LibraryConfig.V510Paths;
            vm.SelectedV510Path = ConfigReader.Instance.LibraryConfig.V510Paths[0];
            ComboBox_ProgramRootFolder.DataContext = vm;

            _LoadLibraryComboBox();
        }

        private void _LoadLibraryComboBox()
        {
            ComboBox_LibraryRootFolder.Items.Clear();
            List<LibraryPath> paths = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            foreach (LibraryPath gpath in paths)
            {
                ComboBox_LibraryRootFolder.Items.Add(gpath.LibraryFolder);
            }
            ComboBox_LibraryRootFolder.SelectedIndex = 0;
        }

        public ProgramViewModel SelectedProgram
        {
            get
            {
                if (TreeView_Program.SelectedItem != null)
                {
                    return ((ProgramLinkViewModel)((TreeViewItem)TreeView_Program.SelectedItem).Tag).Program;
                }
                else
                {
                    return null;
                }
            }
        }

        public V510Database SelectedV510Path
        {
            get
            {
                return (V510Database)ComboBox_ProgramRootFolder.SelectedItem;
            }
        }

        private void _DisplayLinkSetting(ProgramLinkViewModel programLinkVM)
        {
            TextBlock_SelectedProgram.Text = programLinkVM.Program.PlxProgramName;
            TextBlock_SelectedProgramDatabase.Text = programLinkVM.Program.DatFullPath;

            // A program seen for the first time gets a default setting: auto-sync off, its PLX and
            // database paths, and the first library folder when there is one. The setting is saved
            // and registered under the program name before use, so later handlers can expect
            // LinkSetting to be set.
            if (programLinkVM.LinkSetting == null)
            {
                ProgramLinkSetting linkSetting = new ProgramLinkSetting();
                linkSetting.AutoSync = false;
                linkSetting.DatFullPath = programLinkVM.Program.DatFullPath;
                linkSetting.PlxFullPath = programLinkVM.Program.PlxFullPath;
                if (this.ComboBox_LibraryRootFolder.Items.Count > 0)
                {
                    linkSetting.LibraryPath = this.ComboBox_LibraryRootFolder.Items[0].ToString();
                }
                linkSetting.SaveToFile();
                LocalProgramLinkManager.Instance.ProgramLinkManager.ProgramLinkSettings.Add(
                    linkSetting.PlxProgramName,
                    linkSetting);
                programLinkVM.LinkSetting = linkSetting;
            }

            // When this changes IsChecked, the Checked or Unchecked handler runs and saves the
            // same AutoSync value again.
            CheckBox_AutoSync.IsChecked = programLinkVM.LinkSetting.AutoSync;

            if (ComboBox_LibraryRootFolder.Items.Count > 0)
            {
                bool found = false;
                // The item whose text equals the stored LibraryPath is selected, which raises
                // SelectionChanged to store and save the same path. If no item matches, the combo
                // keeps its current selection and the stored path stays as it was.
                for (int i=0 ; i < ComboBox_LibraryRootFolder.Items.Count ; i++)
                {
                    if (ComboBox_LibraryRootFolder.Items[i].ToString() == programLinkVM.LinkSetting.LibraryPath)
                    {
                        ComboBox_LibraryRootFolder.SelectedIndex = i;
                        found = true;
                    }
                }
                if (!found)
                {
                    MessageBox.Show("Current selected program library not found : " + programLinkVM.LinkSetting.LibraryPath + ". Auto use default library");
                }
                
            }

            _currentPlxParser = new PlxFileParser();
            // Reads the path from _currentSelectedProgram instead of the argument; the mouse-up
            // handler sets that field to the same item just before calling here.
            _currentPlxParser.LoadFromFile(this._currentSelectedProgram.Program.PlxFullPath);

            _currentIgnorePartnumList = new List<PartNumberViewModel>();
            int counter = 1;
            // Each ignored part number becomes a row, numbered from 1 in stored order. A part
            // number missing from the parsed program still gets a row, with an empty component
            // list. For example, stored A and B with only A in the PLX give row 1 A with its
            // components and row 2 B with none.
            foreach  (string partnum in programLinkVM.LinkSetting.IgnoreSyncPartNumber)
            {
                if (_currentPlxParser.PartNumComponentMap.ContainsKey(partnum))
                {
                    _currentIgnorePartnumList.Add(new PartNumberViewModel(counter, partnum, _currentPlxParser.PartNumComponentMap[partnum]));
                }
                else
                {
                    List<PlxComponentViewModel> comps = new List<PlxComponentViewModel>();
                    _currentIgnorePartnumList.Add(new PartNumberViewModel(counter, partnum, comps));
                }
                counter++;
            }

            ListView_IgnorePartNum.ItemsSource = _currentIgnorePartnumList;
        }

        private void _OnTreeViewItemMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reacts only to a mouse-up on the item that is currently selected, so releasing over
            // another item does not switch programs.
            if (sender is TreeViewItem && !((TreeViewItem)sender).IsSelected)
            {
                return;
            }
            var item = (TreeViewItem)sender;
            _currentSelectedProgram = (ProgramLinkViewModel)(item.Tag);

            _DisplayLinkSetting(_currentSelectedProgram);
        }

        private void ComboBox_LibraryRootFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                string selectedLib = e.AddedItems[0].ToString();//ignore old one

                // The new library folder replaces the current program's LibraryPath and is saved
                // at once; before any program is clicked, the change only moves the combo.
                if (_currentSelectedProgram != null)
                {
                    _currentSelectedProgram.LinkSetting.LibraryPath = selectedLib;
                    _currentSelectedProgram.LinkSetting.SaveToFile();
                }
            }
        }

        private void CheckBox_AutoSync_Checked(object sender, RoutedEventArgs e)
        {
            // Does nothing until a program has been clicked.
            if (_currentSelectedProgram == null)
            {
                return;
            }
            _currentSelectedProgram.LinkSetting.AutoSync = true;
            _currentSelectedProgram.LinkSetting.SaveToFile();

            // Assigning the same object again would not count as a change. Setting the header to
            // null and then back makes its bindings run again, so the display picks up the new
            // AutoSync value.
            if (TreeView_Program.SelectedItem != null)
            {
                ((TreeViewItem)TreeView_Program.SelectedItem).Header = null;
                ((TreeViewItem)TreeView_Program.SelectedItem).Header = _currentSelectedProgram;
            }
        }

        private void CheckBox_AutoSync_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentSelectedProgram == null)
            {
                return;
            }
            _currentSelectedProgram.LinkSetting.AutoSync = false;
            _currentSelectedProgram.LinkSetting.SaveToFile();

            if (TreeView_Program.SelectedItem != null)
            {
                ((TreeViewItem)TreeView_Program.SelectedItem).Header = null;
                ((TreeViewItem)TreeView_Program.SelectedItem).Header = _currentSelectedProgram;
            }
        }

        private void _LoadProgram(string folderPath)
        {
            TreeView_Program.Items.Clear();
            // Only files directly inside the folder are listed, and the extension test ignores
            // case, so both .plx and .PLX match.
            string[] files = Directory.GetFiles(folderPath);
            foreach (string file in files)
            {
                string extension = System.IO.Path.GetExtension(file).ToLower();
                if (extension == ".plx")
                {
                    TreeViewItem item = new TreeViewItem();

                    var vm = new ProgramViewModel(file, string.Empty, false);

                    // An empty string means the map has no database for this program name, and
                    // DatFullPath then keeps the value the constructor gave it.
                    string datPath =  _databaseMap.GetDatabaseFullPath(vm.PlxProgramName);
                    if (datPath != string.Empty)
                    {
                        vm.DatFullPath = datPath;
                    }
                    

                    // When the lookup gives null, the converters show the program as unsynced, and
                    // _DisplayLinkSetting creates a setting on the first click.
                    ProgramLinkViewModel linkVM = new ProgramLinkViewModel(vm, LocalProgramLinkManager.Instance.ProgramLinkManager.GetSetting(vm.PlxProgramName));

                    item.Header = linkVM;
                    // Header is what the tree shows, and Tag is what SelectedProgram and the
                    // mouse-up handler read back, so both hold the same view model.
                    item.Tag = linkVM;
                    item.FontWeight = FontWeights.Normal;
                    item.MouseUp += new MouseButtonEventHandler(_OnTreeViewItemMouseUp);
                    TreeView_Program.Items.Add(item);
                }
            }
        }

        private void ComboBox_ProgramRootFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selection changes raised before the combo box has finished initializing.
            if (ComboBox_ProgramRootFolder.IsInitialized)
            {
                V510Database path = (V510Database)ComboBox_ProgramRootFolder.SelectedItem;
                if (path != null)
                {
                    _databaseMap = new DatabaseMap(path);
                    _LoadProgram(path.CadFolder);
                }
            }

        }
        private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
        {
            var path = (V510Database)ComboBox_ProgramRootFolder.SelectedItem;
            if (path != null)
            {
                _databaseMap = new DatabaseMap(path);
                _LoadProgram(path.CadFolder);
            }
        }

        private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
        {
        }

        private void CheckBox_AllPartNum_Checked(object sender, RoutedEventArgs e)
        {
            // Marks or clears every current row for a later delete. Before any program is clicked
            // the list is null, and the checkbox does nothing.
            if (_currentIgnorePartnumList == null)
            {
                return;
            }
            foreach (PartNumberViewModel partNumVM in _currentIgnorePartnumList)
            {
                partNumVM.IsSelected = true;
            }
        }

        private void CheckBox_AllPartNum_Unchecked(object sender, RoutedEventArgs e)
        {
            if (_currentIgnorePartnumList == null)
            {
                return;
            }
            foreach (PartNumberViewModel partNumVM in _currentIgnorePartnumList)
            {
                partNumVM.IsSelected = false;
            }
        }

        private void ButtonAddPartnum_Click(object sender, RoutedEventArgs e)
        {
            // The parser exists only after a program has been clicked, and that click also sets
            // _currentSelectedProgram and the ignore list.
            if (_currentPlxParser != null)
            {
                PartNumberBrowserWindow window = new PartNumberBrowserWindow();
                window.PartNumberBrowser.SetPlxParser(_currentPlxParser, _currentSelectedProgram.LinkSetting.IgnoreSyncPartNumber);
                window.ShowDialog();

                // New rows continue the numbering after the existing ones, and part numbers that
                // are already ignored are skipped. For example, with 3 rows, picking a new X and
                // an already ignored Y adds X as row 4 and nothing for Y.
                int counter = _currentIgnorePartnumList.Count + 1;
                foreach (string partnum in window.SelectedPartnums)
                {
                    if (_currentSelectedProgram.LinkSetting.IgnoreSyncPartNumber.Contains(partnum) == false)
                    {
                        _currentSelectedProgram.LinkSetting.IgnoreSyncPartNumber.Add(partnum);

                        if (_currentPlxParser.PartNumComponentMap.ContainsKey(partnum))
                        {
                            _currentIgnorePartnumList.Add(new PartNumberViewModel(counter, partnum, _currentPlxParser.PartNumComponentMap[partnum]));
                        }
                        else
                        {
                            List<PlxComponentViewModel> comps = new List<PlxComponentViewModel>();
                            _currentIgnorePartnumList.Add(new PartNumberViewModel(counter, partnum, comps));
                        }
                        counter++;
                    }
                }

                // The setting is saved even when nothing was added. Items.Refresh is needed
                // because the rows were appended to the same List the view already shows.
                _currentSelectedProgram.LinkSetting.SaveToFile();

                ListView_IgnorePartNum.Items.Refresh();
            }
            else
            {
                MessageBox.Show("Please select the PLX program.");
            }
        }

        private void ButtonDeletePartnum_Click(object sender, RoutedEventArgs e)
        {
            if (_currentIgnorePartnumList == null)
            {
                return;
            }
            // Rebuilds the rows into a new list numbered from 1. A selected row whose part number
            // is in the setting is removed from the setting and dropped, and every other row is
            // kept. For example, rows 1 A selected, 2 B and 3 C selected, with A and C stored,
            // leave only B as row 1.
            List<PartNumberViewModel> currentList = new List<PartNumberViewModel>();
            int counter = 1;
            foreach (PartNumberViewModel partVM in _currentIgnorePartnumList)
            {
                if (partVM.IsSelected) //And it exist in currentSelectedProgramViewModel.ignore list
                {
                    if (_currentSelectedProgram.LinkSetting.IgnoreSyncPartNumber.Contains(partVM.Partnum))
                    {
                        _currentSelectedProgram.LinkSetting.IgnoreSyncPartNumber.Remove(partVM.Partnum);
                    }
                    else //Add it back
                    {
                        partVM.Number = counter;
                        currentList.Add(partVM);
                        counter++;
                    }
                }
                else
                {
                    partVM.Number = counter;
                    currentList.Add(partVM);
                    counter++;
                }
            }
            _currentIgnorePartnumList = currentList;
            _currentSelectedProgram.LinkSetting.SaveToFile();
            ListView_IgnorePartNum.ItemsSource = _currentIgnorePartnumList;
            ListView_IgnorePartNum.Items.Refresh();
        }

    }
}
