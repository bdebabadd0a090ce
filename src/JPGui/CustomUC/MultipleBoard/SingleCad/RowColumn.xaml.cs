/*
 * Builds a grid of copies of the first board of the generator's panel and shows the result in a
 * CAD preview. The grid comes from the quantities, pitches and directions the user enters. The
 * generate button and a Yes answer in MoveNextPage both run _GenerateMultipleBoard, which fills a
 * new parser and records the grid settings on the generator. MoveNextPage lets the wizard advance
 * only when a preview exists and the generator still holds either the source panel or the preview;
 * it then swaps the preview into the generator. Labels and messages come from the resource set
 * named in LanguageSetting.
 */
using JPBusinessLayerM.Plx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JPGui.CustomUC.MultipleBoard.SingleCad
{
    /// <summary>
    /// Interaction logic for RowColumn.xaml
    /// </summary>
    public partial class RowColumn : UserControl, IWizardWindow
    {
        private MultiBoardGenerator _generator;
        private CadVisualizer _cadVisualizer;
        /// <summary>
        /// The generated panel shown in the preview; null until the first successful generation.
        /// </summary>
        private PlxFileParser _plxParser;
        /// <summary>
        /// The generator's PlxFile at the last generation, kept so MoveNextPage can tell whether
        /// the generator's panel has changed since.
        /// </summary>
        private PlxFileParser _sourcePlxFile;
        /// <summary>
        /// Localised texts set by Set_Language: 1 to 4 are the parse-error messages for each input,
        /// and 5 and 6 are the text and caption of the regenerate question.
        /// </summary>
        private string message1, message2, message3, message4, message5, message6;
        
        #region Interface IWizardWindow

        public bool MoveNextPage()
        {
            // Blocks moving on when nothing has been generated. It also blocks when the
            // generator's panel is neither the one the preview was built from nor the preview
            // itself, because the preview then no longer matches.
            if (_plxParser == null || (_generator.PlxFile != _sourcePlxFile && _generator.PlxFile != _plxParser))
            {
                MessageBoxResult popUp = MessageBox.Show(message5, message6, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (popUp == MessageBoxResult.Yes)
                {
                    _GenerateMultipleBoard();
                }
                // Returns false even after regenerating, so the user sees the new preview and must
                // press next again.
                return false;
            }
            // Commits the preview, so later pages see the duplicated boards. A later visit passes
            // the check above because PlxFile now equals _plxParser.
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

        /// <summary>
        /// Prefills the pitch with the first board's size, so boards are laid edge to edge; 0.001
        /// turns the model's microns into the millimetres shown, e.g. a width of 50000 gives 50.
        /// </summary>
        public void OnWizardLoaded()
        {
            // Needs at least one board in the panel, since Boards[0] is read directly.
            TextBox_XPitch.Text = (_generator.PlxFile.Panel.Boards[0].BoardBound.Width * 0.001).ToString();
            TextBox_YPitch.Text = (_generator.PlxFile.Panel.Boards[0].BoardBound.Height * 0.001).ToString();
        }
        #endregion

        public RowColumn(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;
        }

        private void _GenerateMultipleBoard()
        {
            int xQuantity = 0;
            int yQuantity = 0;
            double xPitch = 0;
            double yPitch = 0;

            // Inputs are checked in order, and the first that fails to parse shows its own message
            // and stops. A zero or negative quantity parses and simply makes the loops below add
            // no boards.
            if (!int.TryParse(TextBox_XQuantity.Text, out xQuantity))
            {
                MessageBox.Show(message1);
                return;
            }

            if (!int.TryParse(TextBox_YQuantity.Text, out yQuantity))
            {
                MessageBox.Show(message2);
                return;
            }

            if (!double.TryParse(TextBox_XPitch.Text, out xPitch))
            {
                MessageBox.Show(message3);
                return;
            }

            if (!double.TryParse(TextBox_YPitch.Text, out yPitch))
            {
                MessageBox.Show(message4);
                return;
            }

            int x = 0;
            int y = 0;

            // Pitch is entered in millimetres and scaled by 1000; the cast truncates, so 12.3456 mm
            // becomes 12345 microns.
            x = (int)(xPitch * 1000);  // Convert from millimetre to library unit (micron)
            // A negated pitch lays columns toward decreasing X; the bottom option does the same
            // for rows on Y.
            if (RadioButton_ToLeft.IsChecked == true)
            {
                x = -x;
            }

            y = (int)(yPitch * 1000); // Convert from millimetre to library unit (micron)
            if (RadioButton_ToBottom.IsChecked == true)
            {
                y = -y;
            }

            // The new panel starts with only the raw file text, the two row values and the panel
            // fiducials. Only Boards[0] of the source is duplicated, so other source boards are
            // not carried over.
            _sourcePlxFile = _generator.PlxFile;
            _plxParser = new PlxFileParser();
            _plxParser.Panel = new PlxPanelViewModel();
            _plxParser.RawPlxFile = _generator.PlxFile.RawPlxFile;
            _plxParser.Row1 = _generator.PlxFile.Row1;
            _plxParser.Row2 = _generator.PlxFile.Row2;
            _generator.Row = yQuantity;
            _generator.Column = xQuantity;
            _generator.XPitch = x;
            _generator.YPitch = y;           

            if (_generator.PlxFile.Panel.Fiducials != null)
            {
                // Panel fiducials are added as the same objects, not clones, so they are shared
                // with the source panel.
                _plxParser.Panel.Fiducials = new List<PlxFiducialViewModel>();
                foreach (PlxFiducialViewModel f in _generator.PlxFile.Panel.Fiducials)
                {
                    _plxParser.Panel.Fiducials.Add(f);
                }
            }

            PlxBoardViewModel templateBoard = _generator.PlxFile.Panel.Boards[0];
            int numberId = 1;
            int numberIdFid = 1;
            int tempY = 0;
            int tempX = 0;
            // Boards are laid row by row. With 2 rows, 3 columns and pitches 50000 and 40000,
            // board 5 (row 1, column 1) is offset by 50000 in X and 40000 in Y, and ids run 1 to 6
            // in that order.
            for (int i = 0; i < yQuantity; i++)
            {
                tempY = i * y;
                for (int h = 0; h < xQuantity; h++)
                {
                    tempX = h * x;
                    PlxBoardViewModel board = new PlxBoardViewModel();
                    // The id is the board's 1-based position in the new panel, taken before the
                    // board is added.
                    int boardId = _plxParser.Panel.Boards.Count + 1;

                    if (templateBoard.Components != null)
                    {
                        foreach (PlxComponentViewModel c in templateBoard.Components)
                        {
                            // Each component is cloned and shifted by the board's offset. NumberId
                            // runs on across all boards, so a template of 4 components gives
                            // numbers 1 to 24 over 6 boards; fiducials use their own counter.
                            PlxComponentViewModel component = c.Clone();
                            component.X += tempX;
                            component.Y += tempY;
                            component.BoardId = boardId;
                            component.NumberId = numberId;
                            numberId = numberId + 1;
                            board.Components.Add(component);
                        }
                    }

                    if (templateBoard.Fiducials != null)
                    {
                        foreach (PlxFiducialViewModel f in templateBoard.Fiducials)
                        {
                            PlxFiducialViewModel fiducial = f.Clone();
                            fiducial.X += tempX;
                            fiducial.Y += tempY;
                            fiducial.BoardId = boardId;
                            fiducial.NumberId = numberIdFid;
                            numberIdFid++;
                            board.Fiducials.Add(fiducial);
                        }
                    }
                    _plxParser.Panel.Boards.Add(board);
                }
            }
            // A fresh visualizer replaces the old preview on each generation.
            _cadVisualizer = new CadVisualizer();
            _cadVisualizer.LoadPlx(_plxParser);
            CadVisualizer_UserControl.Content = _cadVisualizer;
        }

        private void Set_Language()
        {
            // Without a language set, the XAML texts remain and the message fields stay null.
            if (LanguageSetting.StrLanguage != null)
            {
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage,
                 typeof(MainWindow).Assembly);

                RowColumnHeader.Text = rm.GetString("MultiBoa_RowCol_Header");
                DuplicateX.Header = rm.GetString("MultiBoa_RowCol_DuplicateXDir");
                Direction.Text = rm.GetString("MultiBoa_RowCol_Direction");
                RadioButton_ToRight.Content = rm.GetString("MultiBoa_RowCol_ToRight");
                RadioButton_ToLeft.Content = rm.GetString("MultiBoa_RowCol_ToLeft");
                X_Quantity.Text = rm.GetString("MultiBoa_RowCol_XQuantity");
                X_Pitch.Text = rm.GetString("MultiBoa_RowCol_XPitch");
                DuplicateY.Header = rm.GetString("MultiBoa_RowCol_DuplicateYDir");
                Direction1.Text = rm.GetString("MultiBoa_RowCol_Direction");
                RadioButton_ToBottom.Content = rm.GetString("MultiBoa_RowCol_ToBottom");
                RadioButton_ToTop.Content = rm.GetString("MultiBoa_RowCol_ToTop");
                Y_Quantity.Text = rm.GetString("MultiBoa_RowCol_YQuantity");
                Y_Pitch.Text = rm.GetString("MultiBoa_RowCol_YPitch");
                Generate_Multi_Board.Content = rm.GetString("MultiBoa_RowCol_GenMulBoa");

                message1 = rm.GetString("MultiBoa_RowCol_InvalidXQuan");
                message2 = rm.GetString("MultiBoa_RowCol_InvalidYQuan");
                message3 = rm.GetString("MultiBoa_RowCol_InvalidXPitch");
                message4 = rm.GetString("MultiBoa_RowCol_InvalidYPitch");
                message5 = rm.GetString("MultiBoa_RowCol_message5");
                message6 = rm.GetString("MultiBoa_RowCol_message6");
            }
        }

        

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        private void OnButtonClick_Generate(object sender, RoutedEventArgs e)
        {
            _GenerateMultipleBoard();
        }
    }


    
}
