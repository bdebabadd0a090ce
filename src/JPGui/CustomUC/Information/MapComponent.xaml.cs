using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using V510Com.Wrapper;

namespace JPGui.CustomUC.Information
{
    /// <summary>
    /// Teaches the gantry position of a component (Single CAD gantry mapping): the operator picks
    /// the component in the CAD view, jogs the stage until the camera is centred on it and maps
    /// the stage position to it.
    /// </summary>
    public partial class MapComponent : UserControl
    {
        public delegate void OnGantryMappedHandler(PlxComponentViewModel component, CartesianPoint gantryPoint);

        /// <summary>
        /// Raised by Map with the selected component and the stage position in microns.
        /// </summary>
        public event OnGantryMappedHandler OnGantryMapped;

        #region Private Members

        private PlxComponentViewModel _component;
        /// <summary>
        /// Gantry minus CAD position of the first mapped component; null until it is known.
        /// </summary>
        private CartesianPoint _homePosition;
        private string message1;

        #endregion

        /// <summary>
        /// The panel bound is the one the mapped components lie in; mapping itself needs only the
        /// components and the stage.
        /// </summary>
        public MapComponent(CartesianRect panelBound)
        {
            InitializeComponent();
            _ShowGantry();
        }

        #region Public Methods

        /// <summary>
        /// Takes the component picked in the CAD view, marks its size on the camera view and, once
        /// the home offset is known, moves the stage to where the component should be.
        /// </summary>
        public void ComponentSelected(PlxComponentViewModel component, PlxFileParser plxFile)
        {
            _component = component;
            TextBlock_Component.Text = component.ReferenceDesignator + " (" + component.X + ", " + component.Y + ")";
            Stage stage = V510Machine.Instance.V510ComWrapper.Stage();
            if (_homePosition != null)
            {
                stage.MoveToRealPoint(component.X + _homePosition.X, component.Y + _homePosition.Y);
            }
            Rectangle_Target.Width = component.ComponentBound.Width / V510Machine.Instance.V510ComWrapper.GetXResolution();
            Rectangle_Target.Height = component.ComponentBound.Height / V510Machine.Instance.V510ComWrapper.GetYResolution();
            Rectangle_Target.Visibility = Visibility.Visible;
            _ShowGantry();
        }

        /// <summary>
        /// Clears the selected component and its mark on the camera view, so the next mapping
        /// step starts with a new pick.
        /// </summary>
        public void ClearDrawingOnImage()
        {
            _component = null;
            TextBlock_Component.Text = "";
            Rectangle_Target.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Takes the home offset (gantry minus CAD position), so later picks move the stage.
        /// </summary>
        public void UpdateHomePosition(int offsetX, int offsetY)
        {
            _homePosition = new CartesianPoint(offsetX, offsetY);
        }

        /// <summary>
        /// Shows the pitch measured from the mapped components, in microns.
        /// </summary>
        public void UpdatePitch(int xPitch, int yPitch)
        {
            TextBlock_Pitch.Text = "X = " + xPitch + ", Y = " + yPitch;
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

        private void OnButtonClick_Map(object sender, RoutedEventArgs e)
        {
            if (_component == null)
            {
                MessageBox.Show(message1);
                return;
            }
            Stage stage = V510Machine.Instance.V510ComWrapper.Stage();
            if (OnGantryMapped != null)
            {
                OnGantryMapped(_component, new CartesianPoint(stage.X, stage.Y));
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
                Map.Content = rm.GetString("MultiBoa_LocateBoard_Map");
                CalPitch.Text = rm.GetString("MultiBoa_SingCAD_MapCom_CalPitch");
                message1 = rm.GetString("MultiBoa_SingleCad_MapComp_message1");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        #endregion
    }
}
