#region Using Directives
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Interop;

using Microsoft.Win32;
using Label = System.Windows.Controls.Label;
using MessageBox = System.Windows.MessageBox;
using System.Linq.Expressions;
using JPBusinessLayerM;
using JPCore;
#endregion

namespace JPGui.CustomUC
{
    /// <summary>
    /// Display a CAD graphic (i.e children bit) using WPF graphics
    /// </summary>

    public partial class CadVisualizer
    {
        #region Enums

        /// <summary>
        /// Enumerates the possible modes of the application.
        /// </summary>
        enum MODE
        {
            /// <summary>
            /// Refers to the active tool being the regular selection tool (need right click for multi selection)
            /// </summary>
            Select,

            /// <summary>
            /// Refers to the active tool being a the panning tool. Dragging the mouse pans the canvas around.
            /// </summary>
            Pan
        }

        /// <summary>
        /// Enumerates the possible degree of transformation
        /// </summary>
        public enum TransformDegree
        {
            /// <summary>
            /// Rotate 90 degree
            /// </summary>
            Deg90,

            /// <summary>
            /// Rotate 180 degree
            /// </summary>
            Deg180,

            /// <summary>
            /// Rotate 270 degree
            /// </summary>
            Deg270
        }
        public enum TransformDirection
        {
            Clockwise,
            AntiClockwise
        }

        #endregion
        #region Class

        /// <summary>
        /// Pairs a rotation amount with its direction, so one value describes a full rotation
        /// request.
        /// </summary>
        public class TransformParameter
        {
            public TransformDegree TransformDegree { get; set; }
            public TransformDirection TransformDirection { get; set; }
        }

        #endregion

        #region Constants
        /// <summary>
        /// PixelPerMicron is computed from this once, so changing this value later does not update
        /// it.
        /// </summary>
        private static int CameraResolution = 20; //microns per pixel
        /// <summary>
        /// Must stay declared after CameraResolution, because static fields initialize in text
        /// order; otherwise the divisor is still 0 and this becomes infinity. The 1.0 forces
        /// floating division, since 1/20 in integers is 0. Example: 1.0/20 = 0.05 pixels per
        /// micron.
        /// </summary>
        private static double PixelPerMicron = 1.0/CameraResolution;//pixels per micron
        /// <summary>
        /// Converted with PixelPerMicron, 1000 microns gives 50 pixels.
        /// </summary>
        private static int DefaultDisplayComponentSize = 1000; //microns
        /// <summary>
        /// Converted the same way, 2000 microns gives 100 pixels.
        /// </summary>
        private static int DefaultDisplayFiducialSize = 2000;//microns
        #endregion
    }
}
