/*
 * Lets the user pick one PLX file, parses it, shows it in a CAD preview and passes the parsed
 * result to the shared generator when the wizard moves on. Each browse replaces the parser, and a
 * failed load clears it, so MoveNextPage blocks advancing until a file has loaded. Localized
 * texts, including the no-file warning, are set when the control loads.
 */
using JPBusinessLayerM;
using JPBusinessLayerM.Plx;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    public partial class ImportCad : UserControl, IWizardWindow
    {
        MultiBoardGenerator _generator;
        CadVisualizer _cadVisualizer;
        PlxFileParser _plxParser;
        /// <summary>
        /// message1 and message2 are the warning text and caption; they stay null when
        /// LanguageSetting.StrLanguage is null.
        /// </summary>
        string message1;
        string message2;
        public bool MoveNextPage()
        {
            // _plxParser is null until a browse succeeds and is reset to null when a load fails.
            if (_plxParser == null)
            {
                MessageBox.Show(message1,message2, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            // The generator gets the parser object itself.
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
            // One visualizer is created per page and reused for every browse.
            _cadVisualizer = new CadVisualizer();
        }
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                Browse.Content = rm.GetString("Btn_Browse");
                Import.Text = rm.GetString("ImportCad_GB_Header");
                PLX_File_Path.Text = rm.GetString("MultiBoa_LocateBoard_PLXFilePath");
                
                message1 = rm.GetString("MultiBoa__SingleCad_ImportCad_message1");
                message2 = rm.GetString("MultiBoa__SingleCad_ImportCad_message2");
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {          
            Set_Language();
        }

        private void OnButtonClick_BrowsePlx(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "PLX File|*.plx";
            ofd.Multiselect = false;
            ofd.Title = "Load from *.PLX file";
            System.Windows.Forms.DialogResult dr = ofd.ShowDialog();
            // Yes is accepted alongside OK as a confirmed selection.
            if (dr == System.Windows.Forms.DialogResult.Yes || dr == System.Windows.Forms.DialogResult.OK)
            {
                // A new parser is made for each selection, so copied fiducials never pile up
                // across repeated browses.
                _plxParser = new PlxFileParser();
                if (_plxParser.LoadFromFile(ofd.FileName))
                {
                    TextBox_Filepath.Text = ofd.FileName;


                    // Panel fiducials are copied into the only board of a single-board panel; a
                    // panel with two fiducials and a board with none ends with two board
                    // fiducials, each with BoardId 1.
                    if (_plxParser.Panel.Boards.Count ==1 )
                    {
                        if (_plxParser.Panel.Boards[0].Fiducials == null)
                        {
                            _plxParser.Panel.Boards[0].Fiducials = new List<PlxFiducialViewModel>();
                        }
                        if (_plxParser.Panel.Fiducials != null && _plxParser.Panel.Fiducials.Count>0  )
                        {
                           foreach (PlxFiducialViewModel fid in _plxParser.Panel.Fiducials)
                           {
                               // Cloning leaves the panel's own fiducials unchanged.
                               PlxFiducialViewModel clone = fid.Clone();
                               clone.BoardId = 1; // A local fiducial of board 1.
                               _plxParser.Panel.Boards[0].Fiducials.Add(clone);
                           }
                        }
                    }
                     


                    // The preview loads after the copy, so it shows the added board fiducials.
                    _cadVisualizer.LoadPlx(_plxParser);
                    CadVisualizer_UserControl.Content = _cadVisualizer;
                }
                else _plxParser = null;
            }
        }
    }
}
