/*
 * The final wizard page. It builds its own PlxFileParser from the MultiBoardGenerator's PLX data,
 * shows it in a CadVisualizer, and offers to save it when the wizard finishes. The generator is
 * passed in the constructor, and OnWizardLoaded must run before FinishPage, because FinishPage
 * saves the _plxParser it creates. Prompt strings are loaded from LanguageSetting.StrLanguage when
 * the control loads.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JPBusinessLayerM.Plx;
using System.IO;
using System.Windows.Resources;
using System.Resources;

namespace JPGui.CustomUC.MultipleBoard.SingleCad
{
    /// <summary>
    /// Interaction logic for FinalPreview.xaml
    /// </summary>
    public partial class FinalPreview : UserControl, IWizardWindow
    {
        #region Members

        private MultiBoardGenerator _generator;
        private CadVisualizer _cadVisualizer;
        private PlxFileParser _plxParser;

        //multi string
        private string message1;
        private string message2;
        private string message3;
        #endregion

        #region ICG Dll

        /// <summary>
        /// As the last page, it returns false for moving forward and true for moving back.
        /// </summary>
        public bool MoveNextPage() { return false; }
        public bool MovePrevPage() { return true; }
        /// <summary>
        /// Returns false only when the user agrees to save but cancels the file dialog; declining
        /// to save or saving successfully returns true.
        /// </summary>
        public bool FinishPage()
        {
            MessageBoxResult saveAgilisPlx = MessageBox.Show(message1, message2, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (saveAgilisPlx == MessageBoxResult.Yes)
            {
                System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog()
                {
                    Filter = "PLX File|*.plx",
                    Title = "Save as *.PLX file"
                };
                if (saveDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _plxParser.SaveToFile(saveDlg.FileName);
                    // message3 is followed by the saved path and a closing period.
                    MessageBox.Show(message3 + saveDlg.FileName + ".");
                }
                else
                    return false;
            }
            return true;
        }
        public void OnWizardLoaded()
        {
            // Rebuilt each time the page loads, so any earlier copy is replaced.
            _plxParser = new PlxFileParser();
            _plxParser.Panel = new PlxPanelViewModel();
            // The raw file and both rows are assigned directly, while the panel contents below are
            // copied through Clone.
            _plxParser.RawPlxFile = _generator.PlxFile.RawPlxFile;
            _plxParser.Row1 = _generator.PlxFile.Row1;
            _plxParser.Row2 = _generator.PlxFile.Row2;

            _plxParser.Panel.Boards = new List<PlxBoardViewModel>();
            // Panel-level fiducials are created only when the source has them.
            if (_generator.PlxFile.Panel.Fiducials != null)
            {
                _plxParser.Panel.Fiducials = new List<PlxFiducialViewModel>();
                foreach (PlxFiducialViewModel fiducial in _generator.PlxFile.Panel.Fiducials)
                {
                    _plxParser.Panel.Fiducials.Add(fiducial.Clone());
                }
            }

            foreach (PlxBoardViewModel oldBoard in _generator.PlxFile.Panel.Boards)
            {
                // Only the components and fiducials of each source board are carried over, each
                // through Clone; both lists are added to without being created here.
                PlxBoardViewModel newBoard = new PlxBoardViewModel();
                foreach (PlxComponentViewModel component in oldBoard.Components)
                    newBoard.Components.Add(component.Clone());

                foreach (PlxFiducialViewModel fiducial in oldBoard.Fiducials)
                    newBoard.Fiducials.Add(fiducial.Clone());

                _plxParser.Panel.Boards.Add(newBoard);
            }

            
            _cadVisualizer = new CadVisualizer();
            _cadVisualizer.LoadPlx(_plxParser);
            CadVisualizer_UserControl.Content = _cadVisualizer;
        }

        #endregion

        #region Constructor

        public FinalPreview(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;
        }
        #endregion

        #region Set language

        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                //Load text
                FinalPreviewHeader.Text = rm.GetString("MultiBoa_SingCAD_FinalPreview");

                message1 = rm.GetString("FinalPreview_message1");
                message2 = rm.GetString("FinalPreview_message2");
                // The save confirmation reuses a string key defined for the CadVisualizer.
                message3 = rm.GetString("CadVis_SelObj_message4");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        #endregion
    }
}
