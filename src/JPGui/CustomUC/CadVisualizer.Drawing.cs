/*
 * Converts the loaded panel's CAD data into WPF geometries for display: the panel and board
 * outlines, board numbers, global and per-board fiducials, a loading-direction arrow with its
 * caption, a dimension ruler and a marker for the coordinate origin. All of it uses one mapping
 * from CAD microns with y pointing up to display units with y pointing down: x*PixelPerMicron -
 * _coorSysReferencePt.X and _coorSysReferencePt.Y - y*PixelPerMicron. So PixelPerMicron and
 * _coorSysReferencePt must be set before any _Draw method runs. Each _DrawX method rebuilds a
 * whole collection or GeometryGroup and assigns it to a named drawing element. The matching
 * _RedrawX method computes one item's geometry and stores it on that item's view model, where the
 * collection picks it up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.XPath;
using JPBusinessLayerM;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using System.Threading;
using System.Xml.Linq;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for CadVisualizer.xaml
    /// </summary>
    public partial class CadVisualizer : UserControl
    {
        #region Draw Geometrical Shapes of Fiducial
        /// <summary>
        /// Rebuilds every fiducial shape. Global panel fiducials go into
        /// GeometryGroup_GlobalFiducial and board fiducials into GeometryGroup_LocalFiducial. Each
        /// fiducial is numbered in visit order, but a fiducial whose X/Y equals an already numbered
        /// position gets no number and does not advance the counter.
        /// </summary>
        private void _DrawFiducials()
        {
            // With no board list nothing is redrawn, not even the global fiducials, and both
            // fiducial groups keep their previous children.
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            // num is the next label to draw. tmpXList/tmpYList hold the positions already labeled,
            // as parallel lists where index i of both is one point.
            int num = 1;
            List<int> tmpXList = new List<int>();
            List<int> tmpYList = new List<int>();
            bool isMatchXY = false;

            // A fresh collection is used on each call, so fiducials from a previous panel or scale
            // are dropped.
            _allDisplayGlobalFiducials = new GeometryCollection();

            if (_plxFile.Panel.Fiducials != null)
            {
                for (int f = 0; f < _plxFile.Panel.Fiducials.Count; f++ )
                {
                    PlxFiducialViewModel tmpPlxFiducialViewModel = _plxFile.Panel.Fiducials[f];
                    // This replaces DisplayFiducial with plain rings, discarding any number added
                    // by an earlier call, so the label below is always combined onto a clean
                    // shape.
                    _RedrawFiducial(tmpPlxFiducialViewModel);

                    #region Mark
                    // The first fiducial seeds the position lists here. Later labeled ones are
                    // appended only after their label is drawn.
                    if (num == 1)
                    {
                        tmpXList.Add(tmpPlxFiducialViewModel.X);
                        tmpYList.Add(tmpPlxFiducialViewModel.Y);
                    }
                    // Decides whether this position is new. It stops with false at the first
                    // stored entry matching both X and Y. If no entry matches, the flag ends true.
                    // Example: (1000,2000), (5000,2000), (1000,2000) gets labels "1" and "2", and
                    // the third stays unlabeled.
                    for (int markCounter = 0; markCounter < tmpXList.Count(); markCounter++)
                    {
                        if (num == 1)
                        {
                            isMatchXY = true;
                            break;
                        }
                        else if (tmpXList[markCounter].CompareTo(tmpPlxFiducialViewModel.X) == 0)
                        {
                            if (tmpYList[markCounter].CompareTo(tmpPlxFiducialViewModel.Y) == 0)
                            {
                                isMatchXY = false;
                                break;
                            }
                            else
                            {
                                isMatchXY = true;
                                continue;
                            }
                        }
                        else
                        {
                            isMatchXY = true;
                            continue;
                        }
                    }
                    // isMatchXY here means "not a duplicate", so a label is drawn.
                    if (isMatchXY)
                    {
                        //Create a sample text "1"
                        int mFontSize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                        // The label size is the font-size combo value plus 200. SelectedValue must
                        // hold an integer string, or int.Parse throws.
                        FormattedText formattedText = new FormattedText(num.ToString(), Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, mFontSize+200, _textBrush);

                        // These are the same pixel box and y-flip that _RedrawFiducial uses,
                        // recomputed so the label can be placed relative to the ring.
                        int left = (int)((tmpPlxFiducialViewModel.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int right = (int)((tmpPlxFiducialViewModel.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int top = (int)((tmpPlxFiducialViewModel.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        int bottom = (int)((tmpPlxFiducialViewModel.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                        top = (int)_coorSysReferencePt.Y - top;
                        bottom = (int)_coorSysReferencePt.Y - bottom;
                        left = left - (int)_coorSysReferencePt.X;
                        right = right - (int)_coorSysReferencePt.X;

                        // After the flip, top < bottom, so top - (top - bottom)/2 is the vertical
                        // centre of the ring. left - (right-left)/2 is half a ring width beyond
                        // the left edge, and subtracting half the text width centres the number on
                        // that point. Example: a 100-px ring at left=400 gives a text centre x of
                        // 350.
                        Geometry TextGeometry = formattedText.BuildGeometry(new Point(left - (right - left) / 2 - formattedText.Width / 2, top - (top - bottom) / 2));
                        // Xor joins the digit to the ring and cuts it out wherever the two
                        // overlap. This keeps the result a single Geometry, so it fits the
                        // DisplayFiducial slot.
                        CombinedGeometry tmpGeometry = new CombinedGeometry(GeometryCombineMode.Xor, tmpPlxFiducialViewModel.DisplayFiducial, TextGeometry);
                        tmpPlxFiducialViewModel.DisplayFiducial = tmpGeometry;
                        // The flag is reset so the next fiducial starts from "duplicate" until the
                        // loop proves otherwise.
                        isMatchXY = false;
                        // The first label's position was already stored before the scan, so it is
                        // not added twice.
                        if (num != 1)
                        {
                            tmpXList.Add(tmpPlxFiducialViewModel.X);
                            tmpYList.Add(tmpPlxFiducialViewModel.Y);
                        }
                        num++;
                    }
                    #endregion
                    // Every fiducial is added, labeled or not. Only the number depends on the
                    // duplicate check.
                    _allDisplayGlobalFiducials.Add(tmpPlxFiducialViewModel.DisplayFiducial);
                }
            }

            // Replacing Children swaps the whole displayed set in one assignment.
            GeometryGroup_GlobalFiducial.Children = _allDisplayGlobalFiducials;

            #region Local Board Fiducial
            // The lists are cleared once here, not per board. Positions labeled on one board
            // therefore stay in the lists while later boards are scanned.
            tmpXList.Clear();
            tmpYList.Clear();
            isMatchXY = false;

            _allDisplayLocalFiducials = new GeometryCollection();

            // This loop indexes Boards directly, relying on the null check at the top of the
            // method.
            for (int rb = 0; rb < _plxFile.Panel.Boards.Count; rb++)
            {
                PlxBoardViewModel tmpPlxBoardViewModel = _plxFile.Panel.Boards[rb];

                if (tmpPlxBoardViewModel.Fiducials != null)
                {
                    // Numbering restarts at 1 for each board. The board's first fiducial is always
                    // labeled, even if its position was already labeled on an earlier board.
                    num = 1;
                    for (int l = 0; l < tmpPlxBoardViewModel.Fiducials.Count; l++)
                    {
                        PlxFiducialViewModel tmpPlxBoardFiducialViewModel = tmpPlxBoardViewModel.Fiducials[l];
                        _RedrawFiducial(tmpPlxBoardFiducialViewModel);

                        #region Mark
                        // This is the same seeding as for global fiducials. A board's first
                        // position is appended to lists that may already hold earlier boards'
                        // positions.
                        if (num == 1)
                        {
                            tmpXList.Add(tmpPlxBoardFiducialViewModel.X);
                            tmpYList.Add(tmpPlxBoardFiducialViewModel.Y);
                        }
                        // The same duplicate scan as above. Because the lists span boards, a later
                        // fiducial here is skipped if any earlier labeled board fiducial had the
                        // same X/Y.
                        for (int markCounter = 0; markCounter < tmpXList.Count(); markCounter++)
                        {
                            if (num == 1)
                            {
                                isMatchXY = true;
                                break;
                            }
                            else
                            {
                                if (tmpXList[markCounter].CompareTo(tmpPlxBoardFiducialViewModel.X) == 0)
                                {
                                    if (tmpYList[markCounter].CompareTo(tmpPlxBoardFiducialViewModel.Y) == 0)
                                    {
                                        isMatchXY = false;
                                        break;
                                    }
                                    else
                                    {
                                        isMatchXY = true;
                                        continue;
                                    }
                                }
                                else
                                {
                                    isMatchXY = true;
                                    continue;
                                }
                            }
                        }
                        // This draws the number label for a board fiducial, centred half a ring
                        // width beyond the ring's left edge as for global fiducials.
                        if (isMatchXY)
                        {
                            //Create a sample text "1"
                            int mFontSize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                            FormattedText formattedText = new FormattedText(num.ToString(), Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, mFontSize + 200, _textBrush);

                            int left = (int)((tmpPlxBoardFiducialViewModel.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                            int right = (int)((tmpPlxBoardFiducialViewModel.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                            int top = (int)((tmpPlxBoardFiducialViewModel.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                            int bottom = (int)((tmpPlxBoardFiducialViewModel.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);

                            top = (int)_coorSysReferencePt.Y - top;
                            bottom = (int)_coorSysReferencePt.Y - bottom;
                            left = left - (int)_coorSysReferencePt.X;
                            right = right - (int)_coorSysReferencePt.X;

                            Geometry TextGeometry = formattedText.BuildGeometry(new Point(left - (right - left) / 2 - formattedText.Width / 2, top - (top - bottom) / 2));
                            CombinedGeometry tmpGeometry = new CombinedGeometry(GeometryCombineMode.Xor, tmpPlxBoardFiducialViewModel.DisplayFiducial, TextGeometry);
                            tmpPlxBoardFiducialViewModel.DisplayFiducial = tmpGeometry;
                            isMatchXY = false;

                            // This records the labeled position so later fiducials, on this board
                            // or later boards, at the same X/Y stay unnumbered.
                            if (num != 1)
                            {
                                tmpXList.Add(tmpPlxBoardFiducialViewModel.X);
                                tmpYList.Add(tmpPlxBoardFiducialViewModel.Y);
                            }
                            num++;
                        }
                        #endregion
                        _allDisplayLocalFiducials.Add(tmpPlxBoardFiducialViewModel.DisplayFiducial);
                    }
                }
            }

            // The local set is swapped in as a whole, like the global set.
            GeometryGroup_LocalFiducial.Children = _allDisplayLocalFiducials;
            #endregion
        }

        

        /// <summary>
        /// Builds a target symbol for one fiducial: an outer ring plus a solid centre dot. It is
        /// sized DefaultDisplayFiducialSize microns and centred on the fiducial's X/Y in display
        /// coordinates. Any previous DisplayFiducial, including a number label, is overwritten.
        /// </summary>
        private void _RedrawFiducial(PlxFiducialViewModel f)
        {
            // This is the square box of the fiducial in pixels. Each coordinate is truncated to
            // int separately, so rounding can move edges by up to one pixel.
            int left = (int)((f.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int right = (int)((f.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int top = (int)((f.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int bottom = (int)((f.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            // This flips y, since CAD y grows upward and screen y grows downward, and shifts by
            // the reference point. After the flip, top is the smaller screen y.
            top = (int)_coorSysReferencePt.Y - top;
            bottom = (int)_coorSysReferencePt.Y - bottom;
            left = left - (int)_coorSysReferencePt.X;
            right = right - (int)_coorSysReferencePt.X;

            // These are inset distances from the outer box. Example: size 1000 µm at 0.1 px/µm
            // gives a 100-px outer circle, a ring inset of 15 px (70-px inner circle) and a
            // bullseye inset of 35 px (30-px dot).
            float ringInnerSize = DefaultDisplayFiducialSize * 0.15f * (float)PixelPerMicron;
            float bullseye = DefaultDisplayFiducialSize * 0.35f * (float)PixelPerMicron;

            // Outer circle
            Rect boundRect = new Rect(new Point(left, top), new Point(right, bottom));

            // Inner Circle
            Rect innerCircle = new Rect(new Point(left + ringInnerSize, top + ringInnerSize), new Point(right - ringInnerSize, bottom - ringInnerSize));

            //Inner Inner circle
            Rect bullseyeCircle = new Rect(new Point(left + bullseye, top + bullseye), new Point(right - bullseye, bottom - bullseye));

            // Xor of the outer and inner ellipses leaves only the ring. Xor with the smaller
            // bullseye then fills the dot inside the hollow, giving ring, gap and dot.
            Geometry dotCircle = new EllipseGeometry(boundRect);
            CombinedGeometry tmp2Geo = new CombinedGeometry(GeometryCombineMode.Xor, dotCircle, new EllipseGeometry(innerCircle));
            CombinedGeometry tmpGeometry = new CombinedGeometry(GeometryCombineMode.Xor, tmp2Geo, new EllipseGeometry(bullseyeCircle));

            f.DisplayFiducial = tmpGeometry;

        }

        #endregion

        #region Draw Geometrical Shapes of Board
        /// <summary>
        /// Recomputes every board outline and publishes them as GeometryGroup_Board's children, in
        /// board order.
        /// </summary>
        private void _DrawBoard()
        {
            _allDisplayBoards = new GeometryCollection();

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel tmpBoard = _plxFile.Panel.Boards[i];
                _RedrawBoard(tmpBoard);
                // DisplayGeometry is valid here only because _RedrawBoard has just set it.
                _allDisplayBoards.Add(tmpBoard.DisplayGeometry);
            }


            GeometryGroup_Board.Children = _allDisplayBoards;
        }

        /// <summary>
        /// Maps one board's CAD bound to a display rectangle and stores it in the board's
        /// DisplayGeometry.
        /// </summary>
        private void _RedrawBoard(PlxBoardViewModel plxBoard)
        {
            // BoardBound.Y is treated as the board's upper CAD edge, since ref.Y - Y*ppm becomes
            // the rectangle's top. Width and height are only scaled. Example: X=10000, Y=50000,
            // W=20000, H=10000, ppm 0.1, ref (0,6000) gives Rect(1000, 1000, 2000, 1000).
            Rect boardRect = new Rect(
                (int)(plxBoard.BoardBound.X * PixelPerMicron - _coorSysReferencePt.X),
                (int)(_coorSysReferencePt.Y - plxBoard.BoardBound.Y * PixelPerMicron),
                (int)(plxBoard.BoardBound.Width * PixelPerMicron),
                (int)(plxBoard.BoardBound.Height * PixelPerMicron));
            // Create a RectangleGeometry instance and set its Rect property as to geometry of OutlineRect.

            if (plxBoard.DisplayGeometry ==null)
            {
                plxBoard.DisplayGeometry = new RectangleGeometry();    
            }
            // The existing RectangleGeometry object is mutated rather than replaced, so any
            // collection already holding it shows the new Rect.
            RectangleGeometry geo = plxBoard.DisplayGeometry;
            geo.Rect = boardRect;
            plxBoard.DisplayGeometry = geo;
        }
        #endregion 

        #region Draw Geomatrical shape of Panel
        /// <summary>
        /// The panel is a single outline. This wraps it in a one-item collection for
        /// GeometryGroup_Panel.
        /// </summary>
        private void _DrawPanel()
        {
            _allDisplayPanels = new GeometryCollection();
            // _RedrawPanel must run first so that DisplayGeometry is non-null when it is added.
            _RedrawPanel(_plxFile.Panel);
            _allDisplayPanels.Add(_plxFile.Panel.DisplayGeometry);
            GeometryGroup_Panel.Children = _allDisplayPanels;
        }

        /// <summary>
        /// This uses the same mapping as _RedrawBoard, applied to PanelBound. The panel's
        /// RectangleGeometry is created once and then updated in place.
        /// </summary>
        private void _RedrawPanel(PlxPanelViewModel plxPanel)
        {
            Rect boardRect = new Rect(
                (int)(plxPanel.PanelBound.X * PixelPerMicron - _coorSysReferencePt.X),
                (int)(_coorSysReferencePt.Y - plxPanel.PanelBound.Y * PixelPerMicron),
                (int)(plxPanel.PanelBound.Width * PixelPerMicron),
                (int)(plxPanel.PanelBound.Height * PixelPerMicron));
            // Create a RectangleGeometry instance and set its Rect property as to geometry of OutlineRect.

            if (plxPanel.DisplayGeometry == null)
            {
                plxPanel.DisplayGeometry = new RectangleGeometry();
            }
            RectangleGeometry geo = plxPanel.DisplayGeometry;
            geo.Rect = boardRect;
            plxPanel.DisplayGeometry = geo;
        }
        #endregion 

        #region Draw Board Number
        /// <summary>
        /// Builds a centred index label (1-based) for every board and publishes them as
        /// GeometryGroup_BoardNo's children.
        /// </summary>
        private void _DrawBoardNo()
        {
            #region Clear Board Number List
            if (this.BoardNoGeometryDrawing.Geometry == null)
                this.BoardNoGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup tmpGeometryGroup = (GeometryGroup)this.ArrowTextGeometryDrawing.Geometry;
            tmpGeometryGroup = new GeometryGroup();
            #endregion

            // A fresh collection is built on each call, so labels for removed boards disappear.
            _allDisplayBoardsNo = new GeometryCollection();

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel tmpBoard = _plxFile.Panel.Boards[i];

                // The label text is i+1, so numbering follows the order of the Boards list.
                _RedrawBoardNo(tmpBoard, i);
                _allDisplayBoardsNo.Add(tmpBoard.DisplayTextGeometry);
            }
            GeometryGroup_BoardNo.Children = _allDisplayBoardsNo;
        }

        /// <summary>
        /// Builds a text geometry centred on the board showing boardIndex+1. The text is scaled to
        /// the board's smaller side and to how many digits the board count has.
        /// </summary>
        private void _RedrawBoardNo(PlxBoardViewModel plxBoard, int boardIndex)
        {
            int left = (int)(plxBoard.BoardBound.Left * PixelPerMicron);
            int right = (int)(plxBoard.BoardBound.Right * PixelPerMicron);
            int top = (int)(plxBoard.BoardBound.Top * PixelPerMicron);
            int bottom = (int)(plxBoard.BoardBound.Bottom * PixelPerMicron);

            top = (int)_coorSysReferencePt.Y - top;
            bottom = (int)_coorSysReferencePt.Y - bottom;
            left = left - (int)_coorSysReferencePt.X;
            right = right - (int)_coorSysReferencePt.X;

            Rect boundRect = new Rect(new Point(left, top), new Point(right, bottom));

            // This is the board's centre in display coordinates. Both the text position and the
            // rotation pivot use it.
            int centerX = (int)((boundRect.Left + boundRect.Right) * 0.5);
            int centerY = (int)((boundRect.Top + boundRect.Bottom) * 0.5);

            // baseSize grows by 0.5 for each power of ten the board count exceeds, so longer
            // numbers get a smaller font: 1 to 10 boards gives 1, 11 to 100 gives 1.5, 101 to 1000
            // gives 2.
            double baseSize = 1;            
            int compareSize = 10;
            while (compareSize < _plxFile.Panel.Boards.Count)
            {
                compareSize *= 10;
                baseSize += 0.5;
            }                

            // Set Font Size based on board size, the smaller in between width and height
            double fontSize;
            // The smaller board dimension in pixels is divided by baseSize. Example: a 20000×10000
            // µm board at 0.1 px/µm with 12 boards gives 1000 / 1.5 ≈ 666.7.
            if (plxBoard.BoardBound.Height > plxBoard.BoardBound.Width)
            {
                fontSize = (plxBoard.BoardBound.Width * PixelPerMicron) / baseSize;
            }
            else
            {
                fontSize = (plxBoard.BoardBound.Height * PixelPerMicron) / baseSize;
            }

            string textTmp = (boardIndex + 1).ToString();

            // The size is clamped so labels on tiny boards stay readable and huge boards stay
            // under the em-size limit that WPF text accepts.
            if (fontSize < 15)
            {
                fontSize = 15;
            }
            else if (fontSize > 35791)
            {
                fontSize = 35790;
            }
            
            // Text is built with the current thread culture, left to right, using the shared
            // typeface and brush.
            FormattedText formattedText = new FormattedText(textTmp, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, fontSize, _textBrush);

            if (plxBoard.DisplayGeometry == null)
            {
                plxBoard.DisplayTextGeometry = new PathGeometry();
            }
            Geometry geo = plxBoard.DisplayTextGeometry;                       
            geo = formattedText.BuildGeometry(new Point(centerX - formattedText.Width / 2, centerY - formattedText.Height / 2));   ;

            // A 0° rotation about the centre leaves the text upright. Changing the angle would
            // turn the label about the board centre.
            geo.Transform = new RotateTransform(0, centerX, centerY);
            plxBoard.DisplayTextGeometry = geo;
        }
        #endregion

        #region Draw Load Direction Arrow
        /// <summary>
        /// Draws the loading-direction arrow left of the panel as one closed path pointing toward
        /// the panel's upper edge. It replaces ArrowGeometryDrawing's geometry with a new group.
        /// </summary>
        private void _DrawArrow()
        {
            if (this.ArrowGeometryDrawing.Geometry == null)
                this.ArrowGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup tmpArrowGeometryGroup = (GeometryGroup)this.ArrowGeometryDrawing.Geometry;
            tmpArrowGeometryGroup = new GeometryGroup();
            #region Loading Arrow 
            CartesianRect bound = _plxFile.Panel.PanelBound;
            // The 500 here and the 2500 offset built from it are added to display values without
            // PixelPerMicron, so the gap to the panel stays fixed on screen. The arrow's
            // half-width s is the panel height in pixels divided by 50.
            double arrowLengthMicron = 500;
            double arrowSizeMicronArrow = bound.Height * PixelPerMicron / 50;

            PathFigure LoadingArrow = new PathFigure();
            LoadingArrow.IsClosed = true;
            // The tip sits 2500 units left of the panel's left edge, at the panel's top screen y.
            LoadingArrow.StartPoint = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X, _coorSysReferencePt.Y - bound.Y * PixelPerMicron);
            LineSegment arrowFirstPath = new LineSegment();
            // This is the right barb, 2s right of and 500+5s below the tip.
            arrowFirstPath.Point = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X + arrowSizeMicronArrow + arrowSizeMicronArrow, _coorSysReferencePt.Y + arrowLengthMicron - bound.Y * PixelPerMicron + arrowSizeMicronArrow * 5);
            LoadingArrow.Segments.Add(arrowFirstPath);

            LineSegment arrowRightPart1 = new LineSegment();
            // The path steps back in to the right side of the shaft, at x0+s and 500+3s below the
            // tip.
            arrowRightPart1.Point = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X + arrowSizeMicronArrow, _coorSysReferencePt.Y + arrowLengthMicron - bound.Y * PixelPerMicron + arrowSizeMicronArrow * 3);
            LoadingArrow.Segments.Add(arrowRightPart1);

            LineSegment arrowRightPart2 = new LineSegment();
            // The right side of the shaft runs down to 500 below the panel's bottom edge, since (Y
            // - Height) is the lower CAD edge.
            arrowRightPart2.Point = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X + arrowSizeMicronArrow, _coorSysReferencePt.Y + arrowLengthMicron - (bound.Y - bound.Height) * PixelPerMicron);
            LoadingArrow.Segments.Add(arrowRightPart2);

            LineSegment arrowBase = new LineSegment();
            // The base crosses to the left side of the shaft at x0-s. The remaining points mirror
            // the right side back up to the tip, where IsClosed joins them.
            arrowBase.Point = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X - arrowSizeMicronArrow, _coorSysReferencePt.Y + arrowLengthMicron - (bound.Y - bound.Height) * PixelPerMicron);
            LoadingArrow.Segments.Add(arrowBase);

            LineSegment arrowLeftPart1 = new LineSegment();
            arrowLeftPart1.Point = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X - arrowSizeMicronArrow, _coorSysReferencePt.Y + arrowLengthMicron - bound.Y * PixelPerMicron + arrowSizeMicronArrow * 3);
            LoadingArrow.Segments.Add(arrowLeftPart1);

            LineSegment arrowLeftPart2 = new LineSegment();
            arrowLeftPart2.Point = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X - arrowSizeMicronArrow - arrowSizeMicronArrow, _coorSysReferencePt.Y + arrowLengthMicron - bound.Y * PixelPerMicron + arrowSizeMicronArrow * 5);
            LoadingArrow.Segments.Add(arrowLeftPart2);

            PathGeometry ArrowPath = new PathGeometry();
            ArrowPath.Figures = new PathFigureCollection();
            ArrowPath.Figures.Add(LoadingArrow);
            tmpArrowGeometryGroup.Children.Add(ArrowPath);
            // Nonzero fills the whole interior of the closed outline.
            tmpArrowGeometryGroup.FillRule = FillRule.Nonzero;
            this.ArrowGeometryDrawing.Geometry = tmpArrowGeometryGroup;
            #endregion
        }

        /// <summary>
        /// Draws the caption "Board Loading Direction" rotated to run upward beside the arrow. It
        /// replaces ArrowTextGeometryDrawing's geometry with a new group.
        /// </summary>
        private void _DrawArrowText()
        {
            if (this.ArrowTextGeometryDrawing.Geometry == null)
                this.ArrowTextGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup tmpArrowTextGeometryGroup = (GeometryGroup)this.ArrowTextGeometryDrawing.Geometry;
            tmpArrowTextGeometryGroup = new GeometryGroup();
            #region Loading Arrow 
            CartesianRect bound = _plxFile.Panel.PanelBound;
            double arrowLengthMicron = 500;
            // The font size is the panel height in pixels over 35, so the caption scales with the
            // panel. Only the upper bound is clamped here.
            double arrowSizeMicronArrow = bound.Height * PixelPerMicron / 35;

            // These use the same 2500-unit left offset as the arrow. upperLeft and lowerLeft are
            // the panel's top and bottom screen y.
            Point upperLeft = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X, _coorSysReferencePt.Y - bound.Y * PixelPerMicron);
            Point lowerLeft = new Point(bound.X * PixelPerMicron - arrowLengthMicron * 5 - _coorSysReferencePt.X, _coorSysReferencePt.Y - (bound.Y - bound.Height) * PixelPerMicron);

            if (arrowSizeMicronArrow > 35791)
            {
                arrowSizeMicronArrow = 35790;
            }

            // Center alignment is set on the text before its geometry is built.
            FormattedText formattedText = new FormattedText("Board Loading Direction", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, arrowSizeMicronArrow, _textBrush);
            formattedText.TextAlignment = System.Windows.TextAlignment.Center;
            // The anchor is half a font size left of the arrow's axis, vertically at the panel's
            // middle plus a tenth of its height. Example: a 10000-px-high panel anchors 1000 px
            // below its middle.
            Geometry textGeometry = formattedText.BuildGeometry(new Point(upperLeft.X - arrowSizeMicronArrow / 2, (upperLeft.Y + lowerLeft.Y + bound.Height * PixelPerMicron / 5) / 2));
            // This rotates -90° about the same anchor, so the text reads bottom to top alongside
            // the arrow.
            textGeometry.Transform = new RotateTransform(-90, upperLeft.X - arrowSizeMicronArrow / 2, (upperLeft.Y + lowerLeft.Y + bound.Height * PixelPerMicron / 5) / 2);
            tmpArrowTextGeometryGroup.Children.Add(textGeometry);
            tmpArrowTextGeometryGroup.FillRule = FillRule.Nonzero;
            this.ArrowTextGeometryDrawing.Geometry = tmpArrowTextGeometryGroup;
            #endregion
        }
        #endregion

        #region Draw Ruler
        /// <summary>
        /// Draws dimension rulers below and left of the panel, with tick marks at the panel edges
        /// and arrowheads. Labels show 0, the panel width and height in mm, and the axis names. The
        /// result replaces RullerGeometryDrawing's geometry.
        /// </summary>
        private void _DrawRuller()
        {
            if (this.RullerGeometryDrawing.Geometry == null)
                this.RullerGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup tmpRullerGeometryGroup = (GeometryGroup)this.RullerGeometryDrawing.Geometry;
            tmpRullerGeometryGroup = new GeometryGroup();

            CartesianRect boardBound = _plxFile.Panel.PanelBound;
            
            Rect boardRect = new Rect(
                (int)(boardBound.X * PixelPerMicron - _coorSysReferencePt.X),
                (int)(_coorSysReferencePt.Y - boardBound.Y * PixelPerMicron),
                (boardBound.Width),
                (boardBound.Height));

            

            // rulerLength and cordExtend are display units, not scaled by PixelPerMicron. Text
            // size 200 is fixed the same way, so the ruler keeps its on-screen size at any zoom.
            double rulerLength = 500;
            double cordExtend = 150;

            #region X line
            // The X ruler runs 500 below the panel's bottom edge, from 500 left of the panel to
            // 500 right of it. Its start is the same corner where the Y ruler begins.
            Point ptStartX = new Point(boardBound.X * PixelPerMicron - rulerLength - _coorSysReferencePt.X, _coorSysReferencePt.Y + rulerLength - (boardBound.Y - boardBound.Height) * PixelPerMicron);
            Point ptEndX = new Point((boardBound.X + boardBound.Width) * PixelPerMicron - _coorSysReferencePt.X + rulerLength, _coorSysReferencePt.Y + rulerLength - (boardBound.Y - boardBound.Height) * PixelPerMicron);

            tmpRullerGeometryGroup.Children.Add(new LineGeometry(ptStartX, ptEndX));
            
            // These are vertical ticks 300 long, centred on the ruler, at the panel's right and
            // left edges.
            Point endXLine1Start = new Point((boardBound.X + boardBound.Width) * PixelPerMicron - _coorSysReferencePt.X, _coorSysReferencePt.Y + rulerLength - cordExtend - (boardBound.Y - boardBound.Height) * PixelPerMicron);
            Point endXLine1End = new Point((boardBound.X + boardBound.Width) * PixelPerMicron - _coorSysReferencePt.X, _coorSysReferencePt.Y + rulerLength + cordExtend - (boardBound.Y - boardBound.Height) * PixelPerMicron);            
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(endXLine1Start, endXLine1End));            

            Point startXLine2Start = new Point(boardBound.X * PixelPerMicron - _coorSysReferencePt.X, _coorSysReferencePt.Y + rulerLength - cordExtend - (boardBound.Y - boardBound.Height) * PixelPerMicron);
            Point startXLine2End = new Point(boardBound.X * PixelPerMicron - _coorSysReferencePt.X, _coorSysReferencePt.Y + rulerLength + cordExtend - (boardBound.Y - boardBound.Height) * PixelPerMicron);
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(startXLine2Start, startXLine2End));

            // Arrow of X Axis
            Point startArrowX_Line1Start = new Point(ptEndX.X, ptEndX.Y);
            // The two arrowhead strokes run from the right end back 300 units, to 150 above and
            // 150 below the ruler.
            Point startArrowX_Line1End = new Point(ptEndX.X - cordExtend * 2, endXLine1End.Y);
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(startArrowX_Line1Start, startArrowX_Line1End));

            Point startArrowX_Line2Start = new Point(ptEndX.X, ptEndX.Y);
            Point startArrowX_Line2End = new Point(ptEndX.X - cordExtend * 2, endXLine1Start.Y);
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(startArrowX_Line2Start, startArrowX_Line2End));

            // The "0" label sits under the left-edge tick.
            FormattedText formattedText = new FormattedText("0", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, 200, _textBrush);
            Geometry origPosName = formattedText.BuildGeometry(new Point(startXLine2Start.X - cordExtend / 2, startXLine2Start.Y + cordExtend * 3));            
            tmpRullerGeometryGroup.Children.Add(origPosName);
            // Width in microns is converted to mm and rounded to 2 decimals. For example, 123456
            // gives "123.46 mm". ToString uses the current culture's decimal separator.
            double distanceX =  System.Math.Round((double)boardBound.Width / 1000.0, 2);            
            formattedText = new FormattedText(distanceX.ToString() + " mm", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, 200, _textBrush);
            Geometry firstpointGeometry = formattedText.BuildGeometry(new Point(endXLine1Start.X - cordExtend * 2, endXLine1Start.Y + cordExtend * 3));            
            tmpRullerGeometryGroup.Children.Add(firstpointGeometry);

            formattedText = new FormattedText("+X-axis", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, 200, _textBrush);
            // "+X-axis" is placed just past the arrow tip.
            Geometry templastpointGeometry = formattedText.BuildGeometry(new Point(ptEndX.X + cordExtend, ptEndX.Y - 100));
            tmpRullerGeometryGroup.Children.Add(templastpointGeometry);
            #endregion

            #region Y Line
            // The Y ruler runs 500 left of the panel, from the shared bottom corner up to 500
            // above the panel's top edge.
            Point ptStartY = new Point(boardBound.X * PixelPerMicron - rulerLength - _coorSysReferencePt.X, _coorSysReferencePt.Y + rulerLength - (boardBound.Y - boardBound.Height) * PixelPerMicron);
            Point ptEndY = new Point(boardBound.X * PixelPerMicron - rulerLength - _coorSysReferencePt.X, _coorSysReferencePt.Y - rulerLength - boardBound.Y * PixelPerMicron);

            tmpRullerGeometryGroup.Children.Add(new LineGeometry(ptStartY, ptEndY));
            
            // These are horizontal ticks 300 long at the panel's top and bottom edges.
            Point endYLine1Start = new Point(boardBound.X * PixelPerMicron - rulerLength - cordExtend - _coorSysReferencePt.X, _coorSysReferencePt.Y - boardBound.Y * PixelPerMicron);
            Point endYLine1End = new Point(boardBound.X * PixelPerMicron - rulerLength + cordExtend - _coorSysReferencePt.X, _coorSysReferencePt.Y - boardBound.Y * PixelPerMicron);
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(endYLine1Start, endYLine1End));

            Point endYLine2Start = new Point(boardBound.X * PixelPerMicron - rulerLength - cordExtend - _coorSysReferencePt.X, _coorSysReferencePt.Y - (boardBound.Y - boardBound.Height) * PixelPerMicron);
            Point endYLine2End = new Point(boardBound.X * PixelPerMicron - rulerLength + cordExtend - _coorSysReferencePt.X, _coorSysReferencePt.Y - (boardBound.Y - boardBound.Height) * PixelPerMicron);
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(endYLine2Start, endYLine2End));
            
            // Arrow of Y Axis
            Point startArrowY_Line1Start = new Point(ptEndY.X, ptEndY.Y);
            // The arrowhead strokes drop 300 from the top end, out to 150 either side of the ruler
            // line.
            Point startArrowY_Line1End = new Point(endYLine1End.X, ptEndY.Y + cordExtend * 2);
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(startArrowY_Line1Start, startArrowY_Line1End));

            Point startArrowY_Line2Start = new Point(ptEndY.X, ptEndY.Y);
            Point startArrowY_Line2End = new Point(endYLine2Start.X, ptEndY.Y + cordExtend * 2);
            tmpRullerGeometryGroup.Children.Add(new LineGeometry(startArrowY_Line2Start, startArrowY_Line2End));

            formattedText = new FormattedText("0", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, 200, _textBrush);
            // The "0" label sits left of the bottom tick.
            Geometry origPosY = formattedText.BuildGeometry(new Point(endYLine2Start.X - cordExtend * 2, endYLine2Start.Y - 100));
            tmpRullerGeometryGroup.Children.Add(origPosY);
            double distanceY =Math.Round((double)boardBound.Height / 1000.0, 2);
            formattedText = new FormattedText(distanceY.ToString() + " mm", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, 200, _textBrush);
            // The height label is moved left by its own width so its right end sits near the top
            // tick.
            Geometry firstpointYGeometry = formattedText.BuildGeometry(new Point(endYLine1Start.X - cordExtend * 2 - formattedText.Width, endYLine1Start.Y - 100));
            tmpRullerGeometryGroup.Children.Add(firstpointYGeometry);

            formattedText = new FormattedText("+Y-axis", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, 200, _textBrush);
            Geometry templastpointYGeometry = formattedText.BuildGeometry(new Point(ptEndY.X - cordExtend * 2, ptEndY.Y - cordExtend * 2));
            tmpRullerGeometryGroup.Children.Add(templastpointYGeometry);
            #endregion
            // Nonzero makes overlapping text glyphs render filled rather than cancelling out.
            tmpRullerGeometryGroup.FillRule = FillRule.Nonzero;
            this.RullerGeometryDrawing.Geometry = tmpRullerGeometryGroup;
        }
        #endregion
        #region Draw Coordinate Center Origin
        /// <summary>
        /// Marks CAD origin (0,0) with a circle 5000 µm across and a cross whose arms reach 20000
        /// µm each way. It replaces OriginGeometryDrawing's geometry.
        /// </summary>
        private void _DrawOrigin()
        {
            if (this.OriginGeometryDrawing.Geometry == null)
                this.OriginGeometryDrawing.Geometry = new GeometryGroup();
            GeometryGroup tmpOriginGeometryGroup = (GeometryGroup)this.OriginGeometryDrawing.Geometry;
            tmpOriginGeometryGroup = new GeometryGroup();
            
            int originSize = 5000;
            
            // The box is centred on CAD (0,0), so after the flip and shift its centre is (-ref.X,
            // ref.Y).
            int left = (int)(-(originSize * 0.5) * PixelPerMicron);
            int right = (int)(originSize * 0.5 * PixelPerMicron);
            int top = (int)(originSize * 0.5 * PixelPerMicron);
            int bottom = (int)(-(originSize * 0.5) * PixelPerMicron);

            top = (int)_coorSysReferencePt.Y - top;
            bottom = (int)_coorSysReferencePt.Y - bottom;
            left = left - (int)_coorSysReferencePt.X;
            right = right - (int)_coorSysReferencePt.X;

            Rect boundRect = new Rect(new Point(left, top), new Point(right, bottom));

            EllipseGeometry dotCircle = new EllipseGeometry(boundRect);

            // Each cross arm is four times the circle's diameter. Example: at 0.1 px/µm the circle
            // is 500 px and the lines reach ±2000 px from the centre.
            int axisSize = (int)(originSize * 4 * PixelPerMicron);

            // The lines are positioned from the ellipse's Center, so they stay concentric with the
            // circle.
            LineGeometry ptline1 = new LineGeometry(new Point(dotCircle.Center.X - axisSize, dotCircle.Center.Y), new Point(dotCircle.Center.X + axisSize, dotCircle.Center.Y));
            LineGeometry ptline2 = new LineGeometry(new Point(dotCircle.Center.X, dotCircle.Center.Y - axisSize), new Point(dotCircle.Center.X, dotCircle.Center.Y + axisSize));

            tmpOriginGeometryGroup.Children.Add(dotCircle);
            tmpOriginGeometryGroup.Children.Add(ptline1);
            tmpOriginGeometryGroup.Children.Add(ptline2);
            tmpOriginGeometryGroup.FillRule = FillRule.Nonzero;
            this.OriginGeometryDrawing.Geometry = tmpOriginGeometryGroup;
        }
        #endregion        
    }
}
