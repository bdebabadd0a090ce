using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Serialization;
using System.Resources;
using System.Threading;

// Core
using JPBusinessLayerM.Core;

// EPlx
using JPBusinessLayerM.Plx;
// Algorithm
using JPBusinessLayerM.Algorithm;
namespace JPGui.CustomUC
{
    /// <summary>
    /// This control to visualize CAD data.
    /// </summary>
    public partial class CadVisualizer : UserControl
    {
        #region private members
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
        //Open Source colecction
        Dictionary<TreeViewItem, string> tvSelectedItems = new Dictionary<TreeViewItem, string>();

        List<PlxComponentViewModel> TreeViewSelectedItems = new List<PlxComponentViewModel>();

        /// <summary>
        /// Region to be selected.
        /// </summary>
        GeometryCollection _selectRegion;

        /// <summary>
        /// Display components of whole CAD file.
        /// </summary>
        GeometryCollection _allDisplayComponents;

        // Select mark Display components of whole CAD file.
        GeometryCollection _selectedDisplayComponents;

        /// <summary>
        /// Display orientations of components of whole CAD file.
        /// </summary>
        GeometryCollection _allCacheComponentOrientations;

        /// <summary>
        /// Displayed orientations of components of whole CAD file.
        /// Those orientations may not be drawn due to performance issue.
        /// </summary>
        GeometryCollection _displayedComponentOrientations;

        /// <summary>
        /// Display refdes of components of whole CAD file.
        /// </summary>
        GeometryCollection _allCacheComponentRefdes;

        /// <summary>
        /// Displayed refdes of components of whole CAD file.
        /// Those refdes may not be drawn due to performance issue.
        /// </summary>
        GeometryCollection _displayedComponentRefdes;

        /// <summary>
        /// Display global fiducials of whole CAD file.
        /// </summary>
        /// 
        GeometryCollection _allDisplayGlobalFiducials;

        /// <summary>
        /// Display local fiducials of whole CAD file.
        /// </summary>
        /// 
        GeometryCollection _allDisplayLocalFiducials;

        /// <summary>
        /// Display boards of whole CAD file.
        /// </summary>
        GeometryCollection _allDisplayBoards;

        /// <summary>
        /// Display boards of whole CAD file.
        /// </summary>
        GeometryCollection _allDisplayBoardsNo;

        /// <summary>
        /// Display selected boards of whole CAD file.
        /// </summary>
        GeometryCollection _selectedDisplayBoards;

        /// <summary>
        /// Display panels of whole CAD file.
        /// </summary>
        GeometryCollection _allDisplayPanels;

        /// <summary>
        /// Components to be displayed on screen.
        /// </summary>
        List<PlxComponentViewModel> _allComponents;

        /// <summary>
        /// Local Fiducials to be displayed on screen.
        /// </summary>
        List<PlxFiducialViewModel> _allLocalFiducials;

        /// <summary>
        /// Selected boards of whole CAD file.
        /// </summary>
        List<PlxBoardViewModel> _selectedBoards;

        /// <summary>
        /// Parameters of transformation.
        /// </summary>
        TransformParameter _transformParam;

        // Coordinate system with offset in Cartesian coordinate.
        CoordinateSystem _coorSys;

        // Reference point of panel coordinate system.
        Point _coorSysReferencePt;

        /// <summary>
        /// Boundary of whole CAD file.
        /// </summary>
        CartesianRect _coorSysBound;

        MODE _mode;

        /// <summary>
        /// Previous mouse position in the view.
        /// </summary>
        Point _prevMouse;

        /// <summary>
        /// Position of select region in the view.
        /// </summary>
        Point _selectRegionPos;

        /// <summary>
        /// Indicate that the mouse moved for the first time after load.
        /// </summary>
        bool _firstMouseMove;

        /// <summary>
        /// Indicate that whether to ignore PlxComponent property changed event.
        /// </summary>
        bool _ignoreComponentPropChanged;

        /// <summary>
        /// Brush to draw text on screen.
        /// </summary>
        Brush _textBrush;

        /// <summary>
        /// Typeface of string to be drawn on screen.
        /// </summary>
        Typeface _textTypeFace;

        AlgoDatabaseManager _algoDbManager;

        //The Save pLX file as Ui
        SaveProgramAs _savePorgramUI;

        /// <summary>
        /// The pLX file to be displayed on screen.
        /// </summary>
        PlxFileParser _plxFile;

        /// To indicate the board control is dragging
        bool _dragging = false;
        #endregion


        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        public CadVisualizer()
        {
            InitializeComponent();

            // Create transform parameter.
            _transformParam = new TransformParameter();
            // Initialize transform parameter.
            _transformParam.TransformDegree = TransformDegree.Deg90;
            _transformParam.TransformDirection = TransformDirection.Clockwise;

            // Binding transform parameter with transform tool bar.
            ToolBar_PanelTransformation.DataContext = _transformParam;

            // The selection, board and region collections are created once and bound here. Later
            // loads clear them instead of replacing them, so the bindings stay valid.
            _selectedDisplayComponents = new GeometryCollection();
            GeometryGroup_SelectedComponent.Children = _selectedDisplayComponents;

            _selectedDisplayBoards = new GeometryCollection();
            GeometryGroup_SelectedBoard.Children = _selectedDisplayBoards;

            // the selected boards
            _selectedBoards = new List<PlxBoardViewModel>();

            _selectRegion = new GeometryCollection();
            GeometryGroup_SelectRegion.Children = _selectRegion;

            // Create typeface.
            _textTypeFace = new Typeface("Arial");

            // Create brush.
            _textBrush = Brushes.Red;
            // Brushes.Red is already a frozen shared brush. Freezing it lets text geometry use it
            // across renders without change tracking.
            _textBrush.Freeze();

            // Initialize mouse mode.
            _SetMode(MODE.Pan);

            // Initialize mouse move state.
            _firstMouseMove = false;

            // Ignore component PropChanged event.
            _ignoreComponentPropChanged = false;

            _coorSys = new CoordinateSystem();

            // Open database
            _algoDbManager = new AlgoDatabaseManager();
            // Algorithm names are localized with the language setting that is current when the
            // control is built.
            _algoDbManager.SetResourceManager(new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly));
            _listOfExtendProperties = new List<List<string>>();


        }

        #endregion

        #region Components Grid View

        List<List<string>> _listOfExtendProperties = null;
        #endregion

        #region Fiducials Grid View

        #region private members
        private TreeViewItem _item;

        private bool _inTreeView = false;
        private  bool _textboxSearch = false;
        private bool _dragSelect =false;
        private CadComponentTreeViewModel viewModel;
        #endregion

        #endregion

        #region public methods

        /// <summary>
        /// Load pLX file. 
        /// </summary>
        public void LoadPlx(PlxFileParser plxFile)
        {
            try
            {
                // Store reference to plx file.
                _plxFile = plxFile;

                // Selections from the previous file are cleared first. Otherwise geometries and
                // grid selections would point at components that no longer exist.
                _selectedBoards.Clear();
                _selectedDisplayBoards.Clear();
                _selectedDisplayComponents.Clear();
                _selectRegion.Clear();
                StackPanel_ComponentInformation.DataContext = null;
                ClearTreeViewSelection(CadTreeView);
                CheckBox_This.IsChecked = true;
                DataGrid_PlxComponents.SelectedItems.Clear();
                _SetMode(MODE.Pan);
             
                // Load database information
                try
                {
                    // A database or mapping failure is reported and loading carries on. Components
                    // without a mapped algorithm fall back to the default size.
                    _algoDbManager.LoadDatabase(_plxFile.ProgramName);
                    _algoDbManager.MapAlgorithm(ref _plxFile);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("is manager"+ex.ToString());
                }

                // This is a flat list of every board's components and local fiducials, in board
                // order. It feeds the grids and the category tree.
                _allComponents = new List<PlxComponentViewModel>();
                _allLocalFiducials = new List<PlxFiducialViewModel>();
                foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
                {
                    foreach (PlxComponentViewModel component in board.Components)
                    {
                        _allComponents.Add(component);
                       
                    }
                    // Get Local Fiducial
                    foreach (PlxFiducialViewModel localFiducial in board.Fiducials)
                    {
                        _allLocalFiducials.Add(localFiducial);
                    }
                }
               
                // Extra columns are added before ItemsSource is set, so that the grid builds them
                // with the first binding.
                _addNewColumns();
                DataGrid_PlxComponents.ItemsSource = _allComponents;
                DataGrid_PlxGlobalFiducial.ItemsSource = _plxFile.Panel.Fiducials;
                DataGrid_PlxLocalFiducial.ItemsSource = _allLocalFiducials;
                
                // Preprocess.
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

                _FreezeUI();



                // This is set only after everything is drawn, so the first mouse move can run its
                // one-time setup on a complete view.
                _firstMouseMove = true;

                _HookGridDataChange();

                // CAD Tree View
                List<CadComponentCategories> listOfCategories = CadComponentTreeViewItemData.getCategories(_allComponents);
                viewModel = new CadComponentTreeViewModel(listOfCategories, _allComponents);
                CadTreeViewGrid.DataContext = viewModel;
            }
            catch (Exception ex)
            {
                // Any failure while loading is only shown in a message box. The view may then be
                // left partly drawn.
                System.Windows.MessageBox.Show(ex.StackTrace + ex.Source + ex.Message + ex.InnerException);
            }
        }

        /// <summary>
        /// Set view only or not.
        /// </summary>
        public void SetViewOnly(bool isViewOnly)
        {
        }
        #endregion

        #region Coordinate system functions

        /// <summary>
        /// Calculate boundary of component. 
        /// </summary>
        private void _CalculateComponentBound(PlxComponentViewModel plxComponent)
        {
            int comWidth = DefaultDisplayComponentSize;
            int comHeight = DefaultDisplayComponentSize;

            if (plxComponent.Algo != null)
            {
                comWidth = plxComponent.Algo.SearchWidth;
                comHeight = plxComponent.Algo.SearchHeight;
            }
            // The box is centred on the placement point. It uses the algorithm's search window
            // when there is one, and otherwise DefaultDisplayComponentSize in microns.
            int left = (int)(plxComponent.X - 0.5 * comWidth);
            int right = (int)(plxComponent.X + 0.5 * comWidth);
            int top = (int)(plxComponent.Y + 0.5 * comHeight);
            int bottom = (int)(plxComponent.Y - 0.5 * comHeight);

            plxComponent.ComponentBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Calculate boundary of board. 
        /// </summary>
        private void _CalculateBoardBound(PlxBoardViewModel plxBoard)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;

            // Seeding from the first component stops the bounds from being pulled towards (0,0). A
            // board with no components keeps the zero rectangle at the origin.
            if (plxBoard.Components.Count > 0)
            {
                // Start from the first component.
                double comWidth = DefaultDisplayComponentSize;
                double comHeight = DefaultDisplayComponentSize;

                if (plxBoard.Components[0].Algo != null)
                {
                    comWidth = plxBoard.Components[0].Algo.SearchWidth;
                    comHeight = plxBoard.Components[0].Algo.SearchHeight;
                }

                // Each half size is truncated before it is subtracted. This can differ by one
                // micron from _CalculateComponentBound, which truncates after adding.
                left = plxBoard.Components[0].X - (int)(0.5 * comWidth);
                right = plxBoard.Components[0].X + (int)(0.5 * comWidth);
                top = plxBoard.Components[0].Y + (int)(0.5 * comHeight);
                bottom = plxBoard.Components[0].Y - (int)(0.5 * comHeight);
            }

            foreach (PlxComponentViewModel plxComponent in plxBoard.Components)
            {
                double comWidth = DefaultDisplayComponentSize;
                double comHeight = DefaultDisplayComponentSize;

                if (plxComponent.Algo != null)
                {
                    comWidth = plxComponent.Algo.SearchWidth;
                    comHeight = plxComponent.Algo.SearchHeight;
                }

                int componentBoundLeft = plxComponent.X - (int)(0.5 * comWidth);
                int componentBoundRight = plxComponent.X + (int)(0.5 * comWidth);
                int componentBoundTop = plxComponent.Y + (int)(0.5 * comHeight);
                int componentBoundBottom = plxComponent.Y - (int)(0.5 * comHeight);

                left = Math.Min(left, componentBoundLeft);
                right = Math.Max(right, componentBoundRight);
                top = Math.Max(top, componentBoundTop);
                bottom = Math.Min(bottom, componentBoundBottom);
            }
            plxBoard.BoardBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        ///  Calculate boundary of panel.
        ///  The upper most left of all boards to be the boundary of the panel.
        /// </summary>
        private void _CalculatePanelBound(PlxPanelViewModel plxPanel)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;
            // The bounds are seeded from the first board for the same reason. An empty panel gets
            // a zero rectangle, so every board bound must be calculated before this method runs.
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
        ///  Calculate boundary of coordinate system.
        /// </summary>
        private void _CalculateCoordinateSysBound()
        {
            // Calculate boundary of coordinate system
            int left = _plxFile.Panel.PanelBound.Left - 60000;
            int right = _plxFile.Panel.PanelBound.Right + 30000;
            int bottom = _plxFile.Panel.PanelBound.Bottom - 30000;
            int top = _plxFile.Panel.PanelBound.Top + 30000;
            _coorSysBound = new CartesianRect(left, top, right, bottom);

            //Calculate reference position of coordinate system.
            // Just the upper leftmost corner, outside the boundary of coordinate system.
            _coorSysReferencePt = new Point(left * PixelPerMicron, top * PixelPerMicron);
        }

        /// <summary>
        /// <para>Reinitialize the coordinate system after load or transformation.</para>

        /// <para>1. Calculate boundary of all components.</para>
        /// <para>2. Determine the boundary of boards, panel or coordinate system.</para>
        /// <para>3. Drawing origin different for getting an offset in Cartesian coordinate.</para>
        /// <para>4. Calculate "displayed size" geometries for undisplayed geometries. </para>
        /// </summary>
        private void _ReInitCoordinateSystem()
        {
            // All board bounds are calculated before the panel bound, and the panel bound before
            // the coordinate system bound, because each step reads the one before it.
            if (_plxFile.Panel.Boards == null) return;

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[i];
                _CalculateBoardBound(plxBoard);
            }
            _CalculatePanelBound(_plxFile.Panel);
            _CalculateCoordinateSysBound();

            int width = _coorSysBound.Right - _coorSysBound.Left;
            int height = _coorSysBound.Top - _coorSysBound.Bottom;
            // The micron extent is converted to pixels.
            width = (int)(width * PixelPerMicron);
            height = (int)(height * PixelPerMicron);

            // Until UI is loaded, displayRectangle.ActualWidth works as 0.0.
            _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);

            _InvalidateDisplayImages();
        }

        /// <summary>
        ///  Redraw all components acoording to boundary of panel.
        /// </summary>
        private void _DrawComponents()
        {
            if (_plxFile.Panel.Boards == null) return;

            _allDisplayComponents = new GeometryCollection();
            _allCacheComponentOrientations = new GeometryCollection();
            _displayedComponentOrientations = new GeometryCollection();
            _allCacheComponentRefdes = new GeometryCollection();
            _displayedComponentRefdes = new GeometryCollection();


            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[i];
                if (plxBoard.Components != null)
                {
                    for (int j = 0, ccnt = plxBoard.Components.Count; j < ccnt; j++)
                    {
                        PlxComponentViewModel component = plxBoard.Components[j];
                        // The bound has to be set before _RedrawComponent, which converts it to
                        // pixels.
                        _CalculateComponentBound(component);
                        // The caches were just recreated, so the label is rebuilt from scratch.
                        component.DisplayRefdes = null;
                        _RedrawComponent(component);

                        _allDisplayComponents.Add(component.DisplayGeometry);
                        _allCacheComponentOrientations.Add(component.DisplayOrientation);
                        _allCacheComponentRefdes.Add(component.DisplayRefdes);
                    }
                    // Writing the board back leaves the list's contents unchanged. The board
                    // object itself was already updated in place.
                    _plxFile.Panel.Boards[i] = plxBoard;
                }
            }
            GeometryGroup_Component.Children = _allDisplayComponents;
            // Orientation dots and labels start from the empty displayed lists. Only the cache
            // lists are filled here, so they are not drawn until something copies them over.
            GeometryGroup_ComponentOrientation.Children = _displayedComponentOrientations;
            GeometryGroup_ComponentRefdes.Children = _displayedComponentRefdes;
        }
        #endregion

        #region first draw the picture

        /// <summary>
        /// Draw one component according to boundary of panel.
        /// </summary>
        private void _RedrawComponent(PlxComponentViewModel c)
        {
            int left = c.ComponentBound.Left;
            int right = c.ComponentBound.Right;
            int top = c.ComponentBound.Top;
            int bottom = c.ComponentBound.Bottom;
            left = (int)(left * PixelPerMicron);
            right = (int)(right * PixelPerMicron);
            top = (int)(top * PixelPerMicron);
            bottom = (int)(bottom * PixelPerMicron);

            // Inverse Y value in Cartesian coordinate
            top = (int)_coorSysReferencePt.Y - top;
            bottom = (int)_coorSysReferencePt.Y - bottom;
            left = left - (int)_coorSysReferencePt.X;
            right = right - (int)_coorSysReferencePt.X;
            Rect rect = new Rect(new Point(left, top), new Point(right, bottom));

            if (c.DisplayGeometry == null) c.DisplayGeometry = new RectangleGeometry();
            RectangleGeometry displayGeometry = c.DisplayGeometry;

            displayGeometry.Rect = rect;
            double rotationCenterX = rect.Left + rect.Width * 0.5;
            double rotationCenterY = rect.Top + rect.Height * 0.5;
            displayGeometry.Transform = new RotateTransform(c.Orientation, rotationCenterX, rotationCenterY);
            c.DisplayGeometry = displayGeometry;

            int refDesRectWidth = (int)(right - left);
            int refDesRectHeight = (int)(bottom - top);

            double ratio = Math.Min(refDesRectWidth, refDesRectHeight);
            // Stroke sizes scale with the smaller side of the rotated rectangle, so the
            // orientation dot stays inside narrow parts. For example, a 40 by 10 pixel part gives
            // a ratio of 1, which is a dot of radius 1 set 2 pixels in from the corner.
            ratio *= 0.1;

            if (c.DisplayOrientation == null) c.DisplayOrientation = new EllipseGeometry();
            EllipseGeometry displayOrientation = c.DisplayOrientation;
            // The dot marks the lower-left corner of the unrotated rectangle. It is then rotated
            // about the same centre as the body so that it follows the part's orientation.
            displayOrientation.Center = new Point(left + ratio * 2, bottom - ratio * 2);
            displayOrientation.RadiusX = ratio;
            displayOrientation.RadiusY = ratio;
            displayOrientation.Transform = new RotateTransform(c.Orientation, rotationCenterX, rotationCenterY);
            c.DisplayOrientation = displayOrientation;

            ////////////  set refdes size according to text gridview. ////////////
            int frontSize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
            FormattedText imageText = new FormattedText
                        (c.BoardId.ToString() + ":" + c.ReferenceDesignator,
                        Thread.CurrentThread.CurrentCulture,
                        FlowDirection.LeftToRight,
                        _textTypeFace,
                        frontSize,
                        _textBrush);

            Geometry refDesGeometry;

            if (c.DisplayRefdes == null)
            {
                c.DisplayRefdes = new PathGeometry();
                refDesGeometry = c.DisplayRefdes;
                // The label is centred on the unrotated rectangle and then rotated with the part.
                refDesGeometry = imageText.BuildGeometry(new Point(left + (right - left) / 2 - imageText.Width / 2,
                                                                   top + (bottom - top) / 2 - imageText.Height / 2));
                refDesGeometry.Transform = new RotateTransform(c.Orientation, rotationCenterX, rotationCenterY);
                c.DisplayRefdes = refDesGeometry;
            }
            else
            {
                // Both indices are looked up before DisplayRefdes is replaced. Once BuildGeometry
                // returns a new object, the old reference can no longer be found in the
                // collections.
                int cCache = _allCacheComponentRefdes.IndexOf(c.DisplayRefdes);
                int cDisplayed = _displayedComponentRefdes.IndexOf(c.DisplayRefdes);
                refDesGeometry = c.DisplayRefdes;
                ////////////  set refdes size according to text gridview. ////////////
                refDesGeometry = imageText.BuildGeometry(new Point(left + (right - left) / 2 - imageText.Width / 2,
                                                                   top + (bottom - top) / 2 - imageText.Height / 2));
                refDesGeometry.Transform = new RotateTransform(c.Orientation, rotationCenterX, rotationCenterY);
                c.DisplayRefdes = refDesGeometry;
                
                // If the old label is missing from the full cache, the rebuilt label is stored on
                // the component but not in the cache, so it will not be drawn.
                if (cCache == -1)
                {
                    System.Windows.MessageBox.Show(message1);
                    return;
                }
                // Swapping the entry in place keeps the cache index aligned with the component
                // order that was set up in _DrawComponents.
                _allCacheComponentRefdes[cCache] = c.DisplayRefdes;
                // Only labels that are currently shown are in the displayed list. A label that is
                // hidden for performance is updated in the cache only.
                if (cDisplayed != -1)
                {
                    _displayedComponentRefdes[cDisplayed] = c.DisplayRefdes;
                }
            }

        }
        #endregion
    }
}
