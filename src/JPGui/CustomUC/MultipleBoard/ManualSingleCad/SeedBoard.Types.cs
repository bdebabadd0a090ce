/*
 * Declares the shared types and fixed scaling constants for the SeedBoard wizard control: a
 * rotation choice of 90, 180 or 270 degrees in either direction, bundled in TransformParameter, a
 * select or pan interaction mode, and default display sizes.
 */
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Imaging;
using System.Windows.Forms;
using JPBusinessLayer;
using System.Resources;
using System.Windows.Media.Effects;
using JPBusinessLayerM;
using JPGui;
using System.Windows.Threading;
using JPGui.CustomUC.MultipleBoard;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    /// <summary>
    /// Interaction logic for SeedBoard.xaml
    /// </summary>
    public partial class SeedBoard : System.Windows.Controls.UserControl, IWizardWindow
    {
        public enum TransformDegree
        {
            Deg90,
            Deg180,
            Deg270
        }

        public enum TransformDirection
        {
            Clockwise,
            AntiClockwise
        }

        public class TransformParameter
        {
            public TransformDegree TransformDegree { get; set; }
            public TransformDirection TransformDirection { get; set; }
        }

        private enum MODE
        {
            Select,
            Pan
        }

        private static int CameraResolution = 20; //in micron per pixel
        /// <summary>
        /// Derived from CameraResolution: 1 / 20 = 0.05 pixels per micron, so a span of 1000
        /// microns covers 50 pixels.
        /// </summary>
        private static double PixelPerMicron = 1 / (double)CameraResolution;
        private static int DefaultDisplayComponentSize = 1000;
        private static int DefaultDisplayFiducialSize = 2000;
    }
}
