/*
 * Compares several algorithm entries against one chosen golden entry and reports the user's OCV
 * conflict choice back to its owner. Reset builds one AlgoCompareViewModel per entry for the main
 * grid. It then splits the OCV name/image pairs and the component images into a golden side and a
 * local side, using the FullDatFilePath marker, and binds each side to its own list view. The
 * combo box handler keeps the chosen option in a field. The save button passes that option to
 * Event_OnSaveAndExit and then closes the hosting window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging; // Bitmap
using System.IO;

using JPBusinessLayerM.Algorithm;
using JPBusinessLayer;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for AlgoConflictVisualizer.xaml
    /// </summary>
    /// 

    public partial class AlgoConflictVisualizer : UserControl
    {
        /// <summary>
        /// Rebuilt on every Reset that passes the index check, and also used as the item source of
        /// the main grid.
        /// </summary>
        List<AlgoCompareViewModel> _conflictAlgos;
        /// <summary>
        /// Index last reported by the combo box handler. It starts at 0 and is the value the save
        /// button sends out.
        /// </summary>
        int OcvConflictOptionValue = 0;

        public delegate void EventHandler_OnSaveAndExit(int ocvCOnflictOption);   // raised on save and exit with the chosen OCV conflict option
        /// <summary>
        /// Delegate field rather than an event; the window wrapper subscribes to it in its own
        /// constructor.
        /// </summary>
        public EventHandler_OnSaveAndExit Event_OnSaveAndExit;


        public AlgoConflictVisualizer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebinds every part of the view from the given entries. compareAlgoIndex picks the golden
        /// entry that each row is compared with, and ocvOptionValue preselects the combo box.
        /// </summary>
        public void Reset(List<AlgorithmProgramPair> algos, int compareAlgoIndex, int ocvOptionValue)
        { 
            // An empty list fails this check for any index, and so does a negative index. The
            // message is shown and all bound views keep their previous contents.
            if (compareAlgoIndex < 0 || compareAlgoIndex >= algos.Count)
            {
                MessageBox.Show("Invalid comparison golden index: Algo List Count = " + algos.Count.ToString() + ", To Compare Golden Algo Index = " + compareAlgoIndex.ToString());
                return;
            }

            _conflictAlgos = new List<AlgoCompareViewModel>();
            // Running number handed to each view model in list order, starting at 1. For three
            // entries they get 1, 2 and 3.
            int hash = 1;
            AlgorithmProgramPair goldenAlgo = algos[compareAlgoIndex];
            for (int i = 0; i < algos.Count; i++)
            {
                // Every entry is compared against the golden entry, the golden entry included.
                AlgoCompareViewModel AlgoCompareView = new AlgoCompareViewModel(algos[i], hash, goldenAlgo); 
                hash++;
                _conflictAlgos.Add(AlgoCompareView);
            }

            DataGrid_AlgoLegacyConflict.ItemsSource = _conflictAlgos;
            DataGrid_AlgoLegacyConflict.Items.Refresh();

            ComboBox_OCVOption.SelectedIndex = ocvOptionValue;

            //binding OCV paramter
            List<OcvAlgoConflict> LocalLibComponentOcv= new List<OcvAlgoConflict>();
            List<OcvAlgoConflict> GoldenLibComponentOcv = new List<OcvAlgoConflict>();
            // A view model may carry several OCV algorithms. Their name/image pairs go to the
            // golden list when the entry's FullDatFilePath equals "Golden Library" and to the
            // local list otherwise, in dictionary enumeration order.
            foreach (AlgoCompareViewModel ocvCompareModel in _conflictAlgos)
            {
                foreach (KeyValuePair<string,OcvAlgorithm> ocvAlgoDict in ocvCompareModel.OcvAlgorithmDict) 
                {
                    if (ocvCompareModel.FullDatFilePath == "Golden Library") 
                    {
                        OcvAlgoConflict goldenocvImageName = new OcvAlgoConflict();
                        var ocvImageAndName = ocvAlgoDict.Value.GetOcvImageAndName();
                        goldenocvImageName.OcvName =ocvImageAndName.Key;
                        goldenocvImageName.OcvImage = ocvImageAndName.Value;
                        GoldenLibComponentOcv.Add(goldenocvImageName);
                    }
                    else 
                    {
                        OcvAlgoConflict localocvImageName = new OcvAlgoConflict();
                        var ocvImageAndName = ocvAlgoDict.Value.GetOcvImageAndName();
                        localocvImageName.OcvName = ocvImageAndName.Key;
                        localocvImageName.OcvImage = ocvImageAndName.Value;
                        LocalLibComponentOcv.Add(localocvImageName);
                    }
                }
            }

            // The two sides are paired by position, so row i holds the i-th golden OCV and the
            // i-th local OCV. With 3 golden and 1 local entry there are 3 rows, and rows 1 and 2
            // carry only golden values.
            int goldenOcvCount = GoldenLibComponentOcv.Count();
            int localOcvCount = LocalLibComponentOcv.Count();
            int maxOcvCount = goldenOcvCount > localOcvCount ? goldenOcvCount : localOcvCount;
            ocvAlgoConflictVisualizerViewModel[] ocvConflictRows = new ocvAlgoConflictVisualizerViewModel[maxOcvCount];
            for (int i = 0; i < goldenOcvCount; i++)
            {
                ocvConflictRows[i].GoldenLibraryOcvName = GoldenLibComponentOcv[i].OcvName;
                ocvConflictRows[i].GoldenLibraryOcvImage = GoldenLibComponentOcv[i].OcvImage;
            }
            for (int i = 0; i < localOcvCount; i++)
            {
                ocvConflictRows[i].LocalLibraryOcvName = LocalLibComponentOcv[i].OcvName;
                ocvConflictRows[i].LocalLibraryOcvImage = LocalLibComponentOcv[i].OcvImage;
            }
            List<ocvAlgoConflictVisualizerViewModel> ocvConflictView = new List<ocvAlgoConflictVisualizerViewModel>(ocvConflictRows);
            ListView_ocvParam.ItemsSource = ocvConflictView;


            //binding component image
            List<AlgoConflictComponentImageViewModel> componentImageViewModel = new List<AlgoConflictComponentImageViewModel>();
            // A single row object collects both sides, so the component image list always has
            // exactly one row. Each image that loads overwrites the previous one for its side, so
            // the last one that loads is what is shown.
            AlgoConflictComponentImageViewModel componentImages = new AlgoConflictComponentImageViewModel();
            foreach (AlgoCompareViewModel componentImage in _conflictAlgos)
            {
                if (componentImage.FullDatFilePath == "Golden Library") 
                {
                    foreach (string compImageVal in componentImage.ComponentImage)
                    {
                        BitmapImage ComponentImage = new BitmapImage();
                        string fileName = Path.GetFileNameWithoutExtension(compImageVal);
                        string strCompID = fileName.Substring(fileName.LastIndexOf("_") + 1);
                        try
                        {
                            // With OnLoad, EndInit reads the whole image at once, so load errors
                            // surface inside this try. new Uri also throws here for a path that is
                            // not absolute.
                            ComponentImage.BeginInit();
                            ComponentImage.UriSource = new Uri(compImageVal);
                            ComponentImage.CacheOption = BitmapCacheOption.OnLoad;
                            ComponentImage.EndInit();
                        }
                        catch
                        {
                            // Each image that fails gets its own message box and is skipped. The
                            // row keeps any image already set for that side.
                            MessageBox.Show("Error, Component Image does not setup completely, the Component Image will not be show");
                            continue;
                        }

                        componentImages.GoldenLibraryComponentImage = ComponentImage;
                    }
                }
                else
                {
                    // Mirrors the golden branch above but fills LocalLibraryComponentImage.
                    foreach (string compImageVal in componentImage.ComponentImage)
                    {
                        BitmapImage ComponentImage = new BitmapImage();
                        string fileName = Path.GetFileNameWithoutExtension(compImageVal);
                        string strCompID = fileName.Substring(fileName.LastIndexOf("_") + 1);
                        try
                        {

                            ComponentImage.BeginInit();
                            ComponentImage.UriSource = new Uri(compImageVal);
                            ComponentImage.CacheOption = BitmapCacheOption.OnLoad;
                            ComponentImage.EndInit();
                        }
                        catch
                        {
                            MessageBox.Show("Error, Component Image does not setup completely, the Component Image will not be show");
                            continue;
                        }

                        componentImages.LocalLibraryComponentImage = ComponentImage;
                    }
                }
            }

            componentImageViewModel.Add(componentImages);
            ListView_ComponentParam.ItemsSource = componentImageViewModel;

        }

        /// <summary>
        /// Stores the selected position as the option value. The order of the combo's items
        /// therefore defines what each value passed to Event_OnSaveAndExit means.
        /// </summary>
        private void Combobox_OCVConflictOptions(object sender, SelectionChangedEventArgs e)
        {
            ComboBox senderCombobox = sender as ComboBox;
            OcvConflictOptionValue = senderCombobox.SelectedIndex;
        }


        private void OnButtonClick_SaveAndExit(object sender, RoutedEventArgs e)
        {
            // The option is reported before the window closes, so subscribers run while this
            // control is still shown. Window.GetWindow finds whichever window hosts the control.
            Event_OnSaveAndExit(OcvConflictOptionValue);

            Window.GetWindow(this).Close();
        }
    }
}
