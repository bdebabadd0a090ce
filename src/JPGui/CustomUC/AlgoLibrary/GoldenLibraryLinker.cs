/*
 * Links the part numbers and shape codes of a selected PLX board program to algorithms from a
 * golden library and from the program's DAT database, and shows the result. The preview handler
 * parses the PLX, loads the DAT and runs an AlgorithmLinker. It keeps that linker in _algoLinker
 * and builds four view-model lists, which are bound to list views and summary text blocks. Save
 * and the four text exports read that stored state, so a preview has to run first. The golden
 * library singleton is reloaded whenever the library combo box selection changes, and at
 * construction from the first configured path. Other buttons reload the program on the machine,
 * write registry values for an upload, back up the program and rename OCV entries in the DAT.
 */
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Library;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Program;
using JPGui.CommonUC;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for GoldenLibraryLinker.xaml
    /// </summary>
    public partial class GoldenLibraryLinker : UserControl
    {
        /// <summary>
        /// Rows for part numbers linked through the golden library, numbered from 1. They are
        /// rebuilt on each preview and written by the part-number export, which treats null (before
        /// any preview) or an empty list as no data.
        /// </summary>
        private List<LinkByPartnumViewModel> _linkByPartnum;
        /// <summary>
        /// Rows for part numbers linked through the program's DAT database. They are rebuilt on
        /// each preview and feed the DAT export.
        /// </summary>
        private List<LinkByPartnumViewModel> _linkByPartnumFromDat;
        /// <summary>
        /// Rows for shape codes linked through the golden library. They are rebuilt on each preview
        /// and feed the shape code export.
        /// </summary>
        private List<LinkByShapeCodeViewModel> _linkByShapeCode;
        /// <summary>
        /// Rows for part numbers that no source linked. They are rebuilt on each preview and feed
        /// the untrain export.
        /// </summary>
        private List<UnlinkedPartNumViewModel> _unlinkedPartnum;
        /// <summary>
        /// Linker from the most recent preview. It is null until the first preview, and Save
        /// refuses to run while it is null. It keeps the last preview's results even if the browser
        /// selection changes afterwards.
        /// </summary>
        private AlgorithmLinker _algoLinker;

        /// <summary>
        /// Adds up the component counts of every entry in one link result. For example, two part
        /// numbers holding 3 and 5 components give 8, and an empty dictionary gives 0. The summary
        /// prints this figure in brackets after the entry count.
        /// </summary>
        private int CalculateTotalComponent(Dictionary<string, ComponentsAlgoPair> result)
        {
            int totalComponent = 0;
            foreach (var item in result)
            {
                totalComponent += item.Value.Components.Count;
            }
            return totalComponent;
        }

        /// <summary>
        /// Save As
        /// </summary>       
        private void OnButtonClick_SaveLinkedDatabase(object sender, RoutedEventArgs e)
        {
            // Without a selection there is no PLX folder or name to pre-fill in the save dialog.
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program.");
                return;
            }

            // _algoLinker is set only by the preview handler, so a preview must have run. The
            // saved data reflects that preview, not necessarily the current selection.
            if (_algoLinker != null)
            {
                AlgoDatabaseManager newDatabase = new AlgoDatabaseManager();
                // The linked result is generated against the seed library singleton, while the
                // preview linked against the golden library singleton.
                newDatabase = _algoLinker.GenerateLinkedResult(LocalSeedLibrary.Instance.LibraryManager);

                // The user may cancel the dialog, and then nothing is written.
                _SaveIntoDatFile(newDatabase);
            }
            else
            {
                MessageBox.Show("Please link the database before save DAT file.");
            }
        }

        private void OnButtonClick_Upload(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stays empty when the selection is a folder, so in that case an empty board name
                // is written to the registry.
                string boardName = string.Empty;
                ProgramViewModel selectedProgram = UserControl_ProgramBrowser.SelectedProgram;

                if (selectedProgram == null)
                {
                    MessageBox.Show("Please select the PLX program.");
                    return;
                }

                if (!selectedProgram.IsFolder)
                {
                    // The board name includes the extension, for example "BoardA.plx" from a full
                    // path ending in that file.
                    boardName = Path.GetFileName(selectedProgram.PlxFullPath);
                }

                string selectedName = selectedProgram.PlxProgramName;
                // Template name of the board currently set on the machine. Reading it happens
                // inside the try, so a failure here is also reported as a registry error.
                string boardTemplate = V510Machine.Instance.V510ComWrapper.Board().GetBoardTemplate();

                // Compares the program name with the template without appending an extension,
                // using an ordinal, case-sensitive match. The reload handler instead compares the
                // file name with ".plx" appended.
                if (string.Equals(selectedName, boardTemplate))
                {
                    RegistryKey key;
                    RegistryKey localKey;
                    // Opens the 32-bit view of HKEY_LOCAL_MACHINE. Writing there needs sufficient
                    // rights, and a denied write ends in the catch below.
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                    // The key is opened writable so the values can be set. If it does not exist,
                    // it is created on the next line.
                    localKey = key.OpenSubKey(@"SOFTWARE\MV Technology\GS-1\GUISettings\", true);
                    if (localKey == null)
                    {
                        localKey = key.CreateSubKey(@"SOFTWARE\MV Technology\GS-1\GUISettings\");
                    }
                    // Two values are written: the PLX file name of the selection, and an upload
                    // flag set to 1.
                    localKey.SetValue("IOLPBoardName", boardName, RegistryValueKind.String);
                    localKey.SetValue("IOLPUpload", "1", RegistryValueKind.DWord);
                    MessageBox.Show("Parameter will be take effective on the next board.");
                }
                else
                {
                    MessageBox.Show("Current selected program not same with V510 program. Parameter not upload.");
                }
            }
            catch (Exception exe)
            {
                // Every exception in the handler ends up here under the same title, whatever its
                // source.
                MessageBox.Show("The following error occured in accessing registry path.\n" + exe.Message, "Registry Error");
            }
        }

        private void OnButtonClick_ReloadProgram(object sender, RoutedEventArgs e)
        {
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program.");
                return;
            }

            // Access level 0 blocks the reload. The message calls that level Operator mode.
            if (V510Machine.Instance.V510ComWrapper.GS1().getUserAccessLevel() == 0)
            {
                MessageBox.Show("Reload program not available at Operator mode.", "Reload Status");
                return;
            }
            else
            {
                string selectedPath = UserControl_ProgramBrowser.SelectedProgram.PlxFullPath;
                // Appends ".plx" to the template so it can be compared with a file name. For
                // example, template "BoardA" matches "BoardA.plx" but not "BoardA.PLX", because
                // string.Equals is ordinal and case-sensitive.
                string selectedV510 = V510Machine.Instance.V510ComWrapper.Board().GetBoardTemplate() + ".plx";

                // The PLX file name, including its extension, must equal the board template the
                // engine has loaded. Otherwise a reload would load a program other than the one being
                // edited.
                if (string.Equals(Path.GetFileName(selectedPath), selectedV510))
                {
                    // ReloadProgram fills errorStr by reference, and the next line shows it
                    // whatever it holds, including an empty string.
                    String errorStr = "";
                    V510Machine.Instance.V510ComWrapper.GS1().ReloadProgram(ref errorStr);
                    MessageBox.Show(errorStr, "Reload Status");
                }
                else
                {
                    MessageBox.Show("Current selected program not same with V510 program. Parameter not reload.", "Reload Status");
                }

            }
        }

        /// <summary>
        /// OCV Rename
        /// </summary>
        private void OnButtonClick_RenameOcv(object sender, RoutedEventArgs e)
        {
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program.");
                return;
            }

            // The rename works on the DAT file recorded for the program, not on the database
            // produced by a preview.
            string selectedDat = UserControl_ProgramBrowser.SelectedProgram.DatFullPath;

            // An empty DAT path means the program has no linked database, so there is nothing to
            // rename.
            if (selectedDat == string.Empty)
            {
                MessageBox.Show("This program does not link to any database.");
                return;
            }
            else
            {
                AlgoDatabaseManager algoManager = new AlgoDatabaseManager();
                // Prefix and postfix come from the text boxes, which the constructor fills from
                // configuration, so the user can override them before renaming. The manager
                // applies them inside RenameOCV_Dat, and the result of that call is not checked
                // here.
                algoManager.OcvPostfix = TextBox_Postfix.Text;
                algoManager.OcvPrefix = TextBox_Prefix.Text;
                algoManager.RenameOCV_Dat(selectedDat);
            }
        }


        /// <summary>
        /// Priavte method
        /// </summary>
        /// <param name="algoManager"></param>
        private void _SaveIntoDatFile(AlgoDatabaseManager algoManager)
        {
            // A WinForms save dialog used from WPF. With the *.dat filter, a name typed without an
            // extension gets .dat appended.
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "DAT File|*.dat";
            dlg.Title = "Save as *.dat file";

            ProgramViewModel prog = UserControl_ProgramBrowser.SelectedProgram;
            // For a file selection, the dialog starts in the PLX folder with the PLX base name.
            // For example, C:\Progs\BoardA.plx suggests BoardA.dat beside it. A folder selection
            // leaves the dialog defaults.
            if ((prog != null) && (prog.IsFolder == false))
            {
                dlg.InitialDirectory = Path.GetDirectoryName(prog.PlxFullPath);
                string fileName = Path.GetFileNameWithoutExtension(prog.PlxFullPath);
                dlg.FileName = fileName;
            }

            System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // Writes the database and its OCV data to the chosen path. Only success is
                // reported; a false result shows no message.
                bool isDone = algoManager.WriteDatabaseAndOCV(dlg.FileName);
                if (isDone)
                {
                    MessageBox.Show("Export success to " + dlg.FileName + ".");
                }
            }
        }

        private void OnButtonClick_BackupDatabase(object sender, RoutedEventArgs e)
        {
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program.");
                return;
            }

            ProgramViewModel selectedProgram = UserControl_ProgramBrowser.SelectedProgram;
            // A folder selection does nothing here and shows no message.
            if (!selectedProgram.IsFolder)
            {
                string progFullPath = selectedProgram.PlxFullPath;
                // Reads the board program description from the PLX, which performs the backup.
                BoardProgram info = AOIFileManager.GetBoardInfoFromPlx(progFullPath);

                // The destination is a fixed backup root plus the PLX base name, so backing up the
                // same program again uses the same folder.
                string backupPath = @"C:\DRAROTIX\evtarix\Backup\" +  Path.GetFileNameWithoutExtension(progFullPath);
                info.BackupProgramFile(backupPath);
            }
        }

        private void OnButtonClick_PreviewDatabaseLinking(object sender, RoutedEventArgs e)
        {
            if (UserControl_ProgramBrowser.SelectedProgram == null)
            {
                MessageBox.Show("Please select the PLX program.");
                return;
            }

            ProgramViewModel selectedProgram = UserControl_ProgramBrowser.SelectedProgram;
            // A folder selection produces no preview and leaves the previous results and list
            // views unchanged.
            if (!selectedProgram.IsFolder)
            {
                // link change
                PlxFileParser parser = new PlxFileParser();
                // The parser supplies the part-number-to-component map and the total component
                // count that the summary uses.
                parser.LoadFromFile(selectedProgram.PlxFullPath);

                // A new linker replaces the previous one, so a later Save uses this preview's
                // links.
                _algoLinker = new AlgorithmLinker();
                AlgoDatabaseManager algoManager = new AlgoDatabaseManager();
                // The program's DAT database is linked alongside the golden library.
                algoManager.LoadDatabaseWithAlternate(selectedProgram.DatFullPath);

                // Fills the linker's four result dictionaries: part numbers linked from the golden
                // library, part numbers linked from the DAT, shape codes linked from the golden
                // library, and unlinked part numbers.
                _algoLinker.Link(parser, LocalGoldenLibrary.Instance.LibraryManager, algoManager);

                _linkByPartnum = new List<LinkByPartnumViewModel>();
                // Row numbers start at 1 and follow the dictionary's enumeration order.
                int num = 1;
                foreach (KeyValuePair<string, ComponentsAlgoPair> item in _algoLinker.LinkedPartNum)
                {
                    _linkByPartnum.Add(new LinkByPartnumViewModel(num, item.Key, item.Value));
                    num++;
                }
                ListView_LinkByPartnum.ItemsSource = _linkByPartnum;


                // Numbering restarts at 1 for each of the four lists.
                _linkByPartnumFromDat = new List<LinkByPartnumViewModel>();
                num = 1;
                foreach (KeyValuePair<string, ComponentsAlgoPair> item in _algoLinker.LinkedPartNumFromDat)
                {
                    _linkByPartnumFromDat.Add(new LinkByPartnumViewModel(num, item.Key, item.Value));
                    num++;
                }
                ListView_LinkByPartnumFromDat.ItemsSource = _linkByPartnumFromDat;

                // Shape-code rows use a separate view-model type, keyed by shape code rather than
                // part number.
                _linkByShapeCode = new List<LinkByShapeCodeViewModel>();
                num = 1;
                foreach (KeyValuePair<string, ComponentsAlgoPair> item in _algoLinker.LinkedShapeCode)
                {
                    _linkByShapeCode.Add(new LinkByShapeCodeViewModel(num, item.Key, item.Value));
                    num++;
                }
                ListView_LinkByShapeCode.ItemsSource = _linkByShapeCode;

                // Unlinked rows carry no algorithm, and their export has no algorithm column.
                _unlinkedPartnum = new List<UnlinkedPartNumViewModel>();
                num = 1;
                foreach (KeyValuePair<string, ComponentsAlgoPair> item in _algoLinker.UnlinkedPartNum)
                {
                    _unlinkedPartnum.Add(new UnlinkedPartNumViewModel(num, item.Key, item.Value));
                    num++;
                }
                ListView_UnLinkedPartnum.ItemsSource = _unlinkedPartnum;

                // summary
                TextBlock_TotalPartnum.Text = parser.PartNumComponentMap.Count.ToString() + " (" + parser.TotalComponents.ToString() + " components)";
                // Each summary line shows the number of keys followed by their total component
                // count, for example "12 (40 components)".
                TextBlock_TotalLinkedPartnum.Text = _algoLinker.LinkedPartNum.Count.ToString() + " (" + CalculateTotalComponent(_algoLinker.LinkedPartNum).ToString() + " components)";
                TextBlock_TotalLinkedPartnumFromDat.Text = _algoLinker.LinkedPartNumFromDat.Count.ToString() + " (" + CalculateTotalComponent(_algoLinker.LinkedPartNumFromDat).ToString() + " components)";
                TextBlock_TotalUnLinkedPartnum.Text = _algoLinker.UnlinkedPartNum.Count.ToString() + " (" + CalculateTotalComponent(_algoLinker.UnlinkedPartNum).ToString() + " components)";
                TextBlock_TotalLinkedShapeCode.Text = _algoLinker.LinkedShapeCode.Count.ToString() + " (" + CalculateTotalComponent(_algoLinker.LinkedShapeCode).ToString() + " components)";
            }
        }

        /// <summary>
        /// Reloads the golden library as soon as a path is picked. AddedItems is empty when the
        /// selection is cleared, and then nothing is reloaded.
        /// </summary>
        private void ComboBox_LibraryRootFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                LibraryPath path = (LibraryPath)e.AddedItems[0];
                LocalGoldenLibrary.Instance.Reload(path);
            }
        }

        /// <summary>
        /// Rereads whatever path the combo box shows. With no selection, SelectedItem is null and
        /// nothing happens.
        /// </summary>
        private void _ReloadSelectedLibrary()
        {
            LibraryPath path = (LibraryPath)ComboBox_LibraryRootFolder.SelectedItem;
            if (path != null)
            {
                LocalGoldenLibrary.Instance.Reload(path);
            }
        }

        /// <summary>
        /// Lets the user reread the library from disk without changing the selected path.
        /// </summary>
        private void OnButtonClick_ReloadLibrary(object sender, RoutedEventArgs e)
        {
            _ReloadSelectedLibrary();
        }

        private void OnButtonClick_RestoreDatabase(object sender, RoutedEventArgs e)
        {

        }

        private void OnButtonClick_ExportLinkByShapeCode(object sender, RoutedEventArgs e)
        {
            try
            {
                // A null list (no preview yet) and an empty list are both reported as no data.
                if ((_linkByShapeCode == null) || (_linkByShapeCode.Count == 0))
                {
                    MessageBox.Show("No data to export.");
                    return;
                }

                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "TXT File|*.txt";
                dlg.Title = "Save as *.TXT file";
                // The default name combines a fixed prefix with the PLX program name of the
                // current browser selection, which may differ from the previewed program.
                dlg.FileName = "JP-LinkByShape-GoldenLibrary-" + UserControl_ProgramBrowser.SelectedProgram.PlxProgramName;
                System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // This StreamWriter overload creates the file or overwrites an existing one.
                    // Any I/O error is caught below and shown.
                    using (StreamWriter writer = new StreamWriter(dlg.FileName))
                    {
                        writer.WriteLine("Component Link By Shape Code From Golden Library for:");
                        writer.WriteLine("Program : " + UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);
                        writer.WriteLine("Database : " + UserControl_ProgramBrowser.SelectedProgram.DatFullPath);
                        // The timestamp uses the current culture's default date and time format.
                        writer.WriteLine("Time exported: " + DateTime.Now);
  
                        if (_linkByShapeCode != null)
                        {
                            writer.WriteLine(Environment.NewLine);
                            // Alignment {1,30} right-aligns a value in 30 characters. Longer
                            // values are not truncated, so long codes push later columns right.
                            writer.WriteLine(string.Format("{0} {1,30} {2,30} {3,16}", "No", "Shape Code", "Algorithm_Name", "Components_Count"));
                            for (int i = 0; i < _linkByShapeCode.Count; i++)
                            {
                                // The count column is padded to 5 characters in rows but 16 in the
                                // header, so the counts do not line up under their heading.
                                writer.WriteLine(string.Format("{0} {1,30} {2,30} {3,5}", _linkByShapeCode[i].Number, _linkByShapeCode[i].ShapeCode,
                                    _linkByShapeCode[i].AlgoName, _linkByShapeCode[i].TotalComponents));
                            }
                        }
                        else
                        {
                            writer.WriteLine("No linked shape code");
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show("Failed to save to text file, error : " + ee.Message);
            }
        }

        /// <summary>
        /// Same layout as the shape code export, but with part numbers linked from the DAT
        /// database.
        /// </summary>
        private void OnButtonClick_ExportLinkByPartNumFromDat(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((_linkByPartnumFromDat == null) || (_linkByPartnumFromDat.Count == 0))
                {
                    MessageBox.Show("No data to export.");
                    return;
                }

                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "TXT File|*.txt";
                dlg.Title = "Save as *.TXT file";
                // The file-name prefix tells the DAT export apart from the golden library
                // part-number export.
                dlg.FileName = "JP-LinkByPart-Dat-" + UserControl_ProgramBrowser.SelectedProgram.PlxProgramName;
                System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    using (StreamWriter writer = new StreamWriter(dlg.FileName))
                    {
                        writer.WriteLine("Component Link By Part Number From Dat file for:");
                        writer.WriteLine("Program : " + UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);
                        writer.WriteLine("Database : " + UserControl_ProgramBrowser.SelectedProgram.DatFullPath);
                        writer.WriteLine("Time exported: " + DateTime.Now);

                        if (_linkByPartnumFromDat != null)
                        {
                            writer.WriteLine(Environment.NewLine);
                            writer.WriteLine(string.Format("{0} {1,30} {2,30} {3,16}", "No", "Partnumber", "Algorithm_Name", "Components_Count"));
                            for (int i = 0; i < _linkByPartnumFromDat.Count; i++)
                            {
                                writer.WriteLine(string.Format("{0} {1,30} {2,30} {3,5}", _linkByPartnumFromDat[i].Number,
                                    _linkByPartnumFromDat[i].Partnum, _linkByPartnumFromDat[i].AlgoName, _linkByPartnumFromDat[i].TotalComponents));
                            }
                        }
                        else
                        {
                            writer.WriteLine("No linked part number");
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show("Failed to save to text file, error : " + ee.Message);
            }
        }

        /// <summary>
        /// Same layout again, with part numbers linked from the golden library.
        /// </summary>
        private void OnButtonClick_ExportLinkByPartNum(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((_linkByPartnum == null) || (_linkByPartnum.Count == 0))
                {
                    MessageBox.Show("No data to export.");
                    return;
                }

                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "TXT File|*.txt";
                dlg.Title = "Save as *.TXT file";
                // Uses a separate prefix from the shape code export, so both can be saved side by
                // side with their default names.
                dlg.FileName = "JP-LinkByPart-GoldenLibrary-" + UserControl_ProgramBrowser.SelectedProgram.PlxProgramName;
                System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    using (StreamWriter writer = new StreamWriter(dlg.FileName))
                    {
                        writer.WriteLine("Component Link By Part Number From Golden Library for:");
                        writer.WriteLine("Program : " + UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);
                        writer.WriteLine("Database : " + UserControl_ProgramBrowser.SelectedProgram.DatFullPath);
                        writer.WriteLine("Time exported: " + DateTime.Now);

                        if (_linkByPartnum != null)
                        {
                            writer.WriteLine(Environment.NewLine);
                            writer.WriteLine(string.Format("{0} {1,30} {2,30} {3,16}", "No", "Partnumber", "Algorithm_Name", "Components_Count"));
                            for (int i = 0; i < _linkByPartnum.Count; i++)
                            {
                                writer.WriteLine(string.Format("{0} {1,30} {2,30} {3,5}", _linkByPartnum[i].Number,
                                    _linkByPartnum[i].Partnum, _linkByPartnum[i].AlgoName, _linkByPartnum[i].TotalComponents));
                            }
                        }
                        else
                        {
                            writer.WriteLine("No linked part number");
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show("Failed to save to text file, error : " + ee.Message);
            }
        }

        /// <summary>
        /// Exports the part numbers that nothing linked, with their component counts.
        /// </summary>
        private void OnButtonClick_ExportUntrain(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((_unlinkedPartnum == null) || (_unlinkedPartnum.Count == 0))
                {
                    MessageBox.Show("No data to export.");
                    return;
                }

                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "TXT File|*.txt";
                dlg.Title = "Save as *.TXT file";
                dlg.FileName = "JP-UntrainList-" + UserControl_ProgramBrowser.SelectedProgram.PlxProgramName;
                System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();
                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    using (StreamWriter writer = new StreamWriter(dlg.FileName))
                    {
                        writer.WriteLine("Component untrained for:");
                        writer.WriteLine("Program : " + UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);
                        writer.WriteLine("Database : " + UserControl_ProgramBrowser.SelectedProgram.DatFullPath);
                        writer.WriteLine("Time exported: " + DateTime.Now);

                        if (_unlinkedPartnum != null)
                        {
                            writer.WriteLine(Environment.NewLine);
                            // Only three columns are written, because unlinked part numbers have
                            // no algorithm name.
                            writer.WriteLine(string.Format("{0} {1,30} {2,16}", "No", "Partnumber", "Components_Count"));
                            for (int i = 0; i < _unlinkedPartnum.Count; i++)
                            {
                                writer.WriteLine(string.Format("{0} {1,30} {2,5}", _unlinkedPartnum[i].Number,
                                    _unlinkedPartnum[i].Partnum, _unlinkedPartnum[i].TotalComponents));
                            }
                        }
                        else
                        {
                            writer.WriteLine("No untrain part number");
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show("Failed to save to text file, error : " + ee.Message);
            }
        }

        /// <summary>
        /// Binds the library paths, selects a default and loads the golden library before the user
        /// acts, so a preview can run at once.
        /// </summary>
        public GoldenLibraryLinker()
        {
            InitializeComponent();

            // use library path directly
            ComboBox_LibraryRootFolder.ItemsSource = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            LibraryPathViewModel libVM = new LibraryPathViewModel();
            libVM.LibraryPaths = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
            // The first configured path becomes the default. The configuration must list at least
            // one path, or this index throws and the control cannot be built.
            libVM.SelectedLibraryPath = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2[0];  // force default

            // The view model becomes the combo box's data context, and the same default path is
            // then passed to the library reload.
            ComboBox_LibraryRootFolder.DataContext = libVM;

            // auto reload library with default selection.
            LocalGoldenLibrary.Instance.Reload(libVM.SelectedLibraryPath);

            // OCV Rename
            TextBox_Prefix.Text = ConfigReader.Instance.LibraryConfig.OcvRenameSetting.OcvPrefix;
            // These defaults feed the OCV rename, whose handler reads them from the text boxes.
            TextBox_Postfix.Text = ConfigReader.Instance.LibraryConfig.OcvRenameSetting.OcvPostfix;
        }

        /// <summary>
        /// Replaces the XAML captions with strings from the resource set named by
        /// LanguageSetting.StrLanguage in the main window's assembly. If that name is null, the
        /// built-in captions stay.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                // ResourceManager.GetString returns null for a missing key, which leaves that
                // caption blank.
                ResourceManager rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                // Match GUI
                TextBlock_GroupTitle.Text = rm.GetString("GLLinker_Title");
                Button_PreviewLink.Content = rm.GetString("GLLinker_PreviewLink");
                Button_BackupDatabase.Content = rm.GetString("GLLinker_BackupDatabase");
                Button_SaveLinkedDatabase.Content = rm.GetString("GLLinker_SaveLinkedDatabase");
                Button_ReloadProgram.Content = rm.GetString("GLLinker_ReloadProgram");
                Button_UploadDatabase.Content = rm.GetString("GLLinker_UpdateDatabase");
                // All four export buttons share one caption.
                Button_ExportTotalLinkedPartnum.Content = rm.GetString("GLLinker_Export");
                Button_ExportTotalLinkedPartnumFromDat.Content = rm.GetString("GLLinker_Export");
                Button_TotalLinkedShapeCode.Content = rm.GetString("GLLinker_Export");
                Button_TotalUnLinkedPartnum.Content = rm.GetString("GLLinker_Export");

                // Tips for Buttons

                Button_PreviewLink.ToolTip = rm.GetString("GLLinker_PreviewLink_Tip");
                Button_BackupDatabase.ToolTip = rm.GetString("GLLinker_BackupDatabase_Tip");
                Button_SaveLinkedDatabase.ToolTip = rm.GetString("GLLinker_SaveLinkedDatabase_Tip");
                Button_ReloadProgram.ToolTip = rm.GetString("GLLinker_ReloadProgram_Tip");
                // The upload button's caption and tooltip use keys with different verbs, so they
                // come from separate resource entries.
                Button_UploadDatabase.ToolTip = rm.GetString("GLLinker_UploadDatabase_Tip");

                GroupBox_PreviewLinkingResult.Header = rm.GetString("GLLinker_PreviewLinkResult");
                TextBlock_LinkByPartnumGolden.Text = rm.GetString("GLLinker_LinkByPartnumGolden");
                TextBlock_LinkByPartnumDat.Text = rm.GetString("GLLinker_LinkByPartnumDat");
                TextBlock_LinkByShapeCodeGolden.Text = rm.GetString("GLLinker_LinkByShapeCodeGolden");
                TextBlock_UnTrained.Text = rm.GetString("GLLinker_Untrained");
                // ListView header
                GVC_Number1.Header = rm.GetString("GLLinker_GVC_Number");
                GVC_Number2.Header = rm.GetString("GLLinker_GVC_Number");
                GVC_Number3.Header = rm.GetString("GLLinker_GVC_Number");
                GVC_Number4.Header = rm.GetString("GLLinker_GVC_Number");

                GVC_Partnum1.Header = rm.GetString("GLLinker_GVC_Partnum");
                GVC_Partnum2.Header = rm.GetString("GLLinker_GVC_Partnum");
                // The third list view is keyed by shape code, so it takes the shape code header
                // instead of the part number header.
                GVC_ShapeCode3.Header = rm.GetString("GLLinker_GVC_ShapeCode");
                GVC_Partnum4.Header = rm.GetString("GLLinker_GVC_Partnum");

                GVC_AlgoName1.Header = rm.GetString("GLLinker_GVC_AlgoName");
                GVC_AlgoName2.Header = rm.GetString("GLLinker_GVC_AlgoName");
                GVC_AlgoName3.Header = rm.GetString("GLLinker_GVC_AlgoName");

                // Every list view has a component count column, but only the first three have an
                // algorithm name column.
                GVC_TotalComponent1.Header = rm.GetString("GLLinker_GVC_TotalComponent");
                GVC_TotalComponent2.Header = rm.GetString("GLLinker_GVC_TotalComponent");
                GVC_TotalComponent3.Header = rm.GetString("GLLinker_GVC_TotalComponent");
                GVC_TotalComponent4.Header = rm.GetString("GLLinker_GVC_TotalComponent");

                // summary
                GroupBox_Summary.Header = rm.GetString("GLLinker_GVC_Summary");
                // Section headers and summary titles are translated here, while the summary values
                // are filled in by the preview handler.
                OCV_Summary.Header = rm.GetString("GLLinker_GVC_OVC_Summary");
                TextBlock_TotalPartnumTitle.Text = rm.GetString("GLLinker_Sum_TotalPartNum");
                TextBlock_TotalLinkedPartnumGoldenTitle.Text = rm.GetString("GLLinker_Sum_TotalLinkPartNumGolden");
                TextBlock_TotalLinkedPartnumDatTitle.Text = rm.GetString("GLLinker_Sum_TotalLinkPartNumDat");
                TextBlock_TotalLinkedShapeCodeGoldenTitle.Text = rm.GetString("GLLinker_Sum_TotalLinkShapeCodeGolden");
                TextBlock_TotalUnLinkedTitle.Text = rm.GetString("GLLinker_Sum_TotalUnlinked");
            }
        }

        /// <summary>
        /// The language is applied on each Loaded event, so the captions follow the current
        /// language setting whenever the control is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Set_Language();
        }
    }
}
