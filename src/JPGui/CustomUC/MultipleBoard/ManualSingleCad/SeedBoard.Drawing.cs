/*
 * Turns the panel, boards, components, fiducials and guide marks of a loaded panel file into WPF
 * geometries for drawing. Every position is read in microns, scaled by PixelPerMicron, mirrored on
 * Y so that up on the board is up on screen, and shifted by _coorSysReferencePt; both values must
 * be set before any draw call. The _Draw methods rebuild whole GeometryCollections and assign them
 * to the canvas GeometryGroups. The _Redraw methods refresh one view model's cached geometry,
 * reusing the existing geometry object where there is one. _RedrawComponent also swaps the new
 * reference-designator geometry into two shared label lists.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Core;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    /// <summary>
    /// Interaction logic for SeedBoard.xaml
    /// </summary>
    public partial class SeedBoard : UserControl, IWizardWindow
    {
        #region User Control Method
        ///// <summary>
        ///// Refresh the displayed geometry of a component.
        ///// </summary>
        ///// <param name="c"></param>
        private void _RedrawComponent(PlxComponentViewModel c)
        {
            // Edges are read in microns and scaled to pixels; the reference point is already in
            // pixels, so it is subtracted after scaling. Example: Left=12000, PixelPerMicron=0.05
            // and reference X=100 give x = 600 - 100 = 500.
            int x = c.ComponentBound.Left;
            int X = c.ComponentBound.Right;
            int y = c.ComponentBound.Top;
            int Y = c.ComponentBound.Bottom;

            //Convert Micron to Pixel and minus refence point
            x = (int)(x * PixelPerMicron);
            X = (int)(X * PixelPerMicron);
            y = (int)(y * PixelPerMicron);
            Y = (int)(Y * PixelPerMicron);

            //Must get Y axient change to from down to up
            y = (int)(this._coorSysReferencePt.Y) - y;
            Y = (int)(this._coorSysReferencePt.Y) - Y;

            //Minus Refernece Point
            x -= (int)(this._coorSysReferencePt.X);
            X -= (int)(this._coorSysReferencePt.X);

            //Draw component
            Rect rect = new Rect(new Point(x, y), new Point(X, Y));

            // The existing geometry object is reused and only its Rect and Transform change, so
            // references to it held elsewhere keep showing the redrawn shape. A new object is
            // created only when none exists yet.
            if (c.DisplayGeometry == null)
                c.DisplayGeometry = new RectangleGeometry();
            RectangleGeometry rg = c.DisplayGeometry as RectangleGeometry;
            rg.Rect = rect;
            // The rectangle's centre is the pivot for all three rotations (body, corner dot and
            // label), so they turn together by c.Orientation degrees.
            double centerX = rect.Left + rect.Width * 0.5;
            double centerY = rect.Top + rect.Height * 0.5;
            rg.Transform = new RotateTransform(c.Orientation, centerX, centerY);
            c.DisplayGeometry = rg;

            //Draw rect to indicate component corner
            int w = X - x;
            int h = Y - y;
            double dd = Math.Min(w, h);
            dd = dd * 0.1;
            if (c.DisplayOrientation == null)
                c.DisplayOrientation = new EllipseGeometry();
            EllipseGeometry eg = c.DisplayOrientation as EllipseGeometry;
            eg.Center = new Point(x + dd * 2, Y - dd * 2);
            eg.RadiusX = dd;
            eg.RadiusY = dd;
            eg.Transform = new RotateTransform(c.Orientation, centerX, centerY);
            c.DisplayOrientation = eg;

            //Draw RefDes
            int fontSize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
            FormattedText formattedText = new FormattedText(c.ReferenceDesignator,
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                this._textTypeFace,
                fontSize, this._textBrush);
            if (c.DisplayRefdes == null)
            {
                c.DisplayRefdes = new PathGeometry();
                Geometry textGeom = c.DisplayRefdes;
                // The origin centres the label's box on the component: the centre minus half the
                // text width and height. Example: x=500, X=700 and a text width of 40 give an
                // origin x of 500+100-20 = 580. (X - x) / 2 is integer division.
                textGeom = formattedText.BuildGeometry(new Point(x + (X - x) / 2 - (formattedText.Width) / 2d, y + (Y - y) / 2 - (formattedText.Height) / 2d));
                textGeom.Transform = new RotateTransform(c.Orientation, centerX, centerY);
                c.DisplayRefdes = textGeom;

                // On first creation the label is only stored on the component, and neither cached
                // collection is touched.
                return;
            }
            //Replace the drawing display in canvas.
            int index = this._allCacheComponentRefdes.IndexOf(c.DisplayRefdes);
            int ind = this._displayedComponentRefdes.IndexOf(c.DisplayRefdes);

            Geometry textGeom2 = c.DisplayRefdes;
            textGeom2 = formattedText.BuildGeometry(new Point(x + (X - x) / 2 - (formattedText.Width) / 2d, y + (Y - y) / 2 - (formattedText.Height) / 2d));
            textGeom2.Transform = new RotateTransform(c.Orientation, centerX, centerY);
            c.DisplayRefdes = textGeom2;
            // If the old label is missing from the full cache, the component keeps its new label,
            // neither collection changes, and message1 is shown. A label that is cached but not
            // displayed (ind == -1) is updated only in the cache.
            if (index == -1)
            {
                MessageBox.Show(message1);
                return;
            }
            this._allCacheComponentRefdes[index] = c.DisplayRefdes;
            if (ind != -1)
            {
                this._displayedComponentRefdes[ind] = c.DisplayRefdes;
            }
        }

        /// <summary>
        /// If Boards is null this returns before anything is drawn, global fiducials included, and
        /// the groups keep their previous children.
        /// </summary>
        private void _DrawFiducials()
        {
            if (_plxFile.Panel.Boards == null)
                return;
            //Draw global fiducial
            this._allDisplayGlobalFiducials = new GeometryCollection();
            // A null global list leaves the group with a fresh, empty collection.
            if (_plxFile.Panel.Fiducials != null)
            {

                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; ++i)
                {
                    PlxFiducialViewModel fiducial = _plxFile.Panel.Fiducials[i];
                    this._RedrawFiducial(fiducial);
                    this._allDisplayGlobalFiducials.Add(fiducial.DisplayFiducial);
                }
            }
            this.GeometryGroup_GlobalFiducial.Children = this._allDisplayGlobalFiducials;

            //Draw local fiducial
            this._allDisplayLocalFiducials = new GeometryCollection();
            // Local fiducials of all boards go into one flat collection in board order; a board
            // with a null list adds nothing.
            for (int i = 0; i < _plxFile.Panel.Boards.Count; ++i)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                if (board.Fiducials != null)
                    for (int j = 0; j < board.Fiducials.Count; ++j)
                    {
                        PlxFiducialViewModel fiducial = board.Fiducials[j];
                        this._RedrawFiducial(fiducial);
                        this._allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                    }
            }
            this.GeometryGroup_LocalFiducial.Children = this._allDisplayLocalFiducials;
        }

        private void _RedrawFiducial(PlxFiducialViewModel f)
        {
            // The fiducial fills a square DefaultDisplayFiducialSize wide, centred on (f.X, f.Y)
            // in microns. y takes the upper edge (+half) because that edge becomes the smaller
            // screen coordinate after the Y mirror.
            int x = (int)((f.X - (DefaultDisplayFiducialSize * 0.5)) * PixelPerMicron);
            int X = (int)((f.X + (DefaultDisplayFiducialSize * 0.5)) * PixelPerMicron);
            int y = (int)((f.Y + (DefaultDisplayFiducialSize * 0.5)) * PixelPerMicron);
            int Y = (int)((f.Y - (DefaultDisplayFiducialSize * 0.5)) * PixelPerMicron);

            //Must get Y axient change to from down to up
            y = (int)(this._coorSysReferencePt.Y) - y;
            Y = (int)(this._coorSysReferencePt.Y) - Y;

            x -= (int)(this._coorSysReferencePt.X);
            X -= (int)(this._coorSysReferencePt.X);

            // size2 and size3 are insets of 15% and 35% of the size, in pixels. XOR of the outer
            // ellipse with the 15% one leaves a ring, and XOR with the 35% one adds a solid centre
            // dot. Example: 1000 µm at 0.1 px/µm gives a 100 px circle, a 70 px hole and a 30 px
            // dot.
            float size2 = DefaultDisplayFiducialSize * 0.15f * (float)PixelPerMicron;
            float size3 = DefaultDisplayFiducialSize * 0.35f * (float)PixelPerMicron;
            Rect rect1 = new Rect(new Point((double)x, (double)y), new Point((double)X, (double)Y));
            Rect rect2 = new Rect(new Point((double)(x + size2), (double)(y + size2)), new Point((double)(X - size2), (double)(Y - size2)));
            Rect rect3 = new Rect(new Point((double)(x + size3), (double)(y + size3)), new Point((double)(X - size3), (double)(Y - size3)));
            Geometry g = new EllipseGeometry(rect1);
            CombinedGeometry combineG2 = new CombinedGeometry(GeometryCombineMode.Xor, g, new EllipseGeometry(rect2));
            CombinedGeometry combineG3 = new CombinedGeometry(GeometryCombineMode.Xor, combineG2, new EllipseGeometry(rect3));
            f.DisplayFiducial = combineG3;
        }

        /// <summary>
        /// Draw Board
        /// </summary>
        private void _DrawBoard()
        {
            // Panel.Boards must be non-null here. Each board is refreshed in place and collected
            // in list order into a new collection that replaces the group's children.
            this._allDisplayBoards = new GeometryCollection();
            for (int index = 0; index < _plxFile.Panel.Boards.Count; index++)
            {
                PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[index];
                this._RedrawBoard(plxBoard);
                this._allDisplayBoards.Add(plxBoard.DisplayGeometry);
            }
            this.GeometryGroup_Board.Children = this._allDisplayBoards;
        }

        /// <summary>
        /// Redraw a board.
        /// </summary>
        /// <param name="plxBoard"></param>
        private void _RedrawBoard(PlxBoardViewModel plxBoard)
        {
            //Convert Micron to Pixel and minus refence point
            int minX = (int)(plxBoard.BoardBound.X * PixelPerMicron - this._coorSysReferencePt.X);
            int minY = (int)(this._coorSysReferencePt.Y - plxBoard.BoardBound.Y * PixelPerMicron);
            int width = (int)(plxBoard.BoardBound.Width * PixelPerMicron);
            int height = (int)(plxBoard.BoardBound.Height * PixelPerMicron);

            //Draw board
            Rect rect = new Rect(minX, minY, width, height);

            // Reused in the same way as the component geometry, so existing references stay valid.
            if (plxBoard.DisplayGeometry == null)
                plxBoard.DisplayGeometry = new RectangleGeometry();
            RectangleGeometry rg = plxBoard.DisplayGeometry as RectangleGeometry;
            rg.Rect = rect;
            plxBoard.DisplayGeometry = rg;
        }

        /// <summary>
        /// Draw Panel
        /// </summary>
        private void _DrawPanel()
        {
            // There is only one panel; its geometry is wrapped in a fresh single-item collection.
            this._allDisplayPanels = new GeometryCollection();
            this._RedrawPanel(_plxFile.Panel);
            this._allDisplayPanels.Add(_plxFile.Panel.DisplayGeometry);
            this.GeometryGroup_Panel.Children = this._allDisplayPanels;
        }

        /// <summary>
        /// Redraw a Panel.
        /// </summary>
        /// <param name="plxPanel"></param>
        private void _RedrawPanel(PlxPanelViewModel plxPanel)
        {
            //Convert Micron to Pixel and minus refence point
            int minX = (int)(plxPanel.PanelBound.X * PixelPerMicron - this._coorSysReferencePt.X);
            // Same mapping as _RedrawBoard, applied to PanelBound.
            int minY = (int)(this._coorSysReferencePt.Y - plxPanel.PanelBound.Y * PixelPerMicron);
            int width = (int)(plxPanel.PanelBound.Width * PixelPerMicron);
            int height = (int)(plxPanel.PanelBound.Height * PixelPerMicron);

            //Draw panel
            Rect rect = new Rect(minX, minY, width, height);

            if (plxPanel.DisplayGeometry == null)
                plxPanel.DisplayGeometry = new RectangleGeometry();
            RectangleGeometry rg = plxPanel.DisplayGeometry as RectangleGeometry;
            rg.Rect = rect;
            plxPanel.DisplayGeometry = rg;
        }

        private void _DrawBoardNo()
        {
            if (BoardNoGeometryDrawing.Geometry == null)
                BoardNoGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup arrowg = (GeometryGroup)ArrowTextGeometryDrawing.Geometry;
            this._allDisplayBoardsNo = new GeometryCollection();
            // Labels follow list order, because _RedrawBoardNo numbers them from the index plus
            // one; reordering Panel.Boards renumbers them.
            for (int index = 0; index < _plxFile.Panel.Boards.Count; index++)
            {
                PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[index];
                this._RedrawBoardNo(plxBoard, index);
                this._allDisplayBoardsNo.Add(plxBoard.DisplayTextGeometry);
            }
            this.GeometryGroup_BoardNo.Children = this._allDisplayBoardsNo;
        }
        private void _RedrawBoardNo(PlxBoardViewModel plxBoard, int boardIndex)
        {
            ////Convert Micron to Pixel and minus refence point
            int minX = (int)(plxBoard.BoardBound.Left * PixelPerMicron);
            int maxX = (int)(plxBoard.BoardBound.Right * PixelPerMicron);
            int minY = (int)(plxBoard.BoardBound.Top * PixelPerMicron);
            int maxY = (int)(plxBoard.BoardBound.Bottom * PixelPerMicron);

            //Must get Y axient change to from down to up
            minY = (int)(this._coorSysReferencePt.Y) - minY;
            maxY = (int)(this._coorSysReferencePt.Y) - maxY;

            minX -= (int)(this._coorSysReferencePt.X);
            maxX -= (int)(this._coorSysReferencePt.X);
            ////Draw canvas shape
            Rect shapeRect = new Rect(new Point(minX, minY), new Point(maxX, maxY));

            // The centre is truncated to whole pixels and is both the text anchor and the rotation
            // pivot.
            int centerX = (int)((shapeRect.Left + shapeRect.Right) * 0.5);
            int centerY = (int)((shapeRect.Top + shapeRect.Bottom) * 0.5);

            ////Draw BoardNo
            double fontSize = plxBoard.BoardBound.Height * PixelPerMicron;
            string boardNoString = (boardIndex + 1).ToString();
            FormattedText formattedText = new FormattedText(boardNoString,
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, fontSize, this._textBrush);
            if (plxBoard.DisplayGeometry == null)
                plxBoard.DisplayTextGeometry = new PathGeometry();
            Geometry textGeom = plxBoard.DisplayTextGeometry;
            // The text box is centred on the board; the zero-degree rotation keeps it upright.
            textGeom = formattedText.BuildGeometry(new System.Windows.Point(centerX - formattedText.Width / 2d, centerY - formattedText.Height / 2d));
            textGeom.Transform = new RotateTransform(0d, centerX, centerY);
            plxBoard.DisplayTextGeometry = textGeom;
        }

        private void _DrawArrow()
        {
            if (this.ArrowGeometryDrawing.Geometry == null)
                ArrowGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup g = (GeometryGroup)ArrowGeometryDrawing.Geometry;

            // The drawing's geometry is replaced by a group built from scratch on each call.
            g = new GeometryGroup();
            {
                CartesianRect pBound = _plxFile.Panel.PanelBound;
                double arrowWidth = 500d;
                // The arrow axis lies 2500 px (arrowWidth * 5, in pixels) left of the panel's left
                // edge. L = arrowLength is the panel height in pixels / 50.
                double arrowLength = pBound.Height * PixelPerMicron / 50;

                PathFigure pFigure = new PathFigure();
                pFigure.IsClosed = true;
                // The tip is at the panel's top edge. The head corners sit ±2L at 500+5L below the
                // tip, the shaft shoulders ±L at 500+3L, and the shaft ends ±L at 500 px below the
                // panel's bottom. The arrow therefore points up the screen, with a 4L-wide head
                // and a 2L-wide shaft. Example: a 1000 px panel gives L=20, an 80 px head and a 40
                // px shaft.
                pFigure.StartPoint = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - pBound.Y * PixelPerMicron);
                LineSegment lineSegment0 = new LineSegment();
                lineSegment0.Point = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X + arrowLength + arrowLength, this._coorSysReferencePt.Y + arrowWidth - pBound.Y * PixelPerMicron + arrowLength * 5);
                pFigure.Segments.Add(lineSegment0);


                LineSegment lineSegment1 = new LineSegment();
                lineSegment1.Point = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X + arrowLength, this._coorSysReferencePt.Y + arrowWidth - pBound.Y * PixelPerMicron + arrowLength * 3);
                pFigure.Segments.Add(lineSegment1);


                LineSegment lineSegment2 = new LineSegment();
                lineSegment2.Point = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X + arrowLength, this._coorSysReferencePt.Y + arrowWidth - (pBound.Y - pBound.Height) * PixelPerMicron);
                pFigure.Segments.Add(lineSegment2);

                LineSegment lineSegment3 = new LineSegment();
                lineSegment3.Point = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X - arrowLength, this._coorSysReferencePt.Y + arrowWidth - (pBound.Y - pBound.Height) * PixelPerMicron);
                pFigure.Segments.Add(lineSegment3);

                LineSegment lineSegment4 = new LineSegment();
                lineSegment4.Point = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X - arrowLength, this._coorSysReferencePt.Y + arrowWidth - pBound.Y * PixelPerMicron + arrowLength * 3);
                pFigure.Segments.Add(lineSegment4);

                LineSegment lineSegment5 = new LineSegment();
                lineSegment5.Point = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X - arrowLength - arrowLength, this._coorSysReferencePt.Y + arrowWidth - pBound.Y * PixelPerMicron + arrowLength * 5);
                pFigure.Segments.Add(lineSegment5);

                PathGeometry pg = new PathGeometry();
                pg.Figures = new PathFigureCollection();
                pg.Figures.Add(pFigure);
                g.Children.Add(pg);
                g.FillRule = FillRule.Nonzero;
                this.ArrowGeometryDrawing.Geometry = g;
            }
        }

        private void _DrawArrowText()
        {
            if (this.ArrowTextGeometryDrawing.Geometry == null)
                ArrowTextGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup g = (GeometryGroup)ArrowTextGeometryDrawing.Geometry;

            g = new GeometryGroup();
            {
                CartesianRect pBound = _plxFile.Panel.PanelBound;
                double arrowWidth = 500d;
                // The text height is the panel height in pixels / 35, so it scales with the panel.
                // p1 and p2 are on the arrow axis at the panel's top and bottom edges.
                double arrowLength = pBound.Height * PixelPerMicron / 35;

                Point p1 = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - pBound.Y * PixelPerMicron);
                Point p2 = new Point(pBound.X * PixelPerMicron - arrowWidth * 5 - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - (pBound.Y - pBound.Height) * PixelPerMicron);

                string textString = "Board Loading Direction";
                FormattedText formattedText = new FormattedText(textString,
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, arrowLength, this._textBrush);
                formattedText.TextAlignment = TextAlignment.Center;

                // The anchor is L/2 left of the arrow axis, at the panel's vertical midpoint moved
                // down by a tenth of the panel height ((p1.Y+p2.Y)/2 + H/10). Rotating -90° about
                // that same point makes the text run upward beside the arrow.
                Geometry pg = formattedText.BuildGeometry(new Point(p1.X - arrowLength / 2d, (p1.Y + p2.Y + pBound.Height * PixelPerMicron / 5) / 2));
                pg.Transform = new RotateTransform(-90d, p1.X - arrowLength / 2d, (p1.Y + p2.Y + pBound.Height * PixelPerMicron / 5) / 2);
                g.Children.Add(pg);
                g.FillRule = FillRule.Nonzero;
                this.ArrowTextGeometryDrawing.Geometry = g;
            }
        }

        private void _DrawRuller()
        {
            if (this.RullerGeometryDrawing.Geometry == null)
                RullerGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup g = (GeometryGroup)RullerGeometryDrawing.Geometry;

            g = new GeometryGroup();
            {
                // The X ruler is drawn below the panel and the Y ruler to its left, each offset by
                // displacement (500 px). Both start from the same corner point (pX1 equals pY1).
                CartesianRect pBound = _plxFile.Panel.PanelBound;

                #region Draw X Dimension
                double displacement = 500d;
                double rullerLength = 150d;

                //Draw Main Line
                Point pX1 = new Point(pBound.X * PixelPerMicron - displacement - this._coorSysReferencePt.X, this._coorSysReferencePt.Y + displacement - (pBound.Y - pBound.Height) * PixelPerMicron);
                Point pX2 = new Point((pBound.X + pBound.Width) * PixelPerMicron - this._coorSysReferencePt.X + displacement, this._coorSysReferencePt.Y + displacement - (pBound.Y - pBound.Height) * PixelPerMicron);
                g.Children.Add(new LineGeometry(pX1, pX2));

                //Draw End Line
                Point pX3 = new Point((pBound.X + pBound.Width) * PixelPerMicron - this._coorSysReferencePt.X, this._coorSysReferencePt.Y + displacement - rullerLength - (pBound.Y - pBound.Height) * PixelPerMicron);
                Point pX4 = new Point((pBound.X + pBound.Width) * PixelPerMicron - this._coorSysReferencePt.X, this._coorSysReferencePt.Y + displacement + rullerLength - (pBound.Y - pBound.Height) * PixelPerMicron);
                g.Children.Add(new LineGeometry(pX3, pX4));

                Point pX5 = new Point(pBound.X * PixelPerMicron - this._coorSysReferencePt.X, this._coorSysReferencePt.Y + displacement - rullerLength - (pBound.Y - pBound.Height) * PixelPerMicron);
                Point pX6 = new Point(pBound.X * PixelPerMicron - this._coorSysReferencePt.X, this._coorSysReferencePt.Y + displacement + rullerLength - (pBound.Y - pBound.Height) * PixelPerMicron);
                g.Children.Add(new LineGeometry(pX5, pX6));

                // Two strokes from the right end, each 300 px back and 150 px up or down, form an
                // arrowhead pointing toward +X.
                Point pX7 = new Point(pX2.X, pX2.Y);
                Point pX8 = new Point(pX2.X - rullerLength * 2, pX4.Y);
                g.Children.Add(new LineGeometry(pX7, pX8));

                Point pX9 = new Point(pX2.X, pX2.Y);
                Point pX10 = new Point(pX2.X - rullerLength * 2, pX3.Y);
                g.Children.Add(new LineGeometry(pX9, pX10));

                //Draw Text
                FormattedText formattedTextX = new FormattedText("0",
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, 200d, this._textBrush);
                Geometry pgX = formattedTextX.BuildGeometry(new System.Windows.Point(pX5.X - rullerLength / 2d, pX5.Y + rullerLength * 3));
                g.Children.Add(pgX);

                // Microns are converted to millimetres and rounded to two places, so 123456 µm
                // shows as 123.46 mm. ToString uses the current culture's decimal separator.
                double panelWidth=Math.Round(pBound.Width/1000d,2);
                FormattedText formattedTextX2 = new FormattedText(panelWidth.ToString()+" mm",
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, 200d, this._textBrush);
                Geometry pgX2 = formattedTextX2.BuildGeometry(new System.Windows.Point(pX3.X - rullerLength * 2, pX3.Y + rullerLength * 3));
                g.Children.Add(pgX2);

                FormattedText formattedTextY = new FormattedText("+X-axis",
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, 200d, this._textBrush);
                Geometry pgY = formattedTextY.BuildGeometry(new System.Windows.Point(pX2.X + rullerLength, pX2.Y-100d));
                g.Children.Add(pgY);

                #endregion

                #region Draw Y Dimension
                //Draw Main Line
                Point pY1 = new Point(pBound.X * PixelPerMicron - displacement - this._coorSysReferencePt.X, this._coorSysReferencePt.Y + displacement - (pBound.Y - pBound.Height) * PixelPerMicron);
                Point pY2 = new Point(pBound.X * PixelPerMicron - displacement - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - displacement - pBound.Y * PixelPerMicron);
                g.Children.Add(new LineGeometry(pY1, pY2));

                //Draw End Line
                Point pY3 = new Point(pBound.X * PixelPerMicron - displacement - rullerLength - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - pBound.Y * PixelPerMicron);
                Point pY4 = new Point(pBound.X * PixelPerMicron - displacement + rullerLength - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - pBound.Y * PixelPerMicron);
                g.Children.Add(new LineGeometry(pY3, pY4));

                Point pY5 = new Point(pBound.X * PixelPerMicron - displacement - rullerLength - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - (pBound.Y - pBound.Height) * PixelPerMicron);
                Point pY6 = new Point(pBound.X * PixelPerMicron - displacement + rullerLength - this._coorSysReferencePt.X, this._coorSysReferencePt.Y - (pBound.Y - pBound.Height) * PixelPerMicron);
                g.Children.Add(new LineGeometry(pY5, pY6));

                Point pY7 = new Point(pY2.X, pY2.Y);
                Point pY8 = new Point(pY4.X, pY2.Y + rullerLength * 2);
                g.Children.Add(new LineGeometry(pY7, pY8));

                Point pY9 = new Point(pY2.X, pY2.Y);
                Point pY10 = new Point(pY3.X, pY2.Y + rullerLength * 2);
                g.Children.Add(new LineGeometry(pY9, pY10));

                //Draw Text
                FormattedText formattedTextX5 = new FormattedText("0",
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, 200d, this._textBrush);
                Geometry pgX5 = formattedTextX5.BuildGeometry(new System.Windows.Point(pY5.X - rullerLength * 2, pY5.Y - 100d));
                g.Children.Add(pgX5);

                double panelHeight = Math.Round(pBound.Height / 1000d, 2);
                FormattedText formattedTextX6 = new FormattedText(panelHeight.ToString()+" mm",
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, 200d, this._textBrush);
                // The height label is right-aligned: its width is subtracted so that it ends 300
                // px left of the top tick's left end.
                Geometry pgX6 = formattedTextX6.BuildGeometry(new System.Windows.Point(pY3.X - rullerLength * 2-formattedTextX6.Width, pY3.Y - 100d));
                g.Children.Add(pgX6);

                FormattedText formattedTextY2 = new FormattedText("+Y-axis",
                System.Threading.Thread.CurrentThread.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight, this._textTypeFace, 200d, this._textBrush);
                Geometry pgY2 = formattedTextY2.BuildGeometry(new System.Windows.Point(pY2.X - rullerLength * 2, pY2.Y - rullerLength * 2));
                g.Children.Add(pgY2);
                #endregion

                g.FillRule = FillRule.Nonzero;
                this.RullerGeometryDrawing.Geometry = g;
            }
        }

        private void _DrawOrigin()
        {
            if (this.OriginGeometryDrawing.Geometry == null)
                OriginGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup g = (GeometryGroup)OriginGeometryDrawing.Geometry;

            g = new GeometryGroup();
            {
                // Marks the world origin (0,0) with a circle 5000 µm across. The origin goes
                // through the same scaling, mirroring and shifting as everything else, and
                // minY/maxY swap order, which the Rect normalizes.
                int width = 5000;
                int minX = (int)(-(width * 0.5) * PixelPerMicron);
                int maxX = (int)(width * 0.5 * PixelPerMicron);
                int minY = (int)(width * 0.5 * PixelPerMicron);
                int maxY = (int)(-(width * 0.5) * PixelPerMicron);

                minY = (int)(this._coorSysReferencePt.Y) - minY;
                maxY = (int)(this._coorSysReferencePt.Y) - maxY;

                minX -= (int)(this._coorSysReferencePt.X);
                maxX -= (int)(this._coorSysReferencePt.X);

                Rect rect = new Rect(new Point(minX, minY), new Point(maxX, maxY));
                EllipseGeometry eg = new EllipseGeometry(rect);

                //Draw Line
                int lineLength = (int)(width * 4 * PixelPerMicron);
                LineGeometry lgX = new LineGeometry(new Point(eg.Center.X - lineLength, eg.Center.Y), new Point(eg.Center.X + lineLength, eg.Center.Y));
                LineGeometry lgY = new LineGeometry(new Point(eg.Center.X, eg.Center.Y - lineLength), new Point(eg.Center.X, eg.Center.Y + lineLength));

                g.Children.Add(eg);
                g.Children.Add(lgX);
                g.Children.Add(lgY);
                g.FillRule = FillRule.Nonzero;
                this.OriginGeometryDrawing.Geometry = g;
            }
        }
        #endregion
    }
}
