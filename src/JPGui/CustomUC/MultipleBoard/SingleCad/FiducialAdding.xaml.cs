/*
 * Wizard page that adds panel-level fiducials to a single-CAD multi-board panel. OnWizardLoaded
 * makes a private deep copy of the generator's PLX data and shows it read-only in a CAD view. It
 * then routes component selections from that view into a MapFiducial control. When MapFiducial
 * reports a gantry position, _FiducialMapped converts it to panel coordinates with the generator's
 * affine matrix and adds it to the copy as a global fiducial. The copy replaces the generator's
 * PLX data only in MoveNextPage. OnWizardLoaded must run before any fiducial is mapped, because it
 * sets both the matrix and the visualizer.
 */
using JPBusinessLayer.Imaging;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using JPGui.CustomUC.Information;
using JPGui.CustomUC.MultipleBoard.ManualSingleCad;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Resources;


namespace JPGui.CustomUC.MultipleBoard.SingleCad
{
    /// <summary>
    /// Interaction logic for FiducialAdding.xaml
    /// </summary>
    public partial class FiducialAdding : System.Windows.Controls.UserControl, IWizardWindow
    {
        #region Private Members
        private MultiBoardGenerator _generator;
        private CadVisualizer_SingleCad _cadVisualizer;
        private PlxFileParser _plxParser;
        private MapFiducial _mapFiducial;

        private double _cadXPos0;
        private double _cadYPos0;
        /// <summary>
        /// Copied from the generator on load; _FiducialMapped uses it to turn gantry coordinates
        /// into panel coordinates.
        /// </summary>
        private AffineMatrix _affineMatrix;
        #endregion

        #region Wizard Interfaces
        /// <summary>
        /// Publishes the edited copy, including any fiducials added on this page, as the
        /// generator's PLX data.
        /// </summary>
        public bool MoveNextPage()
        {
            _generator.PlxFile = _plxParser;
            return true;
        }

        public bool MovePrevPage()
        {
            return true;
        }

        public bool FinishPage()
        {
            return false;

        }

        /// <summary>
        /// Clones the panel fiducials (only when that list exists) and each board's components and
        /// fiducials into a fresh parser. Edits made through the CAD view therefore leave the
        /// generator's data untouched until MoveNextPage.
        /// </summary>
        public void OnWizardLoaded()
        {
            _plxParser = new PlxFileParser();
            _plxParser.Panel = new PlxPanelViewModel();
            _plxParser.RawPlxFile = _generator.PlxFile.RawPlxFile;
            _plxParser.Row1 = _generator.PlxFile.Row1;
            _plxParser.Row2 = _generator.PlxFile.Row2;
            _plxParser.Panel.Boards = new List<PlxBoardViewModel>();
            if (_generator.PlxFile.Panel.Fiducials != null)
            {
                _plxParser.Panel.Fiducials = new List<PlxFiducialViewModel>();
                foreach (PlxFiducialViewModel fid in _generator.PlxFile.Panel.Fiducials)
                {
                    _plxParser.Panel.Fiducials.Add(fid.Clone());
                }
            }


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
            List<PlxBoardViewModel> boardsList = _generator.PlxFile.Panel.Boards;
            CartesianRect panelBound = _generator.PlxFile.Panel.PanelBound;
            _mapFiducial = new MapFiducial(_generator);
            MapComponent_UserControl.Content = _mapFiducial;

            // A component picked in the CAD view is forwarded to MapFiducial, and the gantry point
            // that MapFiducial maps comes back through _FiducialMapped.
            this._cadVisualizer.OnComponentSelected += new CadVisualizer_SingleCad.OnComponentSelectedHandler(this._mapFiducial.ComponentSelected);
            this._mapFiducial.OnFiducialMapped += new MapFiducial.OnFiducialMappedHandler(this._FiducialMapped);

            _affineMatrix = _generator.AffineM;
            _cadXPos0 = _generator.CadPosX;
            _cadYPos0 = _generator.CadPosY;
        }

        #endregion

        public FiducialAdding(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;
        }

        /// <summary>
        /// Applies the 2x3 affine transform: panel_X = R1C1·gx + R1C2·gy + R1C3, and panel_Y
        /// likewise with row 2. For example, with R1C1 = 1, R1C2 = 0 and R1C3 = -100, a gantry X of
        /// 250 gives a panel X of 150. Convert.ToInt32 rounds each result to the nearest integer,
        /// with ties going to the even value, before the fiducial is added.
        /// </summary>
        private void _FiducialMapped(System.Windows.Point fiducialGantryPos)
        {
            var gantry_X0 = fiducialGantryPos.X;
            var gantry_Y0 = fiducialGantryPos.Y;

            double panel_X = (_affineMatrix.R1C1 * gantry_X0) + (_affineMatrix.R1C2 * gantry_Y0) + _affineMatrix.R1C3;
            double panel_Y = (_affineMatrix.R2C1 * gantry_X0) + (_affineMatrix.R2C2 * gantry_Y0) + _affineMatrix.R2C3;
            _cadVisualizer.AddNewGlobalFiducial(Convert.ToInt32(panel_X), Convert.ToInt32(panel_Y));

        }

        /// <summary>
        /// Reads the page title, header and instruction texts from the resource set named by
        /// LanguageSetting.StrLanguage; when no language is set, the markup text stays.
        /// </summary>
        private void Set_Language()
        {
            if ((LanguageSetting.StrLanguage != null))
            {
                ResourceManager rm;
                rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                AddFiducial.Text = rm.GetString("MultiBoa_SingCad_FiducialAdd_Title");
                this.TextBlock_Header.Text = rm.GetString("MultiBoa_SingCad_FiducialAdd_InstructionDescription");
                this.Instruction.Text = rm.GetString("MultiBoa_LocateBoard_Instruction");
                this.TextBlock_Instruction.Text = rm.GetString("MultiBoa_SingCad_FiducialAdd_TextBlockInstruction");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }
    }
}
