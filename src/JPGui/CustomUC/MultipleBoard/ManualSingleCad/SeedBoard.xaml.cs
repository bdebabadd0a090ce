/*
 * Drives a wizard page that shows a working copy of a multi-board panel CAD and hands it back to a
 * shared MultiBoardGenerator. When the page loads, the generator's parsed file is rebuilt board by
 * board from cloned components and fiducials. LoadPlx then maps algorithms, flattens components
 * and local fiducials into the grids, computes component, board and panel bounds, sizes the
 * coordinate system around them and redraws the layers. Moving forward writes the working copy and
 * the affine matrix back to the generator, but only when a matrix is set. Captions and message
 * texts come from a resource manager chosen by LanguageSetting.StrLanguage.
 */
using JPBusinessLayer;
using JPBusinessLayer.Imaging;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Resources;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    public partial class SeedBoard : System.Windows.Controls.UserControl, IWizardWindow
    {
        /// <summary>
        /// Localised texts filled only by Set_Language, which sets nothing while
        /// LanguageSetting.StrLanguage is null, so in that case they stay null.
        /// </summary>
        private string message1;
        private string message2;
        private string message3;
        private string message4;
        private string message5;
        private string message6;
        private string message7;
        private string message8;
        private string message9;
        private string message10;
        private string message11;
        private string message12;
        private string message13;
        private string message14;
        private string message15;
        private string message16;

        /// <summary>
        /// Geometry of every component on every board; _DrawComponents replaces this collection on
        /// each call and attaches it to GeometryGroup_Component.
        /// </summary>
        private GeometryCollection _allDisplayComponents;
        /// <summary>
        /// Attached once in the constructor to GeometryGroup_SelectedComponent, so it is cleared in
        /// place rather than reassigned, which keeps the drawn selection linked to it.
        /// </summary>
        private GeometryCollection _selectedDisplayComponents;
        /// <summary>
        /// Cache collections hold the orientation and refdes geometry of all components, while the
        /// displayed collections are what the geometry groups actually draw.
        /// </summary>
        private GeometryCollection _allCacheComponentOrientations;
        private GeometryCollection _displayedComponentOrientations;
        private GeometryCollection _allCacheComponentRefdes;
        private GeometryCollection _displayedComponentRefdes;
        private GeometryCollection _allDisplayGlobalFiducials;
        private GeometryCollection _allDisplayLocalFiducials;
        private GeometryCollection _allDisplayBoards;
        private GeometryCollection _allDisplayBoardsNo;
        private GeometryCollection _selectedDisplayBoards;
        private GeometryCollection _allDisplayPanels;
        /// <summary>
        /// Holds the boards' own component objects, not copies, so changes made through
        /// DataGrid_PlxComponents reach the components inside _plxFile.Panel.Boards.
        /// </summary>
        private List<PlxComponentViewModel> _allComponents;
        private List<PlxFiducialViewModel> _allLocalFiducials;
        private List<PlxBoardViewModel> _selectedBoards;
        /// <summary>
        /// Data context of Grid_CadTransformation; the constructor starts it at 90 degrees
        /// clockwise.
        /// </summary>
        private TransformParameter _transformParam;
        private CoordinateSystem _coorSys;
        /// <summary>
        /// Top-left corner of _coorSysBound scaled by PixelPerMicron, set together with the bound
        /// in _CalculateCoordinateSysBound.
        /// </summary>
        private Point _coorSysReferencePt;
        private CartesianRect _coorSysBound;
        private MODE _mode;
        private Point _prevMouse;
        private bool _firstMouseMove;
        private bool _ignoreComponentPropChanged;
        private Brush _textBrush;
        private Typeface _textTypeFace;
        private AlgoDatabaseManager _algoDbManager;
        private PlxFileParser _plxFile;
        private MultiBoardGenerator _generator;
        /// <summary>
        /// MoveNextPage uses this as the gate: while it is null the page refuses to advance.
        /// </summary>
        private AffineMatrix _affineMatrix;

        /// <summary>
        /// On success hands the working copy and the matrix to the generator; on failure shows
        /// message16 and returns false so the wizard stays on this page.
        /// </summary>
        public bool MoveNextPage()
        {
            if (_affineMatrix != null)
            {
                _generator.PlxFile = _plxFile;
                _generator.AffineM = _affineMatrix;
                return true;
            }
            else
            {
                System.Windows.MessageBox.Show(message16);
                return false;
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

        /// <summary>
        /// Builds a fresh PlxFileParser from the generator's file, cloning each panel fiducial and
        /// each board's components and fiducials. Edits to those objects on this page therefore do
        /// not reach the generator's file until MoveNextPage assigns the copy back.
        /// </summary>
        public void OnWizardLoaded()
        {
            _plxFile = new PlxFileParser();
            _plxFile.Panel = new PlxPanelViewModel();
            _plxFile.RawPlxFile = _generator.PlxFile.RawPlxFile;
            _plxFile.Row1 = _generator.PlxFile.Row1;
            _plxFile.Row2 = _generator.PlxFile.Row2;
            // Only the panel fiducial list is null-checked; each source board's Components and
            // Fiducials lists are iterated directly.
            if (_generator.PlxFile.Panel.Fiducials != null)
            {
                _plxFile.Panel.Fiducials = new List<PlxFiducialViewModel>();
                foreach (PlxFiducialViewModel plxFiducial in _generator.PlxFile.Panel.Fiducials)
                {
                    _plxFile.Panel.Fiducials.Add(plxFiducial.Clone());
                }
            }
            // Each new board gets only cloned components and fiducials; no other board property is
            // copied here.
            _plxFile.Panel.Boards = new List<PlxBoardViewModel>();
            foreach (PlxBoardViewModel plxBoard in _generator.PlxFile.Panel.Boards)
            {
                PlxBoardViewModel viewModel = new PlxBoardViewModel();
                foreach (PlxComponentViewModel _plxComponent in plxBoard.Components)
                {
                    viewModel.Components.Add(_plxComponent.Clone());
                }
                foreach (PlxFiducialViewModel _plxFiducial in plxBoard.Fiducials)
                {
                    viewModel.Fiducials.Add(_plxFiducial.Clone());
                }
                _plxFile.Panel.Boards.Add(viewModel);
            }
            // Loading the copy also clears any earlier selection and redraws everything, so each
            // visit to the page starts fresh from the generator's current file.
            LoadPlx(_plxFile);
        }

        public SeedBoard(MultiBoardGenerator generator)
        {
            this.InitializeComponent();
            // Default transform of 90 degrees clockwise, shown through the grid bound below.
            this._transformParam = new TransformParameter();
            this._transformParam.TransformDegree = TransformDegree.Deg90;
            this._transformParam.TransformDirection = TransformDirection.Clockwise;
            Grid_CadTransformation.DataContext = this._transformParam;
            // The selected geometry collections are attached to their groups once here; later Add
            // and Clear calls on them show up in the drawing without reassigning Children.
            this._selectedDisplayComponents = new GeometryCollection();
            GeometryGroup_SelectedComponent.Children = this._selectedDisplayComponents;
            this._selectedDisplayBoards = new GeometryCollection();
            GeometryGroup_SelectedBoard.Children = this._selectedDisplayBoards;
            this._selectedBoards = new List<PlxBoardViewModel>();
            this._textTypeFace = new Typeface("Arial");
            this._textBrush = Brushes.Red;
            // Brushes.Red is a shared, frozen brush, so it can be used for drawing text from any
            // thread.
            this._textBrush.Freeze();
            this._SetMode(MODE.Select);
            this._firstMouseMove = false;
            this._ignoreComponentPropChanged = false;
            this._coorSys = new CoordinateSystem();
            this._algoDbManager = new AlgoDatabaseManager();
            // The resource manager uses whatever StrLanguage holds at construction time, and is
            // set only when it is not null.
            // Set_Language builds its own manager and skips everything when that value is null.
            if (LanguageSetting.StrLanguage != null)
            {
                this._algoDbManager.SetResourceManager(new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly));
            }
            _generator = generator;
            // Right-click release is handled for the whole control, not only for a grid.
            this.MouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.DataGrid_MouseRightButtonUp);
        }

        /// <summary>
        /// Makes plxFile the page's file and rebuilds algorithms, grid sources, bounds and all
        /// drawing layers from it, ending in view-only mode.
        /// </summary>
        public void LoadPlx(PlxFileParser plxFile)
        {
            // A selection made before (on this page's earlier copy) holds boards no longer drawn.
            _selectedDisplayBoards.Clear();
            _selectedBoards.Clear();
            _selectedDisplayComponents.Clear();
            _plxFile = plxFile;
            // The ref argument lets MapAlgorithm replace the file object, which is why the rest of
            // the method reads the _plxFile field rather than the plxFile parameter. Bounds
            // computed later read each component's Algo, so mapping must come before them.
            _algoDbManager.LoadDatabase(_plxFile.ProgramName);
            _algoDbManager.MapAlgorithm(ref _plxFile);
            // New lists on every load, flattening components and local fiducials of all boards in
            // board order for the grids.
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

            // Order matters: _ReInitCoordinateSystem computes board and panel bounds and the
            // coordinate system that the drawing steps rely on, and the drawing cache and freeze
            // come after all layers exist.
            _ReInitCoordinateSystem();
            _InvalidatePenThickness();
            _DrawComponents(); // display size is also config'ed
            _DrawFiducials();
            _DrawBoard();
            _DrawBoardNo();
            _DrawPanel();
            _DrawArrow();
            _DrawArrowText();
            _DrawRuller();
            _DrawOrigin();
            _SetDrawingCache();
            _FreezeUI();
            // Flags the next mouse move as the first one after a load.
            _firstMouseMove = true;
            _HookGridDataChange();
            this.SetViewOnly(true); // for duplicate, set to view only
        }

        // set whether to view only, if true, no ui for cad transformation is shown, and no calculation is required, for duplicating
        public void SetViewOnly(bool isViewOnly)
        {
            // LoadPlx ends by calling this with true, so showing the transformation group needs a
            // call with false after every LoadPlx.
            if (isViewOnly)
            {
                GroupBox_CadTransformation.Visibility = Visibility.Collapsed;
            }
            else
            {
                GroupBox_CadTransformation.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Box centred on the component's X and Y, sized by the algorithm's search window or by
        /// DefaultDisplayComponentSize when no algorithm is mapped. Top is above bottom (Y grows
        /// upward). Example: X=1000, Y=2000, search 301x200 gives left (int)849.5=849, right
        /// (int)1150.5=1150, top 2100, bottom 1900.
        /// </summary>
        private void _CalculateComponentBound(PlxComponentViewModel plxComponent)
        {
            int nominalWidth = DefaultDisplayComponentSize;
            int nominalHeight = DefaultDisplayComponentSize;
            if (plxComponent.Algo != null)
            {
                nominalWidth = plxComponent.Algo.SearchWidth;
                nominalHeight = plxComponent.Algo.SearchHeight;
            }
            int left = (int)(plxComponent.X - nominalWidth * 0.5);
            int right = (int)(plxComponent.X + nominalWidth * 0.5);
            int top = (int)(plxComponent.Y + nominalHeight * 0.5);
            int bottom = (int)(plxComponent.Y - nominalHeight * 0.5);
            plxComponent.ComponentBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Fills every caption, tooltip, column header and message from one ResourceManager built
        /// on StrLanguage and the MainWindow assembly. GetString returns null for a key missing
        /// from the resources. When StrLanguage is null, nothing on the control changes.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                System.Resources.ResourceManager resManager = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                ManualMultiBoardDuplicate.Text = resManager.GetString("MultiBoa_SeedBoard_ManualMultiBoaDuplicate");
                TabItem_BoardGraphicView.Header = resManager.GetString("CadVis_SelObj_Tab1");
                TabItem_ComponentGridView.Header = resManager.GetString("CadVis_SelObj_Tab2");
                TabItem_FuducialGridView.Header = resManager.GetString("CadVis_SelObj_Tab3");
                TextBlock_FontSize.Text = resManager.GetString("CadVis_SelObj_TB_FontSize");
                checkBoxBoard.Content = resManager.GetString("CadVis_SelObj_TB_Show_Board_Number");
                Button_Select.ToolTip = resManager.GetString("CadVis_SelObj_Btn_Select");
                Button_Pan.ToolTip = resManager.GetString("CadVis_SelObj_Btn_PANVIEW");
                Button_origin.ToolTip = resManager.GetString("CadVis_SelObj_Btn_Origin");
                zoom_1to1.ToolTip = resManager.GetString("CadVis_SelObj_Btn_ZOOMONE");
                Zoom_fit_screen.ToolTip = resManager.GetString("CadVis_SelObj_Btn_ZoomFitScreen");
                Zoom_in.ToolTip = resManager.GetString("CadVis_SelObj_Btn_Zoomin");
                Zoom_out.ToolTip = resManager.GetString("CadVis_SelObj_Btn_Zoomout");
                Rotate_90clockwise.ToolTip = resManager.GetString("CadVis_SelObj_Btn_Rotate90clock");
                Rotate_90anticlockwise.ToolTip = resManager.GetString("CadVis_SelObj_Btn_Rotate90anti");
                DELETESELECTED.ToolTip = resManager.GetString("CadVis_SelObj_Btn_DELETESELECTED");
                Export_file.ToolTip = resManager.GetString("CadVis_SelObj_Btn_Export");
                AddPlxFile.ToolTip = resManager.GetString("AddPlxFile_Btn_Add");
                GroupBox_CadTransformation.Header = resManager.GetString("MultiBoa_SeedBoard_PanelCADTrans");
                Rotate.Text = resManager.GetString("MultiBoa_SeedBoard_Rotate");
                Rotate90.ToolTip = resManager.GetString("CadVis_SelObj_Lb_Rotate90");
                Rotate180.ToolTip = resManager.GetString("CadVis_SelObj_Lb_Rotate180");
                Rotate270.ToolTip = resManager.GetString("CadVis_SelObj_Lb_Rotate270");
                Mirror.Text = resManager.GetString("CadVis_SelObj_Lb_Mirror");
                MirrorVertical.ToolTip = resManager.GetString("CadVis_SelObj_Lb_MirrorVertical");
                MirrorHoriz.ToolTip = resManager.GetString("CadVis_SelObj_Lb_MirrorHoriz");
                btn_ResetOrigin.Content = resManager.GetString("CadVis_SelObj_Btn_ResetOri");
                GroupBox_Locate.Header = resManager.GetString("MultiBoa_SeedBoard_LocatePanelTrans");
                LocatePanelGantry.Content = resManager.GetString("MultiBoa_SeedBoard_LocatePanelGantry");
                GroupBox_Duplicate.Header = resManager.GetString("MultiBoa_SeedBoard_DuplicateMoveBoard");
                Duplicate.Content = resManager.GetString("BoardDupli_GB_Header");
                Move.Content = resManager.GetString("MultiBoa_SeedBoard_MoveBoard");

                NUMBER.Header = resManager.GetString("CadVis_CGV_NUMBER");
                BOARDID.Header = resManager.GetString("CadVis_CGV_BOARDID");
                REFDES.Header = resManager.GetString("CadVis_CGV_REFDES");
                DEVICETYPE.Header = resManager.GetString("CadVis_CGV_DEVICETYPE");
                ORIENTATION.Header = resManager.GetString("CadVis_CGV_ORIENTATION");
                PARTNUMBER.Header = resManager.GetString("CadVis_CGV_PARTNUMBER");
                MACHINE.Header = resManager.GetString("CadVis_CGV_MACHINE");
                REFDES2.Header = resManager.GetString("CadVis_CGV_REFDES2");
                SHAPE.Header = resManager.GetString("CadVis_CGV_SHAPE");

                GlobalFiducial.Text = resManager.GetString("CadVis__FGV_GlobalFiducial");
                AddNewGlobalFiducial.Content = resManager.GetString("CadVis__FGV_AddNewGlobalFiducial");
                DeleteSelectedGlobalFiducial.Content = resManager.GetString("CadVis__FGV_DeleteSelectedGlobalFiducial");
                GlobalNo.Header = resManager.GetString("CadVis__FGV_LocalNo");

                LocalFiducial.Text = resManager.GetString("CadVis__FGV_LocalFiducial");
                AddNewLocalFiducial.Content = resManager.GetString("CadVis__FGV_AddNewLocalFiducial");
                DeleteSelectedLocalFiducial.Content = resManager.GetString("CadVis__FGV_DeleteSelectedLocalFiducial");
                LocalNo.Header = resManager.GetString("CadVis__FGV_LocalNo");
                LocalBoardId.Header = resManager.GetString("CadVis__FGV_LocalBoardId");

                // The message fields draw on both CadVis and MultiBoa key families, so their
                // numbers do not always match the resource key suffix.
                message1 = resManager.GetString("CadVis_SelObj_message1");
                message2 = resManager.GetString("CadVis_SelObj_message2");
                message3 = resManager.GetString("CadVis_SelObj_message3");
                message4 = resManager.GetString("MultiBoa_SeedBoard_message4");
                message5 = resManager.GetString("MultiBoa_SeedBoard_message5");
                message6 = resManager.GetString("MultiBoa_SeedBoard_message6");
                message7 = resManager.GetString("MultiBoa_SeedBoard_message7");
                message8 = resManager.GetString("CadVis_SelObj_message4");
                message9 = resManager.GetString("MultiBoa_SeedBoard_message9");
                message10 = resManager.GetString("MultiBoa_SeedBoard_message10");
                message11 = resManager.GetString("MultiBoa_SeedBoard_message11");
                message12 = resManager.GetString("MultiBoa_SeedBoard_message12");
                message13 = resManager.GetString("MultiBoa_SeedBoard_message13");
                message14 = resManager.GetString("CadVis_SelObj_message5");
                message15 = resManager.GetString("CadVis_SelObj_message6");
                message16 = resManager.GetString("MultiBoa_SeedBoard_message16");
            }
        }

        /// <summary>
        /// Union of the component boxes on one board, recomputed from X, Y and search size rather
        /// than read from ComponentBound. A board without components gets the rectangle (0, 0, 0,
        /// 0).
        /// </summary>
        private void _CalculateBoardBound(PlxBoardViewModel plxBoard)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;
            // Seeding from the first component keeps the min/max from being pulled toward 0.
            // Example: a single component at X=5000 with width 300 gives left 4850, not 0.
            if (plxBoard.Components.Count > 0)
            {
                double nominalWidth = DefaultDisplayComponentSize;
                double nominalHeight = DefaultDisplayComponentSize;
                if (plxBoard.Components[0].Algo != null)
                {
                    nominalWidth = plxBoard.Components[0].Algo.SearchWidth;
                    nominalHeight = plxBoard.Components[0].Algo.SearchHeight;
                }
                // Here the half size is truncated before it is added, while
                // _CalculateComponentBound truncates the sum. For X=1000 and width 301 this gives
                // left 850, against 849 there, so board and component edges can differ by one
                // unit.
                left = plxBoard.Components[0].X - (int)(nominalWidth * 0.5);
                right = plxBoard.Components[0].X + (int)(nominalWidth * 0.5);
                top = plxBoard.Components[0].Y + (int)(nominalHeight * 0.5);
                bottom = plxBoard.Components[0].Y - (int)(nominalHeight * 0.5);
            }

            // The loop includes the first component again; that only repeats the seed values.
            foreach (PlxComponentViewModel _plxComponent in plxBoard.Components)
            {
                double nominalWidth = DefaultDisplayComponentSize;
                double nominalHeight = DefaultDisplayComponentSize;
                if (_plxComponent.Algo != null)
                {
                    nominalWidth = _plxComponent.Algo.SearchWidth;
                    nominalHeight = _plxComponent.Algo.SearchHeight;
                }
                int left_ = _plxComponent.X - (int)(nominalWidth * 0.5);
                int right_ = _plxComponent.X + (int)(nominalWidth * 0.5);
                int top_ = _plxComponent.Y + (int)(nominalHeight * 0.5);
                int bottom_ = _plxComponent.Y - (int)(nominalHeight * 0.5);
                left = Math.Min(left, left_);
                right = Math.Max(right, right_);
                top = Math.Max(top, top_);
                bottom = Math.Min(bottom, bottom_);
            }
            plxBoard.BoardBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Union of all board bounds, so it needs _CalculateBoardBound to have run on every board
        /// first; a panel without boards gets (0, 0, 0, 0).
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

            foreach (PlxBoardViewModel _plxBoard in plxPanel.Boards)
            {
                int left_ = _plxBoard.BoardBound.Left;
                int right_ = _plxBoard.BoardBound.Right;
                int top_ = _plxBoard.BoardBound.Top;
                int bottom_ = _plxBoard.BoardBound.Bottom;
                left = Math.Min(left, left_);
                right = Math.Max(right, right_);
                top = Math.Max(top, top_);
                bottom = Math.Min(bottom, bottom_);
            }
            plxPanel.PanelBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Pads the panel bound by 60000 on the left and 30000 on the other three sides. Example:
        /// panel left 0, right 100000, bottom 0, top 50000 gives left -60000, right 130000, bottom
        /// -30000, top 80000, a span of 190000 by 110000.
        /// </summary>
        private void _CalculateCoordinateSysBound()
        {
            int left = _plxFile.Panel.PanelBound.Left - 60000;
            int right = _plxFile.Panel.PanelBound.Right + 30000;
            int bottom = _plxFile.Panel.PanelBound.Bottom - 30000;
            int top = _plxFile.Panel.PanelBound.Top + 30000;
            _coorSysBound = new CartesianRect(left, top, right, bottom);

            // The top-left corner is used because the bound's top is its largest Y; both values
            // are multiplied by PixelPerMicron.
            _coorSysReferencePt = new Point(left * PixelPerMicron, top * PixelPerMicron);
        }

        /// <summary>
        /// Recomputes board, panel and coordinate-system bounds in that order, then sizes _coorSys
        /// to the padded area in pixels against the display rectangle. With no board list it
        /// returns early, leaving the previous bounds and coordinate system as they were.
        /// </summary>
        private void _ReInitCoordinateSystem()
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel _plxBoard = _plxFile.Panel.Boards[i];
                _CalculateBoardBound(_plxBoard);
            }

            _CalculatePanelBound(_plxFile.Panel);

            _CalculateCoordinateSysBound();

            // Width and height in the bound's units, with Top minus Bottom because Y grows upward;
            // both are then scaled by PixelPerMicron and truncated to int.
            int coorSysWidth = _coorSysBound.Right - _coorSysBound.Left;
            int coorSysHeight = _coorSysBound.Top - _coorSysBound.Bottom;

            coorSysWidth = (int)(coorSysWidth * PixelPerMicron);
            coorSysHeight = (int)(coorSysHeight * PixelPerMicron);

            // The same pixel size is passed twice, and the viewport size is the display
            // rectangle's ActualWidth and ActualHeight, which WPF reports as 0 before that element
            // has been laid out.
            _coorSys.InitCoordinateSystem(
                coorSysWidth, coorSysHeight,
                coorSysWidth, coorSysHeight,
                displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            // Display images are invalidated only after the new coordinate system is set.
            _InvalidateDisplayImages();
        }

        /// <summary>
        /// Rebuilds every component's bound and geometry and gathers them into new collections,
        /// replacing the earlier ones. Outlines are drawn right away through
        /// GeometryGroup_Component, while orientation and refdes geometry only go into the cache
        /// collections here.
        /// </summary>
        private void _DrawComponents()
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            _allDisplayComponents = new System.Windows.Media.GeometryCollection();
            _allCacheComponentOrientations = new System.Windows.Media.GeometryCollection();
            _displayedComponentOrientations = new System.Windows.Media.GeometryCollection();
            _allCacheComponentRefdes = new System.Windows.Media.GeometryCollection();
            _displayedComponentRefdes = new System.Windows.Media.GeometryCollection();

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel _plxBoard = _plxFile.Panel.Boards[i];
                // Boards whose component list is null are skipped, but the outer board list is
                // assumed non-null past the early return.
                if (_plxBoard.Components != null)
                {
                    int count = _plxBoard.Components.Count;
                    for (int j = 0; j < count; j++)
                    {
                        PlxComponentViewModel _plxComponent = _plxBoard.Components[j];
                        // ComponentBound is recomputed for each component before its display
                        // geometry is rebuilt, so the geometry added to the collections reflects
                        // the current search size.
                        _CalculateComponentBound(_plxComponent);
                        _RedrawComponent(_plxComponent);
                        _allDisplayComponents.Add(_plxComponent.DisplayGeometry);
                        _allCacheComponentOrientations.Add(_plxComponent.DisplayOrientation);
                        _allCacheComponentRefdes.Add(_plxComponent.DisplayRefdes);
                    }
                    _plxFile.Panel.Boards[i] = _plxBoard;
                }
            }
            // The displayed orientation and refdes collections are attached empty, so after this
            // call only the component outlines are visible from these three groups.
            GeometryGroup_Component.Children = _allDisplayComponents;
            GeometryGroup_ComponentOrientation.Children = _displayedComponentOrientations;
            GeometryGroup_ComponentRefdes.Children = _displayedComponentRefdes;
        }
    }

}
