/*
 * Shows a loaded placement file's panel in a WPF view: boards, components, global and local
 * fiducials, an origin marker, rulers and a loading-direction arrow. These are built as geometries
 * in scaled CAD space and shown through a brush viewbox that a CoordinateSystem zooms and pans.
 * LoadPlx must run first. It computes board, panel and coordinate-system bounds, sets the shared
 * reference point that every draw method maps through, draws everything and then hooks
 * property-change handlers. Grid edits, whole-panel mirror, rotate and origin shifts, board
 * deletion and mouse selection then update the view models and redraw the affected geometries in
 * place, keeping several parallel geometry collections aligned.
 */
namespace JPGui.CustomUC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using JPBusinessLayerM.Core;
    using JPBusinessLayerM.Plx;
    using JPBusinessLayerM.Algorithm;
    using EvtaRix.DataLayer;
    using System.IO;


    /// <summary>
    /// Interaction logic for CadVisualizer_SingleCad.xaml
    /// </summary>
    public partial class CadVisualizer_SingleCad : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Number of CAD units per display pixel. Code that goes from pixels back to CAD multiplies
        /// by it, and the mouse readout then multiplies by 0.001 to show millimetres. For example,
        /// pixel 225 becomes 4500 units, shown as 4.5 mm.
        /// </summary>
        private static int CameraResolution = 20;
        /// <summary>
        /// Scale from CAD units to display pixels, 1/20 = 0.05, so a 1000-unit component becomes 50
        /// pixels wide. Every draw method multiplies CAD values by it before mapping them through
        /// the reference point.
        /// </summary>
        private static double PixelPerMicron = 1.0 / CameraResolution;
        /// <summary>
        /// Search-window width and height in CAD units given to a component whose Algo is null. It
        /// is used for both the drawn rectangle and the board bound.
        /// </summary>
        private static int DefaultDisplayComponentSize = 1000;
        /// <summary>
        /// Outer size in CAD units of every drawn fiducial mark; the fiducial's own data supplies
        /// only its centre.
        /// </summary>
        private static int DefaultDisplayFiducialSize = 2000;

        //Message language set
        private String message1 = "";
        /// <summary>
        /// The nine message fields start empty and are filled by Set_Language when the control
        /// loads. message1 to message3 report redraw failures, message4 the save path, message5 to
        /// message7 form the board-deletion prompt and caption, and message8 and message9 are the
        /// rotate-menu warnings.
        /// </summary>
        private String message2 = "";
        private String message3 = "";
        private String message4 = "";
        private String message5 = "";
        private String message6 = "";
        private String message7 = "";
        private String message8 = "";
        private String message9 = "";

        /// <summary>
        /// Rotation step chosen by the panel rotate buttons; _RotateTransform maps each value to
        /// 90, 180 or 270 degrees.
        /// </summary>
        public enum TransformDegree
        {
            Deg90,
            Deg180,
            Deg270
        };

        /// <summary>
        /// Signature of the callback raised when a left click in Select mode adds a component to
        /// the selection; it receives that component and the loaded file.
        /// </summary>
        public delegate void OnComponentSelectedHandler(PlxComponentViewModel component, PlxFileParser plxFIle);

        /// <summary>
        /// Stays null until a host assigns it; the left-button handler checks for null before
        /// invoking it.
        /// </summary>
        public OnComponentSelectedHandler OnComponentSelected = null;

        public delegate void OnLocationSelectedHandler(double cadX, double cadY);

        public OnLocationSelectedHandler OnLocationSelected = null;

        /// <summary>
        /// Stored in TransformParameter next to the degree; _RotateTransform reads only the degree.
        /// </summary>
        public enum TransformDirection
        {
            Clockwise,
            AntiClockwise
        };

        /// <summary>
        /// Data context of the CAD transformation grid. The constructor creates it with 90 degrees
        /// clockwise, and the rotate buttons write the chosen degree into it before each rotation.
        /// </summary>
        public class TransformParameter
        {
            public TransformDegree TransformDegree { get; set; }
            public TransformDirection TransformDirection { get; set; }
        }

        //------------------------
        // Private Variables

        private GeometryCollection _allDisplayComponents = null;
        /// <summary>
        /// Children collection of the selected-component geometry group, assigned once in the
        /// constructor. Adding or removing a geometry here changes the highlight on screen, and
        /// GetSelectedComponent hands out this same instance.
        /// </summary>
        private GeometryCollection _selectedDisplayComponents = null;

        /// <summary>
        /// Orientation circles for every component, in the same order as _allDisplayComponents. The
        /// displayed collection is the orientation group's Children and holds only the subset
        /// chosen by _ReloadRefDesTextDisplay.
        /// </summary>
        private GeometryCollection _allCacheComponentOrientations = null;
        private GeometryCollection _displayedComponentOrientations = null;
        /// <summary>
        /// Reference-designator texts for every component, index-aligned with
        /// _allDisplayComponents. _RedrawComponent swaps entries in place, and the displayed
        /// collection holds the visible subset.
        /// </summary>
        private GeometryCollection _allCacheComponentRefdes = null;
        private GeometryCollection _displayedComponentRefdes = null;
        /// <summary>
        /// Children of the global and local fiducial groups, rebuilt by _DrawFiducials. The
        /// fiducial handlers replace entries by index when a mark moves, and AddNewGlobalFiducial
        /// appends to the global one.
        /// </summary>
        private GeometryCollection _allDisplayGlobalFiducials = null;
        private GeometryCollection _allDisplayLocalFiducials = null;

        /// <summary>
        /// Board rectangles, board-number texts, highlighted boards and the single panel outline.
        /// Each is assigned as the Children of a geometry group, so removing an item here removes
        /// it from the drawing.
        /// </summary>
        private GeometryCollection _allDisplayBoards = null;
        private GeometryCollection _allDisplayBoardsNo = null;
        private GeometryCollection _selectedDisplayBoards = null;
        private GeometryCollection _allDisplayPanels = null;

        /// <summary>
        /// Flat list of every component across all boards, in board order, used as the component
        /// grid's source. Board deletion removes entries from it before refreshing the grid.
        /// </summary>
        private List<PlxComponentViewModel> _allComponents = null;
        private List<PlxFiducialViewModel> _allLocalFiducials = null;
        
        /// <summary>
        /// Boards picked for deletion, kept parallel to _selectedDisplayBoards. HighLightBoard and
        /// HighLightComponent add to both, and _DeleteSelectedBoard walks this list.
        /// </summary>
        private List<PlxBoardViewModel> _selectedBoards = null;


        private TransformParameter _transformParam = null;
        /// <summary>
        /// Left-button behaviour on the view: Select picks components inside the highlighted board,
        /// and Pan drags the view. Dragging with the right button pans in either mode.
        /// </summary>
        private enum MODE
        {
            Select,
            Pan
        }

        private CoordinateSystem _coorSys = null;
        /// <summary>
        /// Scaled-CAD position of the coordinate system's top-left corner. A scaled point (px, py)
        /// is drawn at (px - X, Y - py), which flips Y so that larger CAD Y appears higher on
        /// screen. For example, a panel with left 0 and top 20000 gives a padded left of -60000 and
        /// top of 50000, so the reference is (-3000, 2500).
        /// </summary>
        private Point _coorSysReferencePt;
        /// <summary>
        /// Panel bound padded by _CalculateCoordinateSysBound, in CAD units with top above bottom.
        /// Its size scaled to pixels becomes the coordinate system's image size.
        /// </summary>
        private CartesianRect _coorSysBound;

        private MODE _mode;
        private Point _prevMouse;
        /// <summary>
        /// True from the end of LoadPlx until the next mouse move, so that first move does not pan
        /// from a stale _prevMouse.
        /// </summary>
        private bool _firstMouseMove;
        /// <summary>
        /// Set while mirror, rotate and origin shifts move every component. While it is set,
        /// _ComponentPropertyChangeEvent skips its per-component redraw and board-bound checks.
        /// Each of those methods clears it at its end.
        /// </summary>
        private bool _ignoreComponentPropChanged;
        private Brush _textBrush;
        private Typeface _textTypeFace;
        private AlgoDatabaseManager _algoDbManager;
        private PlxFileParser _plxFile;
        /// <summary>
        /// Board whose components can be picked by clicking. HighLightBoard and HighLightComponent
        /// set it, and it stays null until one of them runs.
        /// </summary>
        private PlxBoardViewModel _highlightedBoard;

        //Public Method

        public CadVisualizer_SingleCad()
        {
            // InitializeComponent comes first because everything below assigns to the named
            // elements it creates.
            this.InitializeComponent();

            _transformParam = new TransformParameter();
            _transformParam.TransformDegree = TransformDegree.Deg90;
            _transformParam.TransformDirection = TransformDirection.Clockwise;
            Grid_CadTransformation.DataContext = _transformParam;

            //Init
            _selectedDisplayComponents = new GeometryCollection();
            // The selected collections are created and bound as group children once, here. Later
            // code only clears and refills them, so the bindings stay valid across files.
            this.GeometryGroup_SelectedComponent.Children = _selectedDisplayComponents;
            _selectedDisplayBoards = new GeometryCollection();
            this.GeometryGroup_SelectedBoard.Children = _selectedDisplayBoards;
            _selectedBoards = new List<PlxBoardViewModel>();
            _textTypeFace = new Typeface("Arial");
            _textBrush = Brushes.Red;
            _textBrush.Freeze();
            // _SetMode rather than a plain assignment, so the Select button starts highlighted.
            _SetMode(MODE.Select);
            _firstMouseMove = false;
            _ignoreComponentPropChanged = false;

            _coorSys = new CoordinateSystem();

            // The algorithm database manager gets a resource manager with the same language base
            // name that Set_Language uses, when a language is set.
            _algoDbManager = new AlgoDatabaseManager();
            if (LanguageSetting.StrLanguage != null)
            {
                _algoDbManager.SetResourceManager(new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly));
            }

            // A right-button release anywhere on the control opens the control's context menu when
            // one is set.
            this.MouseRightButtonUp += new MouseButtonEventHandler(DataGrid_MouseRightButtonUp);
        }

        /// <summary>
        /// Loads a parsed file and rebuilds the whole view; HighLightBoard, HighLightComponent and
        /// AddNewGlobalFiducial need it to have run. Algorithms are mapped before bounds because a
        /// component's Algo supplies its search size. The coordinate system and reference point are
        /// set before any draw call maps geometry through them. Handlers are hooked last, so the
        /// initial drawing triggers no redraw handlers.
        /// </summary>
        public void LoadPlx(PlxFileParser plxFile)
        {
            // clear boards and components
            _selectedDisplayBoards.Clear();
            _selectedBoards.Clear();
            _selectedDisplayComponents.Clear();
            this._plxFile = plxFile;
            // Loads the algorithm database named after the program and maps algorithms onto the
            // file's components by ref. Components left without an Algo are sized with
            // DefaultDisplayComponentSize.
            _algoDbManager.LoadDatabase(_plxFile.ProgramName);
            _algoDbManager.MapAlgorithm(ref _plxFile);

            // Components and local fiducials from all boards are flattened in board order, so a
            // single grid can list each kind.
            _allComponents = new List<PlxComponentViewModel>();
            _allLocalFiducials = new List<PlxFiducialViewModel>();
            foreach (PlxBoardViewModel plxBoard in _plxFile.Panel.Boards)
            {
                foreach (PlxComponentViewModel plxComponent in plxBoard.Components)
                {
                    _allComponents.Add(plxComponent);
                }

                foreach (PlxFiducialViewModel plxLocalFiducial in plxBoard.Fiducials)
                {
                    _allLocalFiducials.Add(plxLocalFiducial);
                }
            }
            DataGrid_PlxComponents.ItemsSource = _allComponents;
            DataGrid_PlxGlobalFiducial.ItemsSource = _plxFile.Panel.Fiducials;
            DataGrid_PlxLocalFiducial.ItemsSource = _allLocalFiducials;

            // Computes board, panel and coordinate-system bounds and the reference point; every
            // draw call below depends on these.
            _ReInitCoordinateSystem();
            _InvalidatePenThickness();

            _DrawComponents();
            _DrawFiducials();
            _DrawBoard();
            _DrawBoardNo();
            _DrawPanel();
            _DrawArrow();
            _DrawArrowText();
            _DrawRuller();
            _DrawOrigin();

            _SetDrawingCache();

            //Freeze UI
            _FreezeUI();

            // Set after drawing, so the first mouse move over the new view updates the position
            // readout instead of panning.
            _firstMouseMove = true;
            // Hooked after the grids are bound and everything is drawn, so only later edits reach
            // the handlers.
            _HookGridDataChange();
        }

        /// <summary>
        /// Collapses or shows the CAD transformation group box.
        /// </summary>
        public void SetViewOnly(bool isViewOnly)
        {
            if (isViewOnly)
                GroupBox_CadTransformation.Visibility = Visibility.Collapsed;
            else
                GroupBox_CadTransformation.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Adds the board to the highlight without clearing earlier ones and makes it the pick
        /// target for clicks. The whole view is then fitted to the screen. The pen, text and
        /// viewbox refreshes come after the zoom because they read the coordinate system's new
        /// ratio and offsets.
        /// </summary>
        public void HighLightBoard(PlxBoardViewModel board)
        {
            this._highlightedBoard = board;
            _selectedDisplayBoards.Add(board.DisplayGeometry);
            _selectedBoards.Add(board);

            _coorSys.ZoomFitToScreen();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        /// <summary>
        /// Replaces any highlight with the component's board and the component itself, and makes
        /// that board the pick target. The board is found by indexing the panel's board list with
        /// BoardIndex, so that index must match the board's position in the list.
        /// </summary>
        public void HighLightComponent(PlxComponentViewModel component)
        {
            this._highlightedBoard = this._plxFile.Panel.Boards[component.BoardIndex];

            _selectedDisplayBoards.Clear();
            _selectedBoards.Clear();

            //Highlight the board.
            _selectedDisplayBoards.Add(_highlightedBoard.DisplayGeometry);
            _selectedBoards.Add(_highlightedBoard);

            //Highlight the component.
            _selectedDisplayComponents.Clear();
            _selectedDisplayComponents.Add(component.DisplayGeometry);

            _coorSys.ZoomFitToScreen();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        /// <summary>
        /// Clears the highlights only. _highlightedBoard stays set, so clicks still pick components
        /// on the last highlighted board.
        /// </summary>
        public void ClearDisplay()
        {
            _selectedDisplayBoards.Clear();
            _selectedBoards.Clear();
            _selectedDisplayComponents.Clear();
        }

        /// <summary>
        /// Returns the live collection drawn as the board highlight, not a copy, so changes made by
        /// the caller show on screen.
        /// </summary>
        public GeometryCollection GetSelectedBoard()
        {
            return _selectedDisplayBoards;
        }

        public GeometryCollection GetSelectedComponent()
        {
            return _selectedDisplayComponents;
        }

        /// <summary>
        /// Appends a global fiducial at CAD position (x, y) and draws it. LoadPlx must already have
        /// drawn the fiducials, because the new mark is appended to _allDisplayGlobalFiducials.
        /// NumberId is the list count before the add plus one, so a third fiducial gets 3. BoardId
        /// is 0.
        /// </summary>
        public void AddNewGlobalFiducial(int x, int y)
        {
            // A file without global fiducials gets a new list, and the grid is rebound to it
            // because its old source was null.
            if (_plxFile.Panel.Fiducials == null)
            {
                _plxFile.Panel.Fiducials = new List<PlxFiducialViewModel>();
                DataGrid_PlxGlobalFiducial.ItemsSource = _plxFile.Panel.Fiducials;
            }
            int newFiducialNo = _plxFile.Panel.Fiducials.Count;

            //construct new plxFiducial
            Fiducial newFiducial = new Fiducial();
            newFiducial.X = x;
            newFiducial.Y = y;
            PlxFiducial newPlxFiducial = new PlxFiducial() { BoardId = 0, Fiducial = newFiducial };
            PlxFiducialViewModel newPlxFiducialViewModel = new PlxFiducialViewModel(newPlxFiducial);
            newPlxFiducialViewModel.NumberId = newFiducialNo + 1;

            //handle change
            newPlxFiducialViewModel.PropertyChanged += this._GlobalFiducialPropertyChangeEvent;
            _plxFile.Panel.Fiducials.Add(newPlxFiducialViewModel);
            // CommitEdit ends any pending cell edit, then Refresh makes the grid re-read its
            // source so the new row appears.
            DataGrid_PlxGlobalFiducial.CommitEdit();
            DataGrid_PlxGlobalFiducial.Items.Refresh();

            //Display the new PlxFudicial.
            this._RedrawFiducial(newPlxFiducialViewModel);
            // Appending to the group's children shows the new mark without redrawing the other
            // fiducials; _RedrawFiducial has just created its geometry.
            this._allDisplayGlobalFiducials.Add(newPlxFiducialViewModel.DisplayFiducial);
        }

        //Private Method

        private void Set_Language()
        {
            // Runs from UserControl_Loaded. With no language set, headers, tooltips and the nine
            // messages keep their current values. Otherwise each is read by key from the resource
            // set whose base name is the language setting, in the MainWindow assembly.
            if (LanguageSetting.StrLanguage != null)
            {

                System.Resources.ResourceManager rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                //ToolTip
                TabItem_BoardGraphicView.Header = rm.GetString("CadVis_SelObj_Tab1");
                TabItem_ComponentGridView.Header = rm.GetString("CadVis_SelObj_Tab2");
                TabItem_FuducialGridView.Header = rm.GetString("CadVis_SelObj_Tab3");
                TextBlock_FontSize.Text = rm.GetString("CadVis_SelObj_TB_FontSize");
                checkBoxBoard.Content = rm.GetString("CadVis_SelObj_TB_Show_Board_Number");
                Button_Select.ToolTip = rm.GetString("CadVis_SelObj_Btn_Select");
                Button_Pan.ToolTip = rm.GetString("CadVis_SelObj_Btn_PANVIEW");
                Button_origin.ToolTip = rm.GetString("CadVis_SelObj_Btn_Origin");
                zoom_1to1.ToolTip = rm.GetString("CadVis_SelObj_Btn_ZOOMONE");
                Zoom_fit_screen.ToolTip = rm.GetString("CadVis_SelObj_Btn_ZoomFitScreen");
                Zoom_in.ToolTip = rm.GetString("CadVis_SelObj_Btn_Zoomin");
                Zoom_out.ToolTip = rm.GetString("CadVis_SelObj_Btn_Zoomout");
                DELETESELECTED.ToolTip = rm.GetString("CadVis_SelObj_Btn_DELETESELECTED");
                Export_file.ToolTip = rm.GetString("CadVis_SelObj_Btn_Export");

                GroupBox_CadTransformation.Header = rm.GetString("MultiBoa_SeedBoard_PanelCADTrans");
                Rotate.Text = rm.GetString("CadVis_SelObj_Lb_Rotate");
                Rotate90.ToolTip = rm.GetString("CadVis_SelObj_Lb_Rotate90");
                Rotate180.ToolTip = rm.GetString("CadVis_SelObj_Lb_Rotate180");
                Rotate270.ToolTip = rm.GetString("CadVis_SelObj_Lb_Rotate270");
                Mirror.Text = rm.GetString("CadVis_SelObj_Lb_Mirror");
                MirrorVertical.ToolTip = rm.GetString("CadVis_SelObj_Lb_MirrorVertical");
                MirrorHoriz.ToolTip = rm.GetString("CadVis_SelObj_Lb_MirrorHoriz");
                btn_ResetOrigin.Content = rm.GetString("CadVis_SelObj_Btn_ResetOri");

                NUMBER.Header = rm.GetString("CadVis_CGV_NUMBER");
                BOARDID.Header = rm.GetString("CadVis_CGV_BOARDID");
                REFDES.Header = rm.GetString("CadVis_CGV_REFDES");
                DEVICETYPE.Header = rm.GetString("CadVis_CGV_DEVICETYPE");
                ORIENTATION.Header = rm.GetString("CadVis_CGV_ORIENTATION");
                PARTNUMBER.Header = rm.GetString("CadVis_CGV_PARTNUMBER");
                MACHINE.Header = rm.GetString("CadVis_CGV_MACHINE");
                REFDES2.Header = rm.GetString("CadVis_CGV_REFDES2");
                SHAPE.Header = rm.GetString("CadVis_CGV_SHAPE");

                GlobalFiducial.Text = rm.GetString("CadVis__FGV_GlobalFiducial");
                GlobalNo.Header = rm.GetString("CadVis__FGV_LocalNo");
                LocalFiducial.Text = rm.GetString("CadVis__FGV_LocalFiducial");
                LocalNo.Header = rm.GetString("CadVis__FGV_LocalNo");
                LocalBoardId.Header = rm.GetString("CadVis__FGV_LocalBoardId");

                //Cs Code
                message1 = rm.GetString("CadVis_SelObj_message1");
                message2 = rm.GetString("CadVis_SelObj_message2");
                message3 = rm.GetString("CadVis_SelObj_message3");
                message4 = rm.GetString("CadVis_SelObj_message4");
                // message5 to message7 come from the seed-board keys and make up the
                // board-deletion prompt and caption.
                message5 = rm.GetString("MultiBoa_SeedBoard_message10");
                message6 = rm.GetString("MultiBoa_SeedBoard_message11");
                message7 = rm.GetString("MultiBoa_SeedBoard_message12");
                message8 = rm.GetString("CadVis_SelObj_message5");
                message9 = rm.GetString("CadVis_SelObj_message6");
            }
        }

        #region Internal Data Structure Manipulation

        /// <summary>
        /// Sets the component's bound in CAD units as a box centred on its position. The box is
        /// sized by the mapped algorithm's search window, or by the default when Algo is null. Top
        /// is Y plus half the height, so top lies above bottom. For example, X 5000 and Y 3000 with
        /// no Algo give left 4500, right 5500, top 3500 and bottom 2500.
        /// </summary>
        private void _CalculateComponentBound(PlxComponentViewModel plxComponent)
        {
            int width = DefaultDisplayComponentSize;
            int height = DefaultDisplayComponentSize;
            if (plxComponent.Algo != null)
            {
                width = plxComponent.Algo.SearchWidth;
                height = plxComponent.Algo.SearchHeight;
            }
            int left = (int)((double)plxComponent.X - (double)width * 0.5);
            int right = (int)((double)plxComponent.X + (double)width * 0.5);
            int top = (int)((double)plxComponent.Y + (double)height * 0.5);
            int bottom = (int)((double)plxComponent.Y - (double)height * 0.5);
            plxComponent.ComponentBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Unions the search boxes of all the board's components into its bound. The first
        /// component seeds the extremes so Min and Max are not pinned to zero; a board with no
        /// components gets a zero-sized bound at (0, 0). For example, components at (5000, 3000)
        /// and (8000, 1000) at default size give left 4500, right 8500, top 3500 and bottom 500.
        /// </summary>
        private void _CalculateBoardBound(PlxBoardViewModel plxBoard)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;

            if (plxBoard.Components.Count > 0)
            {
                double initWidth = DefaultDisplayComponentSize;
                double initHeight = DefaultDisplayComponentSize;
                if (plxBoard.Components[0].Algo != null)
                {
                    initWidth = plxBoard.Components[0].Algo.SearchWidth;
                    initHeight = plxBoard.Components[0].Algo.SearchHeight;
                }
                left = plxBoard.Components[0].X - (int)(initWidth * 0.5);
                right = plxBoard.Components[0].X + (int)(initWidth * 0.5);
                top = plxBoard.Components[0].Y + (int)(initHeight * 0.5);
                bottom = plxBoard.Components[0].Y - (int)(initHeight * 0.5);
            }

            foreach (PlxComponentViewModel plxComponent in plxBoard.Components)
            {
                double width = DefaultDisplayComponentSize;
                double height = DefaultDisplayComponentSize;
                if (plxComponent.Algo != null)
                {
                    width = plxComponent.Algo.SearchWidth;
                    height = plxComponent.Algo.SearchHeight;
                }
                int posLeft = plxComponent.X - (int)(width * 0.5);
                int posRight = plxComponent.X + (int)(width * 0.5);
                int posTop = plxComponent.Y + (int)(height * 0.5);
                int posBottom = plxComponent.Y - (int)(height * 0.5);

                left = Math.Min(left, posLeft);
                right = Math.Max(right, posRight);
                top = Math.Max(top, posTop);
                bottom = Math.Min(bottom, posBottom);
            }
            plxBoard.BoardBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Unions the board bounds into the panel bound, seeded from the first board; with no
        /// boards the bound is all zeros. Board bounds must be current, so callers run
        /// _CalculateBoardBound first.
        /// </summary>
        private void _CalculatePanelBound(PlxPanelViewModel plxPanel)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;

            if (plxPanel.Boards.Count > 0)
            {
                left = plxPanel.Boards[0].BoardBound.Left;
                right = plxPanel.Boards[0].BoardBound.Right;
                top = plxPanel.Boards[0].BoardBound.Top;
                bottom = plxPanel.Boards[0].BoardBound.Bottom;
            }

            foreach (PlxBoardViewModel plxBoard in plxPanel.Boards)
            {
                left = Math.Min(left, plxBoard.BoardBound.Left);
                right = Math.Max(right, plxBoard.BoardBound.Right);
                top = Math.Max(top, plxBoard.BoardBound.Top);
                bottom = Math.Min(bottom, plxBoard.BoardBound.Bottom);
            }
            plxPanel.PanelBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Pads the panel bound by 60000 units on the left and 30000 on the other sides. The
        /// reference point is then derived from the padded top-left corner scaled to pixels. For
        /// example, panel left 0, top 20000, right 100000 and bottom 0 gives -60000, 50000, 130000
        /// and -30000, with a reference of (-3000, 2500). The left margin exceeds the 50000 units
        /// (2500 pixels) by which the arrow sits left of the panel's X.
        /// </summary>
        private void _CalculateCoordinateSysBound()
        {
            int left = _plxFile.Panel.PanelBound.Left - 60000;
            int right = _plxFile.Panel.PanelBound.Right + 30000;
            int bottom = _plxFile.Panel.PanelBound.Bottom - 30000;
            int top = _plxFile.Panel.PanelBound.Top + 30000;

            this._coorSysBound = new CartesianRect(left, top, right, bottom);
            this._coorSysReferencePt = new Point(left * PixelPerMicron, top * PixelPerMicron);
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Recomputes every board bound, then the panel and coordinate-system bounds, and sizes the
        /// coordinate system's image to the padded bound in pixels. The viewport size is taken from
        /// displayRectangle's current ActualWidth and ActualHeight. ViewGrid_SizeChanged updates it
        /// later as the view resizes.
        /// </summary>
        private void _ReInitCoordinateSystem()
        {
            // Without a board list nothing is sized, and the reference point keeps its previous
            // value.
            if (_plxFile.Panel.Boards == null)
                return;

            for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];

                _CalculateBoardBound(plxBoard);
            }

            _CalculatePanelBound(_plxFile.Panel);
            _CalculateCoordinateSysBound();

            // Size in pixels of the padded bound: a bound 190000 wide and 80000 tall gives a 9500
            // by 4000 image.
            int imgWidth = (int)(_coorSysBound.Right - _coorSysBound.Left);
            int imgHeight = (int)(_coorSysBound.Top - _coorSysBound.Bottom);
            imgWidth = (int)(imgWidth * PixelPerMicron);
            imgHeight = (int)(imgHeight * PixelPerMicron);
            _coorSys.InitCoordinateSystem(imgWidth, imgHeight, imgWidth, imgHeight, this.displayRectangle.ActualWidth, displayRectangle.ActualHeight);

            _InvalidateDisplayImages();
        }

        /// <summary>
        /// Builds the component rectangles and full caches of orientation circles and reference
        /// texts. Items are appended in board order and then component order, so index j in the
        /// three collections belongs to one component. Bounds are computed fresh for each component
        /// before it is drawn. The displayed orientation and text collections start empty, and
        /// _ReloadRefDesTextDisplay fills them later.
        /// </summary>
        private void _DrawComponents()
        {
            if (_plxFile.Panel.Boards == null)
                return;

            this._allDisplayComponents = new GeometryCollection();
            this._allCacheComponentOrientations = new GeometryCollection();
            this._displayedComponentOrientations = new GeometryCollection();
            this._allCacheComponentRefdes = new GeometryCollection();
            this._displayedComponentRefdes = new GeometryCollection();
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Components != null)
                {
                    var iLen = plxBoard.Components.Count;
                    for (var j = 0; j < iLen; j++)
                    {
                        PlxComponentViewModel plxComponent = plxBoard.Components[j];

                        this._CalculateComponentBound(plxComponent);
                        // _RedrawComponent runs before the adds because it creates the three
                        // geometries when they do not exist yet.
                        this._RedrawComponent(plxComponent);
                        _allDisplayComponents.Add(plxComponent.DisplayGeometry);
                        this._allCacheComponentOrientations.Add(plxComponent.DisplayOrientation);
                        this._allCacheComponentRefdes.Add(plxComponent.DisplayRefdes);
                    }
                    this._plxFile.Panel.Boards[i] = plxBoard;
                }
            }
            // Assigning the collections as group children makes later Add, Remove and index writes
            // show directly in the drawing.
            this.GeometryGroup_Component.Children = _allDisplayComponents;
            this.GeometryGroup_ComponentOrientation.Children = this._displayedComponentOrientations;
            this.GeometryGroup_ComponentRefdes.Children = this._displayedComponentRefdes;
        }

        // refresh component's display data
        private void _RedrawComponent(PlxComponentViewModel plxComponent)
        {
            // Converts the CAD bound to pixels, then to display coordinates through the reference
            // point, flipping Y. With reference (-3000, 2500), bound 4500, 3500, 5500, 2500
            // becomes 225, 175, 275, 125 in pixels. It then becomes left 3225, right 3275, top
            // 2325 and bottom 2375 on the display.
            int left = plxComponent.ComponentBound.Left;
            int right = plxComponent.ComponentBound.Right;
            int top = plxComponent.ComponentBound.Top;
            int bottom = plxComponent.ComponentBound.Bottom;

            //convert to pixel base
            left = (int)(left * PixelPerMicron);
            right = (int)(right * PixelPerMicron);
            top = (int)(top * PixelPerMicron);
            bottom = (int)(bottom * PixelPerMicron);

            // map to display coordinate
            top = (int)this._coorSysReferencePt.Y - top;
            bottom = (int)this._coorSysReferencePt.Y - bottom;
            left -= (int)this._coorSysReferencePt.X;
            right -= (int)this._coorSysReferencePt.X;

            var displayRect = new Rect(new Point(left, top), new Point(right, bottom));
            // The existing rectangle object is reused when there is one, so every collection
            // holding it, including the selection, sees the new position without being touched.
            if (plxComponent.DisplayGeometry == null)
            {
                plxComponent.DisplayGeometry = new RectangleGeometry();
            }
            RectangleGeometry rectGeo = plxComponent.DisplayGeometry;
            rectGeo.Rect = displayRect;

            double xMid = displayRect.Left + displayRect.Width * 0.5;
            double yMid = displayRect.Top + displayRect.Height * 0.5;
            // The rectangle turns about its own centre by the component's Orientation in degrees;
            // WPF's RotateTransform turns positive angles clockwise on screen.
            rectGeo.Transform = new RotateTransform(plxComponent.Orientation, xMid, yMid);

            plxComponent.DisplayGeometry = rectGeo;

            int xLength = right - left;
            int yLength = bottom - top;
            // The orientation marker's radius is a tenth of the shorter side. A 50 by 50 pixel box
            // gives radius 5 and a centre 10 pixels in from the left and bottom edges. The marker
            // is rotated about the rectangle's centre together with it.
            double radius = Math.Min(xLength, yLength);
            radius *= 0.1;
            if (plxComponent.DisplayOrientation == null)
            {
                plxComponent.DisplayOrientation = new EllipseGeometry();
            }
            EllipseGeometry orientCircle = plxComponent.DisplayOrientation;
            orientCircle.Center = new Point(left + radius * 2, bottom - radius * 2);
            orientCircle.RadiusX = radius;
            orientCircle.RadiusY = radius;
            orientCircle.Transform = new RotateTransform(plxComponent.Orientation, xMid, yMid);
            plxComponent.DisplayOrientation = orientCircle;

            // Text size comes from the font-size combo box, whose selected value must parse as an
            // integer. The text is centred on the rectangle and rotated with it.
            int fontSize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
            var formatRef = new FormattedText(plxComponent.ReferenceDesignator, System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, fontSize, this._textBrush);
            Geometry txtGeometry;
            // First draw: the new text geometry is stored and the method returns, because
            // _DrawComponents adds it to the cache itself.
            if (plxComponent.DisplayRefdes == null)
            {
                plxComponent.DisplayRefdes = new PathGeometry();
                txtGeometry = plxComponent.DisplayRefdes;
                txtGeometry = formatRef.BuildGeometry(new Point(left + (right - left) / 2 - formatRef.Width / 2, top + (bottom - top) / 2 - formatRef.Height / 2));
                txtGeometry.Transform = new RotateTransform(plxComponent.Orientation, xMid, yMid);
                plxComponent.DisplayRefdes = txtGeometry;

                return;
            }
            // Indexes are looked up before the text is rebuilt, because BuildGeometry returns a
            // new object and IndexOf matches only the old instance. The new geometry then takes
            // the old one's place in both collections, keeping them aligned with the component
            // order.
            int allIndex = this._allCacheComponentRefdes.IndexOf(plxComponent.DisplayRefdes);
            int displayIndex = this._displayedComponentRefdes.IndexOf(plxComponent.DisplayRefdes);
            txtGeometry = plxComponent.DisplayRefdes;
            txtGeometry = formatRef.BuildGeometry(new Point(left + (right - left) / 2 - formatRef.Width / 2, top + (bottom - top) / 2 - formatRef.Height / 2));
            txtGeometry.Transform = new RotateTransform(plxComponent.Orientation, xMid, yMid);
            plxComponent.DisplayRefdes = txtGeometry;
            // When the old text is not in the cache, message1 is shown and both collections keep
            // the old geometry.
            if (allIndex == -1)
            {
                MessageBox.Show(message1); //"component unfound"
                return;
            }
            this._allCacheComponentRefdes[allIndex] = plxComponent.DisplayRefdes;
            if (displayIndex != -1)
            {
                this._displayedComponentRefdes[displayIndex] = plxComponent.DisplayRefdes;
            }
        }

        /// <summary>
        /// Rebuilds both fiducial collections and binds them as group children: global fiducials
        /// from the panel first, then local ones board by board. It returns before creating either
        /// collection when the panel has no board list.
        /// </summary>
        private void _DrawFiducials()
        {
            if (_plxFile.Panel.Boards == null)
                return;

            this._allDisplayGlobalFiducials = new GeometryCollection();
            if (_plxFile.Panel.Fiducials != null)
            {
                for (var i = 0; i < this._plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel plxGlobalFiducial = this._plxFile.Panel.Fiducials[i];
                    this._RedrawFiducial(plxGlobalFiducial);
                    this._allDisplayGlobalFiducials.Add(plxGlobalFiducial.DisplayFiducial);
                }
            }
            this.GeometryGroup_GlobalFiducial.Children = this._allDisplayGlobalFiducials;

            this._allDisplayLocalFiducials = new GeometryCollection();
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Fiducials != null)
                {
                    for (var j = 0; j < plxBoard.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxLocalFiducial = plxBoard.Fiducials[j];
                        this._RedrawFiducial(plxLocalFiducial);
                        this._allDisplayLocalFiducials.Add(plxLocalFiducial.DisplayFiducial);
                    }
                }
            }
            this.GeometryGroup_LocalFiducial.Children = this._allDisplayLocalFiducials;
        }

        /// <summary>
        /// Draws a fiducial as three concentric circles combined by XOR, centred on its X and Y and
        /// mapped through the reference point. With the 2000-unit size the outer circle is 100
        /// pixels across, and the insets are 15 and 35 pixels, giving circles 100, 70 and 30
        /// across. XOR of the first two leaves a 15-pixel ring, and XOR with the smallest adds a
        /// filled 30-pixel disc in the middle. Each call creates a new geometry.
        /// </summary>
        private void _RedrawFiducial(PlxFiducialViewModel f)
        {
            int left = (int)((f.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int right = (int)((f.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int top = (int)((f.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int bottom = (int)((f.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);

            // map to display coordinate
            top = (int)this._coorSysReferencePt.Y - top;
            bottom = (int)this._coorSysReferencePt.Y - bottom;
            left -= (int)this._coorSysReferencePt.X;
            right -= (int)this._coorSysReferencePt.X;

            //Fiducial
            float Fiducial_Diameter1 = ((float)DefaultDisplayFiducialSize) * 0.15f * ((float)PixelPerMicron);
            float Fiducial_Diameter2 = ((float)DefaultDisplayFiducialSize) * 0.35f * ((float)PixelPerMicron);

            var rectOuter = new Rect(new Point(left, top), new Point(right, bottom));
            var rectInner1 = new Rect(new Point(left + Fiducial_Diameter1, top + Fiducial_Diameter1), new Point(right - Fiducial_Diameter1, bottom - Fiducial_Diameter1));
            var rectInner2 = new Rect(new Point(left + Fiducial_Diameter2, top + Fiducial_Diameter2), new Point(right - Fiducial_Diameter2, bottom - Fiducial_Diameter2));

            var display1 = new EllipseGeometry(rectOuter);
            var display2 = new CombinedGeometry(GeometryCombineMode.Xor, display1, new EllipseGeometry(rectInner1));
            var display3 = new CombinedGeometry(GeometryCombineMode.Xor, display2, new EllipseGeometry(rectInner2));

            f.DisplayFiducial = display3;
        }

        /// <summary>
        /// Draws every board rectangle in list order and binds the collection as the board group's
        /// children.
        /// </summary>
        private void _DrawBoard()
        {
            this._allDisplayBoards = new GeometryCollection();
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                this._RedrawBoard(plxBoard);
                this._allDisplayBoards.Add(plxBoard.DisplayGeometry);
            }
            this.GeometryGroup_Board.Children = _allDisplayBoards;
        }

        /// <summary>
        /// Builds the display rectangle from the bound's X, Y, width and height scaled to pixels,
        /// with X shifted and Y flipped through the reference point. The rectangle object is
        /// reused, so the board highlight collection keeps pointing at the current outline.
        /// </summary>
        private void _RedrawBoard(PlxBoardViewModel plxBoard)
        {
            double left = plxBoard.BoardBound.X * PixelPerMicron;
            double top = plxBoard.BoardBound.Y * PixelPerMicron;
            int width = (int)(plxBoard.BoardBound.Width * PixelPerMicron);
            int height = (int)(plxBoard.BoardBound.Height * PixelPerMicron);

            var displayRect = new Rect((int)(left - this._coorSysReferencePt.X), (int)(this._coorSysReferencePt.Y - top), width, height);
            if (plxBoard.DisplayGeometry == null)
            {
                plxBoard.DisplayGeometry = new RectangleGeometry();
            }
            RectangleGeometry rectGeo = plxBoard.DisplayGeometry;
            rectGeo.Rect = displayRect;
            plxBoard.DisplayGeometry = rectGeo;
        }

        /// <summary>
        /// Draws each board's number, which is its index in the list plus one, so the first board
        /// shows 1. Numbers follow list order at the time this runs.
        /// </summary>
        private void _DrawBoardNo()
        {
            if (BoardNoGeometryDrawing.Geometry == null)
            {
                BoardNoGeometryDrawing.Geometry = new GeometryGroup();
            }

            this._allDisplayBoardsNo = new GeometryCollection();
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                var plxBoard = this._plxFile.Panel.Boards[i];
                this._RedrawBoardNo(plxBoard, i);
                this._allDisplayBoardsNo.Add(plxBoard.DisplayTextGeometry);
            }
            this.GeometryGroup_BoardNo.Children = _allDisplayBoardsNo;
        }

        /// <summary>
        /// Centres the number on the board in display coordinates. The text height equals the
        /// board's height in pixels, so a board 20000 units tall gets text 1000 pixels high.
        /// BuildGeometry returns a new geometry on each call, and that geometry replaces
        /// DisplayTextGeometry.
        /// </summary>
        private void _RedrawBoardNo(PlxBoardViewModel plxBoard, int boardIndex)
        {
            int left = (int)(plxBoard.BoardBound.Left * PixelPerMicron);
            int right = (int)(plxBoard.BoardBound.Right * PixelPerMicron);
            int top = (int)(plxBoard.BoardBound.Top * PixelPerMicron);
            int bottom = (int)(plxBoard.BoardBound.Bottom * PixelPerMicron);

            //Map to display coordinate

            top = (int)this._coorSysReferencePt.Y - top;
            bottom = (int)this._coorSysReferencePt.Y - bottom;
            left -= (int)this._coorSysReferencePt.X;
            right -= (int)this._coorSysReferencePt.X;

            Rect displayRect = new Rect(new Point(left, top), new Point(right, bottom));

            int boradNoXPos = (int)((displayRect.Left + displayRect.Right) * 0.5);
            int boradNoYPos = (int)((displayRect.Top + displayRect.Bottom) * 0.5);
            double textHeight = plxBoard.BoardBound.Height * PixelPerMicron;

            string boardNoString = "" + (boardIndex + 1);

            var formatText = new FormattedText(boardNoString, System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, textHeight, this._textBrush);
            if (plxBoard.DisplayGeometry == null)
            {
                plxBoard.DisplayTextGeometry = new PathGeometry();
            }
            Geometry txtGeometry = plxBoard.DisplayTextGeometry;
            txtGeometry = formatText.BuildGeometry(new Point(boradNoXPos - formatText.Width / 2, boradNoYPos - formatText.Height / 2));
            // A zero-degree rotation about the text centre leaves the number upright.
            txtGeometry.Transform = new RotateTransform(0, boradNoXPos, boradNoYPos);
            plxBoard.DisplayTextGeometry = txtGeometry;
        }

        /// <summary>
        /// Creates the one-element collection holding the panel outline and binds it as the panel
        /// group's children.
        /// </summary>
        private void _DrawPanel()
        {
            this._allDisplayPanels = new GeometryCollection();
            this._RedrawPanel(_plxFile.Panel);
            this._allDisplayPanels.Add(_plxFile.Panel.DisplayGeometry);
            this.GeometryGroup_Panel.Children = _allDisplayPanels;
        }

        /// <summary>
        /// Applies the same mapping as _RedrawBoard to the panel bound. The existing rectangle
        /// object is reused, so later calls move the outline in place.
        /// </summary>
        private void _RedrawPanel(PlxPanelViewModel plxPanel)
        {
            double left = plxPanel.PanelBound.X * PixelPerMicron;
            double top = plxPanel.PanelBound.Y * PixelPerMicron;
            int width = (int)(plxPanel.PanelBound.Width * PixelPerMicron);
            int height = (int)(plxPanel.PanelBound.Height * PixelPerMicron);

            Rect displayRect = new Rect((int)(left - this._coorSysReferencePt.X), (int)(this._coorSysReferencePt.Y - top), width, height);
            if (plxPanel.DisplayGeometry == null)
            {
                plxPanel.DisplayGeometry = new RectangleGeometry();
            }
            RectangleGeometry rectGeo = plxPanel.DisplayGeometry;
            rectGeo.Rect = displayRect;
            plxPanel.DisplayGeometry = rectGeo;
        }

        /// <summary>
        /// Draws a closed seven-point arrow outline standing 2500 pixels left of the panel's X. Its
        /// tip is level with the panel's Y. The barbs reach twice the shaft half-width, and the
        /// shaft ends 500 pixels beyond the level of Y minus the height. The half-width is a
        /// fiftieth of the panel height in pixels, so a 20000-unit panel gives 20 pixels. Each call
        /// replaces the drawing's geometry with a new group.
        /// </summary>
        private void _DrawArrow()
        {
            if (ArrowGeometryDrawing.Geometry == null)
            {
                ArrowGeometryDrawing.Geometry = new GeometryGroup();
            }
            var geoGroup = (GeometryGroup)ArrowGeometryDrawing.Geometry;
            geoGroup = new GeometryGroup();

            var panelBound = this._plxFile.Panel.PanelBound;
            double offset = 500;
            double arrowWidth = panelBound.Height * PixelPerMicron / 50;

            var pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.StartPoint = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - (panelBound.Y * PixelPerMicron));
            var lnSeg = new LineSegment();
            lnSeg.Point = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X + arrowWidth + arrowWidth, this._coorSysReferencePt.Y + offset - (panelBound.Y * PixelPerMicron) + (arrowWidth * 5));
            pathFigure.Segments.Add(lnSeg);

            lnSeg = new LineSegment();
            lnSeg.Point = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X + arrowWidth, this._coorSysReferencePt.Y + offset - (panelBound.Y * PixelPerMicron) + (arrowWidth * 3));
            pathFigure.Segments.Add(lnSeg);

            lnSeg = new LineSegment();
            lnSeg.Point = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X + arrowWidth, this._coorSysReferencePt.Y + offset - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            pathFigure.Segments.Add(lnSeg);

            lnSeg = new LineSegment();
            lnSeg.Point = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X - arrowWidth, this._coorSysReferencePt.Y + offset - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            pathFigure.Segments.Add(lnSeg);

            lnSeg = new LineSegment();
            lnSeg.Point = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X - arrowWidth, this._coorSysReferencePt.Y + offset - (panelBound.Y * PixelPerMicron) + (arrowWidth * 3));
            pathFigure.Segments.Add(lnSeg);

            lnSeg = new LineSegment();
            lnSeg.Point = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X - arrowWidth - arrowWidth, this._coorSysReferencePt.Y + offset - (panelBound.Y * PixelPerMicron) + (arrowWidth * 5));
            pathFigure.Segments.Add(lnSeg);

            var pathGeo = new PathGeometry();
            pathGeo.Figures = new PathFigureCollection();
            pathGeo.Figures.Add(pathFigure);

            geoGroup.Children.Add(pathGeo);

            geoGroup.FillRule = FillRule.Nonzero;
            ArrowGeometryDrawing.Geometry = geoGroup;
        }

        /// <summary>
        /// Draws the text "Board Loading Direction", turned -90 degrees, beside the arrow. Its
        /// height is a thirty-fifth of the panel height in pixels. It sits half a text height left
        /// of the arrow's axis, and vertically at the midpoint between the panel's Y and Y minus
        /// height, moved by a tenth of the panel height.
        /// </summary>
        private void _DrawArrowText()
        {
            if (ArrowTextGeometryDrawing.Geometry == null)
            {
                ArrowTextGeometryDrawing.Geometry = new GeometryGroup();
            }
            var geoGroup = (GeometryGroup)ArrowTextGeometryDrawing.Geometry;
            geoGroup = new GeometryGroup();

            var panelBound = this._plxFile.Panel.PanelBound;
            double offset = 500;
            double textHeight = panelBound.Height * PixelPerMicron / 35;

            Point topPos = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - (panelBound.Y * PixelPerMicron));
            Point bottomPos = new Point(panelBound.X * PixelPerMicron - offset * 5 - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - (panelBound.Y - panelBound.Height) * PixelPerMicron);

            var formatText = new FormattedText("Board Loading Direction", System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, textHeight, this._textBrush);
            formatText.TextAlignment = TextAlignment.Center;
            Geometry txtGeometry = formatText.BuildGeometry(new Point(topPos.X - textHeight / 2, (topPos.Y + bottomPos.Y + ((panelBound.Height * PixelPerMicron) / 5)) / 2));
            txtGeometry.Transform = new RotateTransform(-90, topPos.X - textHeight / 2, (topPos.Y + bottomPos.Y + ((panelBound.Height * PixelPerMicron) / 5)) / 2);
            geoGroup.Children.Add(txtGeometry);

            geoGroup.FillRule = FillRule.Nonzero;
            ArrowTextGeometryDrawing.Geometry = geoGroup;
        }

        /// <summary>
        /// Draws two dimension rulers in display coordinates. The horizontal one lies 500 pixels
        /// beyond the level of Y minus height and runs from 500 left of the panel's X to 500 past X
        /// plus width. It has 150-pixel half-ticks at both ends of the panel and a two-line
        /// arrowhead at its far end. A vertical ruler 500 left of X has ticks at Y and at Y minus
        /// height and an arrowhead at its top. Labels use fixed size-200 text.
        /// </summary>
        private void _DrawRuller()
        {
            if (RullerGeometryDrawing.Geometry == null)
            {
                RullerGeometryDrawing.Geometry = new GeometryGroup();
            }
            var geoGroup = (GeometryGroup)RullerGeometryDrawing.Geometry;
            geoGroup = new GeometryGroup();

            var panelBound = this._plxFile.Panel.PanelBound;
            double offset = 500;
            double rulerWidth = 150;

            Point xPos1 = new Point(panelBound.X * PixelPerMicron - offset - this._coorSysReferencePt.X, _coorSysReferencePt.Y + offset - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            Point xPos2 = new Point((panelBound.X + panelBound.Width) * PixelPerMicron - this._coorSysReferencePt.X + offset, _coorSysReferencePt.Y + offset - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            geoGroup.Children.Add(new LineGeometry(xPos1, xPos2));

            Point xRulerPos1 = new Point((panelBound.X + panelBound.Width) * PixelPerMicron - this._coorSysReferencePt.X, _coorSysReferencePt.Y + offset - (rulerWidth) - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            Point xRulerPos2 = new Point((panelBound.X + panelBound.Width) * PixelPerMicron - this._coorSysReferencePt.X, _coorSysReferencePt.Y + offset + (rulerWidth) - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            geoGroup.Children.Add(new LineGeometry(xRulerPos1, xRulerPos2));

            Point xRulerPosZero1 = new Point((panelBound.X) * PixelPerMicron - this._coorSysReferencePt.X, _coorSysReferencePt.Y + offset - (rulerWidth) - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            Point xRulerPosZero2 = new Point((panelBound.X) * PixelPerMicron - this._coorSysReferencePt.X, _coorSysReferencePt.Y + offset + (rulerWidth) - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            geoGroup.Children.Add(new LineGeometry(xRulerPosZero1, xRulerPosZero2));

            Point axis1 = new Point(xPos2.X, xPos2.Y);
            Point axis2 = new Point(xPos2.X - rulerWidth * 2, xRulerPos2.Y);
            geoGroup.Children.Add(new LineGeometry(axis1, axis2));

            Point yaxis1 = new Point(xPos2.X, xPos2.Y);
            Point yaxis2 = new Point(xPos2.X - rulerWidth * 2, xRulerPos1.Y);
            geoGroup.Children.Add(new LineGeometry(yaxis1, yaxis2));

            var formatComp1 = new FormattedText("0", System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, 200, this._textBrush);
            var txtComp1 = formatComp1.BuildGeometry(new Point(xRulerPosZero1.X - rulerWidth / 2, (xRulerPosZero1.Y + (rulerWidth * 3))));
            geoGroup.Children.Add(txtComp1);

            // The width label is the width in CAD units divided by 1000 and rounded to two
            // decimals, so 123456 units reads "123.46 mm" in the current culture's format.
            var txtComp3 = ((double)System.Math.Round((panelBound.Width / 1000.0), 2)).ToString() + " mm";
            var formatComp3 = new FormattedText(txtComp3, System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, 200, this._textBrush);
            var xRulerText = formatComp3.BuildGeometry(new Point(xRulerPos1.X - (rulerWidth * 2), (xRulerPos1.Y + (rulerWidth * 3))));
            geoGroup.Children.Add(xRulerText);

            var formatComp5 = new FormattedText("+X-axis", System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, 200, this._textBrush);
            var axisXRulerText = formatComp5.BuildGeometry(new Point(axis1.X + rulerWidth, axis1.Y - 100));
            geoGroup.Children.Add(axisXRulerText);

            Point rulerYPos1 = new Point(panelBound.X * PixelPerMicron - offset - this._coorSysReferencePt.X, _coorSysReferencePt.Y + offset - (panelBound.Y - panelBound.Height) * PixelPerMicron);
            Point rulerYPos2 = new Point(panelBound.X * PixelPerMicron - offset - this._coorSysReferencePt.X, _coorSysReferencePt.Y - offset - (panelBound.Y) * PixelPerMicron);
            geoGroup.Children.Add(new LineGeometry(rulerYPos1, rulerYPos2));

            Point yRulerPosZero1 = new Point((panelBound.X) * PixelPerMicron - offset - rulerWidth - this._coorSysReferencePt.X, _coorSysReferencePt.Y - (panelBound.Y) * PixelPerMicron);
            Point yRulerPosZero2 = new Point((panelBound.X) * PixelPerMicron - offset + rulerWidth - this._coorSysReferencePt.X, _coorSysReferencePt.Y - (panelBound.Y) * PixelPerMicron);
            geoGroup.Children.Add(new LineGeometry(yRulerPosZero1, yRulerPosZero2));

            Point yRulerPos1 = new Point((panelBound.X) * PixelPerMicron - offset - rulerWidth - this._coorSysReferencePt.X, _coorSysReferencePt.Y - ((panelBound.Y - panelBound.Height) * PixelPerMicron));
            Point yRulerPos2 = new Point((panelBound.X) * PixelPerMicron - offset + rulerWidth - this._coorSysReferencePt.X, _coorSysReferencePt.Y - ((panelBound.Y - panelBound.Height) * PixelPerMicron));
            geoGroup.Children.Add(new LineGeometry(yRulerPos1, yRulerPos2));

            Point axisY1 = new Point(rulerYPos2.X, rulerYPos2.Y);
            Point axisY2 = new Point(yRulerPosZero2.X, rulerYPos2.Y + (rulerWidth * 2));
            geoGroup.Children.Add(new LineGeometry(axisY1, axisY2));

            Point axisY3 = new Point(rulerYPos2.X, rulerYPos2.Y);
            Point axisY4 = new Point(yRulerPosZero1.X, rulerYPos2.Y + (rulerWidth * 2));
            geoGroup.Children.Add(new LineGeometry(axisY3, axisY4));

            var formatComp2 = new FormattedText("0", System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, 200, this._textBrush);
            // On the vertical ruler, "0" goes by the tick at Y minus height and the millimetre
            // height goes by the tick at Y, so the count runs upward from the lower end.
            var txtComp2 = formatComp2.BuildGeometry(new Point(yRulerPos1.X - (rulerWidth * 2), (yRulerPos1.Y - 100)));
            geoGroup.Children.Add(txtComp2);

            var txtComp4 = ((double)System.Math.Round((panelBound.Height / 1000.0), 2)).ToString() + " mm";
            var formatComp4 = new FormattedText(txtComp4, System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, 200, this._textBrush);
            var rulerY = formatComp4.BuildGeometry(new Point(yRulerPosZero1.X - (rulerWidth * 2) - formatComp4.Width, (yRulerPosZero1.Y - 100)));
            geoGroup.Children.Add(rulerY);

            var formatComp6 = new FormattedText("+Y-axis", System.Threading.Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, this._textTypeFace, 200, this._textBrush);
            var axisYRulerText = formatComp6.BuildGeometry(new Point(axisY1.X - (rulerWidth * 2), axisY1.Y - (rulerWidth * 2)));
            geoGroup.Children.Add(axisYRulerText);

            geoGroup.FillRule = FillRule.Nonzero;
            RullerGeometryDrawing.Geometry = geoGroup;
        }

        /// <summary>
        /// Marks CAD (0, 0) with a 5000-unit circle, 250 pixels across, and a cross whose arms
        /// reach 1000 pixels each way from the centre. The centre maps to (-X, Y) of the reference
        /// point, the same display position OnButtonClick_GoToOrigin passes to GoToImage.
        /// </summary>
        private void _DrawOrigin()
        {
            if (OriginGeometryDrawing.Geometry == null)
            {
                OriginGeometryDrawing.Geometry = new GeometryGroup();
            }
            var geoGroup = (GeometryGroup)OriginGeometryDrawing.Geometry;
            geoGroup = new GeometryGroup();

            int circleWidth = 5000;
            int left = (int)(-(circleWidth * 0.5) * PixelPerMicron);
            int right = (int)(circleWidth * 0.5 * PixelPerMicron);
            int top = (int)(circleWidth * 0.5 * PixelPerMicron);
            int bottom = (int)(-(circleWidth * 0.5) * PixelPerMicron);
            // map to display coordinate
            top = (int)this._coorSysReferencePt.Y - top;
            bottom = (int)this._coorSysReferencePt.Y - bottom;
            left -= (int)this._coorSysReferencePt.X;
            right -= (int)this._coorSysReferencePt.X;

            var displayRect = new Rect(new Point(left, top), new Point(right, bottom));
            var circleGeo = new EllipseGeometry(displayRect);

            int circleLineLength = (int)(circleWidth * 4 * PixelPerMicron);
            LineGeometry lineX = new LineGeometry(new Point(circleGeo.Center.X - circleLineLength, circleGeo.Center.Y),
                                                 new Point(circleGeo.Center.X + circleLineLength, circleGeo.Center.Y));
            LineGeometry lineY = new LineGeometry(new Point(circleGeo.Center.X, circleGeo.Center.Y - circleLineLength),
                                                 new Point(circleGeo.Center.X, circleGeo.Center.Y + circleLineLength));
            geoGroup.Children.Add(circleGeo);
            geoGroup.Children.Add(lineX);
            geoGroup.Children.Add(lineY);

            geoGroup.FillRule = FillRule.Nonzero;
            OriginGeometryDrawing.Geometry = geoGroup;
        }

        /// <summary>
        /// Asks WPF to cache the rendered drawings and reuse the cached copy while the scale stays
        /// between 0.5 and 200 times that of the cache. Zooming within that range therefore does
        /// not re-render the geometry.
        /// </summary>
        private void _SetDrawingCache()
        {
            //Always Cache.
            RenderOptions.SetCachingHint(this.ComponentDrawingBrush, CachingHint.Cache);
            RenderOptions.SetCachingHint(this.GlobalFiducialGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(this.LocalFiducialGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(this.BoardGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(this.PanelGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(this.SideTapeGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(this.OriginGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(this.TextGeometryDrawing, CachingHint.Cache);

            //Set Cache Minimum, to avoid rendering too frequently
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.ComponentDrawingBrush, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.GlobalFiducialGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.LocalFiducialGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.BoardGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.PanelGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.SideTapeGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.OriginGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(this.TextGeometryDrawing, 0.5);

            //Set Cache Maximum, to avoid rendering too frequently

            RenderOptions.SetCacheInvalidationThresholdMaximum(this.ComponentDrawingBrush, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(this.GlobalFiducialGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(this.LocalFiducialGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(this.BoardGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(this.PanelGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(this.SideTapeGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(this.OriginGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(this.TextGeometryDrawing, 200);
        }

        /// <summary>
        /// Freezes the pens and the text brush after drawing. A frozen pen cannot be changed, which
        /// is why _InvalidatePenThickness replaces the pens with modified clones.
        /// </summary>
        private void _FreezeUI()
        {
            this.ComponentGeometryDrawing.Pen.Freeze();
            this.OrientationGeometryDrawing.Pen.Freeze();
            this.GlobalFiducialGeometryDrawing.Pen.Freeze();
            this.LocalFiducialGeometryDrawing.Pen.Freeze();
            this.TextGeometryDrawing.Pen.Freeze();
            this.TextGeometryDrawing.Brush.Freeze();

            this.BoardGeometryDrawing.Pen.Freeze();
            this.PanelGeometryDrawing.Pen.Freeze();

            this.OriginGeometryDrawing.Pen.Freeze();
        }

        /// <summary>
        /// Subscribes the change handlers to every component, global fiducial and local fiducial,
        /// so property changes they report lead to redraws.
        /// </summary>
        private void _HookGridDataChange()
        {
            if (_plxFile.Panel.Boards == null)
                return;

            for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                {
                    this._plxFile.Panel.Boards[i].Components[j].PropertyChanged += this._ComponentPropertyChangeEvent;
                }
                if (this._plxFile.Panel.Fiducials != null)
                {
                    for (int j = 0; j < this._plxFile.Panel.Fiducials.Count; j++)
                    {
                        this._plxFile.Panel.Fiducials[j].PropertyChanged += this._GlobalFiducialPropertyChangeEvent;
                    }
                }
                if (this._plxFile.Panel.Boards[i].Fiducials != null)
                {
                    for (int j = 0; j < this._plxFile.Panel.Boards[i].Fiducials.Count; j++)
                    {
                        this._plxFile.Panel.Boards[i].Fiducials[j].PropertyChanged += this._LocalFiducialPropertyChangeEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Redraws a component when its X, Y, Orientation or ReferenceDesignator changes. A
        /// position change also recomputes its board's bound. If that bound moved, the panel bound,
        /// coordinate system and reference point change, so every geometry is redrawn from the new
        /// reference. Other property names are ignored, and all are ignored while a bulk transform
        /// holds _ignoreComponentPropChanged.
        /// </summary>
        private void _ComponentPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_ignoreComponentPropChanged == true)
                return;

            if (e.PropertyName == "X" ||
                e.PropertyName == "Y" ||
                e.PropertyName == "Orientation" ||
                e.PropertyName == "ReferenceDesignator")
            {
                PlxComponentViewModel plxComponent = (PlxComponentViewModel)sender;
                this._CalculateComponentBound(plxComponent);
                this._RedrawComponent(plxComponent);
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    // BoardIndex must equal the board's position in the panel's list.
                    PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[plxComponent.BoardIndex];
                    // The old bound survives for the comparison because _CalculateBoardBound
                    // stores a new rect instead of changing this one.
                    CartesianRect lastBoardBound = plxBoard.BoardBound;

                    this._CalculateBoardBound(plxBoard);
                    // The full relayout below runs only when an edge of the board bound moved; a
                    // component moving within the board's existing extent costs just its own
                    // redraw.
                    if (lastBoardBound.Top != plxBoard.BoardBound.Top ||
                        lastBoardBound.Left != plxBoard.BoardBound.Left ||
                        lastBoardBound.Bottom != plxBoard.BoardBound.Bottom ||
                        lastBoardBound.Right != plxBoard.BoardBound.Right)
                    {
                        this._CalculateBoardBound(plxBoard);
                        this._CalculatePanelBound(_plxFile.Panel);
                        this._CalculateCoordinateSysBound();

                        // do ReInitCoordinate();
                        int imgWidth = (int)(_coorSysBound.Right - _coorSysBound.Left);
                        int imgHeight = (int)(_coorSysBound.Top - _coorSysBound.Bottom);
                        imgWidth = (int)(imgWidth * PixelPerMicron);
                        imgHeight = (int)(imgHeight * PixelPerMicron);
                        _coorSys.InitCoordinateSystem(imgWidth,
                            imgHeight,
                            imgWidth,
                            imgHeight,
                            this.displayRectangle.ActualWidth,
                            displayRectangle.ActualHeight);

                        // Origin, panel and boards go first, then each component, which is redrawn
                        // from the bound it already holds.
                        this._DrawOrigin();
                        this._RedrawPanel(_plxFile.Panel);
                        for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                        {
                            PlxBoardViewModel eachPlxBoard = this._plxFile.Panel.Boards[i];
                            this._RedrawBoard(eachPlxBoard);
                            if (eachPlxBoard.Components != null)
                            {
                                var iLen = eachPlxBoard.Components.Count;
                                for (var j = 0; j < iLen; j++)
                                {
                                    PlxComponentViewModel eachPlxComponent = eachPlxBoard.Components[j];

                                    this._RedrawComponent(eachPlxComponent);
                                }
                            }
                        }
                        // Fiducials and board numbers are drawn from the new reference point too.
                        this._DrawFiducials();
                        this._DrawBoardNo();
                        this._DrawRuller();
                        this._DrawArrow();
                        this._DrawArrowText();
                        // Pens, visible texts and the viewbox are refreshed last because they read
                        // the reinitialised coordinate system.
                        this._InvalidatePenThickness();
                        this._ReloadRefDesTextDisplay();
                        this._InvalidateDisplayImages();
                    }
                }
            }
        }

        /// <summary>
        /// Redraws a moved local fiducial and puts the new geometry at the old one's index. The
        /// index is found before the redraw because _RedrawFiducial creates a new object. Any
        /// exception, including an index of -1 when the old geometry is not in the collection, is
        /// shown as message2 followed by the exception text.
        /// </summary>
        private void _LocalFiducialPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    PlxFiducialViewModel plxLocalFiducial = (PlxFiducialViewModel)sender;
                    int allIndex = this._allDisplayLocalFiducials.IndexOf(plxLocalFiducial.DisplayFiducial);
                    this._RedrawFiducial(plxLocalFiducial);
                    this._allDisplayLocalFiducials[allIndex] = plxLocalFiducial.DisplayFiducial;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(message2 + ex.Message); //Local Fiducial PropertyChange failed: "
            }
        }

        /// <summary>
        /// Does the same as the local handler for global fiducials, reporting failures with
        /// message3. _HookGridDataChange and AddNewGlobalFiducial attach it.
        /// </summary>
        private void _GlobalFiducialPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    PlxFiducialViewModel plxGlobalFiducial = (PlxFiducialViewModel)sender;
                    int allIndex = this._allDisplayGlobalFiducials.IndexOf(plxGlobalFiducial.DisplayFiducial);
                    this._RedrawFiducial(plxGlobalFiducial);
                    this._allDisplayGlobalFiducials[allIndex] = plxGlobalFiducial.DisplayFiducial;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(message3 + ex.Message); //Global Fiducial PropertyChange failed: "
            }
        }
        #endregion

        #region Event Handler

        /// <summary>
        /// Redraws every component so its reference text is rebuilt at the newly selected size. The
        /// IsInitialized check keeps it from running while the XAML is still loading.
        /// _RedrawComponent swaps the new texts into the cache and displayed collections at the
        /// same indexes.
        /// </summary>
        private void ComboBox_FontSize_SelectionChanged(
            object sender,
            System.Windows.Controls.SelectionChangedEventArgs e)
        {

            if (this.IsInitialized)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {

                    PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[i];

                    var iLen = plxBoard.Components.Count;
                    for (var j = 0; j < iLen; j++)
                    {
                        PlxComponentViewModel plxComponent = plxBoard.Components[j];

                        this._RedrawComponent(plxComponent);
                    }
                }
            }

        }

        /// <summary>
        /// Builds a CartesianMirrorTransform for the X direction and hands it to _MirrorTransform.
        /// A panel without a board list is left alone.
        /// </summary>
        private void OnButtonClick_MirrorX(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            var mirrorTrans = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.X);
            this._MirrorTransform(mirrorTrans);
        }

        /// <summary>
        /// Does the same as the X mirror button with the Y direction.
        /// </summary>
        private void OnButtonClick_MirrorY(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            var mirrorTrans = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.Y);
            this._MirrorTransform(mirrorTrans);
        }

        /// <summary>
        /// Records the degree in _transformParam, the transformation grid's data context, and then
        /// rotates the whole panel by it.
        /// </summary>
        private void OnButtonClick_TransformCad_90(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            this._transformParam.TransformDegree = TransformDegree.Deg90;
            this._RotateTransform(_transformParam.TransformDegree);
        }

        /// <summary>
        /// Does the same as the 90-degree button with a 180-degree step.
        /// </summary>
        private void OnButtonClick_TransformCad_180(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            this._transformParam.TransformDegree = TransformDegree.Deg180;
            this._RotateTransform(_transformParam.TransformDegree);
        }

        /// <summary>
        /// Does the same as the 90-degree button with a 270-degree step.
        /// </summary>
        private void OnButtonClick_TransformCad_270(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            this._transformParam.TransformDegree = TransformDegree.Deg270;
            this._RotateTransform(_transformParam.TransformDegree);
        }

        /// <summary>
        /// Opens the reset-origin dialog for the panel and adds the offsets it returns to all
        /// positions. When both offsets are zero, nothing is changed.
        /// </summary>
        private void OnButtonClick_ResetOrigin(object sender, RoutedEventArgs e)
        {
            ResetBoardOrigin resetOrigin = new ResetBoardOrigin(_plxFile.Panel);
            resetOrigin.ShowDialog();
            if (resetOrigin.OffsetX != 0 || resetOrigin.OffsetY != 0)
            {
                this._ResetComponentOrigin(resetOrigin.OffsetX, resetOrigin.OffsetY);
            }
        }

        /// <summary>
        /// Mirrors the panel bound, each board bound, and every global fiducial, local fiducial and
        /// component position with one transform, redrawing as it goes. Components are redrawn here
        /// with _ignoreComponentPropChanged set, so their handler does not recompute board bounds
        /// once per component. Fiducials are redrawn by their handlers when they report an X or Y
        /// change. Rulers, arrow, pens, visible texts and viewbox are rebuilt at the end.
        /// </summary>
        private void _MirrorTransform(CartesianMirrorTransform mirrorTransform)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            this._ignoreComponentPropChanged = true;

            // process center CartesianRect
            CartesianRect newPanelBound = _plxFile.Panel.PanelBound;
            // The coordinate system is rebuilt from the panel's stored bound right after this
            // call, so the new reference point is in place before anything below is redrawn.
            mirrorTransform.TransformBound(ref newPanelBound);
            this._CalculateCoordinateSysBound();

            // do ReInitCoordinate();
            int imgWidth = (int)(_coorSysBound.Right - _coorSysBound.Left);
            int imgHeight = (int)(_coorSysBound.Top - _coorSysBound.Bottom);
            imgWidth = (int)(imgWidth * PixelPerMicron);
            imgHeight = (int)(imgHeight * PixelPerMicron);
            _coorSys.InitCoordinateSystem(imgWidth,
                                          imgHeight,
                                          imgWidth,
                                          imgHeight,
                                          this.displayRectangle.ActualWidth,
                                          displayRectangle.ActualHeight);

            this._DrawOrigin();
            this._RedrawPanel(_plxFile.Panel);
            if (_plxFile.Panel.Boards != null)
            {
                // Board bounds go through the same transform, and each board is redrawn from its
                // stored bound.
                for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                    CartesianRect boardBound = plxBoard.BoardBound;
                    mirrorTransform.TransformBound(ref boardBound);
                    this._RedrawBoard(plxBoard);
                }
            }

            //process global Fiducials
            if (_plxFile.Panel.Fiducials != null)
            {
                for (var j = 0; j < this._plxFile.Panel.Fiducials.Count; j++)
                {
                    PlxFiducialViewModel plxFiducial = this._plxFile.Panel.Fiducials[j];
                    // Positions pass through a CartesianPoint because the transform works by ref
                    // on that type.
                    CartesianPoint pt = new CartesianPoint() { X = plxFiducial.X, Y = plxFiducial.Y };
                    mirrorTransform.Transform(ref pt);
                    plxFiducial.X = pt.X;
                    plxFiducial.Y = pt.Y;
                }
            }

            // process local Fiducials 
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Fiducials != null)
                {
                    for (var j = 0; j < plxBoard.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxFiducial = plxBoard.Fiducials[j];
                        CartesianPoint pt = new CartesianPoint() { X = plxFiducial.X, Y = plxFiducial.Y };
                        mirrorTransform.Transform(ref pt);
                        plxFiducial.X = pt.X;
                        plxFiducial.Y = pt.Y;
                    }
                }
            }

            // process components
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Components != null)
                {
                    for (var j = 0; j < plxBoard.Components.Count; j++)
                    {
                        PlxComponentViewModel plxComponent = plxBoard.Components[j];
                        CartesianPoint pt = new CartesianPoint() { X = plxComponent.X, Y = plxComponent.Y };
                        mirrorTransform.Transform(ref pt);
                        plxComponent.X = pt.X;
                        plxComponent.Y = pt.Y;
                        // The search box is recomputed around the new centre; its size comes from
                        // the unchanged Algo.
                        this._CalculateComponentBound(plxComponent);
                        this._RedrawComponent(plxComponent);
                    }
                }
            }
            this._DrawRuller();
            this._DrawArrow();
            this._DrawArrowText();
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
            this._InvalidateDisplayImages();

            // Cleared last, once every component and geometry has been updated.
            this._ignoreComponentPropChanged = false;
        }

        /// <summary>
        /// Rotates all positions about CAD (0, 0) by the chosen step, passing the negated angle to
        /// CartesianRotateTransform, and adds the step to each component's Orientation. The order
        /// matches _MirrorTransform: panel bound and coordinate system, boards, global and local
        /// fiducials, then components. The rulers, arrow and view refreshes come last.
        /// </summary>
        private void _RotateTransform(TransformDegree transformDeg)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            this._ignoreComponentPropChanged = true;

            int rotateDegree = 0;
            switch (transformDeg)
            {
                case TransformDegree.Deg90:
                    rotateDegree = 90;
                    break;
                case TransformDegree.Deg180:
                    rotateDegree = 180;
                    break;
                case TransformDegree.Deg270:
                    rotateDegree = 270;
                    break;
            }

            CartesianRotateTransform rotateTransform = null;
            // The centre (0, 0) is the CAD origin marked by _DrawOrigin.
            rotateTransform = new CartesianRotateTransform(-rotateDegree, 0, 0);

            CartesianRect rect = _plxFile.Panel.PanelBound;
            rotateTransform.RotateBound(ref rect);
            this._CalculateCoordinateSysBound();

            // do ReInitCoordinate();
            int imgWidth = (int)(_coorSysBound.Right - _coorSysBound.Left);
            int imgHeight = (int)(_coorSysBound.Top - _coorSysBound.Bottom);
            imgWidth = (int)(imgWidth * PixelPerMicron);
            imgHeight = (int)(imgHeight * PixelPerMicron);
            _coorSys.InitCoordinateSystem(imgWidth,
                                          imgHeight,
                                          imgWidth,
                                          imgHeight,
                                          this.displayRectangle.ActualWidth,
                                          displayRectangle.ActualHeight);

            this._DrawOrigin();
            this._RedrawPanel(_plxFile.Panel);
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                CartesianRect boardBound = plxBoard.BoardBound;
                rotateTransform.RotateBound(ref boardBound);
                this._RedrawBoard(plxBoard);
            }

            //process global Fiducials
            if (_plxFile.Panel.Fiducials != null)
            {
                for (var j = 0; j < this._plxFile.Panel.Fiducials.Count; j++)
                {
                    PlxFiducialViewModel plxFiducial = this._plxFile.Panel.Fiducials[j];
                    CartesianPoint pt = new CartesianPoint() { X = plxFiducial.X, Y = plxFiducial.Y };
                    rotateTransform.Rotate(ref pt);
                    plxFiducial.X = pt.X;
                    plxFiducial.Y = pt.Y;
                }
            }

            // process local Fiducials 
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Fiducials != null)
                {
                    for (var j = 0; j < plxBoard.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxFiducial = plxBoard.Fiducials[j];
                        CartesianPoint pt = new CartesianPoint() { X = plxFiducial.X, Y = plxFiducial.Y };
                        rotateTransform.Rotate(ref pt);
                        plxFiducial.X = pt.X;
                        plxFiducial.Y = pt.Y;
                    }
                }
            }

            // process components
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Components != null)
                {
                    for (var j = 0; j < plxBoard.Components.Count; j++)
                    {
                        PlxComponentViewModel plxComponent = plxBoard.Components[j];
                        CartesianPoint pt = new CartesianPoint() { X = plxComponent.X, Y = plxComponent.Y };
                        rotateTransform.Rotate(ref pt);
                        plxComponent.X = pt.X;
                        plxComponent.Y = pt.Y;
                        // Results above 360 are wrapped once, so 270 + 180 = 450 becomes 90.
                        int orientDegree = plxComponent.Orientation + rotateDegree;
                        if (orientDegree > 360)
                        {
                            orientDegree -= 360;
                        }
                        plxComponent.Orientation = orientDegree;
                        this._CalculateComponentBound(plxComponent);
                        this._RedrawComponent(plxComponent);
                    }
                }
            }

            this._DrawRuller();
            this._DrawArrow();
            this._DrawArrowText();
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
            this._InvalidateDisplayImages();

            this._ignoreComponentPropChanged = false;
        }

        /// <summary>
        /// Translates the panel bound, every board bound, all fiducials and all components by
        /// (offsetX, offsetY) in CAD units, then redraws. The coordinate system is not
        /// reinitialised because a shift keeps the padded bound's size; only the reference point
        /// moves. For example, an offset of (1000, -2000) on a panel with left 0 and top 20000
        /// moves the padded corner to (-59000, 48000) and the reference to (-2950, 2400).
        /// </summary>
        private void _ResetComponentOrigin(int offsetX, int offsetY)
        {
            this._ignoreComponentPropChanged = true;

            // process center CartesianRect
            _plxFile.Panel.PanelBound.Top += offsetY;
            _plxFile.Panel.PanelBound.Left += offsetX;
            _plxFile.Panel.PanelBound.Right += offsetX;
            _plxFile.Panel.PanelBound.Bottom += offsetY;
            this._CalculateCoordinateSysBound();

            // _DrawOrigin uses the new reference point, so the origin marker stays at CAD (0, 0)
            // while the data moves away from it.
            this._DrawOrigin();
            this._RedrawPanel(_plxFile.Panel);

            // process board
            if (_plxFile.Panel.Boards != null)
            {
                for (var j = 0; j < this._plxFile.Panel.Boards.Count; j++)
                {
                    PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[j];
                    plxBoard.BoardBound.Top += offsetY;
                    plxBoard.BoardBound.Left += offsetX;
                    plxBoard.BoardBound.Right += offsetX;
                    plxBoard.BoardBound.Bottom += offsetY;
                    this._RedrawBoard(plxBoard);
                }
            }

            //process global Fiducials
            if (_plxFile.Panel.Fiducials != null)
            {
                for (var j = 0; j < this._plxFile.Panel.Fiducials.Count; j++)
                {
                    PlxFiducialViewModel plxFiducial = this._plxFile.Panel.Fiducials[j];
                    plxFiducial.X = plxFiducial.X + offsetX;
                    plxFiducial.Y = plxFiducial.Y + offsetY;
                }
            }

            // process local Fiducials 
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Fiducials != null)
                {
                    for (var j = 0; j < plxBoard.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxFiducial = plxBoard.Fiducials[j];
                        plxFiducial.X = plxFiducial.X + offsetX;
                        plxFiducial.Y = plxFiducial.Y + offsetY;
                    }
                }
            }

            //process component
            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = this._plxFile.Panel.Boards[i];
                if (plxBoard.Components != null)
                {
                    for (var j = 0; j < plxBoard.Components.Count; j++)
                    {
                        PlxComponentViewModel plxComponent = plxBoard.Components[j];
                        // With the flag set the component handler stays out of the way; the bound
                        // and geometry are updated explicitly here.
                        plxComponent.X = plxComponent.X + offsetX;
                        plxComponent.Y = plxComponent.Y + offsetY;
                        this._CalculateComponentBound(plxComponent);
                        this._RedrawComponent(plxComponent);
                    }
                }
            }


            this._ignoreComponentPropChanged = false;
        }

        //保存PLX

        private void OnButtonClick_SavePlx(object sender, RoutedEventArgs e)
        {
            // Asks for a .plx path with the Windows Forms save dialog, writes the loaded file
            // there, and reports the path after message4.
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "PLX File|*.plx";
            sfd.Title = "Save as *.PLX file";
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this._plxFile.SaveToFile(sfd.FileName);
                MessageBox.Show(message4 + sfd.FileName + "."); //"File saved at :"
            }
        }

        //选择(框选)

        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {

            // Sets the mode without updating the button backgrounds, unlike _SetMode, which the
            // keys use.
            this._mode = MODE.Select;
        }

        //移动图纸

        private void ButtonPanView_Click(object sender, RoutedEventArgs e)
        {
            this._mode = MODE.Pan;
        }

        //百分百 Zoom

        private void OnButtonClick_Zoom1to1(object sender, RoutedEventArgs e)
        {
            // Each zoom command changes the coordinate system first, then refreshes pen thickness,
            // visible texts and the viewbox, all of which read its new state.
            this._coorSys.ZoomInOriSize();
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
            this._InvalidateDisplayImages();
        }

        //原点 Zoom

        private void OnButtonClick_GoToOrigin(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            // Moves the view to the origin marker: CAD (0, 0) sits at (-X, Y) of the reference
            // point in display coordinates.
            this._coorSys.GoToImage(-this._coorSysReferencePt.X, this._coorSysReferencePt.Y);
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
            this._InvalidateDisplayImages();
        }

        //Zoom 适合屏幕

        private void OnButtonClick_FitToScreen(object sender, RoutedEventArgs e)
        {
            this._coorSys.ZoomFitToScreen();
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
            this._InvalidateDisplayImages();
        }

        //Zoom In
        private void _ZoomInGraphic()
        {
            // Zooms in about the pointer. When the pointer's position on the view has a coordinate
            // at or below zero, it zooms about the view centre instead. The point is converted to
            // map coordinates before ZoomIn, and the viewbox is updated directly rather than
            // through _InvalidateDisplayImages.
            Point createPos = System.Windows.Input.Mouse.GetPosition(displayRectangle);

            Point mousePos;
            if (createPos.X <= 0 || createPos.Y <= 0)
            {
                mousePos = new Point(displayRectangle.ActualWidth * 0.5, displayRectangle.ActualHeight * 0.5);
            }
            else
            {
                mousePos = createPos;
            }
            this._ConvertToMapCoordinate(ref mousePos);

            // The zoom cursor is built from an embedded resource on every call.
            MemoryStream cursorStream = new MemoryStream(Properties.Resources.Mouse_ZoomIn);
            displayRectangle.Cursor = new Cursor(cursorStream);
            this._coorSys.ZoomIn(mousePos.X, mousePos.Y);
            this.ComponentDrawingBrush.Viewbox = new Rect(this._coorSys.OffsetX, this._coorSys.OffsetY, this._coorSys.CurWidth, this._coorSys.CurHeight);
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
        }

        private void OnButtonClick_ZoomIn(object sender, RoutedEventArgs e)
        {
            this._ZoomInGraphic();
        }
        //Zoom Out

        private void _ZoomOutGraphic()
        {
            // Mirrors _ZoomInGraphic, using ZoomOut and the zoom-out cursor.
            Point createPos = System.Windows.Input.Mouse.GetPosition(displayRectangle);

            Point mousePos;
            if (createPos.X <= 0 || createPos.Y <= 0)
            {
                mousePos = new Point(displayRectangle.ActualWidth * 0.5, displayRectangle.ActualHeight * 0.5);
            }
            else
            {
                mousePos = createPos;
            }
            this._ConvertToMapCoordinate(ref mousePos);
            MemoryStream cursorStream = new MemoryStream(Properties.Resources.Mouse_ZoomOut);
            displayRectangle.Cursor = new Cursor(cursorStream);
            this._coorSys.ZoomOut(mousePos.X, mousePos.Y);
            this.ComponentDrawingBrush.Viewbox = new Rect(this._coorSys.OffsetX, this._coorSys.OffsetY, this._coorSys.CurWidth, this._coorSys.CurHeight);
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
        }

        private void OnButtonClick_ZoomOut(object sender, RoutedEventArgs e)
        {
            this._ZoomOutGraphic();
        }

        // Delete board method.
        private void _DeleteSelectedBoard()
        {
            // Removes every board in _selectedBoards after a Yes answer. Each board's component
            // geometries, local fiducial marks, outline and number leave the drawn collections
            // before the board leaves the panel list. The panel bound is then recomputed. If it
            // changed, the coordinate system and all geometry are rebuilt from the new reference
            // point.
            if (_selectedBoards != null && _selectedBoards.Count > 0)
            {
                // The prompt is message5, the board count, then message6, with message7 as the
                // caption.
                MessageBoxResult cResult = MessageBox.Show(message5 + _selectedBoards.Count.ToString() + message6,
                    message7, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (cResult == MessageBoxResult.No)
                {
                    return;
                }

                // A clone keeps the old edges for the comparison below, after _CalculatePanelBound
                // has stored a new bound.
                CartesianRect lastPanelBound = _plxFile.Panel.PanelBound.Clone();

                foreach (PlxBoardViewModel seletedBoard in _selectedBoards)
                {
                    if (seletedBoard.Components != null)
                    {
                        foreach (PlxComponentViewModel delComponent in seletedBoard.Components)
                        {
                            this._allComponents.Remove(delComponent);
                            // Removing the same component's rectangle, circle and text from every
                            // collection keeps index j pointing at one component in each, as
                            // _ReloadRefDesTextDisplay requires.
                            this._allDisplayComponents.Remove(delComponent.DisplayGeometry);
                            this._allCacheComponentOrientations.Remove(delComponent.DisplayOrientation);
                            this._displayedComponentOrientations.Remove(delComponent.DisplayOrientation);
                            this._allCacheComponentRefdes.Remove(delComponent.DisplayRefdes);
                            this._displayedComponentRefdes.Remove(delComponent.DisplayRefdes);
                        }
                    }

                    if (seletedBoard.Fiducials != null)
                    {
                        foreach (PlxFiducialViewModel delFiducial in seletedBoard.Fiducials)
                        {
                            this._allDisplayLocalFiducials.Remove(delFiducial.DisplayFiducial);
                        }
                    }


                    this._allDisplayBoards.Remove(seletedBoard.DisplayGeometry);
                    this._allDisplayBoardsNo.Remove(seletedBoard.DisplayTextGeometry);
                    // The board leaves the panel list last, after its geometries are gone from
                    // every drawn collection.
                    _plxFile.Panel.Boards.Remove(seletedBoard);

                }

                _selectedDisplayBoards.Clear();
                _selectedBoards.Clear();

                // The grids are refreshed after the removals so they re-read their sources.
                DataGrid_PlxLocalFiducial.CommitEdit();
                DataGrid_PlxLocalFiducial.Items.Refresh();

                DataGrid_PlxComponents.CommitEdit();
                DataGrid_PlxComponents.Items.Refresh();

                this._CalculatePanelBound(_plxFile.Panel);

                // Init CoordinateSystem if PanelBound Changed
                if (lastPanelBound.Left != _plxFile.Panel.PanelBound.Left ||
                    lastPanelBound.Top != _plxFile.Panel.PanelBound.Top ||
                    lastPanelBound.Right != _plxFile.Panel.PanelBound.Right ||
                    lastPanelBound.Bottom != _plxFile.Panel.PanelBound.Bottom)
                {

                    this._CalculateCoordinateSysBound();

                    // do ReInitCoordinate();
                    int imgWidth = (int)(_coorSysBound.Right - _coorSysBound.Left);
                    int imgHeight = (int)(_coorSysBound.Top - _coorSysBound.Bottom);
                    imgWidth = (int)(imgWidth * PixelPerMicron);
                    imgHeight = (int)(imgHeight * PixelPerMicron);
                    _coorSys.InitCoordinateSystem(imgWidth,
                                                  imgHeight,
                                                  imgWidth,
                                                  imgHeight,
                                                  this.displayRectangle.ActualWidth,
                                                  displayRectangle.ActualHeight);

                    this._DrawOrigin();
                    this._RedrawPanel(_plxFile.Panel);
                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        PlxBoardViewModel eachPlxBoard = this._plxFile.Panel.Boards[i];
                        this._RedrawBoard(eachPlxBoard);
                        if (eachPlxBoard.Components != null)
                        {
                            var iLen = eachPlxBoard.Components.Count;
                            for (var j = 0; j < iLen; j++)
                            {
                                PlxComponentViewModel eachPlxComponent = eachPlxBoard.Components[j];

                                this._RedrawComponent(eachPlxComponent);
                            }
                        }
                    }
                    this._DrawRuller();
                    this._DrawArrow();
                    this._DrawArrowText();
                    this._InvalidatePenThickness();
                    this._ReloadRefDesTextDisplay();
                    this._InvalidateDisplayImages();
                }
            }
        }

        private void OnButtonClick_DeleteBoard(object sender, RoutedEventArgs e)
        {
            this._DeleteSelectedBoard();
        }

        //Size change

        private void ViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //if display grid size changed, CoordinateSystem should be recaculated
            this._coorSys.UpdateGridSize(displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            // Pens and the viewbox are refreshed from the coordinate system after it takes the new
            // view size.
            this._InvalidatePenThickness();
            this._InvalidateDisplayImages();
        }

        // 顯示滑鼠在Panel上的位置

        private void onMouseMove_displayRectangle(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Pans while the right button is held, or the left button in Pan mode, by the
            // pointer's movement since _prevMouse. Otherwise the cursor shows whether the pointer
            // is over the image, and the pointer's CAD position is shown in millimetres. The first
            // move after LoadPlx does not pan.
            Point mousePos = e.GetPosition(displayRectangle);
            if ((e.RightButton == System.Windows.Input.MouseButtonState.Pressed && this._firstMouseMove == false) ||
                (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && this._firstMouseMove == false && this._mode == MODE.Pan))
            {
                double dragOffsetX = (mousePos.X - this._prevMouse.X);
                double dragOffsetY = (mousePos.Y - this._prevMouse.Y);
                this._coorSys.PanImage(dragOffsetX, dragOffsetY);
                this._prevMouse = mousePos;
                this._InvalidateDisplayImages();
            }
            else
            {
                if (mousePos.X < this._coorSys.CurImageRect.Left || mousePos.X > this._coorSys.CurImageRect.Right ||
                    mousePos.Y < this._coorSys.CurImageRect.Top || mousePos.Y > this._coorSys.CurImageRect.Bottom)
                {
                    displayRectangle.Cursor = Cursors.Arrow;
                }
                else
                {
                    displayRectangle.Cursor = Cursors.Cross;
                    if (_plxFile.Panel.Boards == null)
                        return;

                    // Converts screen to map as _ConvertToMapCoordinate does; adding the reference
                    // X gives scaled CAD, times 20 gives CAD units, and times 0.001 gives
                    // millimetres. With reference (-3000, 2500), map x 3225 gives 225 pixels, 4500
                    // units and 4.5 mm.
                    double newBaseX = _coorSys.OffsetX + (mousePos.X - this._coorSys.RefPoint.X) * this._coorSys.MoveRatio + this._coorSysReferencePt.X;
                    newBaseX = Math.Round((newBaseX * CameraResolution) * 0.001, 3);

                    // Y is flipped back as reference Y minus map Y. Map y 2325 gives 175 pixels,
                    // 3500 units and 3.5 mm, the top-left corner of the example component in
                    // _RedrawComponent.
                    double newBaseY = this._coorSysReferencePt.Y - (this._coorSys.OffsetY + (mousePos.Y - this._coorSys.RefPoint.Y) * this._coorSys.MoveRatio);
                    newBaseY = Math.Round((newBaseY * CameraResolution) * 0.001, 3);
                    this.TextBlock_XLoc.Text = "X = " + newBaseX.ToString() + " mm";
                    this.TextBlock_YLoc.Text = "Y = " + newBaseY.ToString() + " mm";
                }
            }
            // Cleared on every move, so only the first move after loading is kept from panning.
            this._firstMouseMove = false;
        }


        //Zoom In Mouse Wheel
        private void OnMouseWheel_displayRectangle(object sender, MouseWheelEventArgs e)
        {
            // Zooms about the pointer's map position, in for a positive wheel delta and out
            // otherwise, then updates the viewbox, pens and visible texts.
            Point mousePos = e.GetPosition(displayRectangle);
            this._ConvertToMapCoordinate(ref mousePos);
            if (e.Delta > 0)
            {

                MemoryStream cursorStream = new MemoryStream(Properties.Resources.Mouse_ZoomIn);
                displayRectangle.Cursor = new Cursor(cursorStream);
                this._coorSys.ZoomIn(mousePos.X, mousePos.Y);
            }
            else
            {
                MemoryStream cursorStream = new MemoryStream(Properties.Resources.Mouse_ZoomOut);
                displayRectangle.Cursor = new Cursor(cursorStream);
                this._coorSys.ZoomOut(mousePos.X, mousePos.Y);
            }
            this.ComponentDrawingBrush.Viewbox = new Rect(this._coorSys.OffsetX, this._coorSys.OffsetY, this._coorSys.CurWidth, this._coorSys.CurHeight);
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
        }

        //drag mouse right button
        private void OnMouseRightButtonDown_displayRectangle(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Records the drag start for the mouse-move handler and shows the move cursor.
            Point mousePos = e.GetPosition(displayRectangle);
            this._prevMouse = mousePos;
            MemoryStream cursorStream = new MemoryStream(Properties.Resources.Mouse_Move);
            displayRectangle.Cursor = new Cursor(cursorStream);
        }

        //fix not refresh refderdes when drag image for relative graph
        private void OnMouseRightButtonUp_displayRectangle(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Panning only moves the viewbox, so the visible texts are chosen again when a
            // right-button drag ends.
            this._ReloadRefDesTextDisplay();
        }

        private void OnMouseLeftButtonDown_displayRectangle(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Focus goes to the graphic tab inside this control, so key presses bubble up to
            // UserControl_KeyUp.
            this.TabItem_BoardGraphicView.Focus();
            Point mousePos = e.GetPosition(displayRectangle);
            this._prevMouse = mousePos;
            MemoryStream cursorStream = new MemoryStream(Properties.Resources.Mouse_Move);
            displayRectangle.Cursor = new Cursor(cursorStream);
        }

        private void OnMouseLeftButtonUp_displayRectangle(
            object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // Restores the normal cursor, converts the release point to CAD units and, in Select
            // mode, picks a component of the highlighted board. The conversion stops at CAD units,
            // without the millimetre step, so the point can be compared with CAD bounds.
            MemoryStream cursorStream = new MemoryStream(Properties.Resources.Mouse_Cursor);
            displayRectangle.Cursor = new Cursor(cursorStream);
            Point mousePos = e.GetPosition(displayRectangle);

            // For example, map x 3225 with reference X -3000 gives 225 pixels and then 4500 units.
            mousePos.X = this._coorSys.OffsetX + (mousePos.X - this._coorSys.RefPoint.X) * this._coorSys.MoveRatio + this._coorSysReferencePt.X;
            mousePos.X *= CameraResolution;

            mousePos.Y = this._coorSysReferencePt.Y - (this._coorSys.OffsetY + (mousePos.Y - this._coorSys.RefPoint.Y) * this._coorSys.MoveRatio);
            mousePos.Y *= CameraResolution;

            switch (_mode)
            {
                case MODE.Select:

                    if (_plxFile.Panel.Boards == null)
                        return;

                    // Picking only works inside the highlighted board, so nothing is picked until
                    // HighLightBoard or HighLightComponent has been called.
                    PlxBoardViewModel firstSelectedBoard = _highlightedBoard;

                    // Components are tested only when the point lies inside the highlighted
                    // board's bound. Tests use each component's unrotated search box, and the
                    // first hit in list order is taken.
                    if (firstSelectedBoard != null && _IsPointInRect(mousePos, firstSelectedBoard.BoardBound))
                    {


                        for (int j = _highlightedBoard.Components.Count, k = 0; k < j; k++)
                        {
                            PlxComponentViewModel eachPlxComponent = _highlightedBoard.Components[k];

                            if (this._IsPointInRect(mousePos, eachPlxComponent.ComponentBound))
                            {
                                // With exactly Shift or exactly Control held, the hit component is
                                // toggled in the selection and the others are kept. Any other
                                // modifier state makes a plain click, which deselects the hit
                                // component if it was selected or else makes it the only
                                // selection. OnComponentSelected is raised only when a component
                                // is added.
                                if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Shift ||
                                    System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                                {
                                    if (_selectedDisplayComponents.Contains(eachPlxComponent.DisplayGeometry))
                                        _selectedDisplayComponents.Remove(eachPlxComponent.DisplayGeometry);
                                    else
                                    {
                                        _selectedDisplayComponents.Add(eachPlxComponent.DisplayGeometry);

                                        if (this.OnComponentSelected != null)
                                        {
                                            this.OnComponentSelected.Invoke(eachPlxComponent, this._plxFile);
                                        }
                                    }
                                }
                                else
                                {
                                    if (_selectedDisplayComponents.Contains(eachPlxComponent.DisplayGeometry))
                                        _selectedDisplayComponents.Remove(eachPlxComponent.DisplayGeometry);
                                    else
                                    {
                                        _selectedDisplayComponents.Clear();
                                        _selectedDisplayComponents.Add(eachPlxComponent.DisplayGeometry);

                                        if (this.OnComponentSelected != null)
                                        {
                                            this.OnComponentSelected.Invoke(eachPlxComponent, this._plxFile);
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }

                    break;
                case MODE.Pan:
                    // In Pan mode a left-button drag has just ended, so the visible texts are
                    // chosen again.
                    this._ReloadRefDesTextDisplay();
                    break;
            }
        }
        #endregion

        #region UI related methods
        //Zoom 方法

        private void _InvalidateDisplayImages()
        {
            // Points the component brush's viewbox at the coordinate system's current offset and
            // size in map units; zooming and panning change these values.
            this.ComponentDrawingBrush.Viewbox = new Rect(this._coorSys.OffsetX, this._coorSys.OffsetY, this._coorSys.CurWidth, this._coorSys.CurHeight);
        }

        /// <summary>
        /// Refills the displayed orientation and text collections with cached entries for
        /// components whose rectangle centre lies inside the visible map area. This happens only
        /// while Magnify is below 0.4; otherwise both collections stay empty. The area's left is
        /// the map x of screen x 0, OffsetX minus RefPoint.X times MoveRatio, and its width is the
        /// view width times MoveRatio.
        /// </summary>
        private void _ReloadRefDesTextDisplay()
        {

            this._displayedComponentOrientations.Clear();
            this._displayedComponentRefdes.Clear();

            if (this._coorSys.Magnify < 0.4 && this.ComponentGeometryDrawing.Geometry != null)
            {
                GeometryGroup comGeoGroup = (GeometryGroup)this.ComponentGeometryDrawing.Geometry;
                Rect viewRect = new Rect(this._coorSys.OffsetX - this._coorSys.RefPoint.X * (this._coorSys.MoveRatio),
                                        this._coorSys.OffsetY - this._coorSys.RefPoint.Y * (this._coorSys.MoveRatio),
                                        this._coorSys.ViewWindowActualWidth * this._coorSys.MoveRatio,
                                        this._coorSys.ViewWindowActualHeight * this._coorSys.MoveRatio);
                int jLen = comGeoGroup.Children.Count;
                for (var j = 0; j < jLen; j++)
                {
                    // Child index j of the component group picks entries from the caches, so that
                    // group and the caches must stay in the same order.
                    RectangleGeometry rectComp = (RectangleGeometry)comGeoGroup.Children[j];
                    double xPos = rectComp.Rect.X + rectComp.Rect.Width / 2;
                    double yPos = rectComp.Rect.Y + rectComp.Rect.Height / 2;

                    // The comparisons are strict, so a centre lying exactly on the view edge is
                    // left out.
                    if (xPos > viewRect.Left && xPos < viewRect.Right && yPos > viewRect.Top && yPos < viewRect.Bottom)
                    {
                        this._displayedComponentOrientations.Add(this._allCacheComponentOrientations[j]);
                        this._displayedComponentRefdes.Add(this._allCacheComponentRefdes[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the pens' thickness to MoveRatio, the number of map units one screen pixel covers
        /// in _ConvertToMapCoordinate, so outlines stay about one pixel wide at any zoom. Frozen
        /// pens cannot change, so each one is cloned, assigned back and frozen again.
        /// </summary>
        private void _InvalidatePenThickness()
        {
            // Reder Pen to local copy for modification thickness
            Pen renderComponentPen = this.ComponentGeometryDrawing.Pen.Clone();
            Pen renderGlobalFiducialPen = this.GlobalFiducialGeometryDrawingPen.Clone();
            Pen renderLocalFiducialPen = this.LocalFiducialGeometryDrawingPen.Clone();
            Pen renderBoardPen = this.BoardGeometryDrawingPen.Clone();
            Pen renderPanelPen = this.PanelGeometryDrawingPen.Clone();
            Pen renderSideTapePen = this.SideTapeGeometryDrawingPen.Clone();
            Pen renderOriginPen = this.OriginGeometryDrawingPen.Clone();
            Pen rulerPen = this.RullerGeometryDrawingPen.Clone();
            Pen arrowPen = this.ArrowGeometryDrawingPen.Clone();
            Pen arrowTextPen = this.ArrowTextGeometryDrawingPen.Clone();
            Pen renderSelectedComponentPen = this.SelectedComponentGeometryDrawingPen.Clone();

            //Modifiy thickness
            renderComponentPen.Thickness = this._coorSys.MoveRatio;
            renderGlobalFiducialPen.Thickness = this._coorSys.MoveRatio;
            renderLocalFiducialPen.Thickness = this._coorSys.MoveRatio;
            renderBoardPen.Thickness = this._coorSys.MoveRatio;
            renderPanelPen.Thickness = this._coorSys.MoveRatio;
            renderOriginPen.Thickness = this._coorSys.MoveRatio;
            rulerPen.Thickness = this._coorSys.MoveRatio;
            arrowPen.Thickness = this._coorSys.MoveRatio;
            arrowTextPen.Thickness = this._coorSys.MoveRatio;
            renderSelectedComponentPen.Thickness = this._coorSys.MoveRatio;

            //Swap back.
            this.ComponentGeometryDrawing.Pen = renderComponentPen;
            this.GlobalFiducialGeometryDrawing.Pen = renderGlobalFiducialPen;
            this.LocalFiducialGeometryDrawing.Pen = renderLocalFiducialPen;
            this.BoardGeometryDrawing.Pen = renderBoardPen;
            this.PanelGeometryDrawing.Pen = renderPanelPen;
            this.SideTapeGeometryDrawing.Pen = renderSideTapePen;
            this.OriginGeometryDrawing.Pen = renderOriginPen;
            this.RullerGeometryDrawing.Pen = rulerPen;
            this.ArrowGeometryDrawing.Pen = arrowPen;
            this.ArrowTextGeometryDrawing.Pen = arrowTextPen;
            this.SelectedComponentGeometryDrawing.Pen = renderSelectedComponentPen;

            this.ComponentGeometryDrawing.Pen.Freeze();
            this.GlobalFiducialGeometryDrawing.Pen.Freeze();
            this.LocalFiducialGeometryDrawing.Pen.Freeze();
            this.BoardGeometryDrawing.Pen.Freeze();
            this.PanelGeometryDrawing.Pen.Freeze();
            this.SideTapeGeometryDrawing.Pen.Freeze();
            this.OriginGeometryDrawing.Pen.Freeze();
            this.RullerGeometryDrawing.Pen.Freeze();
            this.ArrowGeometryDrawing.Pen.Freeze();
            this.ArrowTextGeometryDrawing.Pen.Freeze();
            this.SelectedComponentGeometryDrawing.Pen.Freeze();
        }

        /// <summary>
        /// Turns a position on displayRectangle into map units: subtract RefPoint, scale by
        /// MoveRatio, then add the offset. For example, RefPoint (400, 300), MoveRatio 2 and offset
        /// (1000, 500) take screen (500, 350) to (1200, 600).
        /// </summary>
        private void _ConvertToMapCoordinate(ref System.Windows.Point mousePosition)
        {
            mousePosition.X = mousePosition.X - this._coorSys.RefPoint.X;
            mousePosition.Y = mousePosition.Y - this._coorSys.RefPoint.Y;
            mousePosition.X *= this._coorSys.MoveRatio;
            mousePosition.Y *= this._coorSys.MoveRatio;
            mousePosition.X += this._coorSys.OffsetX;
            mousePosition.Y += this._coorSys.OffsetY;
        }

        /// <summary>
        /// Tests a point against a Cartesian rect whose top is the larger Y, with edges counted as
        /// inside. Against left 4500, right 5500, top 3500 and bottom 2500, the point (5500, 3000)
        /// is inside and (5000, 3600) is not.
        /// </summary>
        private Boolean _IsPointInRect(System.Windows.Point p, CartesianRect r)
        {
            if (p.X < r.Left || p.X > r.Right || p.Y > r.Top || p.Y < r.Bottom)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Attached to the whole control in the constructor; opens its context menu when one is
        /// set.
        /// </summary>
        private void DataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ContextMenu != null)
                this.ContextMenu.IsOpen = true;
        }

        // 旋轉圖片計算
        private Int32 _Rotate(Int32 currectDegree, Int32 rotation, Boolean clockwise) // (0..360)
        {
            // Adds the rotation, negated when anticlockwise, and for a starting angle from 0 to
            // 360 folds the sum into 0 to 359. For example, 350 clockwise by 45 gives 395, then
            // 35; 10 anticlockwise by 45 gives -35, then 325; 90 anticlockwise by 90 gives 0.
            if (!clockwise)
            {
                rotation = -rotation;
            }
            int value = currectDegree + rotation;
            if (value >= 360)
            {
                value -= 360;
            }
            if (value < 0)
            {
                value = 360 + value;
            }
            if (Math.Abs(value) == 360)
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Rotates orientations by 45 degrees, clockwise when CheckBox_Clockwise is ticked. With no
        /// grid selection, only the All option acts and turns every component; otherwise message9
        /// is shown. With a selection, at least one of PartNumber, Shape, This or All must be
        /// ticked, or message8 is shown. The ticked options run in turn against the grid's current
        /// item, so a component matched by two options turns twice.
        /// </summary>
        private void MenuItemClick_Rotate45(object sender, RoutedEventArgs e)
        {

            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if (CheckBox_All.IsChecked == true)
                {
                    for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            // Each new Orientation reaches the component's handler, which redraws
                            // the component when the property reports the change.
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                    return;
                }
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                if (CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_All.IsChecked == true)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if (CheckBox_PartNumber.IsChecked == true)
                        {
                            // SelectedItem, the first row of the selection, supplies the part
                            // number that other components are matched against.
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testPartNo = tempPlxComponent.PartNumber;
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == testPartNo)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_Shape.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testShape = tempPlxComponent.Shape;

                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].Shape == testShape)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_This.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            tempPlxComponent.Orientation = this._Rotate(tempPlxComponent.Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                        }

                        if (CheckBox_All.IsChecked == true)
                        {
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                                }
                            }
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message8); //Please select the rotation object type
                    return;
                }
            }
            else
            {
                MessageBox.Show(message9); //Please click the DataGrid component list <Mouse Right>
            }
        }

        /// <summary>
        /// Follows the same rules as MenuItemClick_Rotate45 with a 90-degree step.
        /// </summary>
        private void MenuItemClick_Rotate90(object sender, RoutedEventArgs e)
        {

            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if (CheckBox_All.IsChecked == true)
                {
                    for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90, (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                    return;
                }
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                if (CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_All.IsChecked == true)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if (CheckBox_PartNumber.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testPartNo = tempPlxComponent.PartNumber;
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == testPartNo)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_Shape.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testShape = tempPlxComponent.Shape;

                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].Shape == testShape)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_This.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            tempPlxComponent.Orientation = this._Rotate(tempPlxComponent.Orientation, 90, (bool)CheckBox_Clockwise.IsChecked);
                        }

                        if (CheckBox_All.IsChecked == true)
                        {
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90, (bool)CheckBox_Clockwise.IsChecked);
                                }
                            }
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message8); //Please select the rotation object type
                    return;
                }
            }
            else
            {
                MessageBox.Show(message9); //Please click the DataGrid component list <Mouse Right>
            }
        }

        /// <summary>
        /// Follows the same rules as MenuItemClick_Rotate45 with a 180-degree step.
        /// </summary>
        private void MenuItemClick_Rotate180(object sender, RoutedEventArgs e)
        {

            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if (CheckBox_All.IsChecked == true)
                {
                    for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                    return;
                }
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                if (CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_All.IsChecked == true)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if (CheckBox_PartNumber.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testPartNo = tempPlxComponent.PartNumber;
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == testPartNo)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_Shape.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testShape = tempPlxComponent.Shape;

                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].Shape == testShape)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_This.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            tempPlxComponent.Orientation = this._Rotate(tempPlxComponent.Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                        }

                        if (CheckBox_All.IsChecked == true)
                        {
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                                }
                            }
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message8); //Please select the rotation object type
                    return;
                }
            }
            else
            {
                MessageBox.Show(message9); //Please click the DataGrid component list <Mouse Right>
            }
        }

        /// <summary>
        /// Follows the same rules as MenuItemClick_Rotate45 with a 270-degree step.
        /// </summary>
        private void MenuItemClick_Rotate270(object sender, RoutedEventArgs e)
        {

            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if (CheckBox_All.IsChecked == true)
                {
                    for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270, (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                    return;
                }
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                if (CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_All.IsChecked == true)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if (CheckBox_PartNumber.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testPartNo = tempPlxComponent.PartNumber;
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == testPartNo)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_Shape.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            var testShape = tempPlxComponent.Shape;

                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (this._plxFile.Panel.Boards[i].Components[j].Shape == testShape)
                                    {
                                        this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }

                        if (CheckBox_This.IsChecked == true)
                        {
                            var tempPlxComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            tempPlxComponent.Orientation = this._Rotate(tempPlxComponent.Orientation, 270, (bool)CheckBox_Clockwise.IsChecked);
                        }

                        if (CheckBox_All.IsChecked == true)
                        {
                            for (var i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                            {
                                for (var j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    this._plxFile.Panel.Boards[i].Components[j].Orientation = this._Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270, (bool)CheckBox_Clockwise.IsChecked);
                                }
                            }
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message8); //Please select the rotation object type
                    return;
                }
            }
            else
            {
                MessageBox.Show(message9); //Please click the DataGrid component list <Mouse Right>
            }
        }
        #endregion
        /// <summary>
        /// Shows the board numbers by making their pen and fill brushes, found by name, fully
        /// opaque; the geometries themselves are not redrawn.
        /// </summary>
        private void checkBoxBoard_Checked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush boardNoPen = (SolidColorBrush)this.FindName("BoardNoPen");
            SolidColorBrush boardNoBrush = (SolidColorBrush)this.FindName("BoardNoBrush");
            boardNoPen.Opacity = 1;
            boardNoBrush.Opacity = 1;
        }

        /// <summary>
        /// Hides the board numbers by setting both brushes' opacity to 0, leaving the number
        /// geometries in their group.
        /// </summary>
        private void checkBoxBoard_Unchecked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush boardNoPen = (SolidColorBrush)this.FindName("BoardNoPen");
            SolidColorBrush boardNoBrush = (SolidColorBrush)this.FindName("BoardNoBrush");
            boardNoPen.Opacity = 0;
            boardNoBrush.Opacity = 0;
        }

        /// <summary>
        /// Localised texts are applied here on load, so the message fields stay empty until the
        /// control has loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.TabItem_BoardGraphicView.Focus();

            //Set Language
            Set_Language();
        }

        /// <summary>
        /// M switches to Pan and S to Select; the main-keyboard and keypad plus and minus keys zoom
        /// about the pointer.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.M:
                    this._SetMode(MODE.Pan);
                    break;

                case Key.S:
                    this._SetMode(MODE.Select);
                    break;

                case Key.OemPlus:
                case Key.Add:
                    this._ZoomInGraphic();
                    break;

                case Key.OemMinus:
                case Key.Subtract:
                    this._ZoomOutGraphic();
                    break;
            }
        }

        /// <summary>
        /// Stores the mode and marks its button orange. The other button's local background is
        /// cleared so it returns to its styled value.
        /// </summary>
        private void _SetMode(MODE mode)
        {
            switch (mode)
            {
                case MODE.Select:
                    this._mode = MODE.Select;
                    Button_Select.Background = Brushes.Orange;
                    Button_Pan.ClearValue(BackgroundProperty);
                    break;

                case MODE.Pan:
                    this._mode = MODE.Pan;
                    Button_Pan.Background = Brushes.Orange;
                    Button_Select.ClearValue(BackgroundProperty);
                    break;
            }
        }
    }
}
