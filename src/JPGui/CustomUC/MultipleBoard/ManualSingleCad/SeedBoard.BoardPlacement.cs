/*
 * Part of the SeedBoard control that changes where boards sit on the panel. It rotates selected
 * boards by 90, 180 or 270 degrees, fits an affine map between model positions and gantry
 * positions, shifts boards by an offset read through that map, deletes boards, and appends boards
 * taken from another program. The rotate and move paths rewrite fiducial and component positions
 * in the board view models, recompute component, board and panel bounds, and then redraw. When the
 * panel bound changes, the coordinate system is rebuilt from the new bound and the whole scene is
 * drawn again. Moving depends on OnButtonClick_LocateBoard having set _affineMatrix first, and the
 * editing paths raise _ignoreComponentPropChanged for the length of the rewrite.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Compression;


using JPBusinessLayerM;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using JPBusinessLayer.Imaging;


namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    public partial class SeedBoard : UserControl
    {
        /// <summary>
        /// Rotates each given board about the center of its own bound. Every fiducial and component
        /// position is turned by the chosen angle, component orientations advance by the same
        /// angle, and component bounds are recomputed. Then either the whole panel or just these
        /// boards are drawn again. The boards are changed in place, so callers pass the live
        /// selection.
        /// </summary>
        private void _RotateBoard(TransformDegree transformDeg, List<PlxBoardViewModel> boards)
        {
            #region Pre-Process

            // With no boards on the panel there is nothing to rotate, and returning here, before
            // the flag is raised, leaves _ignoreComponentPropChanged untouched.
            if (_plxFile.Panel.Boards == null)            
                return;

            // Stays raised for the whole rewrite and is lowered only at the end of the method.
            _ignoreComponentPropChanged = true;

            int transformRotationInDegree = 0;

            // Any TransformDegree value other than the three below leaves the angle at 0, so
            // positions are unchanged and orientations get 0 added.
            switch (transformDeg)
            {
                case TransformDegree.Deg90:
                    transformRotationInDegree = 90;
                    break;

                case TransformDegree.Deg180:
                    transformRotationInDegree = 180;
                    break;

                case TransformDegree.Deg270:
                    transformRotationInDegree = 270;
                    break;
            }

            #endregion


            List<CartesianRotateTransform> rotateTransList = new List<CartesianRotateTransform>();

            foreach (PlxBoardViewModel plxBoard in boards)
            {
                CartesianRotateTransform rotateTransformBoard = null;
                // The point transform gets the negated angle, while orientations below get the
                // positive one: with Deg90 the transform is built with -90 and each component's
                // Orientation grows by 90. The pivot is the bound's center as read here, before
                // any element of this board moves.
                rotateTransformBoard = new CartesianRotateTransform(-transformRotationInDegree, plxBoard.BoardBound.CenterX, plxBoard.BoardBound.CenterY);
                rotateTransList.Add(rotateTransformBoard);

                CartesianRect boardRect = plxBoard.BoardBound;
                rotateTransformBoard.RotateBound(ref boardRect);

                #region Rotate Fiducial

                // Either collection may be null, so both the fiducial loop and the component loop
                // are guarded.
                if (plxBoard.Fiducials != null)
                {
                    for (int j = 0; j < plxBoard.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxFiducial = plxBoard.Fiducials[j];
                        // Each position goes through a CartesianPoint because Rotate works on a
                        // ref point; the turned values are then copied back into the view model.
                        CartesianPoint point = new CartesianPoint() { X = plxFiducial.X, Y = plxFiducial.Y };
                        rotateTransformBoard.Rotate(ref point);

                        plxFiducial.X = point.X;
                        plxFiducial.Y = point.Y;
                    }
                }

                #endregion

                #region Rotate Components

                if (plxBoard.Components != null)
                {
                    for (int j = 0; j < plxBoard.Components.Count; j++)
                    {
                        PlxComponentViewModel plxComp = plxBoard.Components[j];
                        CartesianPoint point = new CartesianPoint() { X = plxComp.X, Y = plxComp.Y };
                        rotateTransformBoard.Rotate(ref point);

                        plxComp.X = point.X;
                        plxComp.Y = point.Y;

                        // The orientation is brought back under a full turn only when the sum
                        // passes 360: 300 + 90 = 390 becomes 30, while 270 + 90 = 360 is stored as
                        // 360.
                        if ((plxComp.Orientation + transformRotationInDegree) > 360)
                            plxComp.Orientation = (plxComp.Orientation + transformRotationInDegree) - 360;
                        else
                            plxComp.Orientation = plxComp.Orientation + transformRotationInDegree;

                        // A component's bound depends on its position and orientation, so it is
                        // recalculated only after both are set.
                        _CalculateComponentBound(plxComp);
                    }
                }

                #endregion                
            }

            #region Rotate Panel

            {
                // A copy of the panel bound taken before recalculation, so that the four edges can
                // be compared afterwards.
                CartesianRect panelBound = new CartesianRect(_plxFile.Panel.PanelBound.Left, _plxFile.Panel.PanelBound.Top, _plxFile.Panel.PanelBound.Right, _plxFile.Panel.PanelBound.Bottom );

                _CalculatePanelBound(_plxFile.Panel);

                // If any edge of the panel bound moved, the coordinate system and every drawing
                // are rebuilt; otherwise only the rotated boards are redrawn.
                if (_plxFile.Panel.PanelBound.Left != panelBound.Left ||
                    _plxFile.Panel.PanelBound.Top != panelBound.Top ||
                    _plxFile.Panel.PanelBound.Right != panelBound.Right ||
                    _plxFile.Panel.PanelBound.Bottom != panelBound.Bottom)
                {
                    _CalculateCoordinateSysBound();
                    // Width runs from Left to Right and height is Top minus Bottom, so Top is the
                    // larger value here. Both spans are converted from microns to pixels and
                    // truncated by the int cast: a span of 150000 at 0.01 pixel per micron gives
                    // 1500.
                    int width = _coorSysBound.Right - _coorSysBound.Left;
                    int height = _coorSysBound.Top - _coorSysBound.Bottom;

                    width = (int)(width * PixelPerMicron);
                    height = (int)(height * PixelPerMicron);

                    // The same pixel width and height are passed twice, together with the current
                    // size of displayRectangle.
                    _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);
                    _DrawOrigin();
                    _RedrawPanel(_plxFile.Panel);

                    // The local fiducial list is emptied and refilled from every board, in board
                    // order, because all boards are redrawn under the new coordinate system, not
                    // just the rotated ones.
                    _allDisplayLocalFiducials.Clear();
                    for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                    {
                        PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[i];

                        _RedrawBoard(plxBoard);

                        #region Re-Draw Comp

                        if (plxBoard.Components != null)
                        {
                            for (int y = 0, count = plxBoard.Components.Count; y < count; y++)
                            {
                                PlxComponentViewModel plxComp = plxBoard.Components[y];
                                _RedrawComponent(plxComp);
                            }
                        }

                        #endregion

                        #region Re-Draw Fiducials

                        if (plxBoard.Fiducials != null)
                        {
                            for (int z = 0, count = plxBoard.Fiducials.Count; z < count; z++)
                            {
                                PlxFiducialViewModel plxFiducial = plxBoard.Fiducials[z];
                                _RedrawFiducial(plxFiducial);
                                _allDisplayLocalFiducials.Add(plxFiducial.DisplayFiducial);
                            }
                        }

                        #endregion
                    }

                    // Panel-level fiducials are redrawn and collected into
                    // _allDisplayGlobalFiducials in panel order.
                    if (_plxFile.Panel.Fiducials != null)
                    {
                        int count = _plxFile.Panel.Fiducials.Count;

                        _allDisplayGlobalFiducials.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            PlxFiducialViewModel plxFiducial = _plxFile.Panel.Fiducials[i];
                            _RedrawFiducial(plxFiducial);
                            _allDisplayGlobalFiducials.Add(plxFiducial.DisplayFiducial);
                        }
                    }

                    // Ruler, arrow and arrow text are drawn last, after the origin and panel,
                    // against the rebuilt coordinate system.
                    _DrawRuller();
                    _DrawArrow();
                    _DrawArrowText();
                }
                else
                {
                    #region Re-Draw Boards

                    // The panel extent is unchanged, so only the boards passed in are redrawn and
                    // the other boards keep their drawings.
                    foreach (PlxBoardViewModel plxBoard in boards)
                    {
                        _RedrawBoard(plxBoard);

                        #region Re-Draw Comp

                        if (plxBoard.Components != null)
                        {
                            for (int y = 0, count = plxBoard.Components.Count; y < count; y++)
                            {
                                PlxComponentViewModel plxComp = plxBoard.Components[y];
                                _RedrawComponent(plxComp);
                            }
                        }

                        #endregion

                        #region Re-Draw Fiducials

                        if (plxBoard.Fiducials != null)
                        {
                            for (int z = 0, count = plxBoard.Fiducials.Count; z < count; z++)
                            {
                                PlxFiducialViewModel plxFiducial = plxBoard.Fiducials[z];
                                // Only fiducials already present in the local display list are
                                // redrawn. The slot at that index then takes whatever
                                // DisplayFiducial holds after the redraw, so the order of the list
                                // stays as it was.
                                int index = _allDisplayLocalFiducials.IndexOf(plxFiducial.DisplayFiducial);

                                if (index >= 0)
                                {
                                    _RedrawFiducial(plxFiducial);
                                    _allDisplayLocalFiducials[index] = plxFiducial.DisplayFiducial;
                                }
                            }
                        }

                        #endregion
                    }

                    #endregion
                }
            }

            #region Re-Set Pixel Thickness, Re-display RefDes Text, Component Images

            // Runs after either branch, once all drawing is done, so the redrawn shapes get the
            // current pen thickness, refdes text and component images.
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            
            _InvalidateDisplayImages();
            
            // Lowered only here; the early return at the top happens before the flag is raised.
            _ignoreComponentPropChanged = false;

            #endregion


            #endregion
        }

        /// <summary>
        /// Clockwise is Deg90. The anticlockwise button below uses Deg270, three quarter turns the
        /// same way, and not a negative angle.
        /// </summary>
        private void ButtonRotateClockWise90_Click(object sender, RoutedEventArgs e)
        {
            _RotateBoard(TransformDegree.Deg90, _selectedBoards);
        }

        private void ButtonRotateAntiClockWise90_Click(object sender, RoutedEventArgs e)
        {
            _RotateBoard(TransformDegree.Deg270, _selectedBoards);
        }    

        /// <summary>
        /// Reads the model position of a mapped fiducial or component from its view model; any
        /// other element type returns (0, 0). RawElement is cast according to RawElementType, so
        /// the two must agree.
        /// </summary>
        private System.Windows.Point _GetComponentPosition(MappedComponent mapComponent)
        {
            System.Windows.Point point = new System.Windows.Point();

            switch (mapComponent.RawElementType)
            {
                case MappedComponent.Type.Fiducial:
                    {
                        PlxFiducialViewModel plxFiducial = (PlxFiducialViewModel)mapComponent.RawElement;
                        point.X = plxFiducial.X;
                        point.Y = plxFiducial.Y;
                        break;
                    }

                case MappedComponent.Type.Component:
                    {
                        PlxComponentViewModel plxComp = (PlxComponentViewModel)mapComponent.RawElement;
                        point.X = plxComp.X;
                        point.Y = plxComp.Y;
                        break;
                    }
            }

            return point;
        }

        /// <summary>
        /// Opens LocateBoard for the selected boards and the panel fiducials, asking for two or
        /// three mapped elements. It then fits _affineMatrix from their model positions and the
        /// gantry positions recorded in the dialog.
        /// </summary>
        private void OnButtonClick_LocateBoard(object sender, RoutedEventArgs e)
        {
            if (_selectedBoards != null && _selectedBoards.Count > 0)
            {
                LocateBoard boardDlg = new LocateBoard(_plxFile.Panel.PanelBound, _selectedBoards, _plxFile.Panel.Fiducials);
                boardDlg.SetInstruction("First Instruction");
                boardDlg.SetMinMaxComponent(2, 3);
                boardDlg.ShowDialog();

                // Three pairs use the three-point overload. Any count other than three or two
                // leaves _affineMatrix as it was, which is null if no fit has been made yet.
                if (boardDlg.MapComponents.Count == 3)
                {
                    // A fresh matrix is made for each fit, so a new fit replaces the previous one.
                    _affineMatrix = new AffineMatrix();
                    _affineMatrix.CalculateAffineMatrix(_GetComponentPosition(boardDlg.MapComponents[0]), _GetComponentPosition(boardDlg.MapComponents[1]), _GetComponentPosition(boardDlg.MapComponents[2]),
                        new System.Windows.Point(boardDlg.MapComponents[0].XGantry, boardDlg.MapComponents[0].YGantry), new System.Windows.Point(boardDlg.MapComponents[1].XGantry, boardDlg.MapComponents[1].YGantry), new System.Windows.Point(boardDlg.MapComponents[2].XGantry, boardDlg.MapComponents[2].YGantry));
                }
                else if (boardDlg.MapComponents.Count == 2)
                {
                    _affineMatrix = new AffineMatrix();
                    // Two pairs are passed as the model positions first, then the gantry
                    // positions.
                    _affineMatrix.CalculateAffineMatrix(_GetComponentPosition(boardDlg.MapComponents[0]), _GetComponentPosition(boardDlg.MapComponents[1]),
                        new System.Windows.Point(boardDlg.MapComponents[0].XGantry, boardDlg.MapComponents[0].YGantry), new System.Windows.Point(boardDlg.MapComponents[1].XGantry, boardDlg.MapComponents[1].YGantry));
                }
            }
            else
                MessageBox.Show(message4);
        }        

        /// <summary>
        /// Shifts the selected boards so that one picked element lands where the gantry saw it. The
        /// gantry position is passed through _affineMatrix, and the difference to the element's
        /// stored position is added to every fiducial and component of every selected board.
        /// </summary>
        private void OnButtonClick_MoveBoard(object sender, RoutedEventArgs e)
        {
            // Moving needs the fit made by OnButtonClick_LocateBoard; without it the operator sees
            // message5 and nothing changes.
            if (_affineMatrix == null)
            {
                MessageBox.Show(message5);
                return;
            }

            // No panel fiducials are passed here, and SetMinMaxComponent(1, 1) asks for exactly
            // one element.
            LocateBoard boardDlg = new LocateBoard(_plxFile.Panel.PanelBound, _selectedBoards, null);
            boardDlg.SetInstruction("MoveBoard");
            boardDlg.SetMinMaxComponent(1, 1);
            boardDlg.ShowDialog();

            // If the dialog closes without exactly one picked element, nothing changes and the
            // flag is never raised.
            if (boardDlg.MapComponents.Count == 1)
            {
                _ignoreComponentPropChanged = true;
                // The gantry point of the picked element is transformed, and the result is
                // compared with the element's model position below.
                System.Windows.Point point = _affineMatrix.Transform(new System.Windows.Point(boardDlg.MapComponents[0].XGantry, boardDlg.MapComponents[0].YGantry));

                // Element types other than fiducial and component leave both differences at 0, so
                // the boards stay where they are but are still redrawn.
                double yDiff = 0, xDiff = 0;
                switch (boardDlg.MapComponents[0].RawElementType)
                {
                    case MappedComponent.Type.Fiducial:
                        {
                            PlxFiducialViewModel plxFiducial = (PlxFiducialViewModel)boardDlg.MapComponents[0].RawElement;
                            yDiff = point.Y - plxFiducial.Y;
                            xDiff = point.X - plxFiducial.X;
                            break;
                        }

                    case MappedComponent.Type.Component:
                        {
                            PlxComponentViewModel plxComp = (PlxComponentViewModel)boardDlg.MapComponents[0].RawElement;
                            yDiff = point.Y - plxComp.Y;
                            xDiff = point.X - plxComp.X;
                            break;
                        }
                }

                // Offsets are rounded to whole units: a transformed point of (1500.6, 200.4)
                // against an element at (1000, 200) gives xDiff 500.6 and yDiff 0.4, so changeX is
                // 501 and changeY is 0. Math.Round sends halves to the even neighbour, so 2.5
                // becomes 2.
                int changeX = (int)Math.Round(xDiff);
                int changeY = (int)Math.Round(yDiff);
                

                // Every selected board moves by the same offset, so the boards keep their
                // placement relative to one another. Each board's bound is recalculated after its
                // elements have moved.
                for (int i = 0; i < _selectedBoards.Count; i++)
                {
                    #region Change Fiducials

                    if (_selectedBoards[i].Fiducials != null)
                    {
                        for (int j = 0; j < _selectedBoards[i].Fiducials.Count; j++)
                        {
                            _selectedBoards[i].Fiducials[j].X = _selectedBoards[i].Fiducials[j].X + changeX;
                            _selectedBoards[i].Fiducials[j].Y = _selectedBoards[i].Fiducials[j].Y + changeY;
                        }
                    }

                    #endregion

                    #region Change Comp

                    if (_selectedBoards[i].Components != null)
                    {
                        for (int j = 0; j < _selectedBoards[i].Components.Count; j++)
                        {
                            _selectedBoards[i].Components[j].X = _selectedBoards[i].Components[j].X + changeX;
                            _selectedBoards[i].Components[j].Y = _selectedBoards[i].Components[j].Y + changeY;

                            _CalculateComponentBound(_selectedBoards[i].Components[j]);
                        }
                    }

                    #endregion

                    _CalculateBoardBound(_selectedBoards[i]);
                }

                #region Re-Calculate Panel 

                // Unlike rotation, a move always rebuilds the coordinate system, whether or not
                // the panel bound changed.
                _CalculatePanelBound(_plxFile.Panel);

                #region Reconstruct Coordinate System

                _CalculateCoordinateSysBound();
                int width = _coorSysBound.Right - _coorSysBound.Left;
                int height = _coorSysBound.Top - _coorSysBound.Bottom;

                width = (int)(width * PixelPerMicron);
                height = (int)(height * PixelPerMicron);

                _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);
                _DrawOrigin();

                #endregion

                #region Redraw Panel

                _RedrawPanel(_plxFile.Panel);

                #endregion

                #region Redraw Fiducials 

                // The list is cleared first, so after redrawing against the new coordinate system
                // it holds only the current global fiducial drawings.
                _allDisplayGlobalFiducials.Clear();
                if (_plxFile.Panel.Fiducials != null)
                {
                    for (int i = 0; i < _plxFile.Panel.Fiducials.Count; ++i)
                    {
                        PlxFiducialViewModel plxFiducial = _plxFile.Panel.Fiducials[i];
                        _RedrawFiducial(plxFiducial);
                        _allDisplayGlobalFiducials.Add(plxFiducial.DisplayFiducial);
                    }
                }

                #endregion

                #region Local Fiducial

                _allDisplayLocalFiducials.Clear();

                // Pending grid edits are committed and the rows refreshed, so the grid reads the
                // moved positions before the local fiducials are redrawn.
                DataGrid_PlxLocalFiducial.CommitEdit();

                DataGrid_PlxLocalFiducial.Items.Refresh();

                // All boards are redrawn, not only the moved ones, because the coordinate system
                // changed under every one of them; local fiducials are collected again in board
                // order.
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel plxBoard = _plxFile.Panel.Boards[i];

                    _RedrawBoard(plxBoard);

                    #region Re-Draw Comp

                    if (plxBoard.Components != null)
                    {
                        for (int y = 0, count = plxBoard.Components.Count; y < count; y++)
                        {
                            PlxComponentViewModel plxComp = plxBoard.Components[y];
                            _RedrawComponent(plxComp);
                        }
                    }

                    #endregion

                    #region Re-Draw Fiducials

                    if (plxBoard.Fiducials != null)
                    {
                        for (int z = 0, count = plxBoard.Fiducials.Count; z < count; z++)
                        {
                            PlxFiducialViewModel plxFiducial = plxBoard.Fiducials[z];
                            _RedrawFiducial(plxFiducial);
                            _allDisplayLocalFiducials.Add(plxFiducial.DisplayFiducial);                              
                        }
                    }

                    #endregion
                }

                #endregion

                #region Others

                // Board numbers are redrawn on this path; the rotation path does not call
                // _DrawBoardNo.
                _DrawBoardNo();
                _DrawRuller();
                _DrawArrow();
                _DrawArrowText();

                #region Re-Set Pixel Thickness, Re-Display RefDes Text, Component Images

                // Pen thickness, refdes text and images are refreshed only after every shape has
                // been redrawn, and the flag is lowered last.
                _InvalidatePenThickness();
                _ReloadRefDesTextDisplay();

                _InvalidateDisplayImages();

                _ignoreComponentPropChanged = false;

                #endregion

                #endregion

                #endregion
            }
        }

        /// <summary>
        /// Gives the straight-line distance between two points, so (0, 0) and (3, 4) give 5.
        /// Differences and squares are formed in long, and the sum is converted to double for
        /// Math.Sqrt.
        /// </summary>
        private double _CalculateEuclideanDistance(CartesianPoint pt1, CartesianPoint pt2)
        {
            long xDiff = pt1.X - pt2.X;
            long xDiffSquare = xDiff * xDiff;

            long yDiff = pt1.Y - pt2.Y;
            long yDiffSquare = yDiff * yDiff;

            double euclideanDistance = Math.Sqrt(xDiffSquare + yDiffSquare);

            return euclideanDistance;
        }

        private void OnButtonClick_DeleteBoard(object sender, RoutedEventArgs e)
        {
            _DeleteSelectedBoard();
        }

        /// <summary>
        /// Removes the selected boards with their components and fiducials from the panel, the
        /// grids and the drawing, after the operator confirms.
        /// </summary>
        private void _DeleteSelectedBoard()
        {
            // An error anywhere in the removal is shown as message13 followed by the exception
            // text, and the flag is lowered on that path too.
            try
            {
                // With nothing selected, the method returns before asking.
                if (_selectedBoards == null || _selectedBoards.Count == 0)
                {
                    return;
                }
                // The prompt is message10, then the number of selected boards, then message11,
                // with message12 as the caption. Answering No leaves everything unchanged.
                MessageBoxResult result = MessageBox.Show(message10 + _selectedBoards.Count.ToString() + message11,
                    message12, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.No)
                {
                    return;
                }

                _ignoreComponentPropChanged = true;
                // Cloned before removal, so the old edges survive the recalculation below and can
                // be compared with the new ones.
                CartesianRect oldPanelBound = _plxFile.Panel.PanelBound.Clone();

                // For each board, its components and fiducials leave every cache and display list,
                // then the board's own shape and number text go, and finally the board itself is
                // removed from the panel.
                foreach (PlxBoardViewModel board in _selectedBoards)
                {
                    foreach (PlxComponentViewModel component in board.Components)
                    {
                        _allComponents.Remove(component);
                        _allDisplayComponents.Remove(component.DisplayGeometry);
                        _allCacheComponentOrientations.Remove(component.DisplayOrientation);
                        _displayedComponentOrientations.Remove(component.DisplayOrientation);
                        _allCacheComponentRefdes.Remove(component.DisplayRefdes);
                        _displayedComponentRefdes.Remove(component.DisplayRefdes);
                    }
                    foreach (PlxFiducialViewModel fiducial in board.Fiducials)
                    {
                        _allLocalFiducials.Remove(fiducial);
                        _allDisplayLocalFiducials.Remove(fiducial.DisplayFiducial);
                    }
                    _allDisplayBoards.Remove(board.DisplayGeometry);
                    _allDisplayBoardsNo.Remove(board.DisplayTextGeometry);
                    _plxFile.Panel.Boards.Remove(board);
                }
                // Both selection lists are cleared only after the loop, because _selectedBoards is
                // the collection being iterated.
                _selectedDisplayBoards.Clear();
                _selectedBoards.Clear();

                DataGrid_PlxLocalFiducial.CommitEdit();
                DataGrid_PlxLocalFiducial.Items.Refresh();
                DataGrid_PlxComponents.CommitEdit();
                DataGrid_PlxComponents.Items.Refresh();

                // Only the panel bound can change; when it does, the coordinate system and every
                // drawing follow it.
                _CalculatePanelBound(_plxFile.Panel);
                if (oldPanelBound.Left != _plxFile.Panel.PanelBound.Left || oldPanelBound.Top != _plxFile.Panel.PanelBound.Top ||
                    oldPanelBound.Right != _plxFile.Panel.PanelBound.Right || oldPanelBound.Bottom != _plxFile.Panel.PanelBound.Bottom)
                {
                    _CalculateCoordinateSysBound();
                    // The same micron-to-pixel width and height as in the rotate path, each
                    // computed in one step.
                    int width = (int)((_coorSysBound.Right - _coorSysBound.Left) * PixelPerMicron);
                    int height = (int)((_coorSysBound.Top - _coorSysBound.Bottom) * PixelPerMicron);
                    _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);

                    _DrawOrigin();
                    _RedrawPanel(_plxFile.Panel);
                    _DrawFiducials();
                    _DrawBoard();
                    _DrawBoardNo();
                    // Components are redrawn board by board, while fiducials, boards and board
                    // numbers were drawn just above through _DrawFiducials, _DrawBoard and
                    // _DrawBoardNo.
                    foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
                    {
                        foreach (PlxComponentViewModel component in board.Components)
                        {
                            _RedrawComponent(component);
                        }
                    }
                    _DrawRuller();
                    _DrawArrow();
                    _DrawArrowText();
                    _InvalidatePenThickness();
                    _ReloadRefDesTextDisplay();
                    _InvalidateDisplayImages();
                }
                _ignoreComponentPropChanged = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(message13 + ex.Message);
                _ignoreComponentPropChanged = false;
            }
        }

        /// <summary>
        /// Adds the boards of another program, picked in AddPlxFile, after the panel's boards;
        /// they are numbered on from the present ones, like duplicated boards, and the panel is
        /// drawn again.
        /// </summary>
        private void OnButtonClick_AddPlxFile(object sender, RoutedEventArgs e)
        {
            AddPlxFile addPlxFile = new AddPlxFile();
            addPlxFile.ShowDialog();
            // PlxFile is null when the window was closed without adding a file.
            if (addPlxFile.PlxFile == null)
            {
                return;
            }

            // Numbering continues from the counts already held: with 120 components and 8 local
            // fiducials, the first added component gets NumberId 121 and the first added fiducial
            // gets 9.
            int numberId = _allComponents.Count;
            int fiducialNumberId = _allLocalFiducials.Count;
            foreach (PlxBoardViewModel addedBoard in addPlxFile.PlxFile.Panel.Boards)
            {
                // A copy: the picker's CAD view still handles the added board's fiducials and
                // would move each one to another board when its BoardId is set below.
                PlxBoardViewModel board = addedBoard.Clone();
                // Read after each earlier Add, so with three boards already on the panel the added
                // boards get ids 4, 5 and so on.
                int boardId = _plxFile.Panel.Boards.Count + 1;
                foreach (PlxComponentViewModel component in board.Components)
                {
                    component.BoardId = boardId;
                    component.NumberId = ++numberId;
                }
                foreach (PlxFiducialViewModel fiducial in board.Fiducials)
                {
                    fiducial.BoardId = boardId;
                    fiducial.NumberId = ++fiducialNumberId;
                }
                _plxFile.Panel.Boards.Add(board);
            }
            // LoadPlx draws every component into new caches, where a refdes text this page drew
            // before is not found (message1 for each): the texts are built afresh.
            foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
            {
                foreach (PlxComponentViewModel component in board.Components)
                {
                    component.DisplayRefdes = null;
                }
            }
            // LoadPlx is given the same _plxFile object, which now holds the added boards.
            LoadPlx(_plxFile);
        }
    }
}
