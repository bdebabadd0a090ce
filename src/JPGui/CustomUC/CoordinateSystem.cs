/*
 * Maps an image measured in physical units onto a screen viewing window, and keeps the on-screen
 * rectangle of the image in step with zoom, pan, centring and resize operations.
 * InitCoordinateSystem must run first. It fixes the image and window sizes, picks width or height
 * as the fitting axis, and derives the unit and move ratios that every later call reads. Each zoom
 * or pan changes the magnification and the offset, which is held in image units, then recomputes
 * the move ratio, the reference point and finally CurImageRect.
 */
using System.Windows;

namespace JPGui.CustomUC
{
    class CoordinateSystem
    {
        private double _imageOriPixelWidth, _imageOriPixelHeight;  // the picture's original Width & Height, unit :pixel
        private double _imageOriWidth, _imageOriHeight;            // the picture's original Width & Height, unit :m or mm

        private bool _isBaseHorizontal;                           // determinate the picture is base on Horizontal or Vertical
		
		private Point _refPoint;                                   // since the origin of grid is in left-top corner of window,
		                                                           // we need reference point to make the image center in window
		private double _magnify;
        private double _zoomScale;                                 // Scale of Current Image 
        private double _zoomStep;                                  // zoom in or out step

        /// <summary>
        /// Offsets left by the last zoom, pan or centring call; the zoom formulas treat them as the
        /// current offset, so every call that moves the image writes them back.
        /// </summary>
        private double _oldOffsetX, _oldOffsetY;
		private double _prevMagnify;                                // the previous shinkage ratio
		/// <summary>
		/// New magnify divided by the previous one, used by ZoomIn and ZoomOut to scale the
		/// distance from the fixed point.
		/// </summary>
		private double _magnifyratio;
		private double _offsetX,_offsetY;                          // the offset of picture relative to origin
        private double _curWidth, _curHeight;                      // the current picture's Width & Height.
        private double _viewWindowActualWidth, _viewWindowActualHeight; // the actual window width & height 
        private Rect   _curImageRect;                              // 当前图像相对于图像浏览区域矩形的信息位置

        private double _moveRatio;                                 // transfer the window actual width & height coordinate to image coordinate
                                                                   // the smaller data about coordinate's logical length
                                                                   // the greater data about coordinate's actual length
        private double _unitRatio;                                 // the ratio unit between mm of image and pixel of image render

        #region 构造函数和析构函数
        /// <summary>
        /// All sizes start at zero, so the ratios have no usable value until InitCoordinateSystem
        /// supplies real sizes.
        /// </summary>
        public CoordinateSystem()
        {
            _imageOriPixelWidth = 0.0;
            _imageOriPixelHeight = 0.0;
            _imageOriWidth = 0.0;
            _imageOriHeight = 0.0;
            _isBaseHorizontal = false;
            _refPoint = new Point(0.0, 0.0);

            _magnify = 0.0;
            _zoomScale = 1.0; 
            _zoomStep = 0.0;

            _offsetX = 0.0;
            _offsetY = 0.0;
			_prevMagnify = 1.0;
			_magnifyratio = 1.0;
            _curWidth = 0.0;
            _curHeight = 0.0;
            _viewWindowActualWidth = 0.0;
            _viewWindowActualHeight = 0.0;
            _curImageRect = new Rect(0.0, 0.0, 0.0, 0.0);

            _moveRatio = 0.0;
            _unitRatio = 0.0;
        }

        ~CoordinateSystem() { }
        #endregion

        #region 属性读取与修改函数
        public double ImageOriPixelWidth
        {
            get { return _imageOriPixelWidth; }
            set { _imageOriPixelWidth = value; }
        }

        public double ImageOriPixelHeight
        {
            get { return _imageOriPixelHeight; }
            set { _imageOriPixelHeight = value; }
        }

        public double ImageOriWidth
        {
            get { return _imageOriWidth; }
            set { _imageOriWidth = value; }
        }

        public double ImageOriHeight
        {
            get { return _imageOriHeight; }
            set { _imageOriHeight = value; }
        }

        public bool IsBaseHorizontal
        {
            get { return _isBaseHorizontal; }
            set { _isBaseHorizontal = value; }
        }

        public Point RefPoint
        {
            get { return _refPoint; }
            set { _refPoint = value; }
        }

        public double Magnify
        {
            get { return _magnify; }
            set { _magnify = value; }
        }
         public double ZoomScale
        {
            get { return _zoomScale; }
            private set { _zoomScale = value; }
        }

        public double OffsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; }
        }

        public double OffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; }
        }

        public double CurWidth
        {
            get { return _curWidth; }
            set { _curWidth = value; }
        }

        public double CurHeight
        {
            get { return _curHeight; }
            set { _curHeight = value; }
        }

        public double ViewWindowActualWidth
        {
            get { return _viewWindowActualWidth; }
            set { _viewWindowActualWidth = value; }
        }

        public double ViewWindowActualHeight
        {
            get { return _viewWindowActualHeight; }
            set { _viewWindowActualHeight = value; }
        }

        public Rect CurImageRect
        {
            get { return _curImageRect; }
            set { _curImageRect = value; }
        }

        public double MoveRatio
        {
            get { return _moveRatio; }
            set { _moveRatio = value; }
        }

        public double UnitRatio
        {
            get { return _unitRatio; }
            set { _unitRatio = value; }
        }
        #endregion

        #region 初始化函数
        /// <summary>
        /// init the coordinate
        /// </summary>
        /// <param name="imageOriPixelWidth">pixel width of original image</param>
        /// <param name="imageOriPixelHeight">pixel height of original image</param>
        /// <param name="imageOriWidth">width mm or m of original image</param>
        /// <param name="imageOriHeight">height mm or m of original image</param>
        /// <param name="viewWindowActualWidth">screen window width</param>
        /// <param name="viewWindowActualHeight">screen window height</param>
        public void InitCoordinateSystem(double imageOriPixelWidth, double imageOriPixelHeight, double imageOriWidth, double imageOriHeight,
                               double viewWindowActualWidth, double viewWindowActualHeight)
        {
            _imageOriPixelWidth = imageOriPixelWidth;
            _imageOriPixelHeight = imageOriPixelHeight;

            _imageOriWidth = imageOriWidth;
            _imageOriHeight = imageOriHeight;

            // Starting with the full original size as the visible span makes the first move ratio
            // fit the whole image to the window along the base axis.
            _curWidth = imageOriWidth;
            _curHeight = imageOriHeight;

            _viewWindowActualWidth = viewWindowActualWidth;
            _viewWindowActualHeight = viewWindowActualHeight;

            // Order matters: the base axis decides which dimension the unit and move ratios use,
            // and the zoom step needs the unit ratio.
            CalculateBaseHorizontal();
           
            _UpdateUnitRatio();
            _UpdateMoveRatio();
            _offsetX = 0.0;
            _offsetY = 0.0;
            UpdateCurImageRect();

            _CalculateZoomStep();

            _offsetX = 0.0;
            _offsetY = 0.0;
            _oldOffsetX = 0.0;
            _oldOffsetY = 0.0;

            // Magnify 1.0 and zoom scale 1.0 describe the fitted view that the move ratio computed
            // above already represents.
            _magnify = 1.0;
            _zoomScale = 1.0;

            _magnify = 1.0;
            _prevMagnify = 1.0;
            _magnify = 1.0;
        }
        #endregion

        #region 坐标更新/基座判定
        // Calculate the base object [Horizontal or Vertical]
        // true  : horizontal, false : vertical
        public void CalculateBaseHorizontal()
        {
            // Compares aspect ratios: for an 800x600 window (1.33) and a 200x100 image (2.0) the
            // image is relatively wider, so width becomes the base axis and the image fills the
            // window width.
            double tanWindow = _viewWindowActualWidth / _viewWindowActualHeight;
            double tanImageOri = _imageOriWidth / _imageOriHeight;
            
            if (tanImageOri > tanWindow)
            {
                _isBaseHorizontal = true;
            }
            else
            {
                _isBaseHorizontal = false;
            }

            return;
        }

        // 计算对应缩放持续产生的缩放增量
        private void _CalculateZoomStep()
        {
            // The step is a tenth of the image's pixel count along the base axis divided by the
            // window's, i.e. a tenth of the scale ZoomInOriSize uses; a 4000-pixel-wide image in
            // an 800-pixel window gives a step of 0.5.
            if (IsBaseHorizontal)
            {
                _zoomStep = _unitRatio * _imageOriWidth / _viewWindowActualWidth;
            }
            else
            {
                _zoomStep = _unitRatio * _imageOriHeight / _viewWindowActualHeight;
            }
            _zoomStep *= 0.1;
        }

        // 更新图像的定位矩
        public void UpdateCurImageRect()
        {
            // Offsets are in image units, so dividing by the move ratio converts them to screen
            // pixels before shifting away from the reference point.
            _curImageRect.X = _refPoint.X - _offsetX / _moveRatio;
            _curImageRect.Y = _refPoint.Y - _offsetY / _moveRatio;

            // Negative original sizes give an empty rectangle, while its position is still
            // updated.
            if (_imageOriWidth < 0.0 || _imageOriHeight < 0.0)
            {
                _curImageRect.Width = 0.0;
                _curImageRect.Height = 0.0;
                return;
            }
            // The on-screen size covers the whole original image; as the move ratio shrinks when
            // zooming in the rectangle grows, e.g. 200 units at 0.125 units per pixel is 1600
            // pixels wide.
            _curImageRect.Width = _imageOriWidth / _moveRatio;
            _curImageRect.Height = _imageOriHeight / _moveRatio;

        }

        #endregion

        #region 窗口操作
        // 放大图像
        public void ZoomIn(double xCoor, double yCoor)
        {
            // A larger zoom scale means a smaller magnify, hence a smaller visible span and a
            // larger image on screen; ZoomIn sets no upper limit.
            _zoomScale += _zoomStep;
            _magnify = 1.0 / _zoomScale;
            _magnifyratio = _magnify / _prevMagnify;    
            _curWidth = _imageOriWidth * _magnify;
            _curHeight = _imageOriHeight * _magnify;
            _UpdateMoveRatio();
            // keep the Coord's position of screen mouse left button double click not change.
            _offsetY = yCoor - _oldOffsetY - _magnifyratio * (yCoor - _oldOffsetY) + _oldOffsetY;
            _offsetX = xCoor - _oldOffsetX - _magnifyratio * (xCoor - _oldOffsetX) + _oldOffsetX;
            // Storing these makes the next zoom's ratio and anchor relative to this state.
            _prevMagnify = _magnify;
            _oldOffsetX = _offsetX;
            _oldOffsetY = _offsetY;

            UpdateCurImageRect();
        }

        // 缩小图像
        public void ZoomOut(double xCoor, double yCoor)
        {
             _zoomScale -= _zoomStep;
            // Clamping at 0.5 caps magnify at 2.0, so the image can shrink to at most half its
            // fitted size.
            if (_zoomScale < 0.5) 
            { 
                _zoomScale = 0.5; 
            }
            _magnify = 1.0 / _zoomScale;
			_magnifyratio = _magnify / _prevMagnify;
            _curWidth = _imageOriWidth * _magnify;
            _curHeight = _imageOriHeight * _magnify;

            // keep the Coord's position of screen mouse left button double click not change.
            _offsetY = yCoor - _oldOffsetY - _magnifyratio * (yCoor - _oldOffsetY) + _oldOffsetY;
            _offsetX = xCoor - _oldOffsetX - _magnifyratio * (xCoor - _oldOffsetX) + _oldOffsetX;
            _prevMagnify = _magnify;
            _oldOffsetX = _offsetX;
			_oldOffsetY = _offsetY;
			 _UpdateMoveRatio();
			 UpdateCurImageRect();
        }

        // 放大图像至原尺寸
        public void ZoomInOriSize()
        {
            // This scale is the image's pixel count over the window's along the base axis, so the
            // resulting move ratio equals original units per image pixel and each image pixel
            // covers one screen pixel.
            if (_isBaseHorizontal)
            {
                _zoomScale = _unitRatio * _imageOriWidth / _viewWindowActualWidth;
            }
            else
            {
                _zoomScale = _unitRatio * _imageOriHeight / _viewWindowActualHeight;
            }
            _magnify = 1.0 / _zoomScale;
            // Offsets are left unchanged; recording the new magnify keeps the ratio of the next
            // ZoomIn or ZoomOut correct.
            _prevMagnify = _magnify;
            
            _curWidth = _imageOriWidth * _magnify;
            _curHeight = _imageOriHeight * _magnify;
			_UpdateMoveRatio();
            UpdateCurImageRect();
        }

        // 缩放图像以适应屏幕大小
        public void ZoomFitToScreen()
        {
            // Restores the state InitCoordinateSystem leaves: zero offsets and magnify 1.0, which
            // fits the whole image along the base axis and centres it on the other.
            _offsetX = 0.0;
            _offsetY = 0.0;

            _zoomScale = 1.0;
            _magnify = 1.0;

            _oldOffsetX = 0.0;
            _oldOffsetY = 0.0;
			_prevMagnify = 1.0;
			_magnify = 1.0;
            _curWidth = _imageOriWidth;
            _curHeight = _imageOriHeight;

            _UpdateMoveRatio();
            UpdateCurImageRect();
        }


        // 将图像放大特定的倍数，并且在screen上定位到(xCoor, yCoor)点
        public void ZoomToDefect(double scale, double xCoor, double yCoor)
        {
            // Here scale is a magnify value, so values below 1.0 enlarge the image; the zoom scale
            // is kept as its reciprocal for later ZoomIn and ZoomOut calls.
            _magnify = scale;
            _zoomScale = 1.0 / _magnify;
            _curWidth = ImageOriWidth * _magnify;
            _curHeight = ImageOriHeight * _magnify;

            _UpdateMoveRatio();

            // Puts image point xCoor at the window centre: with an 800-pixel window, reference X 0
            // and move ratio 0.25 the offset is xCoor - 100, the rectangle X becomes 400 - 4 *
            // xCoor, and the point lands at pixel 400.
            _offsetX = xCoor + (_refPoint.X - (_viewWindowActualWidth/2.0)) * _moveRatio;
            _offsetY = yCoor + (_refPoint.Y - (_viewWindowActualHeight/2.0)) * _moveRatio;
            _oldOffsetX = _offsetX;
            _oldOffsetY = _offsetY;

            UpdateCurImageRect();
			_prevMagnify = _magnify;
        }
        #endregion

        #region 移动图像
        public void PanImage(double move_x, double move_y)
        {
            // The screen-pixel drag is converted to image units; subtracting it from the offset
            // moves the rectangle by exactly move_x and move_y pixels in the same direction.
            move_x *= _moveRatio;
            move_y *= _moveRatio;

            _offsetX -= move_x;
            _offsetY -= move_y;

            _oldOffsetX = _offsetX;
            _oldOffsetY = _offsetY;
            UpdateCurImageRect();
        }

        // 将Screen中的某点置于位置中心
        public void GoToImage(double xCoor, double yCoor)
        {
            // Same centring as ZoomToDefect but at the current magnification, so the image point
            // (xCoor, yCoor) lands at the window centre.
            _offsetX = xCoor + (_refPoint.X - (_viewWindowActualWidth / 2.0)) * _moveRatio;
            _offsetY = yCoor + (_refPoint.Y - (_viewWindowActualHeight / 2.0)) * _moveRatio;
            _oldOffsetX = _offsetX;
            _oldOffsetY = _offsetY;
            UpdateCurImageRect();
        }
        #endregion

        #region 

        // 根据主窗口大小变化更新坐标信息
        public void UpdateGridSize(double viewWindowActualWidth, double viewWindowActualHeight)
        {
            // Magnify and offsets are kept, so the same visible span is refitted to the new
            // window; the base axis is re-evaluated first because the ratios branch on it, and the
            // zoom step comes last because it reads the unit ratio.
            _viewWindowActualWidth = viewWindowActualWidth;
            _viewWindowActualHeight = viewWindowActualHeight;
            CalculateBaseHorizontal();
            _UpdateUnitRatio();
            _UpdateMoveRatio();
            UpdateCurImageRect();
            _CalculateZoomStep();
        }

		// 更新图像坐标和Screen坐标间的移动变换关系
        private void _UpdateMoveRatio()
        {
            // The move ratio is image units per screen pixel along the base axis, and the other
            // axis is centred: window 800x600 with a visible span of 200x100 gives 0.25, the span
            // is 400 pixels high, so reference Y is (600 - 400) / 2 = 100.
            if (_isBaseHorizontal)
            {
                _moveRatio = _curWidth / _viewWindowActualWidth;

                _refPoint.X = 0.0;
                _refPoint.Y = (_viewWindowActualHeight - _curHeight / _moveRatio) / 2.0;
            }
            else
            {
                _moveRatio = _curHeight / _viewWindowActualHeight;

                _refPoint.X = (_viewWindowActualWidth - _curWidth / _moveRatio) / 2.0;
                _refPoint.Y = 0.0;
            }
        }

        // 更新实物和图像的转变比例关系
        private void _UpdateUnitRatio()
        {
            // Image pixels per physical unit along the base axis, e.g. 4000 pixels over 200 units
            // gives 20.
            if (_isBaseHorizontal)
            {
                _unitRatio = _imageOriPixelWidth / _imageOriWidth;
            }
            else
            {
                _unitRatio = _imageOriPixelHeight / _imageOriHeight;
            }
        }
        #endregion
    }
}
