/*
 * Displays a bitmap through an ImageBrush whose absolute Viewbox selects the visible part of the
 * image, so panning and zooming change only that viewbox and never the bitmap. One
 * CoordinateSystem instance holds the view state shared by all handlers. SetImage initializes it
 * from the image and display sizes, and size changes update it. A left-drag pans it by mouse
 * deltas, and the wheel zooms it around the cursor after mapping the cursor into image
 * coordinates. After each pan or zoom, the viewbox is rebuilt from the offset and current size;
 * cursors are loaded from embedded resource bytes to show the active mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JPGui.CustomUC;
using System.IO;
using JPGui.Properties;

namespace JPGui.CommonUC
{
    /// <summary>
    /// Interaction logic for Image24Viewer.xaml
    /// </summary>
    public partial class Image24Viewer : UserControl
    {
        /// <summary>
        /// Shared view state: it maps display points to image coordinates and supplies the offset
        /// and size used for the viewbox.
        /// </summary>
        private CoordinateSystem _coorSys;
        /// <summary>
        /// Last mouse position seen during a drag; each pan step is measured from it.
        /// </summary>
        private Point _prevMouse;
        private bool _firstMouseMove;

        public Image24Viewer()
        {
            InitializeComponent();
            _coorSys = new CoordinateSystem();
            // Absolute units make the viewbox rectangle use the image's own coordinates, so
            // OffsetX, OffsetY, CurWidth and CurHeight can be used as they are.
            this.CameraImageBrush.ViewboxUnits = BrushMappingMode.Absolute;
            this.CameraImageBrush.Stretch = Stretch.Uniform;
            this.CameraImageBrush.Opacity = 1;
        }

        /// <summary>
        /// img must be non-null, because its sizes are read right away.
        /// </summary>
        public void SetImage(BitmapSource img)
        {
            var prevImg = this.CameraImageBrush.ImageSource;
            this.CameraImageBrush.ImageSource = img;
            // Passes both the pixel size and the device-independent size of the image, plus the
            // current display size; before the first layout pass, ActualWidth and ActualHeight are
            // 0.
            _coorSys.InitCoordinateSystem(img.PixelWidth, img.PixelHeight, img.Width, img.Height, this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);
            _InvalidateDisplayImages();
            if (prevImg != null)
            {
                // Forces a collection of the generation holding the replaced image so that its
                // pixel memory can be reclaimed sooner; the brush no longer refers to it.
                int gc = GC.GetGeneration(prevImg);
                System.GC.Collect(gc, GCCollectionMode.Forced);
            }
        }

        private void onMouseMove_displayRectangle(object sender, MouseEventArgs e)
        {
            var mouse = e.GetPosition(displayRectangle);
            // While dragging, each move pans by the delta from the previous position and then
            // stores the new position. For example, prev (100,50) and mouse (110,45) give
            // PanImage(10,-5), and the next move is measured from (110,45).
            if (e.LeftButton == MouseButtonState.Pressed && _firstMouseMove == false)
            {
                double dx = mouse.X - _prevMouse.X;
                double dy = mouse.Y - _prevMouse.Y;
                _coorSys.PanImage(dx, dy);
                _prevMouse = mouse;
                _InvalidateDisplayImages();
            }
            else
            {
                // 滑鼠是否在畫面內部
                if (mouse.X < _coorSys.CurImageRect.Left || mouse.X > _coorSys.CurImageRect.Right
                    || mouse.Y < _coorSys.CurImageRect.Top || mouse.Y > _coorSys.CurImageRect.Bottom) 
                {
                    // Edges count as inside, so the arrow cursor is set only when the point lies
                    // strictly outside CurImageRect.
                    displayRectangle.Cursor = Cursors.Arrow;
                }
            }
            _firstMouseMove = false;
        }

        /// <summary>
        /// Maps a display point into image coordinates: subtract RefPoint, scale by MoveRatio, then
        /// add the offset. For example, RefPoint (20,10), MoveRatio 2, offset (100,50) and mouse
        /// (70,30) give (50,20), then (100,40), then (200,90).
        /// </summary>
        private void _ConvertToMapCoordinate(ref Point mousePosition)
        {
            mousePosition.X = mousePosition.X - _coorSys.RefPoint.X;
            mousePosition.Y = mousePosition.Y - _coorSys.RefPoint.Y;
            mousePosition.X = (double)(mousePosition.X * _coorSys.MoveRatio);
            mousePosition.Y = (double)(mousePosition.Y * _coorSys.MoveRatio);
            mousePosition.X = mousePosition.X + _coorSys.OffsetX;
            mousePosition.Y = mousePosition.Y + _coorSys.OffsetY;
        }

        private void ViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only the coordinate state is updated here; the viewbox changes on the next SetImage,
            // pan or zoom.
            _coorSys.UpdateGridSize(displayRectangle.ActualWidth, displayRectangle.ActualHeight);
        }

        private void OnMouseWheel_displayRectangle(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            MemoryStream stream;
            Point ZoomingCenter = e.GetPosition(displayRectangle);
            _ConvertToMapCoordinate(ref ZoomingCenter);

            // A positive wheel delta zooms in, and any other delta zooms out; both zoom around the
            // cursor's image position.
            if (e.Delta > 0)
            {
                stream = new MemoryStream(Properties.Resources.Mouse_ZoomIn);
                displayRectangle.Cursor = new Cursor(stream);
                _coorSys.ZoomIn(ZoomingCenter.X, ZoomingCenter.Y);
            }
            else
            {
                stream = new MemoryStream(Properties.Resources.Mouse_ZoomOut);
                displayRectangle.Cursor = new Cursor(stream);
                _coorSys.ZoomOut(ZoomingCenter.X, ZoomingCenter.Y);           
            }
            // Rebuilds the viewbox the same way _InvalidateDisplayImages does.
            this.CameraImageBrush.Viewbox = new Rect(_coorSys.OffsetX, _coorSys.OffsetY, _coorSys.CurWidth, _coorSys.CurHeight);
        }
        
        private void _InvalidateDisplayImages()
        {
            this.CameraImageBrush.Viewbox = new Rect(_coorSys.OffsetX, _coorSys.OffsetY, _coorSys.CurWidth, _coorSys.CurHeight);
        }

        private void OnMouseRightButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
        }

        private void OnMouseRightButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
        {
        }

        private bool _IsPointInRect(Point p, Rect r)
        {
            if (p.X < r.Left || p.X > r.Right || p.Y < r.Top || p.Y > r.Bottom)
                return false;
            else
                return true;
        }

        private void OnMouseLeftButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            // Seeds the drag origin so that the first pan step is measured from the press point.
            _prevMouse = e.GetPosition(displayRectangle);
            MemoryStream stream = new MemoryStream(Properties.Resources.Mouse_Move);
            displayRectangle.Cursor = new Cursor(stream);
        }

        private void OnMouseLeftButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            MemoryStream stream = new MemoryStream(Properties.Resources.Mouse_Cursor);
            displayRectangle.Cursor = new Cursor(stream);
        }
    }
}
