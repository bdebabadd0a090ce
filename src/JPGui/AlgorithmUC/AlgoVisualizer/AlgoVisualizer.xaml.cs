/*
 * Fills a WPF window from an algorithm view model. setModel writes the algorithm's XML pairs into
 * two text boxes and binds the model as DataContext. It then builds item lists for the OCV
 * parameter and component image list views. It also keeps the device name that the History button
 * later passes to the history dialog, so setModel should run before that button is used.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using JPBusinessLayerM.Algorithm;
using System.IO;

namespace JPGui.AlgorithmUC.AlgoVisualizer
{
    /// <summary>
    /// Interaction logic for AlgoVisualizer.xaml
    /// </summary>
    public partial class AlgoVisualizer : Window
    {
        private AlgoViewModel algoViewModel;
        /// <summary>
        /// Set only in setModel; until then it is null and ButtonClick_History passes it on as is.
        /// </summary>
        private String deviceName;
        public AlgoVisualizer()
        {
            InitializeComponent();

        }

        public void setModel(AlgoViewModel viewModel)
        {
            algoViewModel = viewModel;
            deviceName = algoViewModel.Algorithm.DeviceName;

            // An empty list shows a single space instead of an empty box.
            if (algoViewModel.Algorithm.AlgoXmlPairList.Count == 0)
            {
                TextBox_AlgoXmlPair.Text = " ";
            }
            else
            {
                foreach (var pair in algoViewModel.Algorithm.AlgoXmlPairList)
                {
                    // Each pair is added after a newline onto whatever the box already holds, so
                    // the text begins with a blank line and calling setModel again adds to the old
                    // text.
                    TextBox_AlgoXmlPair.Text = TextBox_AlgoXmlPair.Text + "\n" + pair.Serialize(true);
                }
            }

            if (algoViewModel.Algorithm.OtherXmlList.Count == 0)
            {
                TextBox_OtherXmlPair.Text = " ";
            }
            else
            {
                foreach (var pair in algoViewModel.Algorithm.OtherXmlList)
                {
                    // Other XML entries use SerializeNoSpace, not the Serialize(true) form used
                    // for the pairs above.
                    TextBox_OtherXmlPair.Text = TextBox_OtherXmlPair.Text + "\n" + pair.SerializeNoSpace();
                }
            }

            

            this.DataContext = algoViewModel;

            
            //Fill up Ocv_Param
            List<OcvAlgoVisualizerViewModel> visualizerParamList = new List<OcvAlgoVisualizerViewModel>();
            foreach (KeyValuePair<String, OcvAlgorithm> entry in algoViewModel.Algorithm.OcvAlgorithms)
            {
                OcvAlgorithm ocvAlg = entry.Value;
                OcvAlgoVisualizerViewModel vm = new OcvAlgoVisualizerViewModel();
                // The pair's key is used as the displayed name and its value as the image.
                var ocvImageNamePair = ocvAlg.GetOcvImageAndName();

                vm.OcvName = ocvImageNamePair.Key;
                vm.OcvImage = ocvImageNamePair.Value;
                visualizerParamList.Add(vm);
            }
            ListView_ocvParam.ItemsSource = visualizerParamList;

            //Fill up Component Image!
            
            List<ComponentImageViewModel> componentImageVMList = new List<ComponentImageViewModel>();
     
            foreach (String imagePath in algoViewModel.Algorithm.AlgorithmImage.AlgorithmImagePathList)
            {
                ComponentImageViewModel ciVM = new ComponentImageViewModel();
                // The RefDes is the file name after its last underscore, so a file named
                // board_U12.png gives U12; with no underscore LastIndexOf returns -1 and the whole
                // name is kept.
                BitmapImage bi = new BitmapImage();

                // Show RefDes
                String imageName = System.IO.Path.GetFileNameWithoutExtension(imagePath);

                // Get Refdes only
                String refdesOnly = imageName.Substring(imageName.LastIndexOf("_") + 1);

                try
                {
                    bi.BeginInit();
                    bi.UriSource = new Uri(imagePath);
                    // OnLoad reads the whole image during EndInit, so a read failure is raised
                    // inside this try block.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.EndInit();
                }
                catch
                {
                    System.Windows.MessageBox.Show("Error, Component Image does not setup completely, the Component Image will not be show");
                    // A message box appears for each failing path, and continue leaves that image
                    // out of the list.
                    continue;
                }
                ciVM.RefDes = refdesOnly;
                ciVM.ComponentImage = bi;

                componentImageVMList.Add(ciVM);
            }

            ListView_ComponentParam.ItemsSource = componentImageVMList;
            
        }

        private void ButtonClick_History(Object sender, RoutedEventArgs e)
        {
            AlgorithmHistory algoForm = new AlgorithmHistory(deviceName);
            algoForm.ShowDialog();
        }
        
    }
}
