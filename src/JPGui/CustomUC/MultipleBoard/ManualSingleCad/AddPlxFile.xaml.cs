/*
 * A dialog where the user picks one PLX file, which PlxFileParser parses and a CadVisualizer
 * displays. The caller reads the result through PlxFile after the window closes. PlxFile is null
 * when no file was loaded or when the user discarded it on close. Pressing Add sets _saveSuccess,
 * so Window_Closing lets the window close without asking. Message and label text come from the
 * resource set named by LanguageSetting.StrLanguage when the window loads, so they stay null if no
 * language has been chosen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JPBusinessLayerM.Plx;
using System.IO;
using System.Resources;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    /// <summary>
    /// Interaction logic for AddPlxFile.xaml
    /// </summary>
    public partial class AddPlxFile : Window
    {
        #region Members

        private CadVisualizer _cadVisualizer;
        private PlxFileParser _plxParser;

        /// <summary>
        /// Set only by a successful Add; Window_Closing checks it to decide whether to ask before
        /// discarding.
        /// </summary>
        private bool _saveSuccess;

        /// <summary>
        /// Filled by Set_Language: message1 is the "no file loaded" notice, and message2 and
        /// message3 are the text and caption of the close prompt.
        /// </summary>
        private string message1;
        private string message2;
        private string message3;
        #endregion

        #region Constructor

        public AddPlxFile()
        {
            InitializeComponent();
            _cadVisualizer = new CadVisualizer();
            _saveSuccess = false;
        }

        #endregion

        #region Methods

        private void OnButtonClick_BrowsePlx(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog plxDlg = new System.Windows.Forms.OpenFileDialog()
            {
                Filter = "PLX File|*.plx",
                Multiselect = false,
                Title = "Load from *.PLX file"
            };

            System.Windows.Forms.DialogResult result = plxDlg.ShowDialog();
            // Accepts either OK or Yes as confirmation from the WinForms dialog.
            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
            {
                // Each browse makes a new parser, replacing any earlier one; if loading fails, the
                // field is reset to null so Add refuses to proceed.
                _plxParser = new PlxFileParser();
                if (_plxParser.LoadFromFile(plxDlg.FileName))
                {
                    TextBox_Filepath.Text = plxDlg.FileName;
                    // On a single-board panel, the panel-level fiducials are cloned into the
                    // board's own fiducial list, creating that list if it is missing. Panels with
                    // several boards keep their fiducials at panel level.
                    if (_plxParser.Panel.Boards.Count == 1)
                    {
                        if (_plxParser.Panel.Boards[0].Fiducials == null)
                            _plxParser.Panel.Boards[0].Fiducials = new List<PlxFiducialViewModel>();

                        if (_plxParser.Panel.Fiducials != null)
                        {
                            foreach (PlxFiducialViewModel fiducial in _plxParser.Panel.Fiducials)
                            {
                                PlxFiducialViewModel newFiducial = fiducial.Clone();
                                _plxParser.Panel.Boards[0].Fiducials.Add(newFiducial);
                            }
                        }
                    }
                    _cadVisualizer.LoadPlx(_plxParser);
                    CadVisualizer_UserControl.Content = _cadVisualizer;
                }
                else
                    _plxParser = null;
            }
        }

        #endregion

        #region Set language

        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                //Load text
                Browse.Content = rm.GetString("Btn_Browse");
                AddCadFile.Text = rm.GetString("MultiBoa_ManualSC_PlxFilePath");
                PlxFilePath.Text = rm.GetString("MultiBoa_ManualSC_AddCadFile");

                message1 = rm.GetString("MultiBoa_ManualSC_AddPlxFile");
                message2 = rm.GetString("MultiBoa_ManualSC_AddPlxFileClose");
                message3 = rm.GetString("MultiBoa_ManualSC_AddPlxFileCloseWarning");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        #endregion


        private void OnButtonClick_AddPlx(object sender, RoutedEventArgs e)
        {
            // Without a successfully parsed file, Add shows message1 and leaves the dialog open.
            if (_plxParser == null)
            {
                MessageBox.Show(message1);
                return;
            }

            // Must be set before Close, because Close raises Window_Closing, which otherwise
            // prompts.
            _saveSuccess = true;
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_saveSuccess == false)
            {
                // Yes discards the parser, so PlxFile returns null, and the window closes; No
                // cancels the close.
                MessageBoxResult messageResult = MessageBox.Show(message2, message3,
                                                                MessageBoxButton.YesNo,
                                                                MessageBoxImage.Question);
                if (messageResult == MessageBoxResult.Yes)
                    _plxParser = null;
                else
                    e.Cancel = true;
            }
        }


        #region Properties

        /// <summary>
        /// Null unless a file was parsed and the user confirmed with Add.
        /// </summary>
        public PlxFileParser PlxFile
        {
            get { return _plxParser; }
        }
        #endregion
    }
}
