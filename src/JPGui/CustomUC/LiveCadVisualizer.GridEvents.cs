namespace JPGui.CustomUC
{
    public partial class LiveCadVisualizer : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private void _DrawRuller()
        {
            if (RullerGeometryDrawing.Geometry == null)
            {
                RullerGeometryDrawing.Geometry = new System.Windows.Media.GeometryGroup();
            }
            System.Windows.Media.GeometryGroup geometry = (System.Windows.Media.GeometryGroup)RullerGeometryDrawing.Geometry;
            // A new group is built and assigned at the end, so the previous ruler is dropped as a
            // whole and repeated calls never pile up lines.
            geometry = new System.Windows.Media.GeometryGroup();
            JPBusinessLayerM.Core.CartesianRect panelBound = _plxFile.Panel.PanelBound;
            // The panel bound is in microns. Screen X is micron·PixelPerMicron minus the reference
            // X. Screen Y is the reference Y minus micron·PixelPerMicron, so +Y points up on
            // screen.
            System.Windows.Rect rect = new System.Windows.Rect((int)((panelBound.X * PixelPerMicron) - _coorSysReferencePt.X), (int)(_coorSysReferencePt.Y - (panelBound.Y * PixelPerMicron)), panelBound.Width, panelBound.Height);
            // rulerOffset is how far the rulers sit outside the panel edge, and tickHalfLength is
            // the half length of each tick. Both are in drawing units, so they are not scaled by
            // PixelPerMicron.
            double rulerOffset = 500.0;
            double tickHalfLength = 150.0;
            // This is the horizontal ruler, drawn rulerOffset below the panel's lower edge
            // (Y − Height). It starts rulerOffset left of the panel and ends rulerOffset right of it.
            System.Windows.Point xRulerStart = new System.Windows.Point(((panelBound.X * PixelPerMicron) - rulerOffset) - _coorSysReferencePt.X, (_coorSysReferencePt.Y + rulerOffset) - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron));
            System.Windows.Point xRulerEnd = new System.Windows.Point((((panelBound.X + panelBound.Width) * PixelPerMicron) - _coorSysReferencePt.X) + rulerOffset, (_coorSysReferencePt.Y + rulerOffset) - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(xRulerStart, xRulerEnd));
            // The tick at the panel's right edge spans tickHalfLength above and below the ruler
            // line. leftTickTop/leftTickBottom below make the matching tick at the left edge.
            System.Windows.Point rightTickTop = new System.Windows.Point((((panelBound.X + panelBound.Width) * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + rulerOffset) - tickHalfLength) - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron));
            System.Windows.Point rightTickBottom = new System.Windows.Point((((panelBound.X + panelBound.Width) * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + rulerOffset) + tickHalfLength) - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(rightTickTop, rightTickBottom));
            System.Windows.Point leftTickTop = new System.Windows.Point(((panelBound.X * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + rulerOffset) - tickHalfLength) - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron));
            System.Windows.Point leftTickBottom = new System.Windows.Point(((panelBound.X * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + rulerOffset) + tickHalfLength) - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(leftTickTop, leftTickBottom));
            double arrowheadLength = tickHalfLength * 2.0;
            // These two strokes start at the ruler's right end and slant back by 2·tickHalfLength
            // to the tick's top and bottom Y. Together they form the +X arrowhead.
            System.Windows.Point xArrowLowerStart = new System.Windows.Point(xRulerEnd.X, xRulerEnd.Y);
            System.Windows.Point xArrowLowerEnd = new System.Windows.Point(xRulerEnd.X - arrowheadLength, rightTickBottom.Y);
            geometry.Children.Add(new System.Windows.Media.LineGeometry(xArrowLowerStart, xArrowLowerEnd));
            System.Windows.Point xArrowUpperStart = new System.Windows.Point(xRulerEnd.X, xRulerEnd.Y);
            System.Windows.Point xArrowUpperEnd = new System.Windows.Point(xArrowUpperStart.X - arrowheadLength, rightTickTop.Y);
            geometry.Children.Add(new System.Windows.Media.LineGeometry(xArrowUpperStart, xArrowUpperEnd));
            System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText("0", System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry xZeroLabel = formattedText.BuildGeometry(new System.Windows.Point(leftTickTop.X - (tickHalfLength / 2.0), leftTickTop.Y + (tickHalfLength * 3.0)));
            geometry.Children.Add(xZeroLabel);
            // The width label is in millimetres, rounded to two places. For example, 123456 µm
            // becomes 123.46 mm.
            double widthMm = System.Math.Round(panelBound.Width / 1000.0, 2);
            // The text uses the current culture, so the decimal separator in the label follows the
            // user's locale.
            formattedText = new System.Windows.Media.FormattedText(widthMm.ToString() + " mm", System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry widthLabel = formattedText.BuildGeometry(new System.Windows.Point(rightTickTop.X - arrowheadLength, rightTickTop.Y + (tickHalfLength * 3.0)));
            geometry.Children.Add(widthLabel);
            formattedText = new System.Windows.Media.FormattedText("+X-axis", System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry xAxisLabel = formattedText.BuildGeometry(new System.Windows.Point(xRulerEnd.X + tickHalfLength, xRulerEnd.Y - 100.0));
            geometry.Children.Add(xAxisLabel);
            // The vertical ruler sits rulerOffset left of the panel. It runs from the lower edge
            // (Y − Height) up rulerOffset past the upper edge (Y).
            System.Windows.Point yRulerBottom = new System.Windows.Point(((panelBound.X * PixelPerMicron) - rulerOffset) - _coorSysReferencePt.X, (_coorSysReferencePt.Y + rulerOffset) - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron));
            System.Windows.Point yRulerTop = new System.Windows.Point(((panelBound.X * PixelPerMicron) - rulerOffset) - _coorSysReferencePt.X, (_coorSysReferencePt.Y - rulerOffset) - (panelBound.Y * PixelPerMicron));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(yRulerBottom, yRulerTop));
            System.Windows.Point topTickLeft = new System.Windows.Point(((panelBound.X * PixelPerMicron) - rulerOffset) - tickHalfLength - _coorSysReferencePt.X, (_coorSysReferencePt.Y - (panelBound.Y * PixelPerMicron)));
            System.Windows.Point topTickRight = new System.Windows.Point(((panelBound.X * PixelPerMicron) - rulerOffset) + tickHalfLength - _coorSysReferencePt.X, (_coorSysReferencePt.Y - (panelBound.Y * PixelPerMicron)));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(topTickLeft, topTickRight));
            System.Windows.Point bottomTickLeft = new System.Windows.Point(((panelBound.X * PixelPerMicron) - rulerOffset) - tickHalfLength - _coorSysReferencePt.X, (_coorSysReferencePt.Y - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron)));
            System.Windows.Point bottomTickRight = new System.Windows.Point(((panelBound.X * PixelPerMicron) - rulerOffset) + tickHalfLength - _coorSysReferencePt.X, (_coorSysReferencePt.Y - (((double)panelBound.Y - panelBound.Height) * PixelPerMicron)));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(bottomTickLeft, bottomTickRight));
            // These two strokes run from the ruler's top end down 2·tickHalfLength to either side
            // of the top tick. Together they form the +Y arrowhead.
            System.Windows.Point yArrowRightStart = new System.Windows.Point(yRulerTop.X, yRulerTop.Y);
            System.Windows.Point yArrowRightEnd = new System.Windows.Point(topTickRight.X, yRulerTop.Y + (tickHalfLength * 2.0));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(yArrowRightStart, yArrowRightEnd));
            System.Windows.Point yArrowLeftStart = new System.Windows.Point(yRulerTop.X, yRulerTop.Y);
            System.Windows.Point yArrowLeftEnd = new System.Windows.Point(topTickLeft.X, yRulerTop.Y + (tickHalfLength * 2.0));
            geometry.Children.Add(new System.Windows.Media.LineGeometry(yArrowLeftStart, yArrowLeftEnd));
            formattedText = new System.Windows.Media.FormattedText("0", System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry yZeroLabel = formattedText.BuildGeometry(new System.Windows.Point(bottomTickLeft.X - (tickHalfLength * 2.0), bottomTickLeft.Y - 100.0));
            geometry.Children.Add(yZeroLabel);
            double heightMm = System.Math.Round(panelBound.Height / 1000.0, 2);
            formattedText = new System.Windows.Media.FormattedText(heightMm.ToString() + " mm", System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, 200.0, _textBrush);
            double heightLabelGap = tickHalfLength * 2.0;
            // Subtracting the text width right-aligns the height label so it ends
            // 2·tickHalfLength left of the tick, whatever its length.
            System.Windows.Media.Geometry heightLabel = formattedText.BuildGeometry(new System.Windows.Point((topTickLeft.X - heightLabelGap) - formattedText.Width, topTickLeft.Y - 100.0));
            geometry.Children.Add(heightLabel);
            formattedText = new System.Windows.Media.FormattedText("+Y-axis", System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry yAxisLabel = formattedText.BuildGeometry(new System.Windows.Point(yRulerTop.X - (tickHalfLength * 2.0), yRulerTop.Y - (tickHalfLength * 2.0)));
            geometry.Children.Add(yAxisLabel);
            geometry.FillRule = System.Windows.Media.FillRule.Nonzero;
            RullerGeometryDrawing.Geometry = geometry;
        }
        private void _DrawOrigin()
        {
            if (OriginGeometryDrawing.Geometry == null)
            {
                OriginGeometryDrawing.Geometry = new System.Windows.Media.GeometryGroup();
            }
            System.Windows.Media.GeometryGroup geometry = (System.Windows.Media.GeometryGroup)OriginGeometryDrawing.Geometry;
            // The origin marker is rebuilt from scratch each call, like the ruler.
            geometry = new System.Windows.Media.GeometryGroup();
            // The marker is a 5000 µm circle centred on micron 0,0. The corners start at ±2500.
            int left = -2500;
            int right = 2500;
            int top = 2500;
            int bottom = -2500;
            // When a background image is loaded, both corners first go through _affineMatrix and
            // only then are scaled and flipped. Without an image they are only scaled and flipped.
            if (ImageTuning.ImageSource != null)
            {
                System.Windows.Point topLeft = _affineMatrix.Transform(new System.Windows.Point(left, top));
                left = (int)topLeft.X;
                top = (int)topLeft.Y;
                System.Windows.Point bottomRight = _affineMatrix.Transform(new System.Windows.Point(right, bottom));
                right = (int)bottomRight.X;
                bottom = (int)bottomRight.Y;
                top = (int)(top * PixelPerMicron);
                bottom = (int)(bottom * PixelPerMicron);
                left = (int)(left * PixelPerMicron);
                right = (int)(right * PixelPerMicron);
                // Y is flipped against the reference point, the same way as every other layer, so
                // the origin lines up with the parts.
                top = (int)_coorSysReferencePt.Y - top;
                bottom = (int)_coorSysReferencePt.Y - bottom;
                left -= (int)_coorSysReferencePt.X;
                right -= (int)_coorSysReferencePt.X;
            }
            else
            {
                left = (int)(left * PixelPerMicron);
                right = (int)(right * PixelPerMicron);
                top = (int)(top * PixelPerMicron);
                bottom = (int)(bottom * PixelPerMicron);
                top = (int)_coorSysReferencePt.Y - top;
                bottom = (int)_coorSysReferencePt.Y - bottom;
                left -= (int)_coorSysReferencePt.X;
                right -= (int)_coorSysReferencePt.X;
            }
            System.Windows.Rect rect = new System.Windows.Rect(new System.Windows.Point(left, top), new System.Windows.Point(right, bottom));
            System.Windows.Media.EllipseGeometry ellipseGeometry = new System.Windows.Media.EllipseGeometry(rect);
            // Each crosshair arm reaches four marker diameters (20000 µm) from the circle's
            // centre, scaled to drawing units.
            int crosshairArm = (int)(5000 * 4.0 * PixelPerMicron);
            System.Windows.Media.LineGeometry horizontalLine;
            System.Windows.Media.LineGeometry verticalLine;
            horizontalLine = new System.Windows.Media.LineGeometry(new System.Windows.Point(ellipseGeometry.Center.X - crosshairArm, ellipseGeometry.Center.Y), new System.Windows.Point(ellipseGeometry.Center.X + crosshairArm, ellipseGeometry.Center.Y));
            verticalLine = new System.Windows.Media.LineGeometry(new System.Windows.Point(ellipseGeometry.Center.X, ellipseGeometry.Center.Y - crosshairArm), new System.Windows.Point(ellipseGeometry.Center.X, ellipseGeometry.Center.Y + crosshairArm));
            geometry.Children.Add(ellipseGeometry);
            geometry.Children.Add(horizontalLine);
            geometry.Children.Add(verticalLine);
            geometry.FillRule = System.Windows.Media.FillRule.Nonzero;
            OriginGeometryDrawing.Geometry = geometry;
        }
        private void _DrawSkipComponent()
        {
            // A fresh collection is made on every call. Crosses for parts that are no longer
            // skipped vanish, and the collection is then handed to the group's Children.
            _skipDisplayComponents = new System.Windows.Media.GeometryCollection();
            if (SkipComponentGeometryDrawing.Geometry == null)
            {
                SkipComponentGeometryDrawing.Geometry = new System.Windows.Media.GeometryGroup();
            }
            if (GeometryGroup_SkipComponent == null)
            {
                GeometryGroup_SkipComponent = new System.Windows.Media.GeometryGroup();
            }
            // For each entry in _skipComponentList, _RedrawSkipComponent appends two diagonals to
            // _skipDisplayComponents.
            foreach (System.Collections.Generic.KeyValuePair<string, JPBusinessLayerM.Plx.PlxComponentViewModel> component in _skipComponentList)
            {
                _RedrawSkipComponent(component.Value);
            }
            GeometryGroup_SkipComponent.Children = _skipDisplayComponents;
            SkipComponentGeometryDrawing.Geometry = (System.Windows.Media.Geometry)GeometryGroup_SkipComponent;
        }
        /// <summary>
        /// Draws an X across the part's bound by joining opposite corners. The bound is converted
        /// with the same scale and Y flip as the other layers.
        /// </summary>
        private void _RedrawSkipComponent(JPBusinessLayerM.Plx.PlxComponentViewModel c)
        {
            int left = c.ComponentBound.Left;
            int right = c.ComponentBound.Right;
            int top = c.ComponentBound.Top;
            int bottom = c.ComponentBound.Bottom;

            left = (int)(left * PixelPerMicron);
            right = (int)(right * PixelPerMicron);
            top = (int)(top * PixelPerMicron);
            bottom = (int)(bottom * PixelPerMicron);

            // padding pads the cross outward on every side. At 0 the cross meets the bound's
            // corners exactly.
            int padding = 0;
            top = (int)_coorSysReferencePt.Y - top + padding;
            bottom = (int)_coorSysReferencePt.Y - bottom - padding;
            left = left - (int)_coorSysReferencePt.X - padding;
            right = right - (int)_coorSysReferencePt.X + padding;
            System.Windows.Point topLeft = new System.Windows.Point(left, top);
            System.Windows.Point bottomRight = new System.Windows.Point(right, bottom);
            System.Windows.Media.LineGeometry topLeftToBottomRight = new System.Windows.Media.LineGeometry(topLeft, bottomRight);
            System.Windows.Media.LineGeometry bottomLeftToTopRight = new System.Windows.Media.LineGeometry(new System.Windows.Point(left, bottom), new System.Windows.Point(right, top));
            _skipDisplayComponents.Add(topLeftToBottomRight);
            _skipDisplayComponents.Add(bottomLeftToTopRight);
        }
        /// <summary>
        /// With these cached drawings, WPF reuses a rendered bitmap while the zoom stays between
        /// 0.5× and 200× of the cached scale, and re-renders outside that range.
        /// </summary>
        private void _SetDrawingCache()
        {
            System.Windows.Media.RenderOptions.SetCachingHint(ComponentDrawingBrush, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCachingHint(GlobalFiducialGeometryDrawing, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCachingHint(LocalFiducialGeometryDrawing, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCachingHint(BoardGeometryDrawing, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCachingHint(PanelGeometryDrawing, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCachingHint(SideTapeGeometryDrawing, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCachingHint(OriginGeometryDrawing, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCachingHint(TextGeometryDrawing, System.Windows.Media.CachingHint.Cache);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(ComponentDrawingBrush, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(GlobalFiducialGeometryDrawing, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(LocalFiducialGeometryDrawing, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(BoardGeometryDrawing, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(PanelGeometryDrawing, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(SideTapeGeometryDrawing, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(OriginGeometryDrawing, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMinimum(TextGeometryDrawing, 0.5);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(ComponentDrawingBrush, 200.0);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(GlobalFiducialGeometryDrawing, 200.0);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(LocalFiducialGeometryDrawing, 200.0);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(BoardGeometryDrawing, 200.0);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(PanelGeometryDrawing, 200.0);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(SideTapeGeometryDrawing, 200.0);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(OriginGeometryDrawing, 200.0);
            System.Windows.Media.RenderOptions.SetCacheInvalidationThresholdMaximum(TextGeometryDrawing, 200.0);
        }
        /// <summary>
        /// Freezing the pens and brush lets WPF skip change tracking when rendering. After this
        /// they can no longer be modified, so any change to stroke thickness or colour must assign
        /// a new pen.
        /// </summary>
        private void _FreezeUI()
        {
            ComponentGeometryDrawing.Pen.Freeze();
            OrientationGeometryDrawing.Pen.Freeze();
            GlobalFiducialGeometryDrawing.Pen.Freeze();
            LocalFiducialGeometryDrawing.Pen.Freeze();
            TextGeometryDrawing.Pen.Freeze();
            TextGeometryDrawing.Brush.Freeze();
            BoardGeometryDrawing.Pen.Freeze();
            PanelGeometryDrawing.Pen.Freeze();
            OriginGeometryDrawing.Pen.Freeze();
            SelectRegionGeometryDrawing.Pen.Freeze();
        }
        /// <summary>
        /// Subscribes the viewer to edits made in the data grids. When Boards is null, nothing is
        /// hooked, including the panel fiducials.
        /// </summary>
        private void _HookGridDataChange()
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                {
                    _plxFile.Panel.Boards[i].Components[j].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_ComponentPropertyChangeEvent);
                }
                if (_plxFile.Panel.Fiducials != null)
                {
                    for (int j = 0; j < _plxFile.Panel.Fiducials.Count; j++)
                    {
                        _plxFile.Panel.Fiducials[j].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_GlobalFiducialPropertyChangeEvent);
                    }
                }
                if (_plxFile.Panel.Boards[i].Fiducials != null)
                {
                    for (int j = 0; j < _plxFile.Panel.Boards[i].Fiducials.Count; j++)
                    {
                        _plxFile.Panel.Boards[i].Fiducials[j].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_LocalFiducialPropertyChangeEvent);
                    }
                }
            }
        }
        private void _ComponentPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This flag suppresses redraws while the surrounding code changes many properties in
            // bulk.
            if (_ignoreComponentPropChanged)
            {
                return;
            }
            // Only position, orientation and label changes affect what is drawn. Other properties
            // are ignored.
            if (e.PropertyName == "X" || e.PropertyName == "Y" || e.PropertyName == "Orientation" || e.PropertyName == "ReferenceDesignator")
            {
                JPBusinessLayerM.Plx.PlxComponentViewModel plxComponentViewModel = (JPBusinessLayerM.Plx.PlxComponentViewModel)sender;
                _CalculateComponentBound(plxComponentViewModel);
                _RedrawComponent(plxComponentViewModel);
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    JPBusinessLayerM.Plx.PlxBoardViewModel plxBoardViewModel = _plxFile.Panel.Boards[plxComponentViewModel.BoardIndex];
                    // The board bound is read before it is recalculated so the old and new edges
                    // can be compared. The expensive full redraw runs only when an edge really
                    // moved.
                    JPBusinessLayerM.Core.CartesianRect boardBound = plxBoardViewModel.BoardBound;
                    _CalculateBoardBound(plxBoardViewModel);
                    if (boardBound.Top != plxBoardViewModel.BoardBound.Top || boardBound.Left != plxBoardViewModel.BoardBound.Left || boardBound.Bottom != plxBoardViewModel.BoardBound.Bottom || boardBound.Right != plxBoardViewModel.BoardBound.Right)
                    {
                        // A board that grew or shrank can change the panel bound, and with it the
                        // coordinate system. Everything drawn against _coorSysReferencePt has to
                        // be rebuilt after the system is reinitialised.
                        _CalculatePanelBound(_plxFile.Panel);
                        if ((object)ImageTuning.ImageSource != null)
                        {
                            System.Windows.Media.Imaging.BitmapImage bitmapImage = (System.Windows.Media.Imaging.BitmapImage)ImageTuning.ImageSource;
                            _CalculateImageCoordinateSysBound(bitmapImage);
                            _coorSys.InitCoordinateSystem(bitmapImage.PixelWidth, bitmapImage.PixelHeight, bitmapImage.Width, bitmapImage.Height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);
                        }
                        else
                        {
                            _CalculateCoordinateSysBound();
                            // Without an image, the coordinate system is sized from the bound
                            // converted to drawing units. For example, a 100000 µm span at 0.01
                            // PixelPerMicron gives 1000.
                            int width = _coorSysBound.Right - _coorSysBound.Left;
                            int height = _coorSysBound.Top - _coorSysBound.Bottom;
                            width = (int)(width * PixelPerMicron);
                            height = (int)(height * PixelPerMicron);
                            _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);
                        }
                        // These redraws run after InitCoordinateSystem because each of them reads
                        // the new reference point.
                        _DrawOrigin();
                        _RedrawPanel(_plxFile.Panel);
                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            JPBusinessLayerM.Plx.PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                            _RedrawBoard(board);
                            if (board.Components != null)
                            {
                                int count = board.Components.Count;
                                for (int j = 0; j < count; j++)
                                {
                                    JPBusinessLayerM.Plx.PlxComponentViewModel c = board.Components[j];
                                    _RedrawComponent(c);
                                }
                            }
                        }
                        _DrawFiducials();
                        _DrawBoardNo();
                        _DrawRuller();
                        _DrawArrow();
                        _DrawArrowText();
                        _InvalidatePenThickness();
                        _ReloadRefDesTextDisplay();
                        _InvalidateDisplayImages();
                    }
                }
            }
        }
        private void _LocalFiducialPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (_ignoreComponentPropChanged)
                {
                    return;
                }
                if (e.PropertyName == "X"|| e.PropertyName == "Y")
                {
                    JPBusinessLayerM.Plx.PlxFiducialViewModel fiducial = (JPBusinessLayerM.Plx.PlxFiducialViewModel)sender;
                    // The index is looked up before _RedrawFiducial runs, because that call
                    // replaces DisplayFiducial and the old geometry is the one stored in the list.
                    int displayIndex = _allDisplayLocalFiducials.IndexOf(fiducial.DisplayFiducial);
                    _RedrawFiducial(fiducial);
                    bool samePositionAsEarlier = false;
                    // The loop looks for an earlier panel fiducial, NumberId below this one's, at
                    // the same X,Y. If one is found, the number label is left off so stacked marks
                    // do not print overlapping text.
                    for (int i = 0; _plxFile.Panel.Fiducials != null && i < fiducial.NumberId && i < _plxFile.Panel.Fiducials.Count; i++)
                    {
                        if (fiducial.NumberId != i + 1 && fiducial.X == _plxFile.Panel.Fiducials[i].X && fiducial.Y == _plxFile.Panel.Fiducials[i].Y)
                        {
                            samePositionAsEarlier = true;
                            break;
                        }
                    }
                    if (!samePositionAsEarlier)
                    {
                        // The label size is the font-size selection plus 200. A non-numeric
                        // selection makes Parse throw, which the catch below reports.
                        int fontSize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                        System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(fiducial.NumberId.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, fontSize + 200, _textBrush);
                        int left = (int)((fiducial.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int right = (int)((fiducial.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int top = (int)((fiducial.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int bottom = (int)((fiducial.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        top = (int)_coorSysReferencePt.Y - top;
                        bottom = (int)_coorSysReferencePt.Y - bottom;
                        left -= (int)_coorSysReferencePt.X;
                        right -= (int)_coorSysReferencePt.X;
                        // This places the label one half marker width to the left of the marker
                        // and at its vertical centre.
                        System.Windows.Media.Geometry geometry = formattedText.BuildGeometry(new System.Windows.Point(left - (right - left) / 2 - formattedText.Width / 2.0, top - (top - bottom) / 2));
                        // Xor cuts the digit out of the marker shape so the number shows even
                        // where the two overlap.
                        System.Windows.Media.CombinedGeometry combinedGeometry = new System.Windows.Media.CombinedGeometry(System.Windows.Media.GeometryCombineMode.Xor, fiducial.DisplayFiducial, geometry);
                        fiducial.DisplayFiducial = combinedGeometry;
                    }
                    // The display list slot is updated in place so the draw order of the other
                    // fiducials stays the same.
                    _allDisplayLocalFiducials[displayIndex] = fiducial.DisplayFiducial;
                    return;
                }
                // A BoardId change moves the fiducial out of whichever board currently holds it
                // and into another board's list.
                if (e.PropertyName == "BoardId")
                {
                    JPBusinessLayerM.Plx.PlxFiducialViewModel fiducial = (JPBusinessLayerM.Plx.PlxFiducialViewModel)sender;
                    foreach (JPBusinessLayerM.Plx.PlxBoardViewModel board in _plxFile.Panel.Boards)
                    {
                        int index = board.Fiducials.IndexOf(fiducial);
                        if (index >= 0)
                        {
                            board.Fiducials.Remove(fiducial);
                            index = fiducial.BoardIndex;
                            // Empty boards are appended until the target index exists, so the Add
                            // below cannot go out of range.
                            if (_plxFile.Panel.Boards.Count <= index)
                            {
                                for (int newBoardIndex = _plxFile.Panel.Boards.Count; newBoardIndex <= index; newBoardIndex++)
                                {
                                    _plxFile.Panel.Boards.Add(new JPBusinessLayerM.Plx.PlxBoardViewModel());
                                }
                            }
                            _plxFile.Panel.Boards[index].Fiducials.Add(fiducial);
                            break;
                        }
                    }
                }
            }
            catch (System.Exception myException)
            {
                System.Windows.MessageBox.Show(message2 + myException.Message);
            }
        }
        private void _GlobalFiducialPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    JPBusinessLayerM.Plx.PlxFiducialViewModel fiducial = (JPBusinessLayerM.Plx.PlxFiducialViewModel)sender;
                    int displayIndex = _allDisplayGlobalFiducials.IndexOf(fiducial.DisplayFiducial);
                    _RedrawFiducial(fiducial);
                    bool samePositionAsEarlier = false;

                    // Same duplicate-position test as for local fiducials: the label is skipped
                    // when an earlier fiducial sits at the same point.
                    for (int i = 0; i < fiducial.NumberId; i++)
                    {
                        if (fiducial.NumberId != i + 1 && fiducial.X == _plxFile.Panel.Fiducials[i].X && fiducial.Y == _plxFile.Panel.Fiducials[i].Y)
                        {
                            samePositionAsEarlier = true;
                            break;
                        }
                    }
                    if (!samePositionAsEarlier)
                    {
                        int fontSize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                        System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(fiducial.NumberId.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, fontSize + 200, _textBrush);
                        int left = (int)((fiducial.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int right = (int)((fiducial.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int top = (int)((fiducial.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int bottom = (int)((fiducial.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        top = (int)_coorSysReferencePt.Y - top;
                        bottom = (int)_coorSysReferencePt.Y - bottom;
                        left -= (int)_coorSysReferencePt.X;
                        right -= (int)_coorSysReferencePt.X;
                        // Same label placement as for local fiducials: one half marker width left
                        // of the marker, vertically centred.
                        System.Windows.Media.Geometry geometry = formattedText.BuildGeometry(new System.Windows.Point(left - (right - left) / 2 - formattedText.Width / 2.0, top - (top - bottom) / 2));
                        System.Windows.Media.CombinedGeometry combinedGeometry = new System.Windows.Media.CombinedGeometry(System.Windows.Media.GeometryCombineMode.Xor, fiducial.DisplayFiducial, geometry);
                        fiducial.DisplayFiducial = combinedGeometry;
                    }
                    _allDisplayGlobalFiducials[displayIndex] = fiducial.DisplayFiducial;
                }
            }
            catch (System.Exception myException)
            {
                System.Windows.MessageBox.Show(message3 + myException.Message);
            }
        }
        private void OnButtonClick_AddNewGlobalFiducial(object sender, System.Windows.RoutedEventArgs e)
        {
            // The list is created on the first add and bound to the grid, so the grid shows the
            // same list the panel holds.
            if (_plxFile.Panel.Fiducials == null)
            {
                _plxFile.Panel.Fiducials = new System.Collections.Generic.List<JPBusinessLayerM.Plx.PlxFiducialViewModel>();
                DataGrid_PlxGlobalFiducial.ItemsSource = _plxFile.Panel.Fiducials;
            }
            // NumberId is 1-based and equals the position in the list after the add. For example,
            // with three existing marks the new one gets 4.
            int count = _plxFile.Panel.Fiducials.Count;
            EvtaRix.DataLayer.Fiducial fiducial = new EvtaRix.DataLayer.Fiducial();
            fiducial.X = 0;
            fiducial.Y = 0;
            // A new mark starts at 0,0 on board 0 and is then edited in the grid.
            JPBusinessLayerM.Plx.PlxFiducialViewModel plxFiducialViewModel = new JPBusinessLayerM.Plx.PlxFiducialViewModel(new JPBusinessLayerM.Plx.PlxFiducial { BoardId = new int?(0), Fiducial = fiducial });
            plxFiducialViewModel.NumberId = count + 1;
            // The handler is attached before the mark joins the list, so edits made right away
            // through the grid already redraw it.
            plxFiducialViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_GlobalFiducialPropertyChangeEvent);
            _plxFile.Panel.Fiducials.Add(plxFiducialViewModel);
            DataGrid_PlxGlobalFiducial.CommitEdit();
            DataGrid_PlxGlobalFiducial.Items.Refresh();
            _RedrawFiducial(plxFiducialViewModel);
            // DisplayFiducial is read after _RedrawFiducial runs so the list holds the geometry
            // just built.
            _allDisplayGlobalFiducials.Add(plxFiducialViewModel.DisplayFiducial);
        }
        private void OnButtonClick_DeleteGlobalFiducial(object sender, System.Windows.RoutedEventArgs e)
        {
            // The selection is copied first, because removing items while enumerating
            // SelectedItems directly would change it mid-loop.
            System.Collections.Generic.List<JPBusinessLayerM.Plx.PlxFiducialViewModel> list = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<JPBusinessLayerM.Plx.PlxFiducialViewModel>(DataGrid_PlxGlobalFiducial.SelectedItems));
            if (list == null)
            {
                return;
            }
            foreach (JPBusinessLayerM.Plx.PlxFiducialViewModel item in list)
            {
                // The geometry is removed before the model, because it is matched by reference
                // through the model's DisplayFiducial.
                _allDisplayGlobalFiducials.Remove(item.DisplayFiducial);
                _plxFile.Panel.Fiducials.Remove(item);
                DataGrid_PlxGlobalFiducial.CommitEdit();
                DataGrid_PlxGlobalFiducial.Items.Refresh();
            }
        }
        private void OnButtonClick_AddNewLocalFiducial(object sender, System.Windows.RoutedEventArgs e)
        {
            // Local numbering follows the rows shown in the local grid, not the fiducial count of
            // any one board.
            int count = DataGrid_PlxLocalFiducial.Items.Count;
            EvtaRix.DataLayer.Fiducial fiducial = new EvtaRix.DataLayer.Fiducial();
            fiducial.X = 0;
            fiducial.Y = 0;
            JPBusinessLayerM.Plx.PlxFiducialViewModel plxFiducialViewModel = new JPBusinessLayerM.Plx.PlxFiducialViewModel(new JPBusinessLayerM.Plx.PlxFiducial { BoardId = new int?(1), Fiducial = fiducial });
            plxFiducialViewModel.NumberId = count + 1;
            plxFiducialViewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_LocalFiducialPropertyChangeEvent);
            // New local marks always go to the first board (BoardId 1: Delete finds the board by
            // BoardIndex). Changing BoardId afterwards moves them to another board.
            _plxFile.Panel.Boards[0].Fiducials.Add(plxFiducialViewModel);
            // The mark is also added to _allLocalFiducials alongside the board's own list.
            _allLocalFiducials.Add(plxFiducialViewModel);
            DataGrid_PlxLocalFiducial.CommitEdit();
            DataGrid_PlxLocalFiducial.Items.Refresh();
            _RedrawFiducial(plxFiducialViewModel);
            _allDisplayLocalFiducials.Add(plxFiducialViewModel.DisplayFiducial);
        }
    }
}
