using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Plx;
using JPGui.CustomUC.MultipleBoard;
using V510Com.Wrapper;

namespace JPGui.CustomUC.Information
{
    /// <summary>
    /// Teaches a global fiducial (multi-board fiducial adding): the operator jogs the stage until
    /// the camera is centred on the fiducial and adds the stage position; the page turns it into a
    /// CAD position with the generator's gantry-to-CAD matrix.
    /// </summary>
    public partial class MapFiducial : UserControl
    {
        public delegate void OnFiducialMappedHandler(Point fiducialGantryPos);

        /// <summary>
        /// Raised by Add Fiducial with the stage position in microns.
        /// </summary>
        public event OnFiducialMappedHandler OnFiducialMapped;

        private MultiBoardGenerator _generator;

        public MapFiducial(MultiBoardGenerator generator)
        {
            InitializeComponent();
            _generator = generator;
            _ShowGantry();
        }

        /// <summary>
        /// Shows the component picked in the CAD view as a reference near the fiducial.
        /// </summary>
        public void ComponentSelected(PlxComponentViewModel component, PlxFileParser plxFile)
        {
            TextBlock_Component.Text = component.ReferenceDesignator + " (" + component.X + ", " + component.Y + ")";
        }

        #region Private Methods

        /// <summary>
        /// Shows the stage position, the CAD position it maps to and the camera view there.
        /// </summary>
        private void _ShowGantry()
        {
            Stage stage = V510Machine.Instance.V510ComWrapper.Stage();
            TextBlock_GantryX.Text = stage.X.ToString();
            TextBlock_GantryY.Text = stage.Y.ToString();
            if (_generator.AffineM != null)
            {
                Point cad = _generator.AffineM.Transform(new Point(stage.X, stage.Y));
                TextBlock_CadPosition.Text = "CAD: " + Math.Round(cad.X) + ", " + Math.Round(cad.Y);
            }
            Image_CameraView.Source = V510Machine.Instance.ImageStore.GetCurrentViewImage().GetColorBitmap();
        }

        private void OnButtonClick_Jog(object sender, RoutedEventArgs e)
        {
            Stage.Direction direction = (Stage.Direction)Enum.Parse(typeof(Stage.Direction), (string)((Button)sender).Tag);
            V510Machine.Instance.V510ComWrapper.Stage().Move(direction, Stage.MoveSize.SMALL, Stage.MoveOption.MO_MATN);
            _ShowGantry();
        }

        private void OnButtonClick_AddFiducial(object sender, RoutedEventArgs e)
        {
            Stage stage = V510Machine.Instance.V510ComWrapper.Stage();
            if (OnFiducialMapped != null)
            {
                OnFiducialMapped(new Point(stage.X, stage.Y));
            }
        }

        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                CAMERA_VIEW.Header = rm.GetString("MultiBoa_LocateBoard_CAMERA_VIEW");
                CompLocation.Header = rm.GetString("MultiBoa_LocateBoard_CompLocation");
                Motion_Joystick.Header = rm.GetString("MultiBoa_LocateBoard_Motion_Joystick");
                GANTRY_X.Text = rm.GetString("MultiBoa_LocateBoard_GANTRY_X");
                GANTRY_Y.Text = rm.GetString("MultiBoa_LocateBoard_GANTRY_Y");
                AddFiducial.Content = rm.GetString("MultiBoa_SingCAD_MapFid_AddFiducial");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        #endregion
    }
}
