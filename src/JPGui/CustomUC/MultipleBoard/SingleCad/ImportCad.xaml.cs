/*
 * Wizard page that lets the user pick a PLX file, parses it and shows it in a CAD preview. It then
 * hands the parsed result to the shared generator when the wizard advances. A browse click builds
 * a fresh parser and loads the chosen file. On success it records the path, moves panel fiducials
 * onto a lone board and refreshes the preview; on failure it clears the parser. MoveNextPage
 * checks that same field, so the wizard cannot advance until a load has succeeded. Labels and
 * warning texts are localized when the control loads.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.IO;
using System.Resources;

using JPBusinessLayerM.Plx;


namespace JPGui.CustomUC.MultipleBoard.SingleCad
{
    /// <summary>
    /// Interaction logic for ImportCad.xaml
    /// </summary>
    public partial class ImportCad : System.Windows.Controls.UserControl, IWizardWindow
    {
        /// <summary>
        /// Generator shared with the rest of the wizard; it receives the parser only in
        /// MoveNextPage.
        /// </summary>
        MultiBoardGenerator _generator;
        CadVisualizer _cadVisualizer;
        /// <summary>
        /// Stays null until a load succeeds and is reset to null after a failed one, which makes it
        /// the gate checked by MoveNextPage.
        /// </summary>
        PlxFileParser _plxParser;

        public bool MoveNextPage()
        {
            if (_plxParser == null)
            {
                // The warning texts come from Set_Language, so they stay null if no language was
                // set.
                System.Windows.MessageBox.Show(message1, message2, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            
            _generator.PlxFile = _plxParser;
            return true;
        }

        public bool MovePrevPage()
        {
            return true;
        }

        public bool FinishPage()
        {
            return true;
        }

        public void OnWizardLoaded()
        {
            
        }

        public ImportCad(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;
            _cadVisualizer = new CadVisualizer();
            
        }
        /// <summary>
        /// Runs only when a language name is set; otherwise the XAML texts and null messages
        /// remain.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager RM = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                Browse.Content = RM.GetString("Btn_Browse");
                Import.Text = RM.GetString("ImportCad_GB_Header");
                PLX_File_Path.Text = RM.GetString("MultiBoa_LocateBoard_PLXFilePath");
                message1 = RM.GetString("MultiBoa__SingleCad_ImportCad_message1");
                message2 = RM.GetString("MultiBoa__SingleCad_ImportCad_message2");
            }
        }
        string message1;
        string message2;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        private void OnButtonClick_BrowsePlx(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "PLX File|*.plx";
            dlg.Multiselect = false;
            dlg.Title = "Load from *.PLX file";

            DialogResult result = dlg.ShowDialog();
            // Cancel leaves the previous parser and preview untouched.
            if (DialogResult.Yes == result ||
                DialogResult.OK == result)
            {
                // A new parser replaces the old one before loading, so a failed load also discards
                // an earlier successful one.
                _plxParser = new PlxFileParser();
                if (_plxParser.LoadFromFile(dlg.FileName))
                {
                    TextBox_Filepath.Text = dlg.FileName;

                    // With exactly one board, panel-level fiducials are cloned into that board's
                    // list, which is created if missing, so the board owns its own copies.
                    if (_plxParser.Panel.Boards.Count == 1)
                    {
                        if (_plxParser.Panel.Boards[0].Fiducials == null)
                        {
                            _plxParser.Panel.Boards[0].Fiducials = new List<PlxFiducialViewModel>();
                        }
                        if (_plxParser.Panel.Fiducials != null)
                        {
                            foreach (var item in _plxParser.Panel.Fiducials)
                            {
                                var fidCloned = item.Clone();
                                _plxParser.Panel.Boards[0].Fiducials.Add(fidCloned);
                            }
                        }
                    }


                    // The same visualizer instance is reloaded with each new parser and set as the
                    // preview content.
                    _cadVisualizer.LoadPlx(_plxParser);
                    CadVisualizer_UserControl.Content = _cadVisualizer;
                }
                else
                {
                    _plxParser = null;
                }
            }
        }

    }
}
