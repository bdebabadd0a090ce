/*
 * Builds a wizard page that tiles the first board of the generator's loaded PLX panel into a grid
 * of rows and columns. The user enters quantities and pitches, and either the generate button or
 * the next-page prompt builds a new PlxFileParser. That parser's panel holds one cloned board per
 * grid cell, with every component and fiducial shifted by its cell offset. The result is previewed
 * in a CadVisualizer, and MoveNextPage hands the new parser to the generator only once one exists.
 * Localised labels and message texts are loaded when the control loads.
 */
using JPBusinessLayerM.Plx;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    /// <summary>
    /// Interaction logic for RowColumn.xaml
    /// </summary>
    public partial class RowColumn : UserControl, IWizardWindow
    {
        /// <summary>
        /// Shared with the rest of the wizard; it supplies the source PlxFile and receives the grid
        /// settings and, on moving forward, the built parser.
        /// </summary>
        private MultiBoardGenerator _generator;
        private CadVisualizer _cadVisualizer;
        /// <summary>
        /// Stays null until a generate run completes; MoveNextPage treats null as "no grid
        /// generated yet".
        /// </summary>
        private PlxFileParser _plxParser;

        /// <summary>
        /// Validation texts for X quantity, Y quantity, X pitch and Y pitch, in that order; they
        /// are set only by Set_Language.
        /// </summary>
        private string message1;
        private string message2;
        private string message3;
        private string message4;

        /// <summary>
        /// Text and caption of the yes/no prompt shown when moving forward before generating.
        /// </summary>
        private string message5;
        private string message6;

        #region Wizard

        /// <summary>
        /// Even when the user answers Yes and a grid is generated, this returns false, so the page
        /// stays open on the new preview and the user must press next again.
        /// </summary>
        public bool MoveNextPage()
        {
            if (_plxParser == null)
            {
                MessageBoxResult result = MessageBox.Show(message5, message6, 
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    _GenerateMultipleBoard();
                }
                return false;
            }
            else
            {
                // After this swap, later reads of _generator.PlxFile, including OnWizardLoaded and
                // another generate, see the tiled panel instead of the original single board.
                _generator.PlxFile = _plxParser;
                return true;
            }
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
            // Prefills each pitch as the board bound times 0.001, the inverse of the times-1000
            // scaling in generate; a width of 50000 shows as 50. This needs at least one board in
            // the panel.
            TextBox_XPitch.Text = (_generator.PlxFile.Panel.Boards[0].BoardBound.Width * 0.001).ToString();
            TextBox_YPitch.Text = (_generator.PlxFile.Panel.Boards[0].BoardBound.Height * 0.001).ToString();
        }

        #endregion

        #region constructor

        public RowColumn(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Multi-Board generate
        /// </summary>
        private void _GenerateMultipleBoard()
        {
            // Inputs are parsed in order, and the first failure shows its message and returns
            // before the parser or generator is changed.
            int column = 0;
            int row = 0;
            double xPitch = 0;
            double yPitch = 0;
            if (!int.TryParse(TextBox_XQuantity.Text, out column))
            {
                MessageBox.Show(message1);
                return;
            }
            if (!int.TryParse(TextBox_YQuantity.Text, out row))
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

            int intXPitch = 0;
            int intYPitch = 0;

            // Scales the pitch by 1000 and truncates it to an int, so 12.3456 becomes 12345.
            // ToLeft and ToBottom negate the pitch so the tiles run toward negative coordinates.
            intXPitch = (int)(xPitch * 1000);
            if (RadioButton_ToLeft.IsChecked == true)
            {
                intXPitch = -intXPitch;
            }

            intYPitch = (int)(yPitch * 1000);
            if (RadioButton_ToBottom.IsChecked == true)
            {
                intYPitch = -intYPitch;
            }

            // A fresh parser on each run means regenerating discards the earlier grid; the raw
            // file and Row1/Row2 are carried over from the source.
            _plxParser = new PlxFileParser();
            _plxParser.Panel = new PlxPanelViewModel();
            _plxParser.RawPlxFile = _generator.PlxFile.RawPlxFile;

            _plxParser.Row1 = _generator.PlxFile.Row1;
            _plxParser.Row2 = _generator.PlxFile.Row2;

            _generator.Row = row;
            _generator.Column = column;
            _generator.XPitch = intXPitch;
            _generator.YPitch = intYPitch;

            // Only the first board is copied; any other boards in the source panel are ignored.
            PlxBoardViewModel oriBoard = _generator.PlxFile.Panel.Boards[0];
            int yOffset = 0;
            int xOffset = 0;
            // Cells are filled row by row, and cell (r, c) is offset by (c * XPitch, r * YPitch).
            // With an X pitch of 20000, column 2 shifts by 40000. A row or column count of zero or
            // less produces no boards.
            for (int r = 0; r < row; ++r)
            {
                yOffset = r * intYPitch;
                for (int c = 0; c < column; ++c)
                {
                    xOffset = c * intXPitch;

                    PlxBoardViewModel board = new PlxBoardViewModel();
                    // Ids are 1-based positions in fill order; with 3 columns, cell r=1, c=2 gets
                    // id 6.
                    int boardId = _plxParser.Panel.Boards.Count + 1;
                    #region Components
                    if (oriBoard.Components != null)
                    {
                        foreach (PlxComponentViewModel com in oriBoard.Components)
                        {
                            // Cloning before shifting leaves the source board's items unchanged.
                            PlxComponentViewModel newComponent = com.Clone();
                            newComponent.X += xOffset;
                            newComponent.Y += yOffset;
                            newComponent.BoardId = boardId;
                            board.Components.Add(newComponent);
                        }
                    }
                    #endregion
                    #region Fiducials
                    if (oriBoard.Fiducials != null)
                    {
                        foreach (PlxFiducialViewModel fid in oriBoard.Fiducials)
                        {
                            PlxFiducialViewModel newFiducial = fid.Clone();
                            newFiducial.X += xOffset;
                            newFiducial.Y += yOffset;
                            newFiducial.BoardId = boardId;
                            board.Fiducials.Add(newFiducial);
                        }
                    }
                    #endregion
                    _plxParser.Panel.Boards.Add(board);
                }
            }


            // A new visualizer replaces any previous preview.
            _cadVisualizer = new CadVisualizer();
            _cadVisualizer.LoadPlx(_plxParser);
            CadVisualizer_UserControl.Content = _cadVisualizer;
        }

        #endregion

        #region Multi-language

        private void Set_Language()
        {
            // Without a language set, the XAML texts remain and the message fields stay null.
            if (LanguageSetting.StrLanguage != null)
            {
                // Uses the language string as the resource base name, looked up in the assembly
                // that contains MainWindow.
                System.Resources.ResourceManager resProvider = new System.Resources.ResourceManager(LanguageSetting.StrLanguage,
             typeof(MainWindow).Assembly);
                RowColumnHeader.Header = resProvider.GetString("MultiBoa_RowCol_Header");
                DuplicateX.Header = resProvider.GetString("MultiBoa_RowCol_DuplicateXDir");
                Direction.Text = resProvider.GetString("MultiBoa_RowCol_Direction");
                RadioButton_ToRight.Content = resProvider.GetString("MultiBoa_RowCol_ToRight");
                RadioButton_ToLeft.Content = resProvider.GetString("MultiBoa_RowCol_ToLeft");
                X_Quantity.Text = resProvider.GetString("MultiBoa_RowCol_XQuantity");
                X_Pitch.Text = resProvider.GetString("MultiBoa_RowCol_XPitch");

                DuplicateY.Header = resProvider.GetString("MultiBoa_RowCol_DuplicateYDir");
                Direction1.Text = resProvider.GetString("MultiBoa_RowCol_Direction");
                RadioButton_ToBottom.Content = resProvider.GetString("MultiBoa_RowCol_ToBottom");
                RadioButton_ToTop.Content = resProvider.GetString("MultiBoa_RowCol_ToTop");
                Y_Quantity.Text = resProvider.GetString("MultiBoa_RowCol_YQuantity");
                Y_Pitch.Text = resProvider.GetString("MultiBoa_RowCol_YPitch");

                Generate_Multi_Board.Content = resProvider.GetString("MultiBoa_RowCol_GenMulBoa");
                message1 = resProvider.GetString("MultiBoa_RowCol_InvalidXQuan");
                message2 = resProvider.GetString("MultiBoa_RowCol_InvalidYQuan");
                message3 = resProvider.GetString("MultiBoa_RowCol_InvalidXPitch");
                message4 = resProvider.GetString("MultiBoa_RowCol_InvalidYPitch");
                message5 = resProvider.GetString("MultiBoa_RowCol_message5");
                message6 = resProvider.GetString("MultiBoa_RowCol_message6");

            }

        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Texts are applied on load rather than in the constructor.
            Set_Language();
        }

        /// <summary>
        /// Builds and previews the grid without leaving the page.
        /// </summary>
        private void OnButtonClick_Generate(object sender, RoutedEventArgs e)
        {
            _GenerateMultipleBoard();
        }
    }
}
