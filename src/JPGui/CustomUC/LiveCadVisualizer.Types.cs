/*
 * Holds the visualizer's shared scale constants and small nested types: a transform parameter that
 * pairs a rotation step with a direction, and a private interaction-mode enum.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using System.Windows.Controls.Primitives;
using JPBusinessLayer;
using WinForm = System.Windows.Forms;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.Xml.Xsl;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for LiveCadVisualizer.xaml
    /// </summary>
    public partial class LiveCadVisualizer : UserControl
    {
        //USED  ACROSS MACHINE
        static double CameraResolution = 19.59;
        /// <summary>
        /// Reciprocal of CameraResolution, about 0.051 for 19.59; it is computed once during static
        /// initialization, so a later change to CameraResolution does not update it.
        /// </summary>
        static double PixelPerMicron = 1.0 / CameraResolution;     
        static Int32 DefaultDisplayComponentSize = 1000;
        static Int32 DefaultDisplayFiducialSize = 2000; 

        /// <summary>
        /// A new instance defaults to Deg90 and Clockwise, since both enums start at zero.
        /// </summary>
        public class TransformParameter
        {
            public TransformDegree TransformDegree { get; set; }
            public TransformDirection TransformDirection { get; set; }
        }

        public enum TransformDegree : int
        {
            Deg90 = 0,
            Deg180 = 1,
            Deg270 = 2
        }

        public enum TransformDirection : int
        {
            Clockwise = 0,
            AntiClockwise = 1
        }
        private enum MODE : int
        {
            Select = 0,
            Pan = 1,
            Fiducial = 2
        }
    }
}
