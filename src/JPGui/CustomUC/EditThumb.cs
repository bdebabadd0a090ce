/*
 * Lets the user drag one vertex of a WPF PathFigure (the figure's start point or the end point of
 * one LineSegment) with a small yellow ellipse handle. The vertex is kept in drawing coordinates
 * and mapped into the display rectangle through the CoordinateSystem's offset, MoveRatio and
 * RefPoint. InvalidateThumbPosition re-places the handle after that mapping changes. Dragging
 * captures the mouse on left-down, moves the ellipse by the mouse delta, and moves the vertex by
 * that delta scaled by MoveRatio. Releasing the right button raises an event for the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace JPGui.CustomUC
{
    class EditThumb
    {
        public Ellipse ElipseControl;
        /// <summary>
        /// Half the ellipse width, so 5 for the 10-pixel handle; the margin holds the top-left
        /// corner, and adding this offset gives the centre.
        /// </summary>
        public double ThumbCenterOffset;
        /// <summary>
        /// True means the thumb edits _lineSegment.Point; false means it edits the figure's
        /// StartPoint.
        /// </summary>
        public bool IsLineSegment;

        /// <summary>
        /// Mouse position relative to _displayRectangle at the last handled event. It is updated
        /// even on rejected drag steps, so a blocked movement is discarded rather than saved up.
        /// </summary>
        private Point _prevMouse;
        /// <summary>
        /// Vertex position in drawing coordinates, not window coordinates.
        /// </summary>
        private Point _thumbCoor;
        private CoordinateSystem _coorSys;
        private PathFigure _pathFigure;
        private LineSegment _lineSegment;
        private Rectangle _displayRectangle;

        public event ThumbMouseRightButtonUpEventHandler ThumbMouseRightButtonUpEvent;
        public delegate void ThumbMouseRightButtonUpEventHandler(EditThumb sender);

        public EditThumb(CoordinateSystem coorSys, Point thumbCoor, PathFigure pathFigure, LineSegment lineSegment, bool isLineSegment, 
            Rectangle displayRectangle, Cursor mouseMoveCursor)
        {
            ElipseControl = new Ellipse();
            ElipseControl.Cursor = mouseMoveCursor;
            ElipseControl.StrokeThickness = 2;
            ElipseControl.Stroke = Brushes.Yellow;
            ElipseControl.Fill = Brushes.Transparent;
            ElipseControl.Width = 10;
            ElipseControl.Height = 10;
            ElipseControl.VerticalAlignment = VerticalAlignment.Top;
            ElipseControl.HorizontalAlignment = HorizontalAlignment.Left;

            ThumbCenterOffset = ElipseControl.Width / 2;

            _thumbCoor = thumbCoor;
            _pathFigure = pathFigure;
            _lineSegment = lineSegment;
            IsLineSegment = isLineSegment;
            _coorSys = coorSys;
            _displayRectangle = displayRectangle;

            ElipseControl.MouseMove += new MouseEventHandler(ElipseControl_MouseMove);
            ElipseControl.MouseLeftButtonDown += new MouseButtonEventHandler(ElipseControl_MouseLeftButtonDown);
            ElipseControl.MouseLeftButtonUp += new MouseButtonEventHandler(ElipseControl_MouseLeftButtonUp);
            ElipseControl.MouseRightButtonUp += new MouseButtonEventHandler(ElipseControl_MouseRightButtonUp);
        }

        public void InvalidateThumbPosition()
        {
            Point thumbPosition = this._thumbCoor;
            this._ConvertToWindowCoordinate(ref thumbPosition);
            // For example, OffsetX 100, MoveRatio 2 and RefPoint.X 10 map drawing X 300 to
            // (300-100)/2+10 = 110, so the margin left is 105.
            this.ElipseControl.Margin = new Thickness(thumbPosition.X - this.ThumbCenterOffset, thumbPosition.Y - this.ThumbCenterOffset, 0, 0);

            // The handle is hidden whenever its centre falls outside the display rectangle.
            if (ElipseControl.Margin.Left + ThumbCenterOffset < 0 || ElipseControl.Margin.Top + ThumbCenterOffset < 0 ||
                ElipseControl.Margin.Left + ThumbCenterOffset > _displayRectangle.Width || ElipseControl.Margin.Top + ThumbCenterOffset > _displayRectangle.Height)
                ElipseControl.Visibility = Visibility.Hidden;
            else
                ElipseControl.Visibility = Visibility.Visible;

        }

        public bool Delete()
        {
            // A figure with fewer than three segments is left unchanged, so it keeps at least two
            // segments.
            if (_pathFigure.Segments.Count < 3)
                return false;

            if (IsLineSegment)
                this._pathFigure.Segments.Remove(_lineSegment);
            else
            {
                // To remove the start vertex, the first segment's end point becomes the new start
                // and that segment is dropped. The cast requires segment 0 to be a LineSegment.
                LineSegment ls = (LineSegment)_pathFigure.Segments[0];
                _pathFigure.StartPoint = ls.Point;
                this._pathFigure.Segments.RemoveAt(0);
            }

            return true;
        }

        /// <summary>
        /// The reverse mapping is window = (drawing - offset) / MoveRatio + RefPoint, applied to
        /// each axis.
        /// </summary>
        private void _ConvertToWindowCoordinate(ref Point drawingPosition)
        {
            drawingPosition.X -= _coorSys.OffsetX;
            drawingPosition.Y -= _coorSys.OffsetY;
            drawingPosition.X /= _coorSys.MoveRatio;
            drawingPosition.Y /= _coorSys.MoveRatio;
            drawingPosition.X = drawingPosition.X + _coorSys.RefPoint.X;
            drawingPosition.Y = drawingPosition.Y + _coorSys.RefPoint.Y;
        }

        void ElipseControl_MouseMove(object sender, MouseEventArgs e)
        {
            Point position = e.GetPosition(this._displayRectangle);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                double deltaX = position.X - _prevMouse.X;
                double deltaY = position.Y - _prevMouse.Y;

                // Candidate centre of the handle in window coordinates after this step.
                double newTKLeft = ElipseControl.Margin.Left + ThumbCenterOffset + deltaX;
                double newTKTop = ElipseControl.Margin.Top + ThumbCenterOffset + deltaY;

                // A step is refused if the centre would leave the current image rectangle or the
                // display rectangle.
                if (newTKLeft < _coorSys.CurImageRect.Left || newTKLeft > _coorSys.CurImageRect.Right ||
                                    newTKTop < _coorSys.CurImageRect.Top || newTKTop > _coorSys.CurImageRect.Bottom)
                {
                    _prevMouse = position;
                    return;
                }

                if (newTKLeft < 0 || newTKTop < 0 || newTKLeft > _displayRectangle.Width || newTKTop > _displayRectangle.Height)
                {
                    _prevMouse = position;
                    return;
                }

                // The ellipse moves by the window delta. The delta is then scaled into drawing
                // units: 3 pixels at MoveRatio 2 moves the vertex by 6, which keeps it consistent
                // with _ConvertToWindowCoordinate.
                ElipseControl.Margin = new Thickness(ElipseControl.Margin.Left + deltaX, ElipseControl.Margin.Top + deltaY, 0, 0);
                deltaX *= _coorSys.MoveRatio;
                deltaY *= _coorSys.MoveRatio;

                if (!IsLineSegment)
                {
                    _pathFigure.StartPoint = new Point(_pathFigure.StartPoint.X + deltaX, _pathFigure.StartPoint.Y + deltaY);
                    _thumbCoor = _pathFigure.StartPoint;
                }
                else
                {
                    _lineSegment.Point = new Point(_lineSegment.Point.X + deltaX, _lineSegment.Point.Y + deltaY);
                    _thumbCoor = _lineSegment.Point;
                }

                _prevMouse = position;
            }
        }

        void ElipseControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _prevMouse = e.GetPosition(this._displayRectangle);
            // Capturing the mouse keeps MouseMove events coming when a fast drag leaves the small
            // ellipse.
            Mouse.Capture((IInputElement)sender);
            Mouse.SetCursor(Cursors.SizeNS);
        }

        void ElipseControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing capture ends the drag; later moves without the left button do nothing.
            Mouse.Capture(null);
        }

        void ElipseControl_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The event is invoked directly, so a handler must be attached before any right click.
            this.ThumbMouseRightButtonUpEvent(this);
        }
    }
}
