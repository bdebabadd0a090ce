namespace JPGui.CustomUC
{
    public partial class LiveCadVisualizer : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector
    {
        private void _DrawRuller()
        {
            if ((object)RullerGeometryDrawing.Geometry == null)
            {
                RullerGeometryDrawing.Geometry = (System.Windows.Media.Geometry)(new System.Windows.Media.GeometryGroup());
            }
            System.Windows.Media.GeometryGroup geometryGroup = (System.Windows.Media.GeometryGroup)RullerGeometryDrawing.Geometry;
            System.Windows.Media.GeometryGroup geometry = geometryGroup;
            // A new group is built and assigned at the end, so the previous ruler is dropped as a
            // whole and repeated calls never pile up lines.
            geometry = new System.Windows.Media.GeometryGroup();
            JPBusinessLayerM.Core.CartesianRect panelBound = _plxFile.Panel.PanelBound;
            // The panel bound is in microns. Screen X is micron·PixelPerMicron minus the reference
            // X. Screen Y is the reference Y minus micron·PixelPerMicron, so +Y points up on
            // screen.
            System.Windows.Rect rect = new System.Windows.Rect((double)(int)(((double)panelBound.X * PixelPerMicron) - _coorSysReferencePt.X), (double)(int)(_coorSysReferencePt.Y - ((double)panelBound.Y * PixelPerMicron)), (double)panelBound.Width, (double)panelBound.Height);
            // num is how far the rulers sit outside the panel edge, and num2 is the half length of
            // each tick. Both are in drawing units, so they are not scaled by PixelPerMicron.
            double num = 500.0;
            double num2 = 150.0;
            // This is the horizontal ruler, drawn num below the panel's lower edge (Y − Height).
            // It starts num left of the panel and ends num right of it.
            System.Windows.Point point1 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - num) - _coorSysReferencePt.X, (_coorSysReferencePt.Y + num) - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron));
            System.Windows.Point point2 = new System.Windows.Point((((double)(panelBound.X + panelBound.Width) * PixelPerMicron) - _coorSysReferencePt.X) + num, (_coorSysReferencePt.Y + num) - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point1, point2));
            // The tick at the panel's right edge spans num2 above and below the ruler line.
            // point5/point6 below make the matching tick at the left edge.
            System.Windows.Point point3 = new System.Windows.Point((((double)(panelBound.X + panelBound.Width) * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + num) - num2) - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron));
            System.Windows.Point point4 = new System.Windows.Point((((double)(panelBound.X + panelBound.Width) * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + num) + num2) - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point3, point4));
            System.Windows.Point point5 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + num) - num2) - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron));
            System.Windows.Point point6 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - _coorSysReferencePt.X), ((_coorSysReferencePt.Y + num) + num2) - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point5, point6));
            double num3 = num2 * 2.0;
            double num4 = num2 * 2.0;
            // These two strokes start at the ruler's right end and slant back by 2·num2 to the
            // tick's top and bottom Y. Together they form the +X arrowhead.
            System.Windows.Point point7 = new System.Windows.Point(point2.X, point2.Y);
            System.Windows.Point point8 = new System.Windows.Point(point2.X - num3, point4.Y);
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point7, point8));
            System.Windows.Point point9 = new System.Windows.Point(point2.X, point2.Y);
            System.Windows.Point point10 = new System.Windows.Point(point9.X - num3, point3.Y);
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point9, point10));
            System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText("0", System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry geometry2 = formattedText.BuildGeometry(new System.Windows.Point(point5.X - (num2 / 2.0), point5.Y + (num2 * 3.0)));
            geometry.Children.Add(geometry2);
            // The width label is in millimetres, rounded to two places. For example, 123456 µm
            // becomes 123.46 mm.
            double num5 = System.Math.Round((double)panelBound.Width / 1000.0, 2);
            System.Windows.FlowDirection dir = System.Windows.FlowDirection.LeftToRight;
            // The text uses the current culture, so the decimal separator in the label follows the
            // user's locale.
            formattedText = new System.Windows.Media.FormattedText((string)(num5.ToString() + " mm"), System.Threading.Thread.CurrentThread.CurrentCulture, dir, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry geometry3 = formattedText.BuildGeometry(new System.Windows.Point(point3.X - num3, point3.Y + (num2 * 3.0)));
            geometry.Children.Add(geometry3);
            System.Windows.FlowDirection flowDirection = System.Windows.FlowDirection.LeftToRight;
            formattedText = new System.Windows.Media.FormattedText("+X-axis", System.Threading.Thread.CurrentThread.CurrentCulture, flowDirection, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry geometry4 = formattedText.BuildGeometry(new System.Windows.Point(point2.X + num2, point2.Y - 100.0));
            geometry.Children.Add(geometry4);
            // The vertical ruler sits num left of the panel. It runs from the lower edge (Y −
            // Height) up num past the upper edge (Y).
            System.Windows.Point point13 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - num) - _coorSysReferencePt.X, (_coorSysReferencePt.Y + num) - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron));
            System.Windows.Point point14 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - num) - _coorSysReferencePt.X, (_coorSysReferencePt.Y - num) - ((double)panelBound.Y * PixelPerMicron));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point13, point14));
            System.Windows.Point point15 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - num) - num2 - _coorSysReferencePt.X, (_coorSysReferencePt.Y - ((double)panelBound.Y * PixelPerMicron)));
            System.Windows.Point point16 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - num) + num2 - _coorSysReferencePt.X, (_coorSysReferencePt.Y - ((double)panelBound.Y * PixelPerMicron)));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point15, point16));
            System.Windows.Point point17 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - num) - num2 - _coorSysReferencePt.X, (_coorSysReferencePt.Y - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron)));
            System.Windows.Point point18 = new System.Windows.Point((((double)panelBound.X * PixelPerMicron) - num) + num2 - _coorSysReferencePt.X, (_coorSysReferencePt.Y - (((double)panelBound.Y - (double)panelBound.Height) * PixelPerMicron)));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point17, point18));
            // These two strokes run from the ruler's top end down 2·num2 to either side of the top
            // tick. Together they form the +Y arrowhead.
            System.Windows.Point point19 = new System.Windows.Point(point14.X, point14.Y);
            System.Windows.Point point20 = new System.Windows.Point(point16.X, point14.Y + (num2 * 2.0));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point19, point20));
            System.Windows.Point point21 = new System.Windows.Point(point14.X, point14.Y);
            System.Windows.Point point22 = new System.Windows.Point(point15.X, point14.Y + (num2 * 2.0));
            geometry.Children.Add((System.Windows.Media.Geometry)new System.Windows.Media.LineGeometry(point21, point22));
            System.Windows.FlowDirection flowDirection2 = System.Windows.FlowDirection.LeftToRight;
            formattedText = new System.Windows.Media.FormattedText("0", System.Threading.Thread.CurrentThread.CurrentCulture, flowDirection2, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry geometry5 = formattedText.BuildGeometry(new System.Windows.Point(point17.X - (num2 * 2.0), point17.Y - 100.0));
            geometry.Children.Add(geometry5);
            double num6 = System.Math.Round((double)panelBound.Height / 1000.0, 2);
            System.Windows.FlowDirection flowDirection3 = System.Windows.FlowDirection.LeftToRight;
            formattedText = new System.Windows.Media.FormattedText((string)(num6.ToString() + " mm"), System.Threading.Thread.CurrentThread.CurrentCulture, flowDirection3, _textTypeFace, 200.0, _textBrush);
            double num7 = num2 * 2.0;
            // Subtracting the text width right-aligns the height label so it ends 2·num2 left of
            // the tick, whatever its length.
            System.Windows.Media.Geometry geometry6 = formattedText.BuildGeometry(new System.Windows.Point((point15.X - num7) - formattedText.Width, point15.Y - 100.0));
            geometry.Children.Add(geometry6);
            System.Windows.FlowDirection flowDirection4 = System.Windows.FlowDirection.LeftToRight;
            formattedText = new System.Windows.Media.FormattedText("+Y-axis", System.Threading.Thread.CurrentThread.CurrentCulture, flowDirection4, _textTypeFace, 200.0, _textBrush);
            System.Windows.Media.Geometry geometry7 = formattedText.BuildGeometry(new System.Windows.Point(point14.X - (num2 * 2.0), point14.Y - (num2 * 2.0)));
            geometry.Children.Add(geometry7);
            geometry.FillRule = System.Windows.Media.FillRule.Nonzero;
            RullerGeometryDrawing.Geometry = (System.Windows.Media.Geometry)geometry;
        }
        private void _DrawOrigin()
        {
            if ((object)OriginGeometryDrawing.Geometry == null)
            {
                OriginGeometryDrawing.Geometry = (System.Windows.Media.Geometry)(new System.Windows.Media.GeometryGroup());
            }
            System.Windows.Media.GeometryGroup geometryGroup = (System.Windows.Media.GeometryGroup)OriginGeometryDrawing.Geometry;
            System.Windows.Media.GeometryGroup geometry = geometryGroup;
            // The origin marker is rebuilt from scratch each call, like the ruler.
            geometry = new System.Windows.Media.GeometryGroup();
            // The marker is a 5000 µm circle centred on micron 0,0. The corners start at ±2500.
            int num3 = (int)(-((double)5000 * 0.5));
            int num4 = (int)((double)5000 * 0.5);
            int num1 = (int)((double)5000 * 0.5);
            int num2 = (int)(-((double)5000 * 0.5));
            // When a background image is loaded, both corners first go through _affineMatrix and
            // only then are scaled and flipped. Without an image they are only scaled and flipped.
            if ((object)ImageTuning.ImageSource != null)
            {
                System.Windows.Point point1 = _affineMatrix.Transform(new System.Windows.Point((double)num3, (double)num1));
                num3 = (int)point1.X;
                num1 = (int)point1.Y;
                System.Windows.Point point2 = _affineMatrix.Transform(new System.Windows.Point((double)num4, (double)num2));
                num4 = (int)point2.X;
                num2 = (int)point2.Y;
                num1 = (int)((double)num1 * PixelPerMicron);
                num2 = (int)((double)num2 * PixelPerMicron);
                num3 = (int)((double)num3 * PixelPerMicron);
                num4 = (int)((double)num4 * PixelPerMicron);
                // Y is flipped against the reference point, the same way as every other layer, so
                // the origin lines up with the parts.
                num1 = (int)_coorSysReferencePt.Y - num1;
                num2 = (int)_coorSysReferencePt.Y - num2;
                num3 -= (int)_coorSysReferencePt.X;
                num4 -= (int)_coorSysReferencePt.X;
            }
            else
            {
                num3 = (int)((double)num3 * PixelPerMicron);
                num4 = (int)((double)num4 * PixelPerMicron);
                num1 = (int)((double)num1 * PixelPerMicron);
                num2 = (int)((double)num2 * PixelPerMicron);
                num1 = (int)_coorSysReferencePt.Y - num1;
                num2 = (int)_coorSysReferencePt.Y - num2;
                num3 -= (int)_coorSysReferencePt.X;
                num4 -= (int)_coorSysReferencePt.X;
            }
            System.Windows.Rect rect = new System.Windows.Rect(new System.Windows.Point((double)num3, (double)num1), new System.Windows.Point((double)num4, (double)num2));
            System.Windows.Media.EllipseGeometry ellipseGeometry = new System.Windows.Media.EllipseGeometry(rect);
            // Each crosshair arm reaches four marker diameters (20000 µm) from the circle's
            // centre, scaled to drawing units.
            int num5 = (int)((double)5000 * 4.0 * PixelPerMicron);
            System.Windows.Media.LineGeometry lineGeometry1;
            System.Windows.Media.LineGeometry lineGeometry2;
            lineGeometry1 = new System.Windows.Media.LineGeometry(new System.Windows.Point(ellipseGeometry.Center.X - num5, ellipseGeometry.Center.Y), new System.Windows.Point(ellipseGeometry.Center.X + num5, ellipseGeometry.Center.Y));
            lineGeometry2 = new System.Windows.Media.LineGeometry(new System.Windows.Point(ellipseGeometry.Center.X, ellipseGeometry.Center.Y - num5), new System.Windows.Point(ellipseGeometry.Center.X, ellipseGeometry.Center.Y + num5));
            geometry.Children.Add((System.Windows.Media.Geometry)ellipseGeometry);
            geometry.Children.Add((System.Windows.Media.Geometry)lineGeometry1);
            geometry.Children.Add((System.Windows.Media.Geometry)lineGeometry2);
            geometry.FillRule = System.Windows.Media.FillRule.Nonzero;
            OriginGeometryDrawing.Geometry = (System.Windows.Media.Geometry)geometry;
        }
        private void _DrawSkipComponent()
        {
            // A fresh collection is made on every call. Crosses for parts that are no longer
            // skipped vanish, and the collection is then handed to the group's Children.
            _skipDisplayComponents = new System.Windows.Media.GeometryCollection();
            if ((object)SkipComponentGeometryDrawing.Geometry == null)
            {
                SkipComponentGeometryDrawing.Geometry = (System.Windows.Media.Geometry)(new System.Windows.Media.GeometryGroup());
            }
            if ((object)GeometryGroup_SkipComponent == null)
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
            int num1 = c.ComponentBound.Left;
            int num2 = c.ComponentBound.Right;
            int num3 = c.ComponentBound.Top;
            int num4 = c.ComponentBound.Bottom;

            num1 = (int)(num1 * PixelPerMicron);
            num2 = (int)(num2 * PixelPerMicron);
            num3 = (int)(num3 * PixelPerMicron);
            num4 = (int)(num4 * PixelPerMicron);

            // num pads the cross outward on every side. At 0 the cross meets the bound's corners
            // exactly.
            int num = 0;
            num3 = (int)((int)_coorSysReferencePt.Y - num3 + (int)num);
            num4 = (int)((int)_coorSysReferencePt.Y - num4 - (int)num);
            num1 = (int)(num1 - (int)_coorSysReferencePt.X - (int)num);
            num2 = (int)(num2 - (int)_coorSysReferencePt.X + (int)num);
            System.Windows.Point point1 = new System.Windows.Point((double)num1, (double)num3);
            System.Windows.Point point2 = new System.Windows.Point((double)num2, (double)num4);
            System.Windows.Media.LineGeometry lineGeometry1 = new System.Windows.Media.LineGeometry(point1, point2);
            System.Windows.Media.LineGeometry lineGeometry2 = new System.Windows.Media.LineGeometry(new System.Windows.Point((double)num1, (double)num4), new System.Windows.Point((double)num2, (double)num3));
            _skipDisplayComponents.Add((System.Windows.Media.Geometry)lineGeometry1);
            _skipDisplayComponents.Add((System.Windows.Media.Geometry)lineGeometry2);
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
                            int int1_1 = _coorSysBound.Right - _coorSysBound.Left;
                            int int1_2 = _coorSysBound.Top - _coorSysBound.Bottom;
                            int1_1 = (int)((double)int1_1 * PixelPerMicron);
                            int1_2 = (int)((double)int1_2 * PixelPerMicron);
                            _coorSys.InitCoordinateSystem(int1_1, int1_2, int1_1, int1_2, displayRectangle.ActualWidth, displayRectangle.ActualHeight);
                        }
                        // These redraws run after InitCoordinateSystem because each of them reads
                        // the new reference point.
                        _DrawOrigin();
                        _RedrawPanel(_plxFile.Panel);
                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            JPBusinessLayerM.Plx.PlxBoardViewModel plxBoardViewModel2 = _plxFile.Panel.Boards[i];
                            _RedrawBoard(plxBoardViewModel2);
                            if (plxBoardViewModel2.Components != null)
                            {
                                int count = plxBoardViewModel2.Components.Count;
                                for (int j = 0; j < count; j++)
                                {
                                    JPBusinessLayerM.Plx.PlxComponentViewModel c = plxBoardViewModel2.Components[j];
                                    _RedrawComponent(c);
                                }
                            }
                        }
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
                    JPBusinessLayerM.Plx.PlxFiducialViewModel plxFiducialViewModel1 = (JPBusinessLayerM.Plx.PlxFiducialViewModel)sender;
                    // The index is looked up before _RedrawFiducial runs, because that call
                    // replaces DisplayFiducial and the old geometry is the one stored in the list.
                    int int1 = _allDisplayLocalFiducials.IndexOf(plxFiducialViewModel1.DisplayFiducial);
                    _RedrawFiducial(plxFiducialViewModel1);
                    bool flag = false;
                    // The loop looks for an earlier panel fiducial, NumberId below this one's, at
                    // the same X,Y. If one is found, the number label is left off so stacked marks
                    // do not print overlapping text.
                    for (int i = 0; _plxFile.Panel.Fiducials != null && i < plxFiducialViewModel1.NumberId && i < _plxFile.Panel.Fiducials.Count; i++)
                    {
                        if (plxFiducialViewModel1.NumberId != i + 1 && plxFiducialViewModel1.X == _plxFile.Panel.Fiducials[i].X && plxFiducialViewModel1.Y == _plxFile.Panel.Fiducials[i].Y)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        // The label size is the font-size selection plus 200. A non-numeric
                        // selection makes Parse throw, which the catch below reports.
                        int int2 = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                        System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(plxFiducialViewModel1.NumberId.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, System.Convert.ToDouble((int)unchecked(int2 + 200)), _textBrush);
                        int int2_1 = (int)((plxFiducialViewModel1.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int num1 = (int)((plxFiducialViewModel1.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int num2 = (int)((plxFiducialViewModel1.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int num3 = (int)((plxFiducialViewModel1.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        num2 = (int)_coorSysReferencePt.Y - num2;
                        num3 = (int)_coorSysReferencePt.Y - num3;
                        int2_1 -= (int)_coorSysReferencePt.X;
                        num1 -= (int)_coorSysReferencePt.X;
                        // This places the label one half marker width to the left of the marker
                        // and at its vertical centre.
                        System.Windows.Media.Geometry geometry = formattedText.BuildGeometry(new System.Windows.Point(System.Convert.ToDouble(unchecked(int2_1 - (num1 - int2_1) / 2 - formattedText.Width / 2.0)), System.Convert.ToDouble(num2 - (num2 - num3) / 2)));
                        // Xor cuts the digit out of the marker shape so the number shows even
                        // where the two overlap.
                        System.Windows.Media.CombinedGeometry combinedGeometry = new System.Windows.Media.CombinedGeometry(System.Windows.Media.GeometryCombineMode.Xor, plxFiducialViewModel1.DisplayFiducial, geometry);
                        plxFiducialViewModel1.DisplayFiducial = (System.Windows.Media.Geometry)combinedGeometry;
                    }
                    // The display list slot is updated in place so the draw order of the other
                    // fiducials stays the same.
                    _allDisplayLocalFiducials[int1] = plxFiducialViewModel1.DisplayFiducial;
                    return;
                }
                // A BoardId change moves the fiducial out of whichever board currently holds it
                // and into another board's list.
                if (e.PropertyName == "BoardId")
                {
                    JPBusinessLayerM.Plx.PlxFiducialViewModel plxFiducialViewModel2 = (JPBusinessLayerM.Plx.PlxFiducialViewModel)sender;
                    foreach (JPBusinessLayerM.Plx.PlxBoardViewModel plxBoardViewModel in _plxFile.Panel.Boards)
                    {
                        int int3 = plxBoardViewModel.Fiducials.IndexOf(plxFiducialViewModel2);
                        if (int3 >= 0)
                        {
                            plxBoardViewModel.Fiducials.Remove(plxFiducialViewModel2);
                            int3 = plxFiducialViewModel2.BoardIndex;
                            // Empty boards are appended until the target index exists, so the Add
                            // below cannot go out of range.
                            if (_plxFile.Panel.Boards.Count <= int3)
                            {
                                for (int int4 = _plxFile.Panel.Boards.Count; int4 <= int3; int4++)
                                {
                                    _plxFile.Panel.Boards.Add(new JPBusinessLayerM.Plx.PlxBoardViewModel());
                                }
                            }
                            _plxFile.Panel.Boards[int3].Fiducials.Add(plxFiducialViewModel2);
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
                    JPBusinessLayerM.Plx.PlxFiducialViewModel plxFiducialViewModel = (JPBusinessLayerM.Plx.PlxFiducialViewModel)sender;
                    int int1 = _allDisplayGlobalFiducials.IndexOf(plxFiducialViewModel.DisplayFiducial);
                    _RedrawFiducial(plxFiducialViewModel);
                    bool flag = false;

                    // Same duplicate-position test as for local fiducials: the label is skipped
                    // when an earlier fiducial sits at the same point.
                    for (int i = 0; i < plxFiducialViewModel.NumberId; i++)
                    {
                        if (plxFiducialViewModel.NumberId != i + 1 && plxFiducialViewModel.X == _plxFile.Panel.Fiducials[i].X && plxFiducialViewModel.Y == _plxFile.Panel.Fiducials[i].Y)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        int int2  = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                        System.Windows.Media.FormattedText formattedText = new System.Windows.Media.FormattedText(plxFiducialViewModel.NumberId.ToString(), System.Threading.Thread.CurrentThread.CurrentCulture, System.Windows.FlowDirection.LeftToRight, _textTypeFace, System.Convert.ToDouble(int2 + 200), _textBrush);
                        int int3 = (int)((plxFiducialViewModel.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int int4 = (int)((plxFiducialViewModel.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int int5 = (int)((plxFiducialViewModel.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int int6 = (int)((plxFiducialViewModel.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int5 = (int)_coorSysReferencePt.Y - int5;
                        int6 = (int)_coorSysReferencePt.Y - int6;
                        int3 -= (int)_coorSysReferencePt.X;
                        int4 -= (int)_coorSysReferencePt.X;
                        // Same label placement as for local fiducials: one half marker width left
                        // of the marker, vertically centred.
                        System.Windows.Media.Geometry geometry = formattedText.BuildGeometry(new System.Windows.Point(System.Convert.ToDouble(unchecked(int3 - (int4 - int3) / 2 - formattedText.Width / 2.0)), System.Convert.ToDouble(int5 - (int5 - int6) / 2)));
                        System.Windows.Media.CombinedGeometry combinedGeometry = new System.Windows.Media.CombinedGeometry(System.Windows.Media.GeometryCombineMode.Xor, plxFiducialViewModel.DisplayFiducial, geometry);
                        plxFiducialViewModel.DisplayFiducial = (System.Windows.Media.Geometry)combinedGeometry;
                    }
                    _allDisplayGlobalFiducials[int1] = plxFiducialViewModel.DisplayFiducial;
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
            EvtaRix.DataLayer.Fiducial fiducial1 = new EvtaRix.DataLayer.Fiducial();
            fiducial1.X = 0;
            fiducial1.Y = 0;
            EvtaRix.DataLayer.Fiducial fiducial2 = fiducial1;
            // A new mark starts at 0,0 on board 0 and is then edited in the grid.
            JPBusinessLayerM.Plx.PlxFiducialViewModel plxFiducialViewModel = new JPBusinessLayerM.Plx.PlxFiducialViewModel(new JPBusinessLayerM.Plx.PlxFiducial { BoardId = new int?(0), Fiducial = fiducial2 });
            plxFiducialViewModel.NumberId = count
                                + 1;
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
            EvtaRix.DataLayer.Fiducial fiducial1 = new EvtaRix.DataLayer.Fiducial();
            fiducial1.X = 0;
            fiducial1.Y = 0;
            EvtaRix.DataLayer.Fiducial fiducial2 = fiducial1;
            JPBusinessLayerM.Plx.PlxFiducialViewModel plxFiducialViewModel = new JPBusinessLayerM.Plx.PlxFiducialViewModel(new JPBusinessLayerM.Plx.PlxFiducial { BoardId = new int?(1), Fiducial = fiducial2 });
            plxFiducialViewModel.NumberId = count
                                + 1;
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
