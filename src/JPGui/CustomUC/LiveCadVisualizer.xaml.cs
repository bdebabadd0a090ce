using JPBusinessLayer;
using JPBusinessLayerM;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.Eventing;
using System.Diagnostics.SymbolStore;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Resources;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for LiveCadVisualizer.xaml
    /// </summary>
    public partial class LiveCadVisualizer : UserControl
    {
        #region member variables

        #region GeometryGroup
        // solid draw region for dragging selection
        private GeometryCollection _selectRegion;

        // geometry data primitives
        private GeometryCollection _allDisplayComponents;
        private GeometryCollection _selectedDisplayComponents;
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
        private GeometryCollection _skipDisplayComponents;
        #endregion

        // List of components to be skipped return from skip file.
        private Dictionary<String,PlxComponentViewModel> _skipComponentList;

        // List of components after expansion of panelize
        private List<PlxComponentViewModel> _allComponents;

        // List of local fiducials after expansion of panelize
        private List<PlxFiducialViewModel> _allLocalFiducials;

        // List of boards that the current user have selected
        private List<PlxBoardViewModel> _selectedBoards;

        // transformation parameters: clockwise or counter-clockwise and degree w.r.t. right angles turning
        private TransformParameter _transformParam;

        // store the properties of current CAD coordinate system
        private CoordinateSystem _coorSys;

        // the screen position of CAD coordinate origin
        private Point _coorSysReferencePt;

        // the bound area of the current CAD coordinate system in micron
        private CartesianRect _coorSysBound;
        
        // mouse control
        private MODE _mode;
        private Point _prevMouse;
        private Point _selectRegionPos;
        private bool _firstMouseMove;
        private bool _ignoreComponentPropChanged;

        // member variables for drawing
        private Brush _textBrush;
        private Typeface _textTypeFace;

        private AlgoDatabaseManager _algoDbManager;
        private SaveProgramAs _savePorgramUI;
        private PlxFileParser _plxFile;

        // dragging flag to determine whether it is dragging mouse or just a single mouse click.
        private bool _dragging;

        //Hooting XAML to local code
        CadComponentTreeViewModel viewModel;
        
        //For TreeViewItem creation and pre-selection
        TreeViewItem _item;
        Dictionary<TreeViewItem, string> tvSelectedItems = new Dictionary<TreeViewItem, string>();
        List<PlxComponentViewModel> TreeViewSelectedItems = new List<PlxComponentViewModel>();

        //For TreeView extended properties
        List<List<string>> _listOfExtendProperties;

        //To inform the last click is on which control.
        private bool _inTreeView;
        private bool _textboxSearch;

        // Drag selection multiselect
        private bool _dragSelect;

        // ROI size for pattern learning
        private bool _isFiducial;
        private GeometryCollection _targetGeometry;

        // Affine Matrix calculation
        private JPBusinessLayer.Imaging.AffineMatrix _affineMatrix;
        private Point _fid1;
        private Point _curFid;
        private Point _fid2;
        private Point _curOffset;
        private Point _curPos;
        private bool _isLearnedFid1;
        private bool _isLearnedFid2;

        //To perform GUI messages replacement base on Langauge Selected 
        string message1;
        string message2;
        string message3;
        string message4;
        string message5;
        string message6;
        string message7;
        string message8;
        string message9;
        string message10;
        string message11;
        string message12;
        string message13;
        string message14;
        string message15;
        string message16;

        #endregion

        #region constructor
        public LiveCadVisualizer()
        {
            InitializeComponent();
            
            // V510 machine camera resolution instance
            if (V510Machine.Instance.V510ComWrapper.isAOInEngineActive())
            {
                CameraResolution = V510Machine.Instance.V510ComWrapper.GetXResolution();
                PixelPerMicron = 1 / CameraResolution;
            }
                     
            // transformation parameters
            _transformParam = new TransformParameter();
            _transformParam.TransformDegree = TransformDegree.Deg90;
            _transformParam.TransformDirection = TransformDirection.Clockwise;
            ToolBar_PanelTransformation.DataContext = _transformParam;
                        
            // selected components
            _selectedDisplayComponents = new GeometryCollection();
            GeometryGroup_SelectedComponent.Children = _selectedDisplayComponents;

            // selected boards
            _selectedDisplayBoards = new GeometryCollection();
            GeometryGroup_SelectedBoard.Children = _selectedDisplayBoards;
            _selectedBoards = new List<PlxBoardViewModel>();

            // selected drag area
            _selectRegion = new GeometryCollection();
            GeometryGroup_SelectRegion.Children = _selectRegion;

            // member variables for drawing
            _textTypeFace = new Typeface("Arial");
            _textBrush = Brushes.Red;
            // Freezing the shared brush lets it be used by drawings without change tracking.
            _textBrush.Freeze();

            // volatile
            _SetMode(MODE.Pan);
            _firstMouseMove = false;
            _ignoreComponentPropChanged = false;

            // CAD coordinate
            _coorSys = new CoordinateSystem();

            // algo parameter
            _algoDbManager = new AlgoDatabaseManager();
            _algoDbManager.SetResourceManager(new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly));
            
            //For TreeView extended properties
            _listOfExtendProperties = new List<List<string>>();

            //For dual fid pattern learning
            _targetGeometry = new GeometryCollection();
            GeometryGroup_Target.Children = _targetGeometry;
            _isFiducial = false;

            // Affine Matrix Calculation
            _affineMatrix = new JPBusinessLayer.Imaging.AffineMatrix();

            //Skip component list
            _skipComponentList = new Dictionary<string, PlxComponentViewModel>();

            _isLearnedFid1 = false;
            _isLearnedFid2 = false;
        }
        #endregion

        #region public methods
        /// <summary>
        /// called when LoadBoardOrPanelUserControl is loading other files
        /// </summary>
        public void Clear()
        {
            _plxFile = null;
            ImageTuning.ImageSource = null;
        }

        /// <summary>
        /// load PLX into visualizer
        /// </summary>
        /// <param name="plxFile">PLX file</param>
        public void LoadPlx(PlxFileParser plxFile)
        {
            try
            {
                // Everything below reads _plxFile, so it is assigned first.
                _plxFile = plxFile;

                //for Affine Regeneration
                _curFid = new Point();
                // A new program invalidates any learned fiducials and offsets from the previous
                // one.
                _isLearnedFid1 = false;
                _isLearnedFid2 = false;
                _curOffset = new Point();

                _selectedBoards.Clear();
                _selectedDisplayBoards.Clear();
                _selectedDisplayComponents.Clear();
                _selectRegion.Clear();
                StackPanel_ComponentInformation.DataContext = null;

                //Clear TreeView Selection
                ClearTreeViewSelection(CadTreeView);

                DataGrid_PlxComponents.SelectedItems.Clear();

                _SetMode(MODE.Pan);

                // read database file
                try
                {
                    // Database errors are reported but loading continues, so parts may have no
                    // Algo and fall back to the default display size.
                    _algoDbManager.LoadDatabase(_plxFile.ProgramName);
                    _algoDbManager.MapAlgorithm(ref _plxFile);
                }
                catch (Exception e)
                {
                   MessageBox.Show("Unable to load database file, error : " + e.ToString());
                }

                // clear all components
                _allComponents = new List<PlxComponentViewModel>();

                //clear local fiducial
                _allLocalFiducials = new List<PlxFiducialViewModel>();

                //get all components in panel
                foreach (PlxBoardViewModel plxBoard in _plxFile.Panel.Boards)
                {
                    foreach (PlxComponentViewModel plxComponent in plxBoard.Components)
                    {
                        _allComponents.Add(plxComponent);
                    }

                    //get all local fiducials in panel
                    foreach (PlxFiducialViewModel plxFiducial in plxBoard.Fiducials)
                    {
                        _allLocalFiducials.Add(plxFiducial);
                    }
                }

                // add a new column of rotation for extended properties in component view
                _addNewColumns();

                // link grid UI to component list (this is not a 2-way binding)
                DataGrid_PlxComponents.ItemsSource = _allComponents;
                DataGrid_PlxGlobalFiducial.ItemsSource = _plxFile.Panel.Fiducials;
                DataGrid_PlxLocalFiducial.ItemsSource = _allLocalFiducials;

                // re-init coordinate system boundary, from the board image when one is shown
                if (ImageTuning.ImageSource != null)
                    _ReInitCoordinateSystemWithImage((BitmapImage)ImageTuning.ImageSource);
                else
                    _ReInitCoordinateSystem();

                // Skip File
                string substr = _plxFile.RawPlxFile.ToString().Remove(_plxFile.RawPlxFile.ToString().Count() - 4, 4);
                string file = substr + ".skip";                
                ReadSkipFile(file);

                // invalidate all pen thickness
                _InvalidatePenThickness();

                // CAD drawing
                _DrawComponents();
                _DrawFiducials();
                _DrawBoard();
                _DrawBoardNo();
                _DrawPanel();
                _DrawArrow();
                _DrawArrowText();
                _DrawRuller();
                _DrawOrigin();
                _DrawSkipComponent();

                // invalidate all drawings and refresh UI to display the new plx
                _SetDrawingCache();
                _FreezeUI();
                // set to true for UpdateMaxMinZoomRatios
                _firstMouseMove = true;

                _HookGridDataChange();

                // tree view
                List<CadComponentCategories> categories = CadComponentTreeViewItemData.getCategories(_allComponents);
                viewModel = new CadComponentTreeViewModel(categories,_allComponents);
                
                CadTreeViewGrid.DataContext = viewModel;

                _UpdateSkipComponentTreeView();
            }

            #region Loading Error Handling
            catch (Exception ex)
            {
                MessageBox.Show(ex.StackTrace +
                                ex.Source +
                                ex.Message +
                                ex.InnerException);
            }

            #endregion

        }
        /// <summary>
        /// load BMP Image into CAD visualizer
        /// </summary>
        /// <param name="path"></param>
        private void _LoadImage(string path = "")
        {
            // The old image is released and a collection is forced for its generation before the
            // new one loads, to limit memory held by large bitmaps.
            if (ImageTuning.ImageSource != null)
            {
                ImageSource imgSource = ImageTuning.ImageSource;
                if (imgSource != null)
                {
                    int imgNumGeneration = GC.GetGeneration(imgSource);
                    GC.Collect(imgNumGeneration, GCCollectionMode.Forced);
                    ImageTuning.ImageSource = null;
                }
                ImageTuning.ImageSource = null;
            }
           
            RenderOptions.SetCachingHint(ImageTuning, CachingHint.Cache); //Cache Image for better performance
            RenderOptions.SetBitmapScalingMode(ImageTuning, BitmapScalingMode.LowQuality); //To avoid Flickering upon Zoom-In
            
            try
            {
                Uri imageAddress = new Uri(path, UriKind.RelativeOrAbsolute);
                BitmapImage bmpImg = new BitmapImage();
                bmpImg.BeginInit();
                // OnLoad reads the whole file now, so the file is not kept open after EndInit and
                // Freeze.
                bmpImg.CacheOption = BitmapCacheOption.OnLoad;
                bmpImg.UriSource = imageAddress;
                bmpImg.EndInit();
                // A frozen bitmap can be shared across threads and is not change-tracked.
                bmpImg.Freeze();
                ImageTuning.ImageSource = bmpImg;
                //Force Clean Up the Image
                int imgNumGeneration = GC.GetGeneration(bmpImg);
                GC.Collect(imgNumGeneration, GCCollectionMode.Forced);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Load Image Failed. Error :" + ex.ToString());
            }
        }
        public void LoadImage(String path)
        {
            _LoadImage(path);
        }

        /// <summary>
        /// load PLX over the full-size board image that Scan Board saved for the program
        /// (C:\drarotix\evtarix\boardimage\&lt;program&gt;\&lt;program&gt;.jpg: one pixel per camera
        /// pixel, the scale the CAD is drawn at); without an image the CAD is shown alone
        /// </summary>
        /// <param name="plxFile">PLX file</param>
        public void LoadPlxWithImage(PlxFileParser plxFile)
        {
            string imagePath = @"C:\drarotix\evtarix\boardimage\" + plxFile.ProgramName + @"\" + plxFile.ProgramName;
            Clear();
            if (System.IO.File.Exists(imagePath + ".jpg"))
            {
                _LoadImage(imagePath + ".jpg");
            }
            LoadPlx(plxFile);
        }

        /// <summary>
        /// save the CAD-to-image affine matrix (_DrawOrigin places the CAD origin by it) beside the
        /// .plx, as &lt;program&gt;.matrix: two lines "R1C1 R1C2 R1C3" and "R2C1 R2C2 R2C3"
        /// (invariant culture)
        /// </summary>
        public void SaveMatrix()
        {
            if (_plxFile == null || _plxFile.RawPlxFile == "")
            {
                return;
            }

            string file = System.IO.Path.ChangeExtension(_plxFile.RawPlxFile, ".matrix");
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
            System.IO.File.WriteAllLines(file, new string[]
            {
                string.Format(culture, "{0} {1} {2}", _affineMatrix.R1C1, _affineMatrix.R1C2, _affineMatrix.R1C3),
                string.Format(culture, "{0} {1} {2}", _affineMatrix.R2C1, _affineMatrix.R2C2, _affineMatrix.R2C3)
            });
            MessageBox.Show("Matrix saved : " + file);
        }

        /// <summary>
        /// load the affine matrix that SaveMatrix wrote for the program and redraw what it places
        /// </summary>
        public void LoadMatrix()
        {
            if (_plxFile == null || _plxFile.RawPlxFile == "")
            {
                return;
            }

            string file = System.IO.Path.ChangeExtension(_plxFile.RawPlxFile, ".matrix");
            if (!System.IO.File.Exists(file))
            {
                MessageBox.Show("Matrix file not found : " + file);
                return;
            }

            try
            {
                string[] lines = System.IO.File.ReadAllLines(file);
                System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
                double[] r1 = lines[0].Split(' ').Select(v => double.Parse(v, culture)).ToArray();
                double[] r2 = lines[1].Split(' ').Select(v => double.Parse(v, culture)).ToArray();

                // the matrix is the one that takes (0,0), (1,0) and (0,1) where it took them
                JPBusinessLayer.Imaging.AffineMatrix matrix = new JPBusinessLayer.Imaging.AffineMatrix();
                matrix.CalculateAffineMatrix(new Point(r1[2], r2[2]),
                                             new Point(r1[0] + r1[2], r2[0] + r2[2]),
                                             new Point(r1[1] + r1[2], r2[1] + r2[2]),
                                             new Point(0, 0), new Point(1, 0), new Point(0, 1));
                _affineMatrix = matrix;
                _DrawOrigin();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to load matrix file " + file + ", error : " + ex.Message);
            }
        }
        /// <summary>
        /// set the CAD visualizer to be view only mode
        /// all editing functions will be prohibited
        /// </summary>
        public void SetViewOnly(bool isViewOnly)
        {
        }
        #endregion

        #region misc
        /// <summary>
        /// The .skip file lists the components the inspection skips, one reference designator a
        /// line; every component carrying one (on each board) goes into _skipComponentList, keyed
        /// "BoardId:RefDes" as the drawing labels it. Without the file nothing is skipped.
        /// </summary>
        private void ReadSkipFile(string file)
        {
            _skipComponentList.Clear();
            if (!System.IO.File.Exists(file))
            {
                return;
            }

            foreach (string line in System.IO.File.ReadAllLines(file))
            {
                string refdes = line.Trim();
                foreach (PlxComponentViewModel component in _allComponents)
                {
                    if (refdes != "" && component.Contain(refdes))
                    {
                        _skipComponentList[component.BoardId + ":" + refdes] = component;
                    }
                }
            }
        }

        private void _CalculateComponentBound(PlxComponentViewModel plxComponent)
        {
            int actualWidth = DefaultDisplayComponentSize;
            int actualHeight = DefaultDisplayComponentSize;

            // Without an assigned algorithm the part is drawn as a square of
            // DefaultDisplayComponentSize; with one, the box is its search window.
            if (plxComponent.Algo != null)
            {
                actualWidth = plxComponent.Algo.SearchWidth;
                actualHeight = plxComponent.Algo.SearchHeight;
            }

            // Bounds are in micron with Y growing upward, so top is Y plus half height and bottom
            // is Y minus half height. Example: X=1000, Y=2000, search size 400x200 gives left 800,
            // right 1200, top 2100, bottom 1900.
            int left = (int)(plxComponent.X - actualWidth * 0.5);
            int right = (int)(plxComponent.X + actualWidth * 0.5);
            int top = (int)(plxComponent.Y + actualHeight * 0.5);
            int bottom = (int)(plxComponent.Y - actualHeight * 0.5);

            // temperory bound
            plxComponent.ComponentBound = new CartesianRect(left, top, right, bottom);
        }

        private void _CalculateBoardBound(PlxBoardViewModel plxBoard)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;

            // Seeding from the first part stops the box from always stretching to include the
            // origin. A board with no parts keeps the zero rectangle, which still pulls the panel
            // bound towards 0,0.
            if (plxBoard.Components.Count > 0)
            {
                int actualWidth = DefaultDisplayComponentSize;
                int actualHeight = DefaultDisplayComponentSize;

                if (plxBoard.Components[0].Algo != null)
                {
                    actualWidth = plxBoard.Components[0].Algo.SearchWidth;
                    actualHeight = plxBoard.Components[0].Algo.SearchHeight;
                }

                // Here the half size is truncated before it is added, while
                // _CalculateComponentBound truncates after adding, so board and part edges can
                // differ by one micron.
                left = plxBoard.Components[0].X - (int)(actualWidth * 0.5);
                right = plxBoard.Components[0].X + (int)(actualWidth * 0.5);
                top = plxBoard.Components[0].Y + (int)(actualHeight * 0.5);
                bottom = plxBoard.Components[0].Y - (int)(actualHeight * 0.5);
            }

            foreach (PlxComponentViewModel plxComponent in plxBoard.Components)
            {
                int actualWidth = DefaultDisplayComponentSize;
                int actualHeight = DefaultDisplayComponentSize;

                if (plxComponent.Algo != null)
                {
                    actualWidth = plxComponent.Algo.SearchWidth;
                    actualHeight = plxComponent.Algo.SearchHeight;
                }

                int currLeft = plxComponent.X - (int)(actualWidth * 0.5);
                int currRight = plxComponent.X + (int)(actualWidth * 0.5);
                int currTop = plxComponent.Y + (int)(actualHeight * 0.5);
                int currBottom = plxComponent.Y - (int)(actualHeight * 0.5);

                // Union of all part boxes: smallest left and bottom, largest right and top.
                left = Math.Min(left, currLeft);
                right = Math.Max(right, currRight);
                top = Math.Max(top, currTop);
                bottom = Math.Min(bottom, currBottom);
            }

            // temperory bound
            plxBoard.BoardBound = new CartesianRect(left, top, right, bottom);
        }

        private void _CalculatePanelBound(PlxPanelViewModel plxPanel)
        {
            int left = 0;
            int right = 0;
            int top = 0;
            int bottom = 0;

            // Panel bound is the union of board bounds, so every board bound must be computed
            // before this call. An empty panel gives a zero rectangle.
            if (plxPanel.Boards.Count > 0)
            {
                left = plxPanel.Boards[0].BoardBound.Left;
                right = plxPanel.Boards[0].BoardBound.Right;
                top = plxPanel.Boards[0].BoardBound.Top;
                bottom = plxPanel.Boards[0].BoardBound.Bottom;
            }

            foreach (PlxBoardViewModel plxBoard in plxPanel.Boards)
            {
                int currLeft = plxBoard.BoardBound.Left;
                int currRight = plxBoard.BoardBound.Right;
                int currTop = plxBoard.BoardBound.Top;
                int currBottom = plxBoard.BoardBound.Bottom;

                left = Math.Min(left, currLeft);
                right = Math.Max(right, currRight);
                top = Math.Max(top, currTop);
                bottom = Math.Min(bottom, currBottom);
            }

            plxPanel.PanelBound = new CartesianRect(left, top, right, bottom);
        }

        /// <summary>
        /// Calculate the current CAD coordinate system bound
        /// Add additional buffer to the extends
        /// </summary>
        private void _CalculateCoordinateSysBound()
        {
            // The left margin is twice the other margins, giving extra room on that side. Example:
            // a panel spanning 0 to 100000 micron in X maps to -60000 to 130000.
            int left = _plxFile.Panel.PanelBound.Left - 60000;
            int right = _plxFile.Panel.PanelBound.Right + 30000;
            int bottom = _plxFile.Panel.PanelBound.Bottom - 30000;
            int top = _plxFile.Panel.PanelBound.Top + 30000;

            _coorSysBound = new CartesianRect(left, top, right, bottom);

            // reference position in screen, where the coordinate origin is.
            // 0,0 is the coordinate origin in micron unit, convert to pixel
            _coorSysReferencePt = new Point(left * PixelPerMicron, top * PixelPerMicron);
        }

        private void _CalculateImageCoordinateSysBound(BitmapImage bmp)
        {
            int left = 0;
            int right = (int)bmp.Width;
            int bottom = 0;
            // With a backdrop image the bound is the image size itself, with the origin at its
            // bottom-left and the reference point at its top.
            int top = (int)bmp.Height;

            _coorSysBound = new CartesianRect(left, top, right, bottom);

            // reference position in screen, where the coordinate origin is.
            _coorSysReferencePt = new Point((double)left, (double)top);
        }
        
        private void _ReInitCoordinateSystem()
        {
            // Without boards there is nothing to bound; the coordinate system keeps its previous
            // setup.
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            
            // iterate over every board then panel
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {                
                PlxBoardViewModel currBoard = _plxFile.Panel.Boards[i];
                // because program can be loaded before OnStartup is fully executed
                _CalculateBoardBound(currBoard);
            }
            // Order matters: board bounds, then panel bound, then system bound, since each reads
            // the previous one.
            _CalculatePanelBound(_plxFile.Panel);
            _CalculateCoordinateSysBound();

            // Width and height are in micron here and only become pixels after scaling by
            // PixelPerMicron below.
            int imageWidth = _coorSysBound.Right - _coorSysBound.Left;
            int imageHeight = _coorSysBound.Top - _coorSysBound.Bottom;

            // if negative width and height , change to absolute and show a message for the program bug
            if (imageWidth < 0 || imageHeight < 0)
            {
                // Absolute values let drawing continue after the warning instead of failing with a
                // negative size.
                imageWidth = imageWidth < 0 ? Math.Abs(imageWidth) : imageWidth;
                imageHeight = imageHeight < 0 ? Math.Abs(imageHeight) : imageHeight;
                MessageBox.Show("Plx Panel has negative width and height which may cause abnormal CAD drawing. " + System.Environment.NewLine + System.Environment.NewLine + "Possible Cause: Invalid Plx File data or invalid fiducial mapping in EvtaRix side. Bug Name: Integer Overflow Exception");
            }

            // Example: 190000 micron at 0.05 pixel per micron gives 9500 pixels; the truncation
            // drops any fraction.
            imageWidth = (int)(imageWidth * PixelPerMicron);
            imageHeight = (int)(imageHeight * PixelPerMicron);

            // convert to R47.4's local view
            _coorSys.InitCoordinateSystem(imageWidth,
                                          imageHeight,
                                          imageWidth,
                                          imageHeight,
                                          displayRectangle.ActualWidth,
                                          displayRectangle.ActualHeight);

            // re-calculate the ImageToScreenRatio and ScreenToImageRatio in visualizer
            _InvalidateDisplayImages();
        }

        private void _ReInitCoordinateSystemWithImage(BitmapImage bmp)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            // iterate over every board then panel
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel currBoard = _plxFile.Panel.Boards[i];
                // because program can be loaded before OnStartup is fully executed
                _CalculateBoardBound(currBoard);

             }

            _CalculatePanelBound(_plxFile.Panel);
            _CalculateImageCoordinateSysBound(bmp);

            // convert to R47.4's local view
            _coorSys.InitCoordinateSystem(bmp.PixelWidth,
                                          bmp.PixelHeight,
                                          bmp.Width,
                                          bmp.Height,
                                          displayRectangle.ActualWidth,
                                          displayRectangle.ActualHeight);
            // PixelPerMicron is derived from the camera resolution, so repeated image loads do
            // not compound it.
            PixelPerMicron =  1 / CameraResolution / _coorSys.UnitRatio;

            // re-calculate the ImageToScreenRatio and ScreenToImageRatio in visualizer
            _InvalidateDisplayImages();
        }
        #endregion
        #region drawing
        /// <summary>
        /// draw component and boards
        /// </summary>
        private void _DrawComponents()
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            // Collections are rebuilt on each draw so no geometry from an earlier program remains.
            _allDisplayComponents = new GeometryCollection();
            _allCacheComponentOrientations = new GeometryCollection();
            // The displayed orientation and refdes sets start empty; only the cached sets are
            // filled here, so nothing of either shows until they are copied across.
            _displayedComponentOrientations = new GeometryCollection();
            _allCacheComponentRefdes = new GeometryCollection();
            _displayedComponentRefdes = new GeometryCollection();

            // iterate over every board
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel currBoard = _plxFile.Panel.Boards[i];

                // board space
                if (currBoard.Components != null)
                {
                    // component space
                    for (int j = 0, nComp = currBoard.Components.Count; j < nComp; j++)
                    {
                        PlxComponentViewModel comp = currBoard.Components[j];

                        // The bound is recomputed before redrawing, since the redraw uses the
                        // part's bound.
                        _CalculateComponentBound(comp);
                        _RedrawComponent(comp);

                        _allDisplayComponents.Add(comp.DisplayGeometry);
                        _allCacheComponentOrientations.Add(comp.DisplayOrientation);
                        _allCacheComponentRefdes.Add(comp.DisplayRefdes);
                    }

                    _plxFile.Panel.Boards[i] = currBoard;
                }
            }
            
            // bind the geometry collection to drawing group
            GeometryGroup_Component.Children = _allDisplayComponents;
            GeometryGroup_ComponentOrientation.Children = _displayedComponentOrientations;
            GeometryGroup_ComponentRefdes.Children = _displayedComponentRefdes;
        }

        /// <summary>
        /// draw the fiducial target: a square of the fiducial size with a cross, centred on the
        /// point (drawing units); clear drops the targets drawn before
        /// </summary>
        private void _DrawTarget(Point position, bool clear)
        {
            if (clear)
            {
                _targetGeometry.Clear();
            }

            double half = DefaultDisplayFiducialSize * 0.5 * PixelPerMicron;
            _targetGeometry.Add(new RectangleGeometry(new Rect(position.X - half, position.Y - half, half * 2, half * 2)));
            _targetGeometry.Add(new LineGeometry(new Point(position.X - half, position.Y), new Point(position.X + half, position.Y)));
            _targetGeometry.Add(new LineGeometry(new Point(position.X, position.Y - half), new Point(position.X, position.Y + half)));
        }
        #endregion
    }
}
