/*
 * Handles the toolbar and keyboard actions of the CAD visualizer: deleting local fiducials,
 * redrawing components after a font change, showing or hiding board numbers, mirroring or rotating
 * the whole panel, rotating selected boards about their own centres, shifting the origin, saving
 * the program, switching between select and pan, and zooming. Geometry changes share one pattern:
 * set _ignoreComponentPropChanged, move the model coordinates of bounds, fiducials and components,
 * rebuild the coordinate system when the panel extent may have changed, redraw, then clear the
 * flag. Redrawing goes from the origin and panel to boards, fiducials and components, then ruler,
 * arrows, pen thickness, RefDes text and images. _allDisplayLocalFiducials holds the display
 * elements of board fiducials and is rebuilt after they are redrawn. Saving writes a .plx file and
 * an .eplx file beside it with the same base name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Win32;
using System.Windows.Input;
using System.Linq;

using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using JPBusinessLayer;
using Point = System.Windows.Point;
using JPBusinessLayerM.Application;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for LiveCadVisualizer.xaml
    /// </summary>
    public partial class LiveCadVisualizer : UserControl
    {

        /// <summary>
        /// Mouse interaction states; NORMAL is 0, and the next members take 1 and 2 implicitly.
        /// </summary>
        public enum MOUSE_MODE
        {
            NORMAL = 0,
            SELECT_RUNNING_RECT,
            MOVE_BOARD,
        };

        /// <summary>
        /// Triggered after after button delete local fiducial is clicked
        /// </summary>
        private void OnButtonClick_DeleteLocalFiducial(object sender, RoutedEventArgs e)
        {
            // The grid selection is copied into a list before anything is removed, so the loop
            // does not walk SelectedItems while the removals may change it. Selected rows that are
            // not PlxFiducialViewModel are dropped by OfType.
            List<PlxFiducialViewModel> fiducialSelected = DataGrid_PlxLocalFiducial.SelectedItems.OfType<PlxFiducialViewModel>().ToList();
            if (fiducialSelected != null)
            {
                //Remove all the display fiducials from the screen and reflect changes in model
                foreach (var fiducial in fiducialSelected)
                {
                    //remove display elements
                    _allDisplayLocalFiducials.Remove(fiducial.DisplayFiducial);
                    // Each fiducial finds its owning board through BoardIndex and is removed from
                    // that board's Fiducials. This changes the model as well as the display list
                    // and the grid list.
                    _plxFile.Panel.Boards[fiducial.BoardIndex].Fiducials.Remove(fiducial);
                    //remove model
                    _allLocalFiducials.Remove(fiducial);
                    // The edit is committed and the grid is refreshed once for each removed
                    // fiducial, so the rows follow the shrinking list.
                    DataGrid_PlxLocalFiducial.CommitEdit();
                    DataGrid_PlxLocalFiducial.Items.Refresh();
                }
            }
        }
        #region "Font Size"
        private void ComboBox_FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged can be raised while the XAML is still loading. The IsInitialized
            // check skips the redraw until the control is ready.
            if (this.IsInitialized)
            {
                // Every component of every board is redrawn. The panel, boards and fiducials are
                // left as they were drawn.
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                    for (int j = 0, cntj = boardViewModel.Components.Count; j < cntj; j++)
                    {
                        PlxComponentViewModel compViewModel = boardViewModel.Components[j];
                        _RedrawComponent(compViewModel);
                    }
                }
            }
        }
        #endregion
        #region "Active /De-active board no. visibility"

        private void checkBoxBoard_Checked(Object sender, RoutedEventArgs e)
        {
            // The board-number pen and brush are looked up by name. Setting their Opacity to 1
            // here, and to 0 in the Unchecked handler, shows or hides everything painted with them
            // without adding or removing any element.
            SolidColorBrush boardNoPen = (SolidColorBrush)this.FindName("BoardNoPen");
            SolidColorBrush boardNoBrush = (SolidColorBrush)this.FindName("BoardNoBrush");
            boardNoPen.Opacity = 1;
            boardNoBrush.Opacity = 1;
        }

        private void checkBoxBoard_Unchecked(Object sender, RoutedEventArgs e)
        {
            // This is the counterpart of checkBoxBoard_Checked. Opacity 0 keeps the number
            // elements in place but makes them invisible.
            SolidColorBrush boardNoPen = (SolidColorBrush)this.FindName("BoardNoPen");
            SolidColorBrush boardNoBrush = (SolidColorBrush)this.FindName("BoardNoBrush");
            boardNoPen.Opacity = 0;
            boardNoBrush.Opacity = 0;
        }

        #endregion

        #region "Mirror/Rotate" Panel

        private void OnButtonClick_MirrorX(object sender, RoutedEventArgs e)
        {
            // With no boards there is nothing to mirror. _MirrorTransform repeats the same check.
            if (_plxFile.Panel.Boards == null)
                return;

            // The direction is the only difference from the Y button. All other work is shared in
            // _MirrorTransform.
            var mirror = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.X);
            _MirrorTransform(mirror);                                    
        }

        private void OnButtonClick_MirrorY(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            var mirror = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.Y);
            _MirrorTransform(mirror);            
        }

        private void OnButtonClick_TransformCad_90(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            // The chosen angle is stored in _transformParam as well as passed on, so the shared
            // parameter holds the angle of the last whole-panel rotation.
            _transformParam.TransformDegree = TransformDegree.Deg90;
            _RotateTransform(_transformParam.TransformDegree/*90*/);
        }

        private void OnButtonClick_TransformCad_180(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            _transformParam.TransformDegree = TransformDegree.Deg180;
            _RotateTransform(_transformParam.TransformDegree/*180*/);
        }

        private void OnButtonClick_TransformCad_270(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            _transformParam.TransformDegree = TransformDegree.Deg270;
            _RotateTransform(_transformParam.TransformDegree /*270*/);
        }

        private void OnButtonClick_ResetOrigin(object sender, RoutedEventArgs e)
        {
            // The dialog is modal, so the offsets are read only after it closes. Nothing moves
            // when both offsets are 0; for example, OffsetX 500 with OffsetY 0 still shifts
            // everything by 500 in X.
            ResetBoardOrigin resetBoardOriginUI = new ResetBoardOrigin(_plxFile.Panel);
            resetBoardOriginUI.ShowDialog();

            if ((resetBoardOriginUI.OffsetX != 0) || (resetBoardOriginUI.OffsetY != 0))
            {
                _ResetComponentOrigin(resetBoardOriginUI.OffsetX, resetBoardOriginUI.OffsetY);
            }
        }

        private void _MirrorTransform(CartesianMirrorTransform mirrorTransform)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            // This suppresses component property-change handling while many X and Y values are
            // rewritten. It is cleared only at the very end, after all redraws.
            _ignoreComponentPropChanged = true;

            //transform panel
            CartesianRect boundRect = _plxFile.Panel.PanelBound;
            // The panel bound is transformed before the coordinate system is rebuilt and before
            // anything is redrawn.
            mirrorTransform.TransformBound(ref boundRect);
            // With an image loaded, the coordinate system is built from the image's pixel size,
            // its size in device-independent units and the current size of displayRectangle.
            if (ImageTuning.ImageSource != null)
            {
                BitmapImage image = (BitmapImage)ImageTuning.ImageSource;
                _CalculateImageCoordinateSysBound(image);
                _coorSys.InitCoordinateSystem(image.PixelWidth, image.PixelHeight,
                    image.Width, image.Height,
                    displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            }
            else
            {
                _CalculateCoordinateSysBound();
                // Without an image, the extent comes from _coorSysBound, where Top lies above
                // Bottom. It is scaled by PixelPerMicron and truncated by the int casts. For
                // example, a 200000 by 150000 bound at 0.01 gives 2000 by 1500, and that pair is
                // used for both size arguments.
                int width = _coorSysBound.Right - _coorSysBound.Left;
                int height = _coorSysBound.Top - _coorSysBound.Bottom;
                width = (int)(width * PixelPerMicron);
                height = (int)(height * PixelPerMicron);

                _coorSys.InitCoordinateSystem(width, height,
                    width, height,
                    displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            }

            // The origin and panel are drawn only after the coordinate system is rebuilt, so they
            // use the new mapping.
            _DrawOrigin();

            _RedrawPanel(_plxFile.Panel);

            if (_plxFile.Panel.Boards != null)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    //transform board
                    PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                    CartesianRect rect = boardViewModel.BoardBound;
                    // Each board bound is transformed before that board is redrawn.
                    mirrorTransform.TransformBound(ref rect);
                    _RedrawBoard(boardViewModel);
                }
            }

            if (_plxFile.Panel.Fiducials != null)
            {
                //transform panel fiducials
                // Panel fiducials are redrawn by their X/Y change handler, which the flag does
                // not stop.
                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel fiducial = _plxFile.Panel.Fiducials[i];
                    var p = new CartesianPoint { X = fiducial.X, Y = fiducial.Y };
                    mirrorTransform.Transform(ref p);
                    fiducial.X = p.X;
                    fiducial.Y = p.Y;
                }
            }
            // The local display list is emptied here and refilled in the loop below with one entry
            // per board fiducial.
            _allDisplayLocalFiducials.Clear();

            //transform board fiducials
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                if (boardViewModel.Fiducials != null)
                {
                    for (int j = 0; j < boardViewModel.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel fiducial = boardViewModel.Fiducials[j];
                        var p = new CartesianPoint { X = fiducial.X, Y = fiducial.Y };
                        mirrorTransform.Transform(ref p);
                        fiducial.X = p.X;
                        fiducial.Y = p.Y;
                        // The element is added after _RedrawFiducial, so the list holds whatever
                        // element the redraw leaves in DisplayFiducial.
                        _RedrawFiducial(fiducial);
                        _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                    }
                }
            }
                        
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                //transform logical component
                PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                if (boardViewModel.Components != null)
                {
                    for (int j = 0; j < boardViewModel.Components.Count; j++)
                    {
                        PlxComponentViewModel compViewModel = boardViewModel.Components[j];
                        var p = new CartesianPoint {X = compViewModel.X, Y = compViewModel.Y};
                        mirrorTransform.Transform(ref p);
                        compViewModel.X = p.X;
                        compViewModel.Y = p.Y;
                        // Only the position changes under a mirror; Orientation is left as it was,
                        // unlike in _RotateTransform. The bound is recalculated before the redraw
                        // so the component is drawn at its new place.
                        _CalculateComponentBound(compViewModel);
                        _RedrawComponent(compViewModel);
                    }
                }
            }

            // Ruler, arrows, pen thickness, RefDes text and images are refreshed last, once every
            // model coordinate is final.
            _DrawRuller();
            _DrawArrow();
            _DrawArrowText();
            _InvalidatePenThickness();

            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();

            _ignoreComponentPropChanged = false;
        }
        private void _RotateTransform(TransformDegree transformDeg)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            _ignoreComponentPropChanged = true;
            // This maps the enum to degrees. Any other TransformDegree value leaves it at 0, which
            // means no turn.
            int rotateDegree = 0;

            switch (transformDeg)
            {
                case TransformDegree.Deg90:
                    {
                        rotateDegree = 90;
                        break;
                    }
                case TransformDegree.Deg180:
                    {
                        rotateDegree = 180;
                        break;
                    }
                case TransformDegree.Deg270:
                    {
                        rotateDegree = 270;
                        break;
                    }
            }

            //create transform matrix
            CartesianRotateTransform rotateTransform = null;
            // The rotation is about (0,0) with the angle negated, while component Orientation
            // below grows by the positive amount. For example, Deg90 passes -90 to the transform
            // and adds 90 to Orientation.
            rotateTransform = new CartesianRotateTransform(-rotateDegree, 0, 0);

            //transform panel
            CartesianRect boundRect = _plxFile.Panel.PanelBound;

            // The order matches _MirrorTransform: the panel bound first, then the coordinate
            // system, then the redraws.
            rotateTransform.RotateBound(ref boundRect);
            if (ImageTuning.ImageSource != null)
            {
                BitmapImage image = (BitmapImage)ImageTuning.ImageSource;
                _CalculateImageCoordinateSysBound(image);
                _coorSys.InitCoordinateSystem(image.PixelWidth, image.PixelHeight,
                    image.Width, image.Height,
                    displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            }
            else
            {
                _CalculateCoordinateSysBound();
                int width = _coorSysBound.Right - _coorSysBound.Left;
                int height = _coorSysBound.Top - _coorSysBound.Bottom;
                width = (int)(width * PixelPerMicron);
                height = (int)(height * PixelPerMicron);

                _coorSys.InitCoordinateSystem(width, height,
                    width, height,
                    displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            }
            
            _DrawOrigin();

            _RedrawPanel(_plxFile.Panel);
            
            //transform board
            int totalBoard = _plxFile.Panel.Boards.Count;
            // The board count is read once, because boards are neither added nor removed in this
            // method.
            for (int i = 0; i < totalBoard; i++)
            {
                PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                CartesianRect rect = boardViewModel.BoardBound;
                rotateTransform.RotateBound(ref rect);
                _RedrawBoard(boardViewModel);
            }
            //transform panel fiducials
            if (_plxFile.Panel.Fiducials != null)
            {
                int totalFiducial = _plxFile.Panel.Fiducials.Count;
                // Panel fiducials are redrawn by their X/Y change handler, which the flag does
                // not stop.
                for (int i = 0; i < totalFiducial; i++)
                {
                    PlxFiducialViewModel fiducial = _plxFile.Panel.Fiducials[i];
                    var p = new CartesianPoint { X = fiducial.X, Y = fiducial.Y };
                    rotateTransform.Rotate(ref p);
                    fiducial.X = p.X;
                    fiducial.Y = p.Y;
                }
            }
            // As in _MirrorTransform, the local display list is rebuilt from the redrawn board
            // fiducials.
            _allDisplayLocalFiducials.Clear();
            //transform board fiducials
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                if (boardViewModel.Fiducials != null)
                {
                    for (int j = 0; j < boardViewModel.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel fiducial = boardViewModel.Fiducials[j];
                        var p = new CartesianPoint { X = fiducial.X, Y = fiducial.Y };
                        rotateTransform.Rotate(ref p);
                        fiducial.X = p.X;
                        fiducial.Y = p.Y;
                        _RedrawFiducial(fiducial);
                        _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                    }
                }
            }            

            for (int i = 0; i < totalBoard; i++)
            {
                PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                if (boardViewModel.Components != null)
                {
                    int totalComponent = boardViewModel.Components.Count;
                    for (int j = 0; j < totalComponent; j++)
                    {
                        PlxComponentViewModel compViewModel = boardViewModel.Components[j];
                        var p = new CartesianPoint { X = compViewModel.X, Y = compViewModel.Y };
                        rotateTransform.Rotate(ref p);
                        compViewModel.X = p.X;
                        compViewModel.Y = p.Y;
                        //orientation = +90 
                        int orientation = compViewModel.Orientation + rotateDegree;
                        if (orientation > 360)
                            orientation -= 360;
                        compViewModel.Orientation = orientation;
                        // The bound is recalculated after both position and orientation have
                        // changed, and before the redraw.
                        _CalculateComponentBound(compViewModel);
                        _RedrawComponent(compViewModel);                        
                    }
                }
            }            

            _DrawRuller();
            _DrawArrow();
            _DrawArrowText();            
            _InvalidatePenThickness();

            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();

            _ignoreComponentPropChanged = false;
        }

        private void _ResetComponentOrigin(int offsetX, int offsetY)
        {
            // Property-change handling is suppressed while positions shift, and it is restored at
            // the end of the method.
            _ignoreComponentPropChanged = true;

            //******Reset origin of all components, local fiducials, global fiducial and panel******
            _plxFile.Panel.PanelBound.Top += offsetY;
            // All four edges move by the same offsets, so the panel keeps its size. For example,
            // offsetX 1000 moves Left 0 and Right 5000 to 1000 and 6000; the Y offset goes to Top
            // and Bottom.
            _plxFile.Panel.PanelBound.Left += offsetX;
            _plxFile.Panel.PanelBound.Right += offsetX;
            _plxFile.Panel.PanelBound.Bottom += offsetY;

            // Only the coordinate-system bound is recalculated here. Unlike mirror and rotate,
            // InitCoordinateSystem is not called.
            _CalculateCoordinateSysBound();
            _DrawOrigin();

            _RedrawPanel(_plxFile.Panel);
            if (_plxFile.Panel.Boards != null)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                    //reset board
                    boardViewModel.BoardBound.Top += offsetY;
                    // Each board bound shifts by the same offsets before that board is redrawn.
                    boardViewModel.BoardBound.Left += offsetX;
                    boardViewModel.BoardBound.Right += offsetX;
                    boardViewModel.BoardBound.Bottom += offsetY;
                    _RedrawBoard(boardViewModel);
                }
            }

            //change panel global fiducial location
            if (_plxFile.Panel.Fiducials != null )
            {
                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel fiducial = _plxFile.Panel.Fiducials[i];
                    fiducial.X = fiducial.X + offsetX;
                    fiducial.Y = fiducial.Y + offsetY;
                }
            }

            //change board local fiducial location
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                if (boardViewModel.Fiducials != null)
                {
                    for (int j = 0; j < boardViewModel.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel fiducial = boardViewModel.Fiducials[j];
                        // Board fiducials only get new X and Y values here. No _RedrawFiducial
                        // call is made for them in this method.
                        fiducial.X = fiducial.X + offsetX;
                        fiducial.Y = fiducial.Y + offsetY;
                    }
                }
            }

            //change logical component location
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                if (boardViewModel.Components != null)
                {

                    for (int j = 0; j < boardViewModel.Components.Count; j++)
                    {
                        PlxComponentViewModel compViewModel = boardViewModel.Components[j];
                        compViewModel.X = compViewModel.X + offsetX;
                        compViewModel.Y = compViewModel.Y + offsetY;
                        // The bound follows the shifted position before the component is redrawn.
                        _CalculateComponentBound(compViewModel);
                        _RedrawComponent(compViewModel);
                    }

                }
            }

            _ignoreComponentPropChanged = false;
        }

        #endregion


        #region "Mirror/Rotate" Board

        private void _RotateBoard(TransformDegree transformDeg, List<PlxBoardViewModel> boards )
        {
            if (_plxFile.Panel.Boards == null)
                return;

            // Property-change handling is suppressed until every selected board has been moved and
            // redrawn.
            _ignoreComponentPropChanged = true;

            // The degree mapping is the same as in _RotateTransform; an unknown value gives 0.
            int rotateDegree = 0;

            switch (transformDeg)
            {
                case TransformDegree.Deg90:
                    {
                        rotateDegree = 90;
                        break;
                    }
                case TransformDegree.Deg180:
                    {
                        rotateDegree = 180;
                        break;
                    }
                case TransformDegree.Deg270:
                    {
                        rotateDegree = 270;
                        break;
                    }
            }

            //create transform matrix
            List<CartesianRotateTransform> rotateTransform = new List<CartesianRotateTransform>();
            foreach (PlxBoardViewModel p in boards)
            {
                CartesianRotateTransform rotateTran = null;
                // Each selected board turns about its own centre, which is read before its bound
                // is rotated, so the board's centre stays in place. The board's fiducials and
                // components use the same transform.
                rotateTran = new CartesianRotateTransform(-rotateDegree, p.BoardBound.CenterX, p.BoardBound.CenterY);
                rotateTransform.Add(rotateTran);

                //transform board
                CartesianRect rect = p.BoardBound;
                rotateTran.RotateBound(ref rect);

                //transform board fiducals
                if (p.Fiducials != null)
                {
                    int totalFiducial = p.Fiducials.Count;
                    for (int i = 0; i < totalFiducial; i++)
                    {
                        PlxFiducialViewModel fiducial = p.Fiducials[i];
                        var o = new CartesianPoint { X = fiducial.X, Y = fiducial.Y };
                        rotateTran.Rotate(ref o);
                        fiducial.X = o.X;
                        fiducial.Y = o.Y;
                    }
                }

                //transform logical component
                if (p.Components != null)
                {
                    int totalComp = p.Components.Count;
                    for (int i = 0; i < totalComp; i++)
                    {
                        PlxComponentViewModel compViewModel = p.Components[i];
                        var o = new CartesianPoint { X = compViewModel.X, Y = compViewModel.Y };
                        rotateTran.Rotate(ref o);
                        compViewModel.X = o.X;
                        compViewModel.Y = o.Y;
                        //orientation = +90 
                        int orientation = compViewModel.Orientation + rotateDegree;
                        if (orientation > 360)
                            orientation -= 360;
                        compViewModel.Orientation = orientation;
                        // Bounds are recalculated here, but drawing waits until the panel check
                        // below picks one of two paths.
                        _CalculateComponentBound(compViewModel);
                    }
                }
            }

            //if entire panel has changed, recalculate and redraw panel picture
            CartesianRect oripanelBound = new CartesianRect(_plxFile.Panel.PanelBound.Left, _plxFile.Panel.PanelBound.Top, 
                                                            _plxFile.Panel.PanelBound.Right, _plxFile.Panel.PanelBound.Bottom);
            // The old edges are copied into a new rect before _CalculatePanelBound, so they can be
            // compared with the recalculated ones.
            _CalculatePanelBound(_plxFile.Panel);
            // A single differing edge is enough to take the full path, for example a board at the
            // panel's right edge that now extends past Right. Otherwise only the selected boards
            // are redrawn.
            if ((_plxFile.Panel.PanelBound.Left != oripanelBound.Left) || (_plxFile.Panel.PanelBound.Top != oripanelBound.Top)
                || (_plxFile.Panel.PanelBound.Right != oripanelBound.Right) || (_plxFile.Panel.PanelBound.Bottom != oripanelBound.Bottom))
            {
                if (ImageTuning.ImageSource != null)
                {
                    BitmapImage image = (BitmapImage)ImageTuning.ImageSource;
                    _CalculateImageCoordinateSysBound(image);
                    _coorSys.InitCoordinateSystem(image.PixelWidth, image.PixelHeight,
                        image.Width, image.Height,
                        displayRectangle.ActualWidth, displayRectangle.ActualHeight);
                }
                else
                {
                    _CalculateCoordinateSysBound();
                    int width = _coorSysBound.Right - _coorSysBound.Left;
                    int height = _coorSysBound.Top - _coorSysBound.Bottom;
                    width = (int)(width * PixelPerMicron);
                    height = (int)(height * PixelPerMicron);

                    _coorSys.InitCoordinateSystem(width, height,
                        width, height,
                        displayRectangle.ActualWidth, displayRectangle.ActualHeight);
                }

                _DrawOrigin();
                
                _RedrawPanel(_plxFile.Panel);
                // Both display fiducial lists are rebuilt on this path: local entries in the board
                // loop and global entries below. Each entry is added after its redraw.
                _allDisplayLocalFiducials.Clear();

                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel boardViewModel = _plxFile.Panel.Boards[i];
                    _RedrawBoard(boardViewModel);

                    if (boardViewModel.Components != null)
                    {
                        int cnt = boardViewModel.Components.Count;
                        for (int j = 0; j < cnt; j++)
                        {
                            PlxComponentViewModel compViewModel = boardViewModel.Components[j];
                            _RedrawComponent(compViewModel);
                        }
                    }
                    
                    if (boardViewModel.Fiducials != null)
                    {
                        int totalFiducial = boardViewModel.Fiducials.Count;
                        for (int j = 0; j < totalFiducial; j++)
                        {
                            PlxFiducialViewModel fiducial = boardViewModel.Fiducials[j];
                            _RedrawFiducial(fiducial);
                            _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                        }
                    }
                }

                if (_plxFile.Panel.Fiducials != null)
                {
                    int totalFiducial = _plxFile.Panel.Fiducials.Count;
                    _allDisplayGlobalFiducials.Clear();
                    for (int i = 0; i < totalFiducial; i++)
                    {
                        PlxFiducialViewModel fiducial = _plxFile.Panel.Fiducials[i];
                        _RedrawFiducial(fiducial);
                        _allDisplayGlobalFiducials.Add(fiducial.DisplayFiducial);
                    }
                }

                // Ruler and arrows are redrawn only when the panel extent changed.
                _DrawRuller();
                _DrawArrow();
                _DrawArrowText();
            }
            else  //else just redraw that related boards
            {
                foreach (PlxBoardViewModel p in boards)
                {
                    _RedrawBoard(p);

                    if (p.Components != null)
                    {
                        int cnt = p.Components.Count;
                        for (int j = 0; j < cnt; j++)
                        {
                            PlxComponentViewModel compViewModel = p.Components[j];
                            _RedrawComponent(compViewModel);
                        }
                    }                    

                    if (p.Fiducials != null)
                    {
                        int totalFiducial = p.Fiducials.Count;
                        for (int j = 0; j < totalFiducial; j++)
                        {
                            PlxFiducialViewModel fiducial = p.Fiducials[j];
                            // Only fiducials already in _allDisplayLocalFiducials are redrawn. The
                            // new element replaces the old one at the same index, so the list
                            // keeps its order. A fiducial that is not found, where IndexOf gives
                            // -1, is neither redrawn nor added.
                            int index = _allDisplayLocalFiducials.IndexOf(fiducial.DisplayFiducial);
                            if (index >= 0)
                            {
                                _RedrawFiducial(fiducial);
                                _allDisplayLocalFiducials[index] = fiducial.DisplayFiducial;
                            }
                        }
                    }
                }
            }

            // Pen thickness, RefDes text and images are refreshed on both paths.
            _InvalidatePenThickness();

            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();

            _ignoreComponentPropChanged = false;
        }

        private void ButtonRotateClockWise90_Click(object sender, RoutedEventArgs e)
        {
            // This rotates every board in _selectedBoards, using Deg90.
            _RotateBoard(TransformDegree.Deg90, _selectedBoards);           
        }

        private void ButtonRotateAntiClockWise90_Click(object sender, RoutedEventArgs e)
        {
            // Deg270 passes -270 to each board's transform, which is the same turn as +90, the
            // opposite direction of the Deg90 button. Orientation still grows by 270 and wraps.
            _RotateBoard(TransformDegree.Deg270, _selectedBoards);
        }
        
        #endregion

        #region "Save New CAD File Format"

        private void OnButtonClick_SaveNewFormat(object sender, RoutedEventArgs e)
        {
            // The default program name is the raw PLX file name without folder or extension, and
            // "Master" is passed to the dialog alongside it.
            string origianlFilename = System.IO.Path.GetFileNameWithoutExtension(_plxFile.RawPlxFile);

            _savePorgramUI = new SaveProgramAs(origianlFilename, "Master");
            // _OnProgramSaved runs when the dialog raises OnSaveProgram and closes the dialog
            // itself, which is why the dialog is kept in _savePorgramUI.
            _savePorgramUI.OnSaveProgram += new SaveProgramAs.OnSaveProgramHandler(_OnProgramSaved);
            _savePorgramUI.ShowDialog();
        }

        private void _OnProgramSaved(string programName, string rev)
        {
            string savePath = JPBusinessLayerM.Application.ConfigReader.Instance.Config.CadStorePath;            
            
            // Programs are stored as CadStorePath, then the name folder, the rev folder and
            // name.plx; for example, name Board1 and rev A give Board1\A\Board1.plx under the
            // store path.
            string directory = savePath + "\\" + programName + "\\" + rev;            
            bool dirExists = Directory.Exists(directory);
            if (dirExists == false)
            {
                // CreateDirectory also creates any missing parent folders, so a new name or rev
                // needs no separate step.
                Directory.CreateDirectory(directory);
            }

            string savePlxFilePath = directory + "\\" + programName + ".plx";            
            // An existing file is overwritten only after a Yes answer. On No nothing is saved, but
            // the dialog is still closed below.
            if (File.Exists(savePlxFilePath) == true)
            {
                MessageBoxResult messageBoxResult = MessageBox.Show("Program already exist. Do you want to continue?", "Warning",
                                                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    _SavePlx(savePlxFilePath);
                }
            }
            else
            {
                _SavePlx(savePlxFilePath);
            }

            _savePorgramUI.Close();
        }

        #endregion

        #region "Save .Plx file far YAMAHA S10 and Below Machine

        private void OnButtonClick_SavePlx(object sender, RoutedEventArgs e)
        {            
            // This path uses a WinForms save dialog and lets the user pick any location, unlike
            // the fixed store layout used by _OnProgramSaved.
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog();
            saveDialog.Filter = "PLX File|*.plx";
            saveDialog.Title = "Save as *.PLX file";
            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {                
                _SavePlx(saveDialog.FileName);                
                // The confirmation is message4 followed by the chosen full path and a period.
                MessageBox.Show(message4 + saveDialog.FileName + ".");
            }
        }

        private void _SavePlx(string fileName)
        {
            // The .plx file is written first, then an .eplx file with the same base name in the
            // same folder; for example, dir\Board.plx also yields dir\Board.eplx.
            _plxFile.SaveToFile(fileName);

            string path = System.IO.Path.GetDirectoryName(fileName);
            string ePlxFileName = path + "\\" + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".eplx";
            _plxFile.SaveToEPlxFile(ePlxFileName);            
        }
        #endregion


        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys act on release. M switches to pan and S to select, plus or minus on the main
            // keyboard or numpad zooms, and Delete calls _DeleteSelectedBoard.
            if (e.Key == Key.M)
            {
                _SetMode(MODE.Pan);
            }
            else if (e.Key == Key.S)
            {
                _SetMode(MODE.Select);
            }
            else if (e.Key == Key.Add || e.Key == Key.OemPlus)
            {
                _ZoomInGraphic();
            }
            else if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
            {
                _ZoomOutGraphic();
            }
            else if (e.Key == Key.Delete)
            {
                _DeleteSelectedBoard();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TabItem_BoardGraphicView.Focus();

            // Set_Language runs on each Loaded event, after the graphic view tab has taken focus.
            Set_Language();

           
        }
                     

        #region "Mode Switching"
        private void _SetMode(MODE mode)
        {
            // This sets _mode and marks the active button orange. ClearValue drops the other
            // button's local Background so its style value applies again. MODE values other than
            // Select and Pan change nothing.
            switch (mode)
            {
                case MODE.Select:                    
                    _mode = MODE.Select;
                    Button_Select.Background = System.Windows.Media.Brushes.Orange;
                    Button_Pan.ClearValue(BackgroundProperty);
                    break;                
                case MODE.Pan:                    
                    _mode = MODE.Pan;
                    Button_Pan.Background = System.Windows.Media.Brushes.Orange;
                    Button_Select.ClearValue(BackgroundProperty);
                    break;
            }
        }

        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            _SetMode(MODE.Select);
        }
        private void ButtonPanView_Click(object sender, RoutedEventArgs e)
        {
            _SetMode(MODE.Pan);
        }
        #endregion

        #region "Zoom & Pan View"

        private void OnButtonClick_Zoom1to1(object sender, RoutedEventArgs e)
        {
            // Each view change is followed by the same three refreshes, so pen widths, RefDes text
            // and images match the new scale.
            _coorSys.ZoomInOriSize();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void OnButtonClick_GoToOrigin(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
                return;

            // The view moves to the coordinate-system reference point, with its X negated and its
            // Y passed as is. Like the toolbar transforms, this does nothing when there are no
            // boards.
            _coorSys.GoToImage(-_coorSysReferencePt.X, _coorSysReferencePt.Y);
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void OnButtonClick_FitToScreen(object sender, RoutedEventArgs e)
        {
            _coorSys.ZoomFitToScreen();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void _ZoomInGraphic()
        {
            Point mouseP = System.Windows.Input.Mouse.GetPosition(displayRectangle);
            Point zoomAround = new Point();
            // The pointer is the zoom centre only when both of its coordinates relative to
            // displayRectangle are above 0. Otherwise the rectangle's centre is used, for example
            // (400, 300) for an 800 by 600 rectangle.
            if (mouseP.X > 0 && mouseP.Y > 0 )
                zoomAround = mouseP;
            else
                zoomAround = new Point(displayRectangle.ActualWidth * 0.5, displayRectangle.ActualHeight * 0.5);

            // The chosen screen point goes through _ConvertToMapCoordinate before it is passed to
            // ZoomIn.
            _ConvertToMapCoordinate(ref zoomAround);

            MemoryStream str = new MemoryStream(Properties.Resources.Mouse_ZoomIn);
            // The cursor is rebuilt from the embedded Mouse_ZoomIn resource on every zoom and
            // stays on displayRectangle afterwards.
            displayRectangle.Cursor = new Cursor(str);

            _coorSys.ZoomIn(zoomAround.X, zoomAround.Y);
            // Images, pen thickness and RefDes text are refreshed after the zoom so they match the
            // new scale.
            _InvalidateDisplayImages();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
        }
        private void OnButtonClick_ZoomIn(object sender, RoutedEventArgs e)
        {
            _ZoomInGraphic();            
        }

        private void _ZoomOutGraphic()
        {
            Point mouseP = System.Windows.Input.Mouse.GetPosition(displayRectangle);
            Point zoomAround = new Point();
            // The centre is chosen as in _ZoomInGraphic: the pointer if both coordinates are above
            // 0, otherwise the middle of displayRectangle.
            if (mouseP.X > 0 && mouseP.Y > 0 )
                zoomAround = mouseP;
            else
                zoomAround = new Point(displayRectangle.ActualWidth * 0.5, displayRectangle.ActualHeight * 0.5);

            _ConvertToMapCoordinate(ref zoomAround);

            MemoryStream str = new MemoryStream(Properties.Resources.Mouse_ZoomOut);
            // The zoom-out cursor comes from the Mouse_ZoomOut resource and, as with zoom in,
            // stays set after the call.
            displayRectangle.Cursor = new Cursor(str);

            // ZoomOut receives the converted map point, and the same three refreshes follow.
            _coorSys.ZoomOut(zoomAround.X, zoomAround.Y);
            _InvalidateDisplayImages();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
        }        

        #endregion
    }
}
