/*
 * Keeps zip snapshots of one device's algorithm folder in the golden library and lets the user
 * list, delete and restore them from a WPF window. The constructor derives the live folder and the
 * history folder from the device name and the selected library. It then scans the history folder
 * into a list of view models and binds that list to the list view. Buttons act on entries whose
 * IsCheckedID flag is set: restoring first zips the current folder as a new entry, then replaces
 * the folder with the chosen zip's contents, while deleting removes the entry and its file.
 * Helpers return 0 or -1 instead of throwing.
 */
using DotNetZip;
using JPBusinessLayerM.Library;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace JPGui.AlgorithmUC.AlgoVisualizer
{
    /// <summary>
    /// Interaction logic for AlgorithmHistory.xaml
    /// </summary>
    public partial class AlgorithmHistory : Window
    {
        #region Attribute

        /// <summary>
        /// Folder holding this device's history zips; each file in it becomes one list entry.
        /// </summary>
        private string _goldenLibraryHistoryComponentPath;

        /// <summary>
        /// Live algorithm folder that snapshots are taken from and restored into.
        /// </summary>
        private string _goldenLibraryComponentPath;

        private string _deviceName;

        /// <summary>
        /// Backing list bound as the list view's ItemsSource; helpers change it in place and then
        /// call Items.Refresh so the view shows the change.
        /// </summary>
        private List<AlgorithmHistoryViewModel> _algHistoryViewModelList; 

        #endregion
        public AlgorithmHistory( string deviceName)
        {
            InitializeComponent();

            _deviceName = deviceName;

            // For device "U1" this gives <LibraryHistoryFolder>\U1, and the next path gives
            // <LibraryFolder>\jp_U1. LocalGoldenLibrary must already have a selected library
            // folder.
            _goldenLibraryHistoryComponentPath = LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryHistoryFolder
                                                 + @"\" + deviceName;

            _goldenLibraryComponentPath = LocalGoldenLibrary.Instance.SelectedLibraryFolder.LibraryFolder + @"\jp_" +
                                          _deviceName;

            // Entries keep the order Directory.GetFiles returns them in.
            _algHistoryViewModelList = ListCommit(_goldenLibraryHistoryComponentPath);

            ListView_HistoryList.ItemsSource = _algHistoryViewModelList;
        }

        #region Method



        /// <summary>
        /// Unzip the zip to the original path, and recover the unzip the content to the original place
        /// </summary>
        /// <param name="algHistoryVM">Targeted history file for restore</param>
        /// <returns>0 on success, -1 on failure</returns>
        private int RestoreCommit(AlgorithmHistoryViewModel algHistoryVM)
        {
            string zipFileName = algHistoryVM.FullFileName;

            // The whole folder is removed first so files absent from the snapshot do not remain
            // after the restore.
            if (Directory.Exists(_goldenLibraryComponentPath))
                Directory.Delete(_goldenLibraryComponentPath, true);

            try
            {
                // Any exception from extraction becomes -1.
                Zip.UnZipFolder(zipFileName, _goldenLibraryComponentPath);
                
                return 0;
            }
            catch
            {
               return -1;
            }

            
            
        }

        /// <summary>
        /// Zip current algorithm setting file into a new history file
        /// </summary>
        /// <returns>0 on success, -1 on failure</returns>
        private int SaveToCommit()
        {
            AlgorithmHistoryViewModel newAlgHistoryVM = new AlgorithmHistoryViewModel();
            // Zip the targeted folders content to zip file
            string zipFileName = _goldenLibraryHistoryComponentPath + @"\" + _deviceName + "_" +
                                 DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
            try
            {
                Zip.ZipFolder(zipFileName, _goldenLibraryComponentPath);

                // Fields are filled as in ListCommit, so a new snapshot looks like one loaded from
                // disk.
                newAlgHistoryVM.RevisionDate = File.GetLastWriteTime(zipFileName);
                newAlgHistoryVM.Name = Path.GetFileNameWithoutExtension(zipFileName);
                newAlgHistoryVM.FullFileName = zipFileName;

                // Appended at the end, whatever order the loaded entries are in.
                _algHistoryViewModelList.Add(newAlgHistoryVM);
                ListView_HistoryList.Items.Refresh();
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Delete the commit from the Listview and History list
        /// </summary>
        /// <param name="index">Index of the commit in the history list</param>
        /// <returns>0 on success, -1 on failure</returns>
        private int DeleteCommit(int index)
        {
            try
            {
                // An out-of-range index throws here, so -1 is returned before anything is removed.
                string fullFileName = _algHistoryViewModelList[index].FullFileName;
                // The entry leaves the list before the file is deleted, so if File.Delete throws,
                // -1 comes back with the entry already gone from the list.
                _algHistoryViewModelList.RemoveAt(index);
                File.Delete(fullFileName);
                ListView_HistoryList.Items.Refresh();
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// List all avaliable commit history to the listview
        /// </summary>
        /// <param name="folderPath">Folder holding the history files</param>
        /// <returns>The history entries found in the folder</returns>
        private List<AlgorithmHistoryViewModel> ListCommit(string folderPath)
        {
            List<AlgorithmHistoryViewModel> algHistoryViewModelList = new List<AlgorithmHistoryViewModel>();

            // A missing folder yields an empty list rather than an error.
            if (Directory.Exists(folderPath))
            {
                // Every file is taken, whatever its extension.
                string[] commitHistoryArr = Directory.GetFiles(folderPath);

                for (int i = 0; i < commitHistoryArr.Length; i++)
                {
                    AlgorithmHistoryViewModel aglHistoryVM = new AlgorithmHistoryViewModel();

                    aglHistoryVM.RevisionDate = File.GetLastWriteTime(commitHistoryArr[i]);
                    aglHistoryVM.Name = Path.GetFileNameWithoutExtension(commitHistoryArr[i]);
                    aglHistoryVM.FullFileName = commitHistoryArr[i];
                    algHistoryViewModelList.Add(aglHistoryVM);
                }
            }

            return algHistoryViewModelList;
        }

        #endregion

        #region Event Handler
        private void button_CloseWindow(object sender, RoutedEventArgs e)
        {
            
            Close();
        }


        /// <summary>
        /// Returns Yes, No or Cancel; callers act only on Yes.
        /// </summary>
        private DialogResult ConfrimationBox(string content)
        {

            return System.Windows.Forms.MessageBox.Show(content, "Warning", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);





        }




        private void button_DeleteHistory(object sender, RoutedEventArgs e)
        {
            string confirmationMSG = "Warning, the commit will be deleted. Are you sure to proceed?";
            // Only the first checked entry the user confirms is deleted. Answering No or Cancel
            // moves on to the next checked entry and prompts again, and if none is confirmed the
            // "none selected" message appears.
            for (int i = 0; i < _algHistoryViewModelList.Count; i++)
            {
                if (_algHistoryViewModelList[i].IsCheckedID && ConfrimationBox(confirmationMSG) == System.Windows.Forms.DialogResult.Yes)
                {
                    DeleteCommit(i);
                    ListView_HistoryList.Items.Refresh();
                    MessageBox.Show("The selected commit has been deleted successfully");
                    return;
                }
            }

            MessageBox.Show("No Commit has been selected");
        }


        private void button_ChangeHistory(object sender, RoutedEventArgs e)
        {
            string confirmationMSG = "Warning, the commit will be applied and current setting will be changed. Proceed?";
            // Only the first checked entry is handled; the method returns after it whatever the
            // user answered.
            foreach (AlgorithmHistoryViewModel aglHistoryViewModel in _algHistoryViewModelList)
            {
                if (aglHistoryViewModel.IsCheckedID)
                {
                    int result;
                    if (ConfrimationBox(confirmationMSG) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // The current folder is snapshotted before it is overwritten, so the state
                        // being replaced becomes a new history entry.
                        result = SaveToCommit();
                        result = RestoreCommit(aglHistoryViewModel);
                    }
                    else
                    {
                        // -2 marks a declined confirmation and falls to the default branch.
                        result = -2;
                    }
                 
                    

                    switch (result)
                    {
                        case 0:
                            MessageBox.Show("The algorithm " + _deviceName + " setting has been restored successfully\n" +
                                "Algorithm Date:" + aglHistoryViewModel.RevisionDate);
                            break;
                        case -1:
                            MessageBox.Show("ERROR! Unable to recall algorithm " + _deviceName + " setting at following date:" 
                                + aglHistoryViewModel.RevisionDate + " due to zip extraction issue at path" + aglHistoryViewModel.FullFileName);
                            break;
                        default:
                            MessageBox.Show("No Commit has been selected");
                            break;


                    }

                    return;


                }
            }

            MessageBox.Show("No Commit has been selected");
        } 

        #endregion
    }
}
