/*
 * Keeps the drawn CAD view of a panel, its boards, fiducials and components in step with edits to
 * the underlying view models. Property-change handlers redraw single items after grid edits, and
 * the component handler rebuilds the whole scene when a move shifts a board's outline. Button
 * handlers add and delete fiducials, and they mirror, rotate or shift every coordinate on the
 * panel. Bulk operations set _ignoreComponentPropChanged while they write positions so that the
 * per-item handlers do not redraw the scene for every write. They then redraw everything once and
 * clear the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using St = System.Windows.Documents;

namespace JPGui.CustomUC
{
    public partial class CadVisualizer
    {
        /// <summary>
        /// Marks each drawing brush and geometry drawing for cached rendering. While the zoom stays
        /// between 0.5 and 200 times the scale at which the cache was built, WPF reuses the cached
        /// bitmap. Outside that range, it renders the cache again.
        /// </summary>
        private void _SetDrawingCache()
        {
            //Set Cache
            RenderOptions.SetCachingHint(ComponentDrawingBrush, CachingHint.Cache);
            RenderOptions.SetCachingHint(GlobalFiducialGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(LocalFiducialGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(BoardGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(PanelGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(SideTapeGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(OriginGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(TextGeometryDrawing, CachingHint.Cache);

            RenderOptions.SetCacheInvalidationThresholdMinimum(ComponentDrawingBrush, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(GlobalFiducialGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(LocalFiducialGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(BoardGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(PanelGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(SideTapeGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(OriginGeometryDrawing, 0.5);
            RenderOptions.SetCacheInvalidationThresholdMinimum(TextGeometryDrawing, 0.5);

            RenderOptions.SetCacheInvalidationThresholdMaximum(ComponentDrawingBrush, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(GlobalFiducialGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(LocalFiducialGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(BoardGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(PanelGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(SideTapeGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(OriginGeometryDrawing, 200);
            RenderOptions.SetCacheInvalidationThresholdMaximum(TextGeometryDrawing, 200);
        }

        private void _FreezeUI()
        {
            // Freezing these pens and the text brush lets WPF skip change tracking on them. After
            // this call, any attempt to change a property of these objects throws, so this must
            // run only after their final values are set.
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
        /// Subscribes the change handlers to every component and fiducial already loaded, so that
        /// edits made in the data grids reach the drawing. Items created later have to be
        /// subscribed one by one, as the add-fiducial buttons do. Nothing is hooked when the panel
        /// has no board list.
        /// </summary>
        private void _HookGridDataChange()
        {
            if (_plxFile.Panel.Boards == null)
                return;

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                {
                    _plxFile.Panel.Boards[i].Components[j].PropertyChanged +=
                        _ComponentPropertyChangeEvent;
                }

                if (_plxFile.Panel.Fiducials != null)
                {
                    for (int f = 0; f < _plxFile.Panel.Fiducials.Count; f++)
                    {
                        _plxFile.Panel.Fiducials[f].PropertyChanged += _GlobalFiducialPropertyChangeEvent;
                    }
                }

                if (_plxFile.Panel.Boards[i].Fiducials != null)
                {
                    for (int f = 0; f < _plxFile.Panel.Boards[i].Fiducials.Count; f++)
                    {
                        _plxFile.Panel.Boards[i].Fiducials[f].PropertyChanged += _LocalFiducialPropertyChangeEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Only position, orientation and reference designator changes affect the drawing; other
        /// property names are ignored. Bulk transforms set _ignoreComponentPropChanged so this
        /// handler does not run once per component while they move everything.
        /// </summary>
        private void _ComponentPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_ignoreComponentPropChanged)
                return;

            if (e.PropertyName == "X"
                || e.PropertyName == "Y"
                || e.PropertyName == "Orientation"
                || e.PropertyName == "ReferenceDesignator")
            {
                PlxComponentViewModel comp = (PlxComponentViewModel)(sender);
                // The component's bound is recalculated before the redraw, because the redraw uses
                // that bound.
                _CalculateComponentBound(comp);
                _RedrawComponent(comp);

                // Only a move can change the board outline, so orientation and designator edits
                // stop after redrawing the single component.
                if (e.PropertyName == "X"
                    || e.PropertyName == "Y")
                {
                    //Recalculate the border of the board and the panel.
                    PlxBoardViewModel board = _plxFile.Panel.Boards[comp.BoardIndex];

                    // The old bound is kept so a full scene rebuild happens only when at least one
                    // edge of the board actually moved. A move that stays inside the current board
                    // outline costs only one component redraw.
                    var oldBoardinfo = board.BoardBound;
                    _CalculateBoardBound(board);

                    if (oldBoardinfo.Top != board.BoardBound.Top ||
                        oldBoardinfo.Left != board.BoardBound.Left ||
                        oldBoardinfo.Bottom != board.BoardBound.Bottom ||
                        oldBoardinfo.Right != board.BoardBound.Right)
                    {
                        // The panel bound is recalculated first, then the coordinate system bound.
                        // The coordinate system is then re-initialised in pixels, and every layer
                        // is redrawn on top of it.
                        _CalculatePanelBound(_plxFile.Panel);

                        _CalculateCoordinateSysBound();
                        int width = _coorSysBound.Right - _coorSysBound.Left;
                        // Y grows upward in this coordinate space, so height is Top minus Bottom.
                        // For example, with Left 0, Right 100000, Bottom 0, Top 50000 and
                        // PixelPerMicron 0.01, the system is set up as 1000 by 500 pixels.
                        int height = _coorSysBound.Top - _coorSysBound.Bottom;
                        width = (int)(width * PixelPerMicron);
                        height = (int)(height * PixelPerMicron);
                        _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth,
                            displayRectangle.ActualHeight);
                        _DrawOrigin();
                        _RedrawPanel(_plxFile.Panel);

                        //Redraw all boards
                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            PlxBoardViewModel tempBoard = _plxFile.Panel.Boards[i];
                            _RedrawBoard(tempBoard);

                            if (tempBoard.Components != null)
                            {
                                for (int j = 0, count = tempBoard.Components.Count; j < count; j++)
                                {
                                    PlxComponentViewModel tempComp = tempBoard.Components[j];
                                    _RedrawComponent(tempComp);
                                }
                            }
                        }

                        // Fiducials and board numbers are drawn from the new positions too.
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

        /// <summary>
        /// Handles edits to a board-local fiducial. A position edit redraws it and puts its new
        /// display object in the same slot of _allDisplayLocalFiducials. A BoardId edit moves the
        /// fiducial into the fiducial list of its new board. Any exception is reported in a message
        /// box rather than passed on.
        /// </summary>
        private void _LocalFiducialPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (_ignoreComponentPropChanged)
                    return;

                if (e.PropertyName == "X"
                    || e.PropertyName == "Y")
                {
                    //Need to change the fiducial position in the canvas.
                    PlxFiducialViewModel fd = (PlxFiducialViewModel)(sender);

                    // The slot is looked up before the redraw, because the redraw can give the
                    // fiducial a new DisplayFiducial object, which would no longer match the list
                    // entry.
                    int index = _allDisplayLocalFiducials.IndexOf(fd.DisplayFiducial);
                    _RedrawFiducial(fd);
                    _allDisplayLocalFiducials[index] = fd.DisplayFiducial;
                }

                if (e.PropertyName == "BoardId")
                {
                    PlxFiducialViewModel fd = (PlxFiducialViewModel)(sender);

                    foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
                    {
                        // The board that currently holds the fiducial is found by searching every
                        // board's list. The loop stops after the first match, because the fiducial
                        // is moved only once.
                        int index = board.Fiducials.IndexOf(fd);

                        if (index >= 0)
                        {
                            board.Fiducials.Remove(fd);
                            // Boards are appended until the board of the new BoardId exists. For
                            // example, with 2 boards and BoardId 4, boards 3 and 4 are added.
                            if (_plxFile.Panel.Boards.Count <= fd.BoardIndex)
                            {
                                for (int i = _plxFile.Panel.Boards.Count; i <= fd.BoardIndex; i++)
                                {
                                    _plxFile.Panel.Boards.Add(new PlxBoardViewModel());
                                }
                            }

                            _plxFile.Panel.Boards[fd.BoardIndex].Fiducials.Add(fd);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this.message2 + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the component and local fiducial handlers, this one does not check
        /// _ignoreComponentPropChanged. Because of that, the bulk transforms below also redraw each
        /// global fiducial one at a time as they write its X and Y.
        /// </summary>
        private void _GlobalFiducialPropertyChangeEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "X"
                    || e.PropertyName == "Y")
                {
                    PlxFiducialViewModel fd = (PlxFiducialViewModel)(sender);

                    //Need to change the fiducial position in the canvas.
                    int index = _allDisplayGlobalFiducials.IndexOf(fd.DisplayFiducial);
                    _RedrawFiducial(fd);
                    _allDisplayGlobalFiducials[index] = fd.DisplayFiducial;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this.message3 + ex.Message);
            }
        }

        /// <summary>
        /// Adds a global fiducial at the origin with BoardId 0. It is numbered one past the current
        /// count, so with 3 fiducials the new one gets NumberId 4.
        /// </summary>
        private void OnButtonClick_AddNewGlobalFiducial(object sender, RoutedEventArgs e)
        {
            // A new list has to be bound to the grid as its ItemsSource. Without this, the grid
            // would keep showing its previous source.
            if (_plxFile.Panel.Fiducials == null)
            {
                _plxFile.Panel.Fiducials = new List<PlxFiducialViewModel>();
                DataGrid_PlxGlobalFiducial.ItemsSource = _plxFile.Panel.Fiducials;
            }

            int count = _plxFile.Panel.Fiducials.Count;

            EvtaRix.DataLayer.Fiducial fd = new EvtaRix.DataLayer.Fiducial
            {
                X = 0,
                Y = 0,
            };

            PlxFiducialViewModel newFd = new PlxFiducialViewModel(new PlxFiducial { BoardId = 0, Fiducial = fd })
                                             {
                                                 NumberId = count + 1
                                             };
            // The handler is attached here because _HookGridDataChange only covers fiducials that
            // existed when it ran.
            newFd.PropertyChanged += _GlobalFiducialPropertyChangeEvent;
            _plxFile.Panel.Fiducials.Add(newFd);

            //Refresh the GridView
            DataGrid_PlxGlobalFiducial.CommitEdit();
            // The backing collection is a List, which raises no change notifications. The grid is
            // therefore only updated when it is told to refresh.
            DataGrid_PlxGlobalFiducial.Items.Refresh();

            //Refress the displayed fiducial
            _RedrawFiducial(newFd);
            _allDisplayGlobalFiducials.Add(newFd.DisplayFiducial);
        }

        private void OnButtonClick_DeleteGlobalFiducial(object sender, RoutedEventArgs e)
        {
            // The selection is copied into a list first, because removing items and refreshing the
            // grid inside the loop changes SelectedItems.
            List<PlxFiducialViewModel> fds = DataGrid_PlxGlobalFiducial.SelectedItems.OfType<PlxFiducialViewModel>().ToList();
            if (fds != null)
            {
                foreach (PlxFiducialViewModel fd in fds)
                {
                    // The display object is removed before the fiducial leaves the model. Any
                    // later redraw then no longer finds it in the display list.
                    _allDisplayGlobalFiducials.Remove(fd.DisplayFiducial);
                    _plxFile.Panel.Fiducials.Remove(fd);

                    //Refresh the GridView
                    DataGrid_PlxGlobalFiducial.CommitEdit();
                    DataGrid_PlxGlobalFiducial.Items.Refresh();
                }
            }
        }

        private void OnButtonClick_AddNewLocalFiducial(object sender, RoutedEventArgs e)
        {
            // The number is taken from the grid's row count, so it depends on the grid currently
            // listing all local fiducials.
            int count = DataGrid_PlxLocalFiducial.Items.Count;

            EvtaRix.DataLayer.Fiducial fd = new EvtaRix.DataLayer.Fiducial
            {
                X = 0,
                Y = 0,
            };

            PlxFiducialViewModel newFd = new PlxFiducialViewModel(new PlxFiducial { BoardId = 1, Fiducial = fd })
                                             {
                                                 NumberId = count + 1
                                             };
            newFd.PropertyChanged += _LocalFiducialPropertyChangeEvent;
            // New local fiducials always start on the first board (BoardId 1) and need at least
            // one board to exist. A BoardId edit later moves them through
            // _LocalFiducialPropertyChangeEvent.
            _plxFile.Panel.Boards[0].Fiducials.Add(newFd);
            // The fiducial is added to three places: the board's list, _allLocalFiducials and the
            // display list. The delete handler removes it from the same three places.
            _allLocalFiducials.Add(newFd);

            //Refresh the GridView
            DataGrid_PlxLocalFiducial.CommitEdit();
            DataGrid_PlxLocalFiducial.Items.Refresh();

            //Refress the displayed fiducial
            _RedrawFiducial(newFd);
            _allDisplayLocalFiducials.Add(newFd.DisplayFiducial);
        }

        /// <summary>
        /// Each selected fiducial is removed from the list of the board given by its BoardIndex.
        /// That board must therefore be the one that holds it, which the BoardId handler keeps
        /// true.
        /// </summary>
        private void OnButtonClick_DeleteLocalFiducial(object sender, RoutedEventArgs e)
        {
            List<PlxFiducialViewModel> fds = DataGrid_PlxLocalFiducial.SelectedItems.OfType<PlxFiducialViewModel>().ToList();
            if (fds != null)
            {
                foreach (PlxFiducialViewModel fd in fds)
                {
                    _allDisplayLocalFiducials.Remove(fd.DisplayFiducial);
                    _plxFile.Panel.Boards[fd.BoardIndex].Fiducials.Remove(fd);
                    _allLocalFiducials.Remove(fd);

                    //Refresh the GridView
                    DataGrid_PlxLocalFiducial.CommitEdit();
                    DataGrid_PlxLocalFiducial.Items.Refresh();
                }
            }
        }

        private void ComboBox_FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes can fire while the control is still being built. The redraw waits
            // until initialization has finished.
            if (this.IsInitialized)
            {
                // Each component is redrawn after a font size change; the bounds are not
                // recalculated.
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                    for (int j = 0, count = board.Components.Count; j < count; j++)
                    {
                        PlxComponentViewModel comp = board.Components[j];
                        _RedrawComponent(comp);
                    }
                }
            }
        }

        /// <summary>
        /// The board numbers stay drawn; they are only made visible by setting the named pen and
        /// fill brushes to full opacity. Those brushes must not be frozen for this to work.
        /// </summary>
        private void checkBoxBoard_Checked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush DiplayBoardNoFillPen = (SolidColorBrush)this.FindName("BoardNoPen");
            SolidColorBrush DiplayBoardNoFillBrush = (SolidColorBrush)this.FindName("BoardNoBrush");

            DiplayBoardNoFillPen.Opacity = 1;
            DiplayBoardNoFillBrush.Opacity = 1;
        }

        /// <summary>
        /// Setting the opacity to 0 hides the board numbers without removing or redrawing them.
        /// </summary>
        private void checkBoxBoard_Unchecked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush DiplayBoardNoFillPen = (SolidColorBrush)this.FindName("BoardNoPen");
            SolidColorBrush DiplayBoardNoFillBrush = (SolidColorBrush)this.FindName("BoardNoBrush");

            DiplayBoardNoFillPen.Opacity = 0;
            DiplayBoardNoFillBrush.Opacity = 0;
        }

        /// <summary>
        /// X mirrors across the horizontal axis, flipping Y.
        /// </summary>
        private void OnButtonClick_MirrorX(object sender, RoutedEventArgs e)
        {
            // Nothing is mirrored when no boards are loaded.
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            CartesianMirrorTransform mirror = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.X);
            _MirrorTransform(mirror);
        }

        /// <summary>
        /// Y mirrors across the vertical axis, flipping X.
        /// </summary>
        private void OnButtonClick_MirrorY(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            CartesianMirrorTransform mirror = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.Y);
            _MirrorTransform(mirror);
        }

        private void OnButtonClick_TransformCad_90(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            // The chosen angle is stored in _transformParam before it is applied, so the last
            // rotation used stays available there.
            _transformParam.TransformDegree = TransformDegree.Deg90;
            _RotateTransform(_transformParam.TransformDegree);
        }

        private void OnButtonClick_TransformCad_180(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            _transformParam.TransformDegree = TransformDegree.Deg180;
            _RotateTransform(_transformParam.TransformDegree);
        }

        private void OnButtonClick_TransformCad_270(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            _transformParam.TransformDegree = TransformDegree.Deg270;
            _RotateTransform(_transformParam.TransformDegree);
        }

        /// <summary>
        /// The dialog is modal, so the offsets are read only after it closes. A zero offset on both
        /// axes leaves every coordinate unchanged.
        /// </summary>
        private void OnButtonClick_ResetOrigin(object sender, RoutedEventArgs e)
        {
            ResetBoardOrigin dlg = new ResetBoardOrigin(_plxFile.Panel);
            dlg.ShowDialog();

            if (dlg.OffsetX != 0 || dlg.OffsetY != 0)
            {
                _ResetComponentOrigin(dlg.OffsetX, dlg.OffsetY);
            }
        }

        /// <summary>
        /// Mirrors the panel bound, board bounds, fiducials and component positions in one pass.
        /// Along the way it rebuilds the coordinate system from the new bounds. It redraws the
        /// origin, the panel and each board right after their bounds change. Components are redrawn
        /// as they move, and all other layers are redrawn once at the end.
        /// </summary>
        private void _MirrorTransform(CartesianMirrorTransform mirrorTransform)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            // The flag stops the component and local fiducial handlers from redrawing the scene on
            // every X and Y write below. It is cleared only at the end of this method.
            _ignoreComponentPropChanged = true;

            //Panel
            var panelBoundInfo = _plxFile.Panel.PanelBound;
            mirrorTransform.TransformBound(ref panelBoundInfo);
            // The coordinate system bound is recalculated after the panel bound changes, and the
            // pixel system is re-initialised from it. Panel, board and component drawings are then
            // placed against the new system.
            _CalculateCoordinateSysBound();
            int width = _coorSysBound.Right - _coorSysBound.Left;
            int height = _coorSysBound.Top - _coorSysBound.Bottom;
            width = (int)(width * PixelPerMicron);
            height = (int)(height * PixelPerMicron);
            _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth,
                displayRectangle.ActualHeight);
            _DrawOrigin();
            _RedrawPanel(_plxFile.Panel);

            //Board
            if (_plxFile.Panel.Boards != null)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                    var boardBoundInfo = board.BoardBound;
                    mirrorTransform.TransformBound(ref boardBoundInfo);
                    _RedrawBoard(board);
                }
            }

            //Global Fiducial
            if (_plxFile.Panel.Fiducials != null)
            {
                for (int f = 0; f < _plxFile.Panel.Fiducials.Count; f++)
                {
                    PlxFiducialViewModel fd = _plxFile.Panel.Fiducials[f];
                    CartesianPoint pos = new CartesianPoint { X = fd.X, Y = fd.Y };
                    mirrorTransform.Transform(ref pos);
                    fd.X = pos.X;
                    fd.Y = pos.Y;
                }
            }

            //Local Fiducial
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                if (board.Fiducials != null)
                {
                    for (int f = 0; f < board.Fiducials.Count; f++)
                    {
                        PlxFiducialViewModel fd = board.Fiducials[f];
                        CartesianPoint pos = new CartesianPoint { X = fd.X, Y = fd.Y };
                        mirrorTransform.Transform(ref pos);
                        fd.X = pos.X;
                        fd.Y = pos.Y;
                    }
                }
            }

            //Component
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];

                if (board.Components != null)
                {
                    for (int j = 0; j < board.Components.Count; j++)
                    {
                        PlxComponentViewModel comp = board.Components[j];
                        CartesianPoint pos = new CartesianPoint { X = comp.X, Y = comp.Y };
                        mirrorTransform.Transform(ref pos);
                        comp.X = pos.X;
                        comp.Y = pos.Y;

                        // Each component's bound is recalculated from its new position before it
                        // is redrawn, because the handlers are switched off while this loop runs.
                        _CalculateComponentBound(comp);
                        _RedrawComponent(comp);
                    }
                }
            }

            // Fiducials and board numbers are drawn from the new positions too.
            _DrawFiducials();
            _DrawBoardNo();
            _DrawRuller();
            _DrawArrow();
            _DrawArrowText();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();

            _InvalidateDisplayImages();

            _ignoreComponentPropChanged = false;
        }

        /// <summary>
        /// Rotates every panel item by 90, 180 or 270 degrees, in the same order and with the same
        /// flag handling as _MirrorTransform. Positions are rotated by the negated angle, and
        /// component orientations are increased by the positive angle.
        /// </summary>
        private void _RotateTransform(TransformDegree transformDeg)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            _ignoreComponentPropChanged = true;
            // A degree value outside the three cases leaves the angle at 0.
            int TransformDegWithNegative = 0;
            switch (transformDeg)
            {
                case TransformDegree.Deg90:
                    TransformDegWithNegative = 90;
                    break;
                case TransformDegree.Deg180:
                    TransformDegWithNegative = 180;
                    break;
                case TransformDegree.Deg270:
                    TransformDegWithNegative = 270;
                    break;
            }

            CartesianRotateTransform rotateTransform = null;
            // The transform is built with the negated angle.
            rotateTransform = new CartesianRotateTransform(-TransformDegWithNegative, 0, 0);

            //Panel
            var panelBoundInfo = _plxFile.Panel.PanelBound;
            rotateTransform.RotateBound(ref panelBoundInfo);
            _CalculateCoordinateSysBound();
            int width = _coorSysBound.Right - _coorSysBound.Left;
            int height = _coorSysBound.Top - _coorSysBound.Bottom;
            width = (int)(width * PixelPerMicron);
            height = (int)(height * PixelPerMicron);
            _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth,
                displayRectangle.ActualHeight);
            _DrawOrigin();
            _RedrawPanel(_plxFile.Panel);

            //Board
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                var boardBoundInfo = board.BoardBound;
                rotateTransform.RotateBound(ref boardBoundInfo);
                _RedrawBoard(board);
            }

            //Global Fiducial
            if (_plxFile.Panel.Fiducials != null)
            {
                for (int f = 0; f < _plxFile.Panel.Fiducials.Count; f++)
                {
                    PlxFiducialViewModel fd = _plxFile.Panel.Fiducials[f];
                    CartesianPoint pos = new CartesianPoint { X = fd.X, Y = fd.Y };
                    rotateTransform.Rotate(ref pos);
                    fd.X = pos.X;
                    fd.Y = pos.Y;
                }
            }

            //Local Fiducial
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                if (board.Fiducials != null)
                {
                    for (int f = 0; f < board.Fiducials.Count; f++)
                    {
                        PlxFiducialViewModel fd = board.Fiducials[f];
                        CartesianPoint pos = new CartesianPoint { X = fd.X, Y = fd.Y };
                        rotateTransform.Rotate(ref pos);
                        fd.X = pos.X;
                        fd.Y = pos.Y;
                    }
                }
            }

            //Component
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];

                if (board.Components != null)
                {
                    for (int j = 0; j < board.Components.Count; j++)
                    {
                        PlxComponentViewModel comp = board.Components[j];
                        CartesianPoint pos = new CartesianPoint { X = comp.X, Y = comp.Y };
                        rotateTransform.Rotate(ref pos);
                        comp.X = pos.X;
                        comp.Y = pos.Y;

                        // Only values above 360 wrap, so 300 plus 90 gives 30. But 270 plus 90
                        // stays 360 and is not changed to 0.
                        int orientation = comp.Orientation + TransformDegWithNegative;
                        if (orientation > 360)
                        {
                            orientation -= 360;
                        }

                        comp.Orientation = orientation;

                        _CalculateComponentBound(comp);
                        _RedrawComponent(comp);
                    }
                }
            }

            // Fiducials and board numbers are drawn from the new positions too.
            _DrawFiducials();
            _DrawBoardNo();
            _DrawRuller();
            _DrawArrow();
            _DrawArrowText();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();

            _InvalidateDisplayImages();

            _ignoreComponentPropChanged = false;
        }

        /// <summary>
        /// Moves every coordinate on the panel by the same offset: the panel bound, each board
        /// bound, every fiducial and every component. For example, with offsetX 500 and offsetY
        /// -200, a panel bound with Left 0, Right 100000 and Top 80000 becomes Left 500, Right
        /// 100500 and Top 79800.
        /// </summary>
        private void _ResetComponentOrigin(int offsetX, int offsetY)
        {
            // The flag stops the component and local fiducial handlers from redrawing the scene on
            // every write below. Global fiducials are still redrawn one by one, because their
            // handler does not check the flag.
            _ignoreComponentPropChanged = true;

            //Panel
            _plxFile.Panel.PanelBound.Top += offsetY;
            _plxFile.Panel.PanelBound.Left += offsetX;
            _plxFile.Panel.PanelBound.Right += offsetX;
            _plxFile.Panel.PanelBound.Bottom += offsetY;
            // The coordinate system bound is recalculated here, but the pixel coordinate system is
            // not re-initialised as it is in the mirror and rotate paths.
            _CalculateCoordinateSysBound();
            _DrawOrigin();
            _RedrawPanel(_plxFile.Panel);

            //Board
            if (_plxFile.Panel.Boards != null)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                    board.BoardBound.Top += offsetY;
                    board.BoardBound.Left += offsetX;
                    board.BoardBound.Right += offsetX;
                    board.BoardBound.Bottom += offsetY;
                    _RedrawBoard(board);
                }
            }

            //Global Fiducial
            if (_plxFile.Panel.Fiducials != null)
            {
                for (int f = 0; f < _plxFile.Panel.Fiducials.Count; f++)
                {
                    PlxFiducialViewModel fd = _plxFile.Panel.Fiducials[f];
                    fd.X += offsetX;
                    fd.Y += offsetY;
                }
            }

            //Local Fiducial
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                if (board.Fiducials != null)
                {
                    for (int f = 0; f < board.Fiducials.Count; f++)
                    {
                        PlxFiducialViewModel fd = board.Fiducials[f];
                        fd.X += offsetX;
                        fd.Y += offsetY;
                    }
                }
            }

            //Component
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];

                if (board.Components != null)
                {
                    for (int j = 0; j < board.Components.Count; j++)
                    {
                        PlxComponentViewModel comp = board.Components[j];
                        comp.X += offsetX;
                        comp.Y += offsetY;
                        // Each component's bound must be recalculated before its redraw, because
                        // the handler that would normally do this is switched off.
                        _CalculateComponentBound(comp);
                        _RedrawComponent(comp);
                    }
                }
            }

            // The flag is cleared only at the end, so that edits made afterwards in the grid reach
            // the handlers again.
            _ignoreComponentPropChanged = false;
        }
    }
}
