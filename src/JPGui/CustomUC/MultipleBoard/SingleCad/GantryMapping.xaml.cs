/*
 * Wizard page that maps one reference board of a single-CAD panel onto gantry coordinates and then
 * expands it into a full grid of boards. The user picks a component on the highlighted top-left
 * board and moves the gantry to it. _GantryMapped receives each mapped point and steps through the
 * generator's ComponentGantryMap. The first point sets the home offset and has the generator build
 * the sequence, the second fills entry 1, and the third fills entry 2. After the third point,
 * board pitches are measured, a new panel is generated and the generator computes its affine
 * matrix. The page works on a cloned copy in _plxParser, which reaches the generator only when
 * MoveNextPage succeeds.
 */
using JPBusinessLayer.Imaging;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using JPGui.CustomUC.Information;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Resources;

namespace JPGui.CustomUC.MultipleBoard.SingleCad
{
    /// <summary>
    /// Interaction logic for GantryMapping.xaml
    /// </summary>
    public partial class GantryMapping : System.Windows.Controls.UserControl, IWizardWindow
    {
        #region Private Variables
        private MultiBoardGenerator _generator;
        private CadVisualizer_SingleCad _cadVisualizer;
        private PlxFileParser _plxParser;
        private MapComponent _mapComponent;
        private Dictionary<CartesianPoint, CartesianPoint> _mapGantryCAD;
        private AffineMatrix _affineMatrix;
        private string _selectedComponentRefDes;

        //Sepulation Variables
        private string Step1;
        private string Step1Header;
        private string message1;
        private string message2;
        private string message;
        private string Proceed;
        private string MappingComplete;
        private string messageError;
        #endregion

        #region Wizard Interfaces
        /// <summary>
        /// Keeps the user on this page until _generator.AffineM has been set, then hands the
        /// generated panel to the generator.
        /// </summary>
        public bool MoveNextPage()
        {
            if (_generator.AffineM == null)
            {
                MessageBox.Show(message);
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

        /// <summary>
        /// Starts from a clone of the generator's PLX data, so this page's edits do not touch the
        /// original until MoveNextPage. The reset at the end clears any map and matrix left from an
        /// earlier visit, so each load restarts the three-step sequence.
        /// </summary>
        public void OnWizardLoaded()
        {
            _plxParser = new PlxFileParser();
            _plxParser.Panel = new PlxPanelViewModel();
            _plxParser.RawPlxFile = _generator.PlxFile.RawPlxFile;
            _plxParser.Row1 = _generator.PlxFile.Row1;
            _plxParser.Row2 = _generator.PlxFile.Row2;

            if (_generator.PlxFile.Panel.Fiducials != null)
            {
                _plxParser.Panel.Fiducials = new List<PlxFiducialViewModel>();
                foreach (PlxFiducialViewModel fid in _generator.PlxFile.Panel.Fiducials)
                {
                    _plxParser.Panel.Fiducials.Add(fid.Clone());
                }
            }
            
            _plxParser.Panel.Boards = new List<PlxBoardViewModel>();
            foreach (PlxBoardViewModel board in _generator.PlxFile.Panel.Boards)
            {
                PlxBoardViewModel newboard = new PlxBoardViewModel();
                foreach (PlxComponentViewModel component in board.Components)
                {
                    newboard.Components.Add(component.Clone());
                }
                foreach (PlxFiducialViewModel fiducial in board.Fiducials)
                {
                    newboard.Fiducials.Add(fiducial.Clone());
                }
                _plxParser.Panel.Boards.Add(newboard);
            }

            _cadVisualizer = new CadVisualizer_SingleCad();
            _cadVisualizer.LoadPlx(_plxParser);
            _cadVisualizer.SetViewOnly(true);
            CadVisualizer_UserControl.Content = _cadVisualizer;

            CartesianRect panelBound = _generator.PlxFile.Panel.PanelBound;
            _mapComponent = new MapComponent(panelBound);
            MapComponent_UserControl.Content = _mapComponent;

            _mapGantryCAD = new Dictionary<CartesianPoint, CartesianPoint>();

            // Component picks in the CAD view go to MapComponent, and each gantry point that
            // MapComponent maps comes back through _GantryMapped.
            this._cadVisualizer.OnComponentSelected += new CadVisualizer_SingleCad.OnComponentSelectedHandler(this._mapComponent.ComponentSelected);
            this._mapComponent.OnGantryMapped += new MapComponent.OnGantryMappedHandler(this._GantryMapped);
            _ResetMappingSequence();

        }

        #endregion

        public GantryMapping(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;            
        }

        #region Private Functions
        /// <summary>
        /// Loads the localized strings first, because the header and instruction are then set from
        /// them. Clearing ComponentGantryMap and AffineM sends the next mapped point into the first
        /// branch of _GantryMapped.
        /// </summary>
        private void _ResetMappingSequence()
        {
            Set_Language();
            _cadVisualizer.ClearDisplay();
            _cadVisualizer.HighLightBoard(_plxParser.Panel.TopLeftBoard);
            TextBlock_Header.Text = "Select top left component for mapping.";

            TextBlock_Header.Text = Step1Header;
            TextBlock_Instruction.Text = "Step 1 of 3: \nSelect one component from highlighted board and move gantry to the component. Click on the component center and save.";
            TextBlock_Instruction.Text = Step1;
            _selectedComponentRefDes = "";
            _generator.ComponentGantryMap = null;
            _generator.AffineM = null;
        }

        private void _CalculateAffineTransformation()
        {
            int k = 0;
            double gantryX0 = 0, gantryY0 = 0;
            double gantryX1 = 0, gantryY1 = 0;
            double gantryX2 = 0, gantryY2 = 0;

            int cnt = _mapGantryCAD.Count();
            foreach (var pair in _mapGantryCAD)
            {
                k++;
                if (k == 1)
                {
                    gantryX0 = pair.Value.X;
                    gantryY0 = pair.Value.Y;
                }
                if (k == 2)
                {
                    gantryX1 = pair.Value.X;
                    gantryY1 = pair.Value.Y;
                }
                if (k == 3)
                {
                    gantryX2 = pair.Value.X;
                    gantryY2 = pair.Value.Y;
                }
            }

            System.Windows.Point panel0 = new System.Windows.Point(0, 0);
            foreach (PlxComponentViewModel component in _plxParser.Panel.TopLeftBoard.Components)
            {
                if (component.ReferenceDesignator == _selectedComponentRefDes)
                {
                    panel0.X = component.X;
                    panel0.Y = component.Y;
                }
            }

            System.Windows.Point panel1 = new System.Windows.Point(0, 0);
            foreach (PlxComponentViewModel component in _plxParser.Panel.TopRightBoard.Components)
            {
                if (component.ReferenceDesignator == _selectedComponentRefDes)
                {
                    panel1.X = component.X;
                    panel1.Y = component.Y;
                }
            }

            System.Windows.Point panel2 = new System.Windows.Point(0, 0);
            foreach (PlxComponentViewModel component in _plxParser.Panel.BottomRightBoard.Components)
            {
                if (component.ReferenceDesignator == _selectedComponentRefDes)
                {
                    panel2.X = component.X;
                    panel2.Y = component.Y;
                }
            }

            _affineMatrix = new AffineMatrix();
            _affineMatrix.CalculateAffineMatrix(new System.Windows.Point(panel0.X, panel0.Y),
                                                new System.Windows.Point(panel1.X, panel1.Y),
                                                new System.Windows.Point(panel2.X, panel2.Y),
                                                new System.Windows.Point(gantryX0, gantryY0),
                                                new System.Windows.Point(gantryX1, gantryY1),
                                                new System.Windows.Point(gantryX2, gantryY2));
            _generator.AffineM = _affineMatrix;
        }

        /// <summary>
        /// Prepares the screen for the next point in the sequence. When the pair names a component,
        /// that component is highlighted. Otherwise the board to visit is highlighted: the
        /// top-right board when Row is 1, or else the bottom-right board when Column is 1.
        /// </summary>
        private void _RunMapSequence(ComponentGantryPair compGantry)
        {
            if (compGantry.Component != null)
            {
                TextBlock_Instruction.Text = compGantry.MappingInstruction;
                TextBlock_Header.Text = (compGantry.MappingHeader);
                _cadVisualizer.HighLightComponent(compGantry.Component);
                _mapComponent.ClearDrawingOnImage();
            }
            else
            {
                TextBlock_Instruction.Text = compGantry.MappingInstruction;
                TextBlock_Header.Text = (compGantry.MappingHeader);
                if (_generator.Row == 1)
                {
                    _cadVisualizer.HighLightBoard(_plxParser.Panel.TopRightBoard);
                }
                else if (_generator.Column == 1)
                {
                    _cadVisualizer.HighLightBoard(_plxParser.Panel.BottomRightBoard);
                }                
                _mapComponent.ClearDrawingOnImage();
            }
        }

        /// <summary>
        /// The home offset is the first mapped gantry position minus that component's CAD position.
        /// For example, gantry (12000, 8000) over a component at (2000, 3000) gives an offset of
        /// (10000, 5000). The offset is stored on both MapComponent and the generator.
        /// </summary>
        private void _UpdateHomeLocation(ComponentGantryPair compGantry)
        {
            int offsetX = 0;
            int offsetY = 0;

            offsetX = compGantry.GantryPosition.X - compGantry.Component.X;
            offsetY = compGantry.GantryPosition.Y - compGantry.Component.Y;

            _mapComponent.UpdateHomePosition(offsetX, offsetY);

            _generator.HomePosX = offsetX;
            _generator.HomePosY = offsetY;
        }
        
        /// <summary>
        /// _GenerateMultiplePLX replaces _plxParser, so the map entries still point at components
        /// of the old copy. Each entry is rebound to the component with the same reference
        /// designator on the new board at its BoardIndex. If several components match, the last one
        /// wins; if none match, the old reference stays.
        /// </summary>
        private void _ReassignNewGantryMap()
        {
            for (int i = 0; i < _generator.ComponentGantryMap.Count;i++)
            {
                PlxComponentViewModel oldcomponent = _generator.ComponentGantryMap[i].Component;
                foreach (PlxComponentViewModel component in _plxParser.Panel.Boards[oldcomponent.BoardIndex].Components)
                {
                    if (component.ReferenceDesignator == oldcomponent.ReferenceDesignator)
                    {
                        _generator.ComponentGantryMap[i].Component = component;
                    }
                }
            }
        }

        /// <summary>
        /// Once a matrix exists, any further mapped point only asks whether to restart, and
        /// answering yes resets the sequence. Otherwise, the state of ComponentGantryMap decides
        /// which of the three steps this point completes.
        /// </summary>
        private void _GantryMapped(PlxComponentViewModel component, CartesianPoint gantryPoint)
        {
            if (_generator.AffineM != null)
            {
                MessageBoxResult result = MessageBox.Show(message1,message2, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    _ResetMappingSequence();
                }
                return;
            }

            try
            {
                // First point: the generator builds the sequence from this pair, and the home
                // offset is taken from it before the screen moves on to entry 1.
                if (_generator.ComponentGantryMap == null)
                {
                    ComponentGantryPair compGantry = new ComponentGantryPair()
                    {
                        Component = component,
                        GantryPosition = gantryPoint,
                        MappingInstruction = TextBlock_Instruction.Text,
                    };

                    _generator.GenerateSingleCadMapComponentSequence(compGantry);
                    _UpdateHomeLocation(compGantry);
                    _RunMapSequence(_generator.ComponentGantryMap[1]);
                }
                else if (_generator.ComponentGantryMap[1].GantryPosition == null)
                {
                    // Second point: fills entry 1 and moves the screen on to entry 2.
                    _generator.ComponentGantryMap[1].GantryPosition = gantryPoint;
                    _RunMapSequence(_generator.ComponentGantryMap[2]);
                }
                else
                {
                    // The third entry may arrive without a component, in which case the component
                    // selected now is used.
                    if (_generator.ComponentGantryMap[2].Component == null)
                    {
                        _generator.ComponentGantryMap[2].Component = component;
                    }
                    _generator.ComponentGantryMap[2].GantryPosition = gantryPoint;
                    // The order matters: the pitches and the new panel must exist before the map
                    // is rebound to the new components, and the generator's matrix is computed
                    // last.
                    _GenerateMultiplePLX();                    
                    _ReassignNewGantryMap();
                    _generator.CalculateAffineMatrix();
                    TextBlock_Instruction.Text = (Proceed);
                    TextBlock_Header.Text = (MappingComplete);
                }

            }
            catch (Exception ex)
            {
                // Any failure in the steps above is shown to the user as the localized error text
                // followed by the exception message.
                MessageBox.Show(messageError+ ex.Message);
            }
        }

        /// <summary>
        /// Truncates each coordinate to int and squares the differences in long arithmetic before
        /// taking the square root. For example, (0, 0) to (3000, 4000) gives 5000.
        /// </summary>
        private double _CalculateEuclideanDistance(CartesianPoint pt1, CartesianPoint pt2)
        {

            int distX = (int)pt1.X - (int)pt2.X;
            long deltaX2 = (long)distX * (long)distX;
            int distY = (int)pt1.Y - (int)pt2.Y;
            long deltaY2 = (long)distY * (long)distY;
            double dist = System.Math.Sqrt(deltaX2 + deltaY2);
            return dist;
        }

        /// <summary>
        /// Derives the board pitch from the measured gantry distances. For one row, the distance
        /// from entry 0 to entry 1 divided by Column - 1 gives xPitch. For one column, the same
        /// distance divided by Row - 1 gives yPitch. Otherwise, entry 0 to entry 1 spans the
        /// columns and entry 1 to entry 2 spans the rows. For example, 4 columns with 30000 between
        /// the end points gives an xPitch of 10000.
        /// </summary>
        private void _GenerateMultiplePLX()
        {
            int xPitch=0;
            int yPitch = 0;

            if (_generator.Row == 1)
            {
                double total_dist = _CalculateEuclideanDistance(_generator.ComponentGantryMap[0].GantryPosition, _generator.ComponentGantryMap[1].GantryPosition);
                xPitch = Convert.ToInt32(total_dist / (_generator.Column - 1));
            }
            else if (_generator.Column == 1)
            {
                double total_dist = _CalculateEuclideanDistance(_generator.ComponentGantryMap[0].GantryPosition, _generator.ComponentGantryMap[1].GantryPosition);
                yPitch = Convert.ToInt32(total_dist / (_generator.Row - 1));
            }
            else
            {
                double total_dist1 = _CalculateEuclideanDistance(_generator.ComponentGantryMap[0].GantryPosition, _generator.ComponentGantryMap[1].GantryPosition);
                double total_dist2 = _CalculateEuclideanDistance(_generator.ComponentGantryMap[1].GantryPosition, _generator.ComponentGantryMap[2].GantryPosition);
                
                xPitch = Convert.ToInt32(total_dist1 / (_generator.Column - 1));
                yPitch = Convert.ToInt32(total_dist2 / (_generator.Row - 1));
            }
            // A distance carries no direction, so the sign of the pitch the generator already
            // holds is kept.
            if (_generator.XPitch < 0)
            {
                xPitch = -xPitch;
            }
            if (_generator.YPitch < 0)
            {
                yPitch = -yPitch;
            }

            _generator.XPitch = xPitch;
            _generator.YPitch = yPitch;

            _mapComponent.UpdatePitch(xPitch, yPitch);

            //Start making new panel

            _plxParser = new PlxFileParser();
            // Rebuilds the panel from scratch: the panel fiducials are cloned, and the boards are
            // generated from board 0 of the generator's data.
            _plxParser.Panel = new PlxPanelViewModel();
            _plxParser.RawPlxFile = _generator.PlxFile.RawPlxFile;
            _plxParser.Row1 = _generator.PlxFile.Row1;
            _plxParser.Row2 = _generator.PlxFile.Row2;
            if (_generator.PlxFile.Panel.Fiducials != null)
            {
                _plxParser.Panel.Fiducials = new List<PlxFiducialViewModel>();
                foreach (PlxFiducialViewModel fid in _generator.PlxFile.Panel.Fiducials)
                {
                    _plxParser.Panel.Fiducials.Add(fid.Clone());
                }
            }

            // Every generated board is a shifted copy of this template board, repeated Row ×
            // Column times.
            PlxBoardViewModel subPanel = _generator.PlxFile.Panel.Boards[0];
            int offsetX = 0;
            int offsetY = 0;
            int offsetComponentNumId=1;
            int offsetFiducialNumId=1;
            // Boards are laid out row by row, and each copy is offset by col·xPitch and
            // row·yPitch. Each board gets a BoardId one past the current board count, so in a
            // 3-column grid the board at row 1, column 0 gets 4. Component and fiducial NumberIds
            // each start at 1 and run on across all boards.
            for (int row = 0; row < _generator.Row; row++)
            {
                offsetY = row * yPitch;
                for (int col = 0; col < _generator.Column; col++)
                {
                    offsetX = col * xPitch;
                    int offsetBoardId = _plxParser.Panel.Boards.Count+1;

                    PlxBoardViewModel newboard = new PlxBoardViewModel();
                    if (subPanel.Components != null)
                    {
                        foreach (PlxComponentViewModel component in subPanel.Components)
                        {
                            PlxComponentViewModel newComponent = component.Clone();
                            newComponent.X += offsetX;
                            newComponent.Y += offsetY;
                            newComponent.BoardId = offsetBoardId;
                            newComponent.NumberId = offsetComponentNumId;
                            offsetComponentNumId++;

                            newboard.Components.Add(newComponent);
                        }
                    }
                    if (subPanel.Fiducials != null)
                    {
                        foreach (PlxFiducialViewModel fiducial in subPanel.Fiducials)
                        {
                            PlxFiducialViewModel newFiducial = fiducial.Clone();
                            newFiducial.X += offsetX;
                            newFiducial.Y += offsetY;
                            newFiducial.BoardId = offsetBoardId;
                            newFiducial.NumberId = offsetFiducialNumId;
                            offsetFiducialNumId++;

                            newboard.Fiducials.Add(newFiducial);
                        }
                    }
                    _plxParser.Panel.Boards.Add(newboard);
                }
            }
            // The view now shows the generated panel, which _plxParser holds until MoveNextPage
            // publishes it.
            _cadVisualizer.LoadPlx(_plxParser);
        }
        #endregion

        /// <summary>
        /// Fills the caption fields that _ResetMappingSequence, MoveNextPage and _GantryMapped
        /// read. It runs on load and again at every reset.
        /// </summary>
        private void Set_Language()
        {
            if ((LanguageSetting.StrLanguage != null))
            {
                ResourceManager rm;
                rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                Step1 = rm.GetString("MultiBoaGenerator_Step1");
                Step1Header = rm.GetString("MultiBoaGenerator_Step1Title");

                this.Instruction.Text = rm.GetString("MultiBoa_LocateBoard_Instruction");
                this.GantryMappingHeader.Text = rm.GetString("MultiBoa_SingCAD_GantryMapHeader");

                message = rm.GetString("MultiBoa_SingCAD_GanMap_message");
                message1 = rm.GetString("MultiBoa_SingCAD_GanMap_message1");
                message2 = rm.GetString("MultiBoa_SingCAD_GanMap_message2");
                Proceed = rm.GetString("MultiBoa_SingCAD_GanMap_Proceed");
                MappingComplete = rm.GetString("MultiBoa_SingCAD_GanMap_Mapping");
                
                messageError= rm.GetString("MultiBoa_SingCAD_GanMap_messageError");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }
    }
}
