using System.Collections.Generic;
using System.Windows.Media;
using JPBusinessLayerM.Core;

namespace JPBusinessLayerM.Plx
{
    /// <summary>
    /// One board of a panel: its components and local fiducials, in panel coordinates.
    /// </summary>
    public class PlxBoardViewModel
    {
        #region Private Members

        // WPF shapes are kept as object so the class loads without PresentationCore.
        private object _displayGeometry;
        private object _displayTextGeometry;

        #endregion

        public PlxBoardViewModel()
        {
            Components = new List<PlxComponentViewModel>();
            Fiducials = new List<PlxFiducialViewModel>();
        }

        #region Public Properties

        public List<PlxComponentViewModel> Components { get; set; }

        /// <summary>
        /// The local fiducials of the board.
        /// </summary>
        public List<PlxFiducialViewModel> Fiducials { get; set; }

        public CartesianRect BoardBound { get; set; }

        public RectangleGeometry DisplayGeometry
        {
            get { return (RectangleGeometry)_displayGeometry; }
            set { _displayGeometry = value; }
        }

        public Geometry DisplayTextGeometry
        {
            get { return (Geometry)_displayTextGeometry; }
            set { _displayTextGeometry = value; }
        }

        #endregion

        /// <summary>
        /// A deep copy: every component and fiducial is cloned; the display shapes are left for the
        /// screen to draw.
        /// </summary>
        public PlxBoardViewModel Clone()
        {
            PlxBoardViewModel clone = new PlxBoardViewModel();
            clone.BoardBound = BoardBound == null ? null : BoardBound.Clone();
            foreach (PlxComponentViewModel component in Components)
            {
                clone.Components.Add(component.Clone());
            }
            foreach (PlxFiducialViewModel fiducial in Fiducials)
            {
                clone.Fiducials.Add(fiducial.Clone());
            }
            return clone;
        }
    }
}
