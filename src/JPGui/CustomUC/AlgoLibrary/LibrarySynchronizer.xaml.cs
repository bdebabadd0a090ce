/*
 * Periodically syncs the current V510 board's algorithm database with a configured golden library
 * while auto update is on. The constructor builds a database map from the first configured V510
 * path and a 10-second timer, but does not start the timer. The button handler starts or stops it.
 * Each tick confirms the manufacturing access level and the board's AutoSync setting. It then
 * loads the board's database and PLX file and compares them against the golden and seed libraries.
 * When conflicts are found, it links and writes the updated database after a backup, then flags
 * the board for upload in the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Win32;
using JPBusinessLayerM;
using JPBusinessLayerM.Library;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Plx;
using System.Windows.Threading;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for LibrarySynchronizer.xaml
    /// </summary>
    public partial class LibrarySynchronizer : UserControl
    {
        /// <summary>
        /// Stays null when no V510 path is configured, and every tick then returns before comparing
        /// anything.
        /// </summary>
        private DatabaseMap _databaseMap;
        /// <summary>
        /// Created stopped, so nothing is synced until the button starts it.
        /// </summary>
        DispatcherTimer _dispatcherTimer;


        public LibrarySynchronizer()
        {
            InitializeComponent();

            //support only 1 V510
            if (ConfigReader.Instance.LibraryConfig.V510Paths.Count > 0)
            {
                _databaseMap = new DatabaseMap(ConfigReader.Instance.LibraryConfig.V510Paths[0]);
            }

            _dispatcherTimer = new DispatcherTimer();
            // DispatcherTimer raises Tick on the dispatcher thread, so the handler can show
            // message boxes and touch the registry without marshalling.
            _dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            _dispatcherTimer.Interval = new TimeSpan(0, 0, 10);  // -> check every 10 seconds
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            #region Check again with V510, to be sure that the board has been physically loaded on the V510
            PlxFileParser plxInfo = new PlxFileParser();
            JPBusinessLayerM.Algorithm.AlgoDatabaseManager goldenDbManager = new AlgoDatabaseManager();
            int testLevel = V510Machine.Instance.V510ComWrapper.GS1().getUserAccessLevel();
            // Any other access level makes this tick do nothing, and the check is repeated on the
            // next tick.
            if (testLevel == 0)   // -> 0 = manufacturing test level
            {
                string boardTemplateWithoutExt = V510Machine.Instance.V510ComWrapper.Board().GetBoardTemplate();
                string boardTemplateWithExt = boardTemplateWithoutExt + ".plx";

                // Get library setting from regitstry to check if auto update=true
                ProgramLinkSetting progLinkSetting = LocalProgramLinkManager.Instance.ProgramLinkManager.GetSetting(boardTemplateWithoutExt);
                // A board with no stored setting, or with AutoSync off, is skipped.
                if (progLinkSetting != null && progLinkSetting.AutoSync)
                {
                    string boardPathFromDataBase;
                    if (_databaseMap == null)
                    {
                        return;
                        //database not found. Algorith manager cannot compare, therefore to create pending version. 
                        //expected result
                    }
                    boardPathFromDataBase = _databaseMap.GetDatabaseFullPath(boardTemplateWithoutExt);
                    // An empty path means the map has no database for this board template.
                    if (boardPathFromDataBase == string.Empty)
                    {
                        return;
                    }

                    JPBusinessLayerM.Algorithm.AlgoDatabaseManager oldDatabase = new AlgoDatabaseManager();
                    oldDatabase.LoadDatabaseWithAlternate(boardPathFromDataBase);

                    //find whether supposed to read from legacy golden library or golden library V2

                    List<LibraryPath> goldenLibraries = ConfigReader.Instance.LibraryConfig.GoldenLibraryPathsV2;
                    LibraryPath goldenLibraryPathV2 = null;
                    if (goldenLibraries != null)
                    {
                        foreach (LibraryPath libPath in goldenLibraries)
                        {
                            // The loop does not break, so if several entries share the folder, the
                            // last one is kept.
                            if (libPath.LibraryFolder == progLinkSetting.LibraryPath)
                            {
                                goldenLibraryPathV2 = libPath;
                            }
                        }
                    }

                    if (goldenLibraryPathV2 == null)
                    {
                        System.Windows.MessageBox.Show("Unable to sync library : " + progLinkSetting.LibraryPath + ". This library setting does not exist in C:\\drarotix\\evtarix\\config\\libraryConfig.xml.");
                        return;
                    }
                    else
                    {
                        // The singleton golden library must be reloaded with the matched path
                        // before CompareAlgorithm, which reads
                        // LocalGoldenLibrary.Instance.LibraryManager.
                        LocalGoldenLibrary.Instance.Reload(goldenLibraryPathV2);
                    }

                    //read PLX file


                    if (ConfigReader.Instance.LibraryConfig.V510Paths.Count > 0)
                    {
                        string CadFolder = ConfigReader.Instance.LibraryConfig.V510Paths[0].CadFolder;
                        // For example, CadFolder "D:\Cad" and template "B1" give "D:\Cad\B1.plx".
                        plxInfo.LoadFromFile(CadFolder + "\\" + boardTemplateWithoutExt + ".plx");
                    }
                    else
                    {
                        return; // -> cannot determine
                        //expected result
                    }

                    //call algo manager's Compare
                    goldenDbManager = LocalGoldenLibrary.Instance.LibraryManager.CompareAlgorithm(oldDatabase, LocalSeedLibrary.Instance.LibraryManager, plxInfo);

                    // Linking runs only when the compare reports at least one conflicting device
                    // and no algorithm is mapped by part number. For example, three conflicts with
                    // an empty AlgoWithPartnum lead to a write, while zero conflicts leave the
                    // database untouched.
                    if (goldenDbManager.AlgoConflictManager.TotalDifferentConflictDevice > 0 && goldenDbManager.AlgoMapTable.AlgoWithPartnum.Count(x => true) == 0)
                    {
                        #region Link and modify database

                        //call link method
                        AlgorithmLinker linker = new AlgorithmLinker();
                        AlgoDatabaseManager linkedResult = new AlgoDatabaseManager();
                        // Link must run before GenerateLinkedResult, which builds its result from
                        // the state Link leaves in the linker.
                        linker.Link(plxInfo, LocalGoldenLibrary.Instance.LibraryManager, oldDatabase, progLinkSetting.IgnoreSyncPartNumber);
                        //calll generate linked result
                        linkedResult = linker.GenerateLinkedResult(LocalSeedLibrary.Instance.LibraryManager);

                        //Backup the original program file before writing the updated program file
                        JPBusinessLayerM.Program.BoardProgram boardProg = JPBusinessLayerM.Program.AOIFileManager.GetBoardInfoFromPlx(boardPathFromDataBase);
                        // The backup target is the fixed Backup folder plus the database file name
                        // without its extension, so each sync of the same board reuses that name.
                        string genericProgramPath = "C:\\DRAROTIX\\evtarix\\Backup\\" + System.IO.Path.GetFileNameWithoutExtension(boardPathFromDataBase);
                        // The backup is taken before WriteDatabaseAndOCV so the original program
                        // can be recovered if the write goes wrong.
                        boardProg.BackupProgramFile(genericProgramPath);
                        //write result
                        linkedResult.WriteDatabaseAndOCV(boardPathFromDataBase);
                        #endregion

                        #region Set IOLP Board & IOLP Upload value @ Registry
                        try
                        {
                            // Opens HKLM through the 32-bit registry view, so the values land
                            // where 32-bit readers of this key look.
                            RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                            RegistryKey software = hklm.OpenSubKey(@"SOFTWARE\BelbeTo\GS-1\GUISettings\", true); // xp
                            if (software == null)
                            {
                                // CreateSubKey makes the key, and any missing parents, when it is
                                // absent.
                                software = hklm.CreateSubKey(@"SOFTWARE\BelbeTo\GS-1\GUISettings\");
                            }
                            // Stores the template name with its ".plx" extension, unlike the
                            // extension-less name used for lookups above.
                            software.SetValue("IOLPBoardName", boardTemplateWithExt, RegistryValueKind.String);
                            software.SetValue("IOLPUpload", "1", RegistryValueKind.DWord);
                        }
                        catch (Exception ex)
                        {
                            // By now the database has already been written, so a registry failure
                            // only loses the upload flag and does not roll back the sync.
                            System.Windows.MessageBox.Show("The following error occured in accessing registry path.\n" + ex.Message, "Registry Error");
                        }
                        #endregion
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Toggles the timer and keeps the status text and button caption in step with its running
        /// state.
        /// </summary>
        private void ButtonStartSync_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_dispatcherTimer.IsEnabled)
            {
                _dispatcherTimer.Stop();
                TextBlock_Status.Text = "Status = Idle";
                Button_AutoUpdate.Content = "Start Auto Update";
            }
            else
            {
                _dispatcherTimer.Start();
                TextBlock_Status.Text = "Status = Running";
                Button_AutoUpdate.Content = "Stop Auto Update";
            }

        }

    }
}
