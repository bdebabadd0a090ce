/*
 * Converts the panel, boards, components and fiducials from micron CAD coordinates into screen
 * geometries that the visualizer's GeometryGroups display. Every position is scaled by
 * PixelPerMicron, then shifted by _coorSysReferencePt with Y flipped, because CAD Y grows upward
 * and screen Y grows downward. The bounds (ComponentBound, BoardBound, PanelBound) and the
 * reference point must already be set before these methods run. Each _DrawX method builds a fresh
 * GeometryCollection and binds it to its group. It calls a matching _RedrawX method, which
 * rewrites the geometry stored on that view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;

namespace JPGui.CustomUC
{
    public partial class LiveCadVisualizer
    {
        #region _RedrawComponent(c):重新繪製組件之幾何圖形

        /// <summary>
        /// 重新繪製組件之幾何圖形
        /// </summary>
        private void _RedrawComponent(PlxComponentViewModel c)
        {
            //---------------------Component---------------------//
            int c_left = c.ComponentBound.Left;
            int c_right = c.ComponentBound.Right;
            int c_up = c.ComponentBound.Top;
            int c_down = c.ComponentBound.Bottom;

            // Scale to pixels first, then shift by the reference point. Example: a Top of 5000 µm
            // at 0.1 px/µm is 500 px, and with a reference Y of 800 it lands at screen y 300, so
            // Top gets the smaller screen y.
            c_left = (int)(c_left * PixelPerMicron);
            c_right = (int)(c_right * PixelPerMicron);
            c_up = (int)(c_up * PixelPerMicron);
            c_down = (int)(c_down * PixelPerMicron);
            //翻到右半軸後再減，才不會有00右側的點跑掉
            c_up = (int)_coorSysReferencePt.Y - c_up;
            c_down = (int)_coorSysReferencePt.Y - c_down;
            c_left = c_left - (int)_coorSysReferencePt.X;
            c_right = c_right - (int)_coorSysReferencePt.X;


            // A Rect built from two corners normalises them, so the result is valid whichever of
            // c_up and c_down is smaller.
            Rect componentRect = new Rect(
              new Point(c_left, c_up),
              new Point(c_right, c_down));
            //---------------------Component---------------------//
            //---------------------DisplayGeometry---------------------//
            if (c.DisplayGeometry == null)
                c.DisplayGeometry = new RectangleGeometry();
            // The existing RectangleGeometry is reused and only its Rect changes, so any
            // collection already holding this instance shows the new bounds.
            RectangleGeometry r = c.DisplayGeometry;
            r.Rect = componentRect;
            // (x, y) is the box centre. The outline, the orientation dot and the label all rotate
            // by c.Orientation degrees about this same point, so they stay aligned with one
            // another.
            double x = componentRect.Left + componentRect.Width * 0.5;
            double y = componentRect.Top + componentRect.Height * 0.5;
            r.Transform = new RotateTransform(c.Orientation, x, y);
            c.DisplayGeometry = r;
            //---------------------DisplayGeometry---------------------//
            //---------------------Orientation---------------------//
            int width = c_right - c_left;
            int height = c_down - c_up;
            // d is a tenth of the shorter side in pixels. Example: a 100×60 px box gives d = 6.
            double d = Math.Min(width, height);
            d = d * 0.1;
            Rect orientationRect = new Rect(
               new Point(c_left + d, c_up + d * 8),
               new Point(c_left + d * 2, c_up + d * 9));
            if (c.DisplayOrientation == null)
                c.DisplayOrientation = new EllipseGeometry();
            EllipseGeometry e = c.DisplayOrientation;
            // The dot has radius d and sits 2d in from the left edge and 2d up from the lower
            // screen edge (c_down is the larger y). With the 100×60 example it is centred 12 px
            // from that corner with radius 6, and it turns with the body.
            e.Center = new Point(c_left + d * 2, c_down - d * 2);
            e.RadiusX = d;
            e.RadiusY = d;
            e.Transform = new RotateTransform(c.Orientation, x, y);
            c.DisplayOrientation = e;
            //---------------------Orientation---------------------//
            //---------------------DisplayReferenceDesignator---------------------//
            int fontsize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
            // The label reads BoardId:ReferenceDesignator, the same key form used to fill the
            // skip-component dictionary.
            FormattedText refdes = new FormattedText(c.BoardId.ToString() + ":" + c.ReferenceDesignator, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, fontsize, _textBrush);
            if (c.DisplayRefdes == null)
            {
                c.DisplayRefdes = new PathGeometry();
                Geometry refdesGeometry = c.DisplayRefdes;
                // The origin is the box centre minus half the text size, which centres the text.
                // The (c_right - c_left) / 2 terms use integer division, so odd pixel widths round
                // down.
                refdesGeometry = refdes.BuildGeometry(new Point(c_left + (c_right - c_left) / 2 - refdes.Width / 2.0, c_up + (c_down - c_up) / 2 - refdes.Height / 2.0));

                // set rotation
                refdesGeometry.Transform = new RotateTransform(c.Orientation, x, y);
                c.DisplayRefdes = refdesGeometry;
            }
            else
            {
                // Both caches are searched by reference for the old label before c.DisplayRefdes
                // is replaced, since IndexOf can only match that old instance.
                int indexAllRefdes = _allCacheComponentRefdes.IndexOf(c.DisplayRefdes);
                int indexDisplayRefdes = _displayedComponentRefdes.IndexOf(c.DisplayRefdes);

                Geometry refdesGeometry = c.DisplayRefdes;
                refdesGeometry = refdes.BuildGeometry(new Point(c_left + (c_right - c_left) / 2 - refdes.Width / 2.0, c_up + (c_down - c_up) / 2 - refdes.Height / 2.0));

                // set rotation
                refdesGeometry.Transform = new RotateTransform(c.Orientation, x, y);
                c.DisplayRefdes = refdesGeometry;

                // If the old label is not in the full cache, the message is shown and the method
                // stops. At that point c.DisplayRefdes already holds the new geometry, but neither
                // cache has been updated.
                if (indexAllRefdes == -1)
                {
                    MessageBox.Show(message1);
                    return;
                }
                else
                {
                    // The new label takes the old one's slot, which keeps the order in
                    // _allCacheComponentRefdes. When the label was on screen, it also keeps its
                    // slot in _displayedComponentRefdes.
                    _allCacheComponentRefdes[indexAllRefdes] = c.DisplayRefdes;
                    if (indexDisplayRefdes != -1)
                        _displayedComponentRefdes[indexDisplayRefdes] = c.DisplayRefdes;
                }
            }
            //---------------------DisplayReferenceDesignator---------------------//
        }
        #endregion

        #region _DrawFiducials():繪製基準點

        /// <summary>
        /// 繪製基準點
        /// </summary>
        private void _DrawFiducials()
        {
            //---------------------Fiducials---------------------//
            if (_plxFile.Panel.Boards == null) return;

            // xList and yList record positions that already carry a number. A fiducial sitting on
            // the same X and Y as an earlier one still gets its ring, but no number.
            List<int> xList = new List<int>();
            List<int> yList = new List<int>();
            bool show = false;

            //---------------------GlobalFiducials---------------------//
            _allDisplayGlobalFiducials = new GeometryCollection();
            // Panel fiducials are optional. Without them the global group is bound to an empty
            // collection.
            if (_plxFile.Panel.Fiducials != null)
            {
                // temp1 is the next label number and also marks the first fiducial. While it is 1,
                // the position is recorded up front and the label is always drawn.
                int temp1 = 1;
                for (int id = 0; id < _plxFile.Panel.Fiducials.Count; id++)
                {
                    var fiducial = _plxFile.Panel.Fiducials[id];
                    _RedrawFiducial(fiducial);

                    if (temp1 == 1)
                    {
                        xList.Add(fiducial.X);
                        yList.Add(fiducial.Y);
                    }
                    // For later fiducials, show ends false only if some recorded position matches
                    // both X and Y; otherwise the last pass leaves it true. Example: with (0,0)
                    // and (500,0) recorded, a fiducial at (500,0) is not numbered and one at
                    // (500,100) gets the next number.
                    for (int temp3 = 0; temp3 < xList.Count(); temp3++)
                    {
                        if (temp1 == 1)
                        { show = true; break; }
                        else
                        { if (xList[temp3].CompareTo(fiducial.X) == 0) { if (yList[temp3].CompareTo(fiducial.Y) == 0) { show = false; break; } } show = true; }
                    }
                    if (show == true)
                    {
                        int fontsize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                        // The label is the running number, drawn in the shared text brush and
                        // typeface at 200 above the chosen font size.
                        FormattedText id2 = new FormattedText(temp1.ToString(), Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, fontsize + 200, _textBrush);

                        int fid_4 = (int)(fiducial.X - DefaultDisplayFiducialSize * 0.5);
                        int fid_6 = (int)(fiducial.X + DefaultDisplayFiducialSize * 0.5);
                        int fid_8 = (int)(fiducial.Y + DefaultDisplayFiducialSize * 0.5);
                        int fid_2 = (int)(fiducial.Y - DefaultDisplayFiducialSize * 0.5);

                        // Both branches scale the half-size square edges to pixels and flip Y
                        // about the reference point, the same conversion _RedrawFiducial uses.
                        if (ImageTuning.ImageSource != null)
                        {
                            //翻到右半軸後再減，才不會有00右側的點跑掉
                            fid_8 = (int)(fid_8 * PixelPerMicron);
                            fid_2 = (int)(fid_2 * PixelPerMicron);
                            fid_4 = (int)(fid_4 * PixelPerMicron);
                            fid_6 = (int)(fid_6 * PixelPerMicron);
                            fid_8 = (int)_coorSysReferencePt.Y - fid_8;
                            fid_2 = (int)_coorSysReferencePt.Y - fid_2;
                            fid_4 = fid_4 - (int)_coorSysReferencePt.X;
                            fid_6 = fid_6 - (int)_coorSysReferencePt.X;

                        }
                        else
                        {
                            fid_4 = (int)(fid_4 * PixelPerMicron);
                            fid_6 = (int)(fid_6 * PixelPerMicron);
                            fid_8 = (int)(fid_8 * PixelPerMicron);
                            fid_2 = (int)(fid_2 * PixelPerMicron);
                            fid_8 = (int)_coorSysReferencePt.Y - fid_8;
                            fid_2 = (int)_coorSysReferencePt.Y - fid_2;
                            fid_4 = fid_4 - (int)_coorSysReferencePt.X;
                            fid_6 = fid_6 - (int)_coorSysReferencePt.X;

                        }

                        // The text origin is half the fiducial width left of its left edge, moved
                        // back by half the text width, with the text top at the fiducial's
                        // vertical centre. Example: edges at 200 and 300 px put x at 150 minus
                        // half the label width.
                        Geometry fidGeometry3 = id2.BuildGeometry(new Point(fid_4 - (fid_6 - fid_4) / 2 - id2.Width / 2, fid_8 - (fid_8 - fid_2) / 2));
                        // The Xor merges the digits into DisplayFiducial, so the number is drawn
                        // and hit-tested as part of the same geometry; where the two overlap, the
                        // fill cancels.
                        CombinedGeometry c_geometry = new CombinedGeometry(GeometryCombineMode.Xor, fiducial.DisplayFiducial, fidGeometry3);
                        fiducial.DisplayFiducial = c_geometry;
                        show = false;

                        // The first fiducial was already recorded before the check, so only later
                        // ones are added here.
                        if (temp1 != 1)
                        {
                            xList.Add(fiducial.X);
                            yList.Add(fiducial.Y);
                        }
                        temp1++;
                    }

                    // Every fiducial's geometry is collected, whether or not it received a number.
                    _allDisplayGlobalFiducials.Add(fiducial.DisplayFiducial);
                }
            }
            GeometryGroup_GlobalFiducial.Children = _allDisplayGlobalFiducials;
            // Emptying the lists here keeps global numbering from affecting local numbering.
            xList.Clear();
            yList.Clear();
            //---------------------LocalFiducials---------------------//
            show = false;
            _allDisplayLocalFiducials = new GeometryCollection();
            for (int p = 0; p < _plxFile.Panel.Boards.Count; p++)
            {
                var boards = _plxFile.Panel.Boards[p];
                if (boards.Fiducials != null)
                {
                    // Numbering restarts at 1 for each board, but the position lists are not
                    // emptied between boards. A board's first fiducial is always numbered. Its
                    // later ones are also checked against the positions recorded for earlier
                    // boards.
                    int temp11 = 1;
                    for (int id = 0; id < boards.Fiducials.Count; id++)
                    {
                        var fiducial = boards.Fiducials[id];
                        _RedrawFiducial(fiducial);
                        if (temp11 == 1)
                        {
                            xList.Add(fiducial.X);
                            yList.Add(fiducial.Y);
                        }
                        for (int temp3 = 0; temp3 < xList.Count(); temp3++)
                        {
                            if (temp11 == 1)
                            { show = true; break; }
                            else
                            { if (xList[temp3].CompareTo(fiducial.X) == 0) { if(yList[temp3].CompareTo(fiducial.Y)==0) { show = false; break; } } show = true; }
                        }
                        if (show == true)
                        {
                            int fontsize = int.Parse(ComboBox_FontSize.SelectedValue.ToString());
                            FormattedText id2 = new FormattedText(temp11.ToString(), Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, fontsize + 200, _textBrush);

                            // This is the same half-size square conversion as _RedrawFiducial,
                            // done in one expression per edge.
                            int fid_4 = (int)((fiducial.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                            int fid_6 = (int)((fiducial.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                            int fid_8 = (int)((fiducial.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
                            int fid_2 = (int)((fiducial.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);

                            fid_8 = (int)_coorSysReferencePt.Y - fid_8;
                            fid_2 = (int)_coorSysReferencePt.Y - fid_2;
                            fid_4 = fid_4 - (int)_coorSysReferencePt.X;
                            fid_6 = fid_6 - (int)_coorSysReferencePt.X;

                            Geometry fidGeometry3 = id2.BuildGeometry(new Point(fid_4 - (fid_6 - fid_4) / 2 - id2.Width / 2, fid_8 - (fid_8 - fid_2) / 2));
                            CombinedGeometry c_geometry = new CombinedGeometry(GeometryCombineMode.Xor, fiducial.DisplayFiducial, fidGeometry3);
                            fiducial.DisplayFiducial = c_geometry;
                            show = false;


                            if (temp11 != 1)
                            {
                                xList.Add(fiducial.X);
                                yList.Add(fiducial.Y);
                            }
                            temp11++;
                        }
                        _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                    }
                }
            }
            // Replacing Children swaps the whole displayed set of local fiducials at once.
            GeometryGroup_LocalFiducial.Children = _allDisplayLocalFiducials;
            //---------------------LocalFiducials---------------------//
            //---------------------Fiducials---------------------//
        }
        #endregion

        #region _RedrawFiducial(f):重新繪製基準點

        /// <summary>
        /// 重新繪製基準點
        /// </summary>
        private void _RedrawFiducial(PlxFiducialViewModel f)
        {
            // fid_4 and fid_6 are the left and right edges, and fid_8 and fid_2 the upper and
            // lower screen edges, of a square DefaultDisplayFiducialSize microns across, centred
            // on the fiducial. After the flip, fid_8 is the smaller y.
            int fid_4 = (int)((f.X - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int fid_6 = (int)((f.X + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int fid_8 = (int)((f.Y + DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            int fid_2 = (int)((f.Y - DefaultDisplayFiducialSize * 0.5) * PixelPerMicron);
            fid_8 = (int)_coorSysReferencePt.Y - fid_8;
            fid_2 = (int)_coorSysReferencePt.Y - fid_2;
            fid_4 = fid_4 - (int)_coorSysReferencePt.X;
            fid_6 = fid_6 - (int)_coorSysReferencePt.X;

            // Insetting each side by 0.35 and 0.15 of the size gives inner circles of 0.3 and 0.7
            // of the outer diameter.
            float innerImageSize_thickCircle = DefaultDisplayFiducialSize * 0.35f * (float)PixelPerMicron;
            float innerImageSize_blackCircle = DefaultDisplayFiducialSize * 0.15f * (float)PixelPerMicron;

            Rect innerThinCircleRect = new Rect(
                new Point(fid_4, fid_8),
                new Point(fid_6, fid_2));
            Rect innerThickCircleRect = new Rect(
              new Point(fid_4 + innerImageSize_thickCircle, fid_8 + innerImageSize_thickCircle),
              new Point(fid_6 - innerImageSize_thickCircle, fid_2 - innerImageSize_thickCircle));
            Rect innerBlackCircleRect = new Rect(
              new Point((fid_4 + innerImageSize_blackCircle), (fid_8 + innerImageSize_blackCircle)),
              new Point((fid_6 - innerImageSize_blackCircle), (fid_2 - innerImageSize_blackCircle)));

            Geometry outerCircle = new EllipseGeometry(innerThinCircleRect);

            // The first Xor punches the 0.3 circle out of the full disc. The second Xor with the
            // 0.7 circle empties the band between 0.3 and 0.7 and refills the centre, leaving an
            // outer ring plus a central dot. Example: 100 px across gives a ring from 70 to 100 px
            // diameter and a 30 px dot.
            CombinedGeometry tempFiducialHoll = new CombinedGeometry(GeometryCombineMode.Xor, outerCircle, new EllipseGeometry(innerThickCircleRect));
            CombinedGeometry inner = new CombinedGeometry(GeometryCombineMode.Xor, tempFiducialHoll, new EllipseGeometry(innerBlackCircleRect));

            // This replaces any earlier geometry, including a numbered one from _DrawFiducials, so
            // numbers disappear until _DrawFiducials runs again.
            f.DisplayFiducial = inner;
        }
        #endregion

        #region _DrawBoard():繪製 PCB

        private void _DrawBoard()
        {
            //---------------------Boards---------------------//
            _allDisplayBoards = new GeometryCollection();
            // Board geometries are rebuilt in Panel.Boards order and bound as one group.
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel b = _plxFile.Panel.Boards[i];
                _RedrawBoard(b);
                _allDisplayBoards.Add(b.DisplayGeometry);
            }

            GeometryGroup_Board.Children = _allDisplayBoards;
            //---------------------Boards---------------------//     
        }
        #endregion

        #region _RedrawBoard(plxBoard):重新繪製 PCB

        /// <summary>
        /// 重新繪製 PCB
        /// </summary>
        private void _RedrawBoard(PlxBoardViewModel plxBoard)
        {
            // The Rect grows right and down from the converted (X, Y) point, so (X, Y) is taken as
            // the board's upper-left CAD corner. WPF's Size rejects negative values, so Width and
            // Height must not be negative.
            Rect boardRect = new Rect(
              new Point((int)(plxBoard.BoardBound.X * PixelPerMicron - _coorSysReferencePt.X), (int)(_coorSysReferencePt.Y - plxBoard.BoardBound.Y * PixelPerMicron)),
              new Size((int)(plxBoard.BoardBound.Width * PixelPerMicron), (int)(plxBoard.BoardBound.Height * PixelPerMicron)));

            // The geometry instance is kept across redraws, and only its Rect changes.
            if (plxBoard.DisplayGeometry == null)
                plxBoard.DisplayGeometry = new RectangleGeometry();
            RectangleGeometry r = plxBoard.DisplayGeometry;
            r.Rect = boardRect;
            plxBoard.DisplayGeometry = r;
        }

        #endregion

        #region _DrawPanel():繪製 Panel

        private void _DrawPanel()
        {
            // The panel outline is a single geometry, but it is bound through a collection like
            // the other layers.
            _allDisplayPanels = new GeometryCollection();

            _RedrawPanel(_plxFile.Panel);

            _allDisplayPanels.Add(_plxFile.Panel.DisplayGeometry);

            GeometryGroup_Panel.Children = _allDisplayPanels;
        }

        #endregion

        #region _RedrawPanel(plxPanel):重新繪製 Panel

        /// <summary>
        /// 重新繪製 Panel
        /// </summary>
        private void _RedrawPanel(PlxPanelViewModel plxPanel)
        {
            // This is the same conversion as _RedrawBoard, applied to PanelBound.
            Rect panelRect = new Rect(
               new Point((int)(plxPanel.PanelBound.X * PixelPerMicron - _coorSysReferencePt.X), (int)(_coorSysReferencePt.Y - plxPanel.PanelBound.Y * PixelPerMicron)),
               new Size((int)(plxPanel.PanelBound.Width * PixelPerMicron), (int)(plxPanel.PanelBound.Height * PixelPerMicron)));

            if (plxPanel.DisplayGeometry == null)
                plxPanel.DisplayGeometry = new RectangleGeometry();
            RectangleGeometry r = plxPanel.DisplayGeometry;
            r.Rect = panelRect;
            plxPanel.DisplayGeometry = r;
        }

        #endregion

        #region _DrawBoardNo():繪製 PCB 的編號

        /// <summary>
        /// 繪製 PCB 的編號
        /// </summary>
        private void _DrawBoardNo()
        {
            if (BoardNoGeometryDrawing.Geometry == null)
                BoardNoGeometryDrawing.Geometry = new GeometryGroup();

            GeometryGroup ArrowText_GG_GeometryDrawing = (GeometryGroup)ArrowTextGeometryDrawing.Geometry;
            ArrowText_GG_GeometryDrawing = new GeometryGroup();

            _allDisplayBoardsNo = new GeometryCollection();
            // Index i is printed as i + 1, so board numbers follow the order of Panel.Boards.
            for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel b = this._plxFile.Panel.Boards[i];
                _RedrawBoardNo(b, i);
                _allDisplayBoardsNo.Add(b.DisplayTextGeometry);
            }
            GeometryGroup_BoardNo.Children = _allDisplayBoardsNo;
        }
        #endregion

        #region _RedrawBoardNo(plxBoard, boardIndex):重新繪製 PCB 的編號

        /// <summary>
        /// 重新繪製 PCB 的編號
        /// </summary>
        private void _RedrawBoardNo(PlxBoardViewModel plxBoard, int boardIndex)
        {
            int b_left = (int)(plxBoard.BoardBound.Left * PixelPerMicron);
            int b_right = (int)(plxBoard.BoardBound.Right * PixelPerMicron);
            int b_top = (int)(plxBoard.BoardBound.Top * PixelPerMicron);
            int b_bottom = (int)(plxBoard.BoardBound.Bottom * PixelPerMicron);

            // Y is flipped about the reference point as elsewhere, so b_top becomes the smaller
            // screen y.
            b_top = (int)_coorSysReferencePt.Y - b_top;
            b_bottom = (int)_coorSysReferencePt.Y - b_bottom;
            b_left = b_left - (int)_coorSysReferencePt.X;
            b_right = b_right - (int)_coorSysReferencePt.X;


            Rect boardRect = new Rect(
              new Point(b_left, b_top),
              new Point(b_right, b_bottom));

            // The board centre in pixels is both where the number is placed and the pivot of its
            // rotation.
            int pbCenterX = (int)((boardRect.Left + boardRect.Right) * 0.5);
            int pbCenterY = (int)((boardRect.Top + boardRect.Bottom) * 0.5);
            double fontSize = 1;
            int zero = 10;
             
            // The divisor grows by 0.5 each time the count passes the next power of ten beyond 10.
            // Example: up to 10 boards give 1, 11 to 100 give 1.5, and 101 to 1000 give 2, which
            // shrinks longer numbers.
            while (zero < _plxFile.Panel.Boards.Count)
            {
                zero = zero * 10;
                fontSize = fontSize + 0.5;
            }
            double fontdata;
            // The size is the shorter board side in pixels divided by the divisor. Example: a
            // 20000×30000 µm board at 0.1 px/µm with 5 boards gives 2000.
            if (plxBoard.BoardBound.Height > plxBoard.BoardBound.Width)
                fontdata = (plxBoard.BoardBound.Width * PixelPerMicron) / fontSize;
            else
                fontdata = (plxBoard.BoardBound.Height * PixelPerMicron) / fontSize;

            string Boardcount = (boardIndex + 1).ToString();
              // The size is clamped: below 15 becomes 15, and above 35791 becomes 35790, keeping
              // the em size within what FormattedText accepts.
              if (fontdata < 15) 
                fontdata = 15;
            else if (fontdata > 35791) 
                fontdata = 35790;

            FormattedText printBoardNo = new FormattedText(Boardcount, Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, fontdata, _textBrush);
            if (plxBoard.DisplayGeometry == null)
                plxBoard.DisplayTextGeometry = new PathGeometry();
            Geometry BoardNogeometry = plxBoard.DisplayTextGeometry;
            // Offsetting by half the text width and height centres the number on the board. The
            // rotation of 0 leaves it upright whatever the component orientations are.
            BoardNogeometry = printBoardNo.BuildGeometry(new Point(pbCenterX - printBoardNo.Width / 2, pbCenterY - printBoardNo.Height / 2));
            BoardNogeometry.Transform = new RotateTransform(0, pbCenterX, pbCenterY);
            plxBoard.DisplayTextGeometry = BoardNogeometry;
        }
        #endregion

        #region _DrawArrow():繪製基板進板方向的箭頭

        /// <summary>
        /// 繪製基板進板方向的箭頭(黑箭頭)
        /// </summary>
        private void _DrawArrow()
        {
            if (ArrowGeometryDrawing.Geometry == null)
                ArrowGeometryDrawing.Geometry = new GeometryGroup();

            GeometryGroup geometryGroup = (GeometryGroup)ArrowGeometryDrawing.Geometry;
            geometryGroup = new GeometryGroup();

            CartesianRect r = this._plxFile.Panel.PanelBound;
            // d is a fixed 500 px gap and p is a fiftieth of the panel height in pixels. The
            // arrow's line runs 5d = 2500 px left of the panel's left edge.
            double d = 500;
            double p = r.Height * PixelPerMicron / 50;
            PathFigure figure = new PathFigure();
            figure.IsClosed = true;
            // The tip sits on the panel's top screen edge. The figure is closed, so the last
            // segment returns to the tip.
            figure.StartPoint = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X, _coorSysReferencePt.Y - r.Y * PixelPerMicron);

            // The points run down the right side and back up the left. The head corners are at
            // ±2p, the shaft edges at ±p, the head base d + 5p below the tip, and the shaft bottom
            // d below the lower edge (Y - Height). Example: a 4000 px tall panel gives p = 80, a
            // head 320 px wide and 900 px deep.
            LineSegment ls1 = new LineSegment();
            ls1.Point = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X + p + p, _coorSysReferencePt.Y + d - r.Y * PixelPerMicron + p * 5);
            figure.Segments.Add(ls1);

            LineSegment ls2 = new LineSegment();
            ls2.Point = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X + p, _coorSysReferencePt.Y + d - r.Y * PixelPerMicron + p * 3);
            figure.Segments.Add(ls2);

            LineSegment ls3 = new LineSegment();
            ls3.Point = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X + p, _coorSysReferencePt.Y + d - (r.Y - r.Height) * PixelPerMicron);
            figure.Segments.Add(ls3);

            LineSegment ls4 = new LineSegment();
            ls4.Point = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X - p, _coorSysReferencePt.Y + d - (r.Y - r.Height) * PixelPerMicron);
            figure.Segments.Add(ls4);

            LineSegment ls5 = new LineSegment();
            ls5.Point = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X - p, _coorSysReferencePt.Y + d - r.Y * PixelPerMicron + p * 3);
            figure.Segments.Add(ls5);

            LineSegment ls6 = new LineSegment();
            ls6.Point = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X - p - p, _coorSysReferencePt.Y + d - r.Y * PixelPerMicron + p * 5);
            figure.Segments.Add(ls6);

            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.Figures = new PathFigureCollection();
            pathGeometry.Figures.Add(figure);

            // Only the new group is assigned, so each call drops the previously drawn arrow.
            geometryGroup.Children.Add(pathGeometry);
            geometryGroup.FillRule = System.Windows.Media.FillRule.Nonzero;
            ArrowGeometryDrawing.Geometry = geometryGroup;
        }
        #endregion

        #region _DrawArrowText():繪製基板進板方向的文字

        /// <summary>
        /// 繪製基板進板方向的文字
        /// </summary>
        private void _DrawArrowText()
        {

            if (ArrowTextGeometryDrawing.Geometry == null)
                ArrowTextGeometryDrawing.Geometry = new GeometryGroup();

            GeometryGroup geometryGroup = (GeometryGroup)ArrowTextGeometryDrawing.Geometry;
            geometryGroup = new GeometryGroup();
            CartesianRect r = this._plxFile.Panel.PanelBound;
            double d = 500;
            // The font size is a 35th of the panel height in pixels, capped at 35790 like the
            // board numbers.
            double p = r.Height * PixelPerMicron / 35;
            //---------------------------TextDraw---------------------------//
            Point topLeft = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X, _coorSysReferencePt.Y - r.Y * PixelPerMicron);
            // Both points sit on the arrow's line. bottomLeft uses Y - Height as the panel's lower
            // edge.
            Point bottomLeft = new Point(r.X * PixelPerMicron - d * 5 - _coorSysReferencePt.X, _coorSysReferencePt.Y - (r.Y - r.Height) * PixelPerMicron);
            if (p > 35791)
                p = 35790;
            FormattedText arrow_Text_Print = new FormattedText("Board Loading Direction", Thread.CurrentThread.CurrentCulture, FlowDirection.LeftToRight, _textTypeFace, p, _textBrush);
            arrow_Text_Print.TextAlignment = TextAlignment.Center;
            // The pivot is p/2 left of the arrow line and a tenth of the panel height below the
            // panel's vertical middle. Rotating -90° about it turns the text counter-clockwise on
            // screen, so it reads upward beside the arrow. Example: a 4000 px panel gives p ≈ 114
            // and a pivot 400 px below the middle.
            Geometry arrowTextGeometry = arrow_Text_Print.BuildGeometry(new Point(topLeft.X - p / 2, (topLeft.Y + bottomLeft.Y + r.Height * PixelPerMicron / 5) / 2));
            arrowTextGeometry.Transform = new RotateTransform(-90, topLeft.X - p / 2, (topLeft.Y + bottomLeft.Y + r.Height * PixelPerMicron / 5) / 2);

            // The previous text is dropped because a fresh group replaces the drawing's geometry.
            geometryGroup.Children.Add(arrowTextGeometry);
            geometryGroup.FillRule = System.Windows.Media.FillRule.Nonzero;
            //---------------------------TextDraw---------------------------//
            ArrowTextGeometryDrawing.Geometry = geometryGroup;
        }
        #endregion
    }
}
