using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using V510Com.Wrapper;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    /// <summary>
    /// Teaches gantry positions of board elements (multiple CAD seed board): the operator picks a
    /// component or fiducial of the given boards (or a global fiducial), jogs the stage until the
    /// camera is centred on it and maps the stage position to it, SetMinMaxComponent times at
    /// most. OK keeps the mapped elements when there are enough; closing the window drops them.
    /// </summary>
    public partial class LocateBoard : Window
    {
        #region Private Members

        private List<MappedComponent> _elements;
        private string _instruction;
        private int _minComponent;
        private int _maxComponent;
        private bool _accepted;

        private string _instructionText;
        private string _instructionFirst;
        private string _instructionMoveBoard;
        private string _labelX;
        private string _labelY;
        private string message1;
        private string message2;
        private string message3;
        private string message11;

        #endregion

        public LocateBoard(CartesianRect panelBound, List<PlxBoardViewModel> boards)
            : this(panelBound, boards, null)
        {
        }

        /// <summary>
        /// The elements offered are the components and local fiducials of the boards, then the
        /// global fiducials when given; panelBound is the panel they lie in.
        /// </summary>
        public LocateBoard(CartesianRect panelBound, List<PlxBoardViewModel> boards, List<PlxFiducialViewModel> fiducials)
        {
            InitializeComponent();
            MapComponents = new List<MappedComponent>();
            DuplicateBoards = boards;
            _minComponent = 1;
            _maxComponent = 1;

            _elements = new List<MappedComponent>();
            foreach (PlxBoardViewModel board in boards)
            {
                _elements.AddRange(board.Components.Select(c => new MappedComponent(c.NumberId, c, 0, 0, MappedComponent.Type.Component)));
                _elements.AddRange(board.Fiducials.Select(f => new MappedComponent(f.NumberId, f, 0, 0, MappedComponent.Type.Fiducial)));
            }
            if (fiducials != null)
            {
                _elements.AddRange(fiducials.Select(f => new MappedComponent(f.NumberId, f, 0, 0, MappedComponent.Type.Fiducial)));
            }
            DataGrid_Elements.ItemsSource = _elements;
            DataGrid_Mapped.ItemsSource = MapComponents;
            _ShowGantry();
        }

        #region Public Properties

        /// <summary>
        /// The mapped elements with their gantry positions, in mapping order.
        /// </summary>
        public List<MappedComponent> MapComponents { get; private set; }

        /// <summary>
        /// The boards to copy when duplicating: the boards the dialog was opened with.
        /// </summary>
        public List<PlxBoardViewModel> DuplicateBoards { get; private set; }

        /// <summary>
        /// Rotation of the duplicate boards against the seed boards, in degrees; the boards are
        /// duplicated as they are, so it is 0.
        /// </summary>
        public int RotationAngle { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// "First Instruction" (locate the panel), "MoveBoard", or "row column" of the last board
        /// of a duplicate grid, whose element is to be mapped.
        /// </summary>
        public void SetInstruction(string instruction)
        {
            _instruction = instruction;
        }

        public void SetMinMaxComponent(int min, int max)
        {
            _minComponent = min;
            _maxComponent = max;
        }

        #endregion

        #region Private Methods

        private void _ShowGantry()
        {
            Stage stage = V510Machine.Instance.V510ComWrapper.Stage();
            TextBlock_GantryX.Text = stage.X.ToString();
            TextBlock_GantryY.Text = stage.Y.ToString();
            Image_CameraView.Source = V510Machine.Instance.ImageStore.GetCurrentViewImage().GetColorBitmap();
        }

        private void OnButtonClick_Jog(object sender, RoutedEventArgs e)
        {
            Stage.Direction direction = (Stage.Direction)Enum.Parse(typeof(Stage.Direction), (string)((Button)sender).Tag);
            V510Machine.Instance.V510ComWrapper.Stage().Move(direction, Stage.MoveSize.SMALL, Stage.MoveOption.MO_MATN);
            _ShowGantry();
        }

        /// <summary>
        /// Maps the stage position to the selected element; reaching the most allowed ends the
        /// dialog.
        /// </summary>
        private void OnButtonClick_Map(object sender, RoutedEventArgs e)
        {
            MappedComponent element = DataGrid_Elements.SelectedItem as MappedComponent;
            if (element == null)
            {
                MessageBox.Show(message1);
                return;
            }
            if (MapComponents.Any(m => m.RawElement == element.RawElement))
            {
                MessageBox.Show(message2);
                return;
            }

            Stage stage = V510Machine.Instance.V510ComWrapper.Stage();
            MapComponents.Add(new MappedComponent(element.NumberId, element.RawElement, stage.X, stage.Y, element.RawElementType));
            DataGrid_Mapped.Items.Refresh();
            if (MapComponents.Count == _maxComponent)
            {
                MessageBox.Show(message11);
                _accepted = true;
                Close();
            }
        }

        private void OnButtonClick_OK(object sender, RoutedEventArgs e)
        {
            if (MapComponents.Count < _minComponent)
            {
                MessageBox.Show(message3);
                return;
            }
            _accepted = true;
            Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_accepted)
            {
                MapComponents.Clear();
            }
        }

        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                Instruction.Text = rm.GetString("MultiBoa_LocateBoard_Instruction");
                CAMERA_VIEW.Header = rm.GetString("MultiBoa_LocateBoard_CAMERA_VIEW");
                Motion_Joystick.Header = rm.GetString("MultiBoa_LocateBoard_Motion_Joystick");
                GANTRY_X.Text = rm.GetString("MultiBoa_LocateBoard_GANTRY_X");
                GANTRY_Y.Text = rm.GetString("MultiBoa_LocateBoard_GANTRY_Y");
                Map.Content = rm.GetString("MultiBoa_LocateBoard_Map");
                BoardView.Header = rm.GetString("MultiBoa_LocateBoard_BoardView");
                MapCom.Header = rm.GetString("MultiBoa_LocateBoard_MapCom");
                TYPE.Header = rm.GetString("MultiBoa_LocateBoard_TYPE");

                _instructionText = rm.GetString("MultiBoa_LocateBoard_InstructionText");
                _instructionFirst = rm.GetString("MultiBoa_LocateBoard_InstructionText1") + "\n" +
                    rm.GetString("MultiBoa_LocateBoard_InstructionText2") + "\n" + rm.GetString("MultiBoa_LocateBoard_InstructionText3");
                _instructionMoveBoard = rm.GetString("MultiBoa_LocateBoard_InstructionText_MoveBoard");
                _labelX = rm.GetString("BoardDupli_Lb_X");
                _labelY = rm.GetString("BoardDupli_Lb_Y");
                message1 = rm.GetString("MultiBoa_LocateBoard_message1");
                message2 = rm.GetString("MultiBoa_LocateBoard_message2");
                message3 = rm.GetString("MultiBoa_LocateBoard_message3");
                message11 = rm.GetString("MultiBoa_LocateBoard_message11");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
            if (_instruction == "First Instruction")
            {
                TextBlock_Instruction.Text = _instructionFirst;
            }
            else if (_instruction == "MoveBoard")
            {
                TextBlock_Instruction.Text = _instructionMoveBoard;
            }
            else if (_instruction != null)
            {
                // Duplicating: the element is mapped on the board in the last row (Y) and column
                // (X) of the grid.
                string[] rowColumn = _instruction.Split(' ');
                TextBlock_Instruction.Text = _instructionText + "\n" + _labelY + ": " + rowColumn[0] + ", " + _labelX + ": " + rowColumn[1];
            }
        }

        #endregion
    }
}
