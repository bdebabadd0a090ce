using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using JPBusinessLayerM.Core;

namespace JPBusinessLayerM.Plx
{
    /// <summary>
    /// The panel of a program: its boards and its global fiducials.
    /// </summary>
    public class PlxPanelViewModel
    {
        // The WPF shape is kept as object so the class loads without PresentationCore.
        private object _displayGeometry;

        public PlxPanelViewModel()
        {
            Boards = new List<PlxBoardViewModel>();
            Fiducials = new List<PlxFiducialViewModel>();
        }

        #region Public Properties

        public List<PlxBoardViewModel> Boards { get; set; }

        /// <summary>
        /// The global fiducials of the panel.
        /// </summary>
        public List<PlxFiducialViewModel> Fiducials { get; set; }

        public CartesianRect PanelBound { get; set; }

        public RectangleGeometry DisplayGeometry
        {
            get { return (RectangleGeometry)_displayGeometry; }
            set { _displayGeometry = value; }
        }

        /// <summary>
        /// The leftmost board of the top row (null without boards).
        /// </summary>
        public PlxBoardViewModel TopLeftBoard
        {
            get { return _FindBoard(true, false); }
        }

        /// <summary>
        /// The rightmost board of the top row (null without boards).
        /// </summary>
        public PlxBoardViewModel TopRightBoard
        {
            get { return _FindBoard(true, true); }
        }

        /// <summary>
        /// The rightmost board of the bottom row (null without boards).
        /// </summary>
        public PlxBoardViewModel BottomRightBoard
        {
            get { return _FindBoard(false, true); }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Boards are placed by the extent of their components and local fiducials. A board is in
        /// the top (bottom) row when its centre is less than half its height below (above) the
        /// highest (lowest) board centre.
        /// </summary>
        private PlxBoardViewModel _FindBoard(bool top, bool right)
        {
            var places = Boards.Select(b => new { Board = b, Extent = _Extent(b) }).Where(p => p.Extent != null).ToList();
            if (places.Count == 0)
            {
                return null;
            }

            int edgeY = top ? places.Max(p => p.Extent.CenterY) : places.Min(p => p.Extent.CenterY);
            var row = places.Where(p => Math.Abs(edgeY - p.Extent.CenterY) <= p.Extent.Height / 2);
            var ordered = row.OrderBy(p => p.Extent.CenterX);
            return (right ? ordered.Last() : ordered.First()).Board;
        }

        private static CartesianRect _Extent(PlxBoardViewModel board)
        {
            List<CartesianPoint> points = board.Components.Select(c => new CartesianPoint(c.X, c.Y))
                .Concat(board.Fiducials.Select(f => new CartesianPoint(f.X, f.Y))).ToList();
            if (points.Count == 0)
            {
                return board.BoardBound;
            }
            return new CartesianRect(points.Min(p => p.X), points.Max(p => p.Y), points.Max(p => p.X), points.Min(p => p.Y));
        }

        #endregion
    }
}
