using System;

namespace JPBusinessLayerM.Core
{
    /// <summary>
    /// Rotates CAD points and bounds about a centre (the origin unless given). A positive degree
    /// turns anticlockwise, since Y points up.
    /// </summary>
    public class CartesianRotateTransform
    {
        #region Private Members

        private readonly double _cos;
        private readonly double _sin;
        private readonly int _centerX;
        private readonly int _centerY;

        #endregion

        #region Constructor

        public CartesianRotateTransform(int degree)
            : this(degree, 0, 0)
        {
        }

        public CartesianRotateTransform(int degree, int centerX, int centerY)
        {
            double radian = degree * Math.PI / 180.0;
            _cos = Math.Cos(radian);
            _sin = Math.Sin(radian);
            _centerX = centerX;
            _centerY = centerY;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rotates the point in place, rounding to whole microns.
        /// </summary>
        public void Rotate(ref CartesianPoint point)
        {
            double dx = point.X - _centerX;
            double dy = point.Y - _centerY;
            point.X = (int)Math.Round(_centerX + dx * _cos - dy * _sin);
            point.Y = (int)Math.Round(_centerY + dx * _sin + dy * _cos);
        }

        /// <summary>
        /// Replaces the bound, in place, by the bound of its four rotated corners.
        /// </summary>
        public void RotateBound(ref CartesianRect bound)
        {
            CartesianPoint[] corners =
            {
                new CartesianPoint(bound.Left, bound.Top), new CartesianPoint(bound.Right, bound.Top),
                new CartesianPoint(bound.Right, bound.Bottom), new CartesianPoint(bound.Left, bound.Bottom)
            };
            for (int i = 0; i < corners.Length; i++)
            {
                Rotate(ref corners[i]);
            }

            bound.Left = Math.Min(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[2].X, corners[3].X));
            bound.Right = Math.Max(Math.Max(corners[0].X, corners[1].X), Math.Max(corners[2].X, corners[3].X));
            bound.Top = Math.Max(Math.Max(corners[0].Y, corners[1].Y), Math.Max(corners[2].Y, corners[3].Y));
            bound.Bottom = Math.Min(Math.Min(corners[0].Y, corners[1].Y), Math.Min(corners[2].Y, corners[3].Y));
        }

        #endregion
    }
}
