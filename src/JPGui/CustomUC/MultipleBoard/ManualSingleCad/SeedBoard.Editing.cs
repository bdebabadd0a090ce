/*
 * Handles editing in the seed-board view by listening to property changes on component and
 * fiducial view models. It also handles grid buttons that add or delete fiducials, and applies
 * mirror, rotation and origin-shift transforms to the panel, boards, fiducials and components
 * before redrawing them. Data flows one way, from the view models under _plxFile.Panel into the
 * drawings, either through the PropertyChanged handlers hooked in _HookGridDataChange or by the
 * transform methods calling the redraw helpers directly. _ignoreComponentPropChanged is shared
 * state: the transforms set it while they move components, so the component handler does not
 * rebuild the whole layout on every assignment. _allDisplayGlobalFiducials,
 * _allDisplayLocalFiducials and _allLocalFiducials are kept in step with the panel and board
 * fiducial lists by the add, delete and change handlers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;

using System.Diagnostics;

using EvtaRix.DataLayer;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    public partial class SeedBoard : UserControl, IWizardWindow
    {
        /// <summary>
        /// Sets the drawing cache.
        /// </summary>
        private void _SetDrawingCache()
        {
            // Cache hints let WPF render each of these drawings once into a cached bitmap and
            // reuse it while the view is scaled, instead of re-rendering the geometry on every
            // frame.
            RenderOptions.SetCachingHint(ComponentDrawingBrush, CachingHint.Cache);
            RenderOptions.SetCachingHint(GlobalFiducialGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(LocalFiducialGeometryDrawing, CachingHint.Cache);

            RenderOptions.SetCachingHint(BoardGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(PanelGeometryDrawing, CachingHint.Cache);
            RenderOptions.SetCachingHint(SideTapeGeometryDrawing, CachingHint.Cache);

            RenderOptions.SetCachingHint(OriginGeometryDrawing, CachingHint.Cache);

            RenderOptions.SetCachingHint(TextGeometryDrawing, CachingHint.Cache);

            // With a minimum of 0.5 and a maximum of 200, a cache is regenerated only when the
            // content is drawn at less than half, or more than 200 times, the size it was cached
            // at. Zooming within that range reuses the cached bitmap, which can look soft at high
            // zoom.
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
            // Freezing makes these pens and the text brush unmodifiable and cheaper to render. Any
            // later code that sets a property on them throws InvalidOperationException, and Freeze
            // itself throws if one of them cannot be frozen, for example when a property is
            // data-bound.
            ComponentGeometryDrawing.Pen.Freeze();
            OrientationGeometryDrawing.Pen.Freeze();
            GlobalFiducialGeometryDrawing.Pen.Freeze();
            LocalFiducialGeometryDrawing.Pen.Freeze();
            TextGeometryDrawing.Pen.Freeze();
            TextGeometryDrawing.Brush.Freeze();
            BoardGeometryDrawing.Pen.Freeze();
            PanelGeometryDrawing.Pen.Freeze();
            OriginGeometryDrawing.Pen.Freeze();
        }

        //Trace for PropertyChanged event on component, board, fiducials objects, after update value on grid, those objects
        //automatically raise PropertyChanged event and coresponding graphic object will be automatically update
        //this event is Gui refresh for data changed
        private void _HookGridDataChange()
        {
            // Without boards nothing is hooked, so edits made in the grids will not reach the
            // drawing.
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            // Only items present at this moment get a handler. Fiducials created later subscribe
            // themselves in the add-button handlers.
            for (int bi = 0; bi < _plxFile.Panel.Boards.Count; bi++)
            {
                for (int ci = 0; ci < _plxFile.Panel.Boards[bi].Components.Count; ci++)
                {
                    // Each component's PropertyChanged is routed to _ComponentPropertyChangeEvent,
                    // which redraws the component and, if needed, the whole layout.
                    _plxFile.Panel.Boards[bi].Components[ci].PropertyChanged += new PropertyChangedEventHandler(_ComponentPropertyChangeEvent);
                }

                if (_plxFile.Panel.Fiducials != null)
                {
                    for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                    {
                        _plxFile.Panel.Fiducials[i].PropertyChanged += new PropertyChangedEventHandler(_GlobalFiducialPropertyChangeEvent);
                    }
                }

                if (_plxFile.Panel.Boards[bi].Fiducials != null)
                {
                    for (int i = 0; i < _plxFile.Panel.Boards[bi].Fiducials.Count; i++)
                    {
                        _plxFile.Panel.Boards[bi].Fiducials[i].PropertyChanged += new PropertyChangedEventHandler(_LocalFiducialPropertyChangeEvent);
                    }
                }
            }
        }

        //Handle event when component's pro changed, values will be refreshed accordingly
        private void _ComponentPropertyChangeEvent(object sender, PropertyChangedEventArgs e)
        {
            // Set by the mirror, rotate and origin-shift methods while they move every component
            // themselves, so each X or Y assignment does not trigger a full relayout here.
            if (_ignoreComponentPropChanged)
            {
                return;
            }

            // Only these four properties affect what is drawn for a component. Changes to any
            // other property are ignored.
            if (e.PropertyName == "X" || e.PropertyName == "Y" || e.PropertyName == "Orientation" || e.PropertyName == "ReferenceDesignator")
            {
                PlxComponentViewModel componentVM = (PlxComponentViewModel)sender;

                // Bound first, then drawing: the same order the transforms use for each component.
                _CalculateComponentBound(componentVM);
                _RedrawComponent(componentVM);

                // Only a position change can move the board's extent. An orientation or designator
                // change redraws just this component.
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    // BoardIndex selects the board in Panel.Boards that owns this component.
                    PlxBoardViewModel boardVM = _plxFile.Panel.Boards[componentVM.BoardIndex];

                    // The bound held before recalculation is compared edge by edge with the new
                    // one. Only when an edge differs is the panel and the whole drawing rebuilt,
                    // because a new board extent can change the coordinate system's size.
                    CartesianRect oldBrdBound = boardVM.BoardBound;
                    _CalculateBoardBound(boardVM);

                    if (oldBrdBound.Top != boardVM.BoardBound.Top ||
                        oldBrdBound.Left != boardVM.BoardBound.Left ||
                        oldBrdBound.Bottom != boardVM.BoardBound.Bottom ||
                        oldBrdBound.Right != boardVM.BoardBound.Right)
                    {
                        _CalculateBoardBound(boardVM);
                        _CalculatePanelBound(_plxFile.Panel);       //Calculate new panel bound size, to fit new component 
                        _CalculateCoordinateSysBound();

                        // Y grows upward here, so height is Top minus Bottom. Example: Left 0,
                        // Right 150000, Bottom 0 and Top 80000 with PixelPerMicron 0.01 give 1500
                        // by 800 after the truncating cast.
                        int width = _coorSysBound.Right - _coorSysBound.Left;
                        int height = _coorSysBound.Top - _coorSysBound.Bottom;

                        width = (int)(width * PixelPerMicron);
                        height = (int)(height * PixelPerMicron);

                        // The coordinate system is rebuilt from the new size and the current
                        // on-screen size of displayRectangle, so every element drawn after this
                        // uses the new scale.
                        _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);

                        _DrawOrigin();
                        _RedrawPanel(_plxFile.Panel);

                        // Each board and each of its components is redrawn, since all of them were
                        // placed with the old coordinate system.
                        for (int ib = 0; ib < _plxFile.Panel.Boards.Count; ib++)
                        {
                            PlxBoardViewModel brdVM = _plxFile.Panel.Boards[ib];

                            _RedrawBoard(brdVM);

                            if (brdVM.Components != null)
                            {
                                for (int ic = 0, ii = brdVM.Components.Count; ic < ii; ic++)
                                {
                                    PlxComponentViewModel compVM = brdVM.Components[ic];
                                    _RedrawComponent(compVM);
                                }
                            }
                        }

                        // Fiducials, board numbers, ruler and arrow are redrawn in the new
                        // coordinates as well.
                        _DrawFiducials();
                        _DrawBoardNo();
                        _DrawRuller();
                        _DrawArrow();
                        _DrawArrowText();

                        // Pen thickness and reference designator text are refreshed after all
                        // geometry is redrawn, and display images are invalidated last so they
                        // pick up the finished drawing.
                        _InvalidatePenThickness();
                        _ReloadRefDesTextDisplay();

                        _InvalidateDisplayImages();
                    }
                }
            }
        }

        //Refresh local fiducial, like update X and Y value
        private void _LocalFiducialPropertyChangeEvent(object sender, PropertyChangedEventArgs e)
        {
            // Any exception in either branch is caught and shown in a message box, prefixed with
            // message2, instead of escaping the grid edit.
            try
            {
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    PlxFiducialViewModel flcVM = (PlxFiducialViewModel)sender;
                    // The slot is looked up by the display object held before the redraw.
                    // Afterwards that slot is set to whatever DisplayFiducial holds now, keeping
                    // the display list current. If the old object is not in the list, IndexOf
                    // gives -1, the assignment throws, and the catch below reports it.
                    int fLcIndex = _allDisplayLocalFiducials.IndexOf(flcVM.DisplayFiducial);

                    _RedrawFiducial(flcVM);

                    _allDisplayLocalFiducials[fLcIndex] = flcVM.DisplayFiducial;
                }

                // Changing BoardId moves the fiducial from its current board to the board with
                // that id (index BoardId - 1). Boards are appended until it exists. Example: with 2 boards
                // and BoardId 4, boards 3 and 4 are created.
                if (e.PropertyName == "BoardId")
                {
                    PlxFiducialViewModel fcVM = (PlxFiducialViewModel)sender;
                    int fRemoveIndex;

                    // Searches every board for the fiducial, because BoardIndex already reflects
                    // the new id and cannot be used to find the old board.
                    foreach (PlxBoardViewModel brdVM in _plxFile.Panel.Boards)
                    {
                        fRemoveIndex = brdVM.Fiducials.IndexOf(fcVM);
                        if (fRemoveIndex >= 0)
                        {
                            brdVM.Fiducials.Remove(fcVM);
                            //Add new board if current board count does not have enough item
                            if (_plxFile.Panel.Boards.Count <= fcVM.BoardIndex)
                            {
                                for (int ib = _plxFile.Panel.Boards.Count; ib <= fcVM.BoardIndex; ib++)
                                {
                                    _plxFile.Panel.Boards.Add(new PlxBoardViewModel());
                                }
                            }

                            // The fiducial is added to the board selected by its updated
                            // BoardIndex.
                            _plxFile.Panel.Boards[fcVM.BoardIndex].Fiducials.Add(fcVM);
                            // Stops right after the move, so the fiducial is moved once and
                            // enumeration does not continue over a Boards collection that may just
                            // have grown.
                            break;
                        }
                    }
                }
            }
            catch (Exception es)
            {
                MessageBox.Show(message2 + es.Message);
            }
        }

        //Refresh global fiducial, like update X and Y value
        private void _GlobalFiducialPropertyChangeEvent(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Same slot replacement as for local fiducials, but against the global display
                // list. Panel-level fiducials have no BoardId branch.
                if (e.PropertyName == "X" || e.PropertyName == "Y")
                {
                    PlxFiducialViewModel flcVM = (PlxFiducialViewModel)sender;
                    int fGlIndex = _allDisplayGlobalFiducials.IndexOf(flcVM.DisplayFiducial);

                    _RedrawFiducial(flcVM);

                    _allDisplayGlobalFiducials[fGlIndex] = flcVM.DisplayFiducial;
                }
            }
            catch (Exception es)
            {
                MessageBox.Show(message3 + es.Message);
            }
        }

        #region Handle event on button controls

        //Add new global fiducial from grid control, and draw in graphic
        private void OnButtonClick_AddNewGlobalFiducial(object sender, RoutedEventArgs e)
        {
            // The list is created on first use and bound to the grid at once, so the grid shows
            // the same instance that later adds go into.
            if (_plxFile.Panel.Fiducials == null)
            {
                _plxFile.Panel.Fiducials = new List<PlxFiducialViewModel>();
                DataGrid_PlxGlobalFiducial.ItemsSource = _plxFile.Panel.Fiducials;
            }

            // NumberId continues the one-based numbering from the current count. Example: with 3
            // fiducials the new one gets NumberId 4.
            int fId = _plxFile.Panel.Fiducials.Count;
            Fiducial plxFc = new Fiducial();
            plxFc.X = 0; plxFc.Y = 0;
            // Panel-level fiducials carry BoardId 0. Local ones are created with BoardId 1.
            PlxFiducial plxF = new PlxFiducial() { BoardId = 0, Fiducial = plxFc };
            PlxFiducialViewModel fVm = new PlxFiducialViewModel(plxF);
            fVm.NumberId = fId + 1;
            // Created after _HookGridDataChange ran, so it must subscribe itself to get grid edits
            // redrawn.
            fVm.PropertyChanged += new PropertyChangedEventHandler(_GlobalFiducialPropertyChangeEvent);
            _plxFile.Panel.Fiducials.Add(fVm);

            // Force using the commit we need to update UI
            DataGrid_PlxGlobalFiducial.CommitEdit();
            // The grid is refreshed by hand because the new item was added to the bound list
            // directly. Refresh throws while the grid is in an edit transaction, which is why
            // CommitEdit comes first.
            DataGrid_PlxGlobalFiducial.Items.Refresh();

            // Drawing first gives the view model its DisplayFiducial, which is then recorded in
            // the display list.
            _RedrawFiducial(fVm);

            _allDisplayGlobalFiducials.Add(fVm.DisplayFiducial);
        }

        //Delete global fiducial from grid and refresh graphic display
        private void OnButtonClick_DeleteGlobalFiducial(object sender, RoutedEventArgs e)
        {
            // ToList takes a snapshot, so refreshing the grid inside the loop cannot change the
            // collection being iterated.
            var selectedEntities = DataGrid_PlxGlobalFiducial.SelectedItems.OfType<PlxFiducialViewModel>().ToList();

            if (selectedEntities != null)
            {
                foreach (PlxFiducialViewModel plxFVm in selectedEntities)
                {
                    // The display object is removed from the display list using the same
                    // reference, before the view model leaves the panel list.
                    _allDisplayGlobalFiducials.Remove(plxFVm.DisplayFiducial);

                    _plxFile.Panel.Fiducials.Remove(plxFVm);
                    // Force using the commit we need to update UI
                    DataGrid_PlxGlobalFiducial.CommitEdit();
                    DataGrid_PlxGlobalFiducial.Items.Refresh();
                }
            }
        }

        //Add new local fiducial from grid control, and draw in graphic
        private void OnButtonClick_AddNewLocalFiducial(object sender, RoutedEventArgs e)
        {
            // A new local fiducial always goes onto the first board, BoardId 1 (Delete finds its
            // board by BoardIndex). Boards must already hold at least one board here.
            int fId = DataGrid_PlxLocalFiducial.Items.Count;
            // fId is taken from the local grid's row count. Example: 2 rows give the new fiducial
            // NumberId 3.
            Fiducial plxFc = new Fiducial();
            plxFc.X = 0; plxFc.Y = 0;
            PlxFiducial plxF = new PlxFiducial() { BoardId = 1, Fiducial = plxFc };
            PlxFiducialViewModel fVm = new PlxFiducialViewModel(plxF);
            fVm.NumberId = fId + 1;
            fVm.PropertyChanged += new PropertyChangedEventHandler(_LocalFiducialPropertyChangeEvent);
            // The fiducial is stored both on board 0 and in _allLocalFiducials. The delete handler
            // removes it from both.
            _plxFile.Panel.Boards[0].Fiducials.Add(fVm);
            _allLocalFiducials.Add(fVm);

            // Force using the commit we need to update UI
            DataGrid_PlxLocalFiducial.CommitEdit();
            DataGrid_PlxLocalFiducial.Items.Refresh();

            // Drawn before its DisplayFiducial is appended, mirroring the global add.
            _RedrawFiducial(fVm);

            _allDisplayLocalFiducials.Add(fVm.DisplayFiducial);
        }

        //Delete local fiducial from grid and refresh graphic display
        private void OnButtonClick_DeleteLocalFiducial(object sender, RoutedEventArgs e)
        {
            // A snapshot again, since removing items and refreshing the grid changes the selection
            // while the loop runs.
            var selectedEntities = DataGrid_PlxLocalFiducial.SelectedItems.OfType<PlxFiducialViewModel>().ToList();

            if (selectedEntities != null)
            {
                foreach (PlxFiducialViewModel plxFVm in selectedEntities)
                {
                    _allDisplayLocalFiducials.Remove(plxFVm.DisplayFiducial);

                    // The owning board is found through BoardIndex. This depends on the BoardId
                    // handler having moved the fiducial whenever its id changed.
                    _plxFile.Panel.Boards[plxFVm.BoardIndex].Fiducials.Remove(plxFVm);
                    _allLocalFiducials.Remove(plxFVm);

                    // Force using the commit we need to update UI
                    DataGrid_PlxLocalFiducial.CommitEdit();
                    DataGrid_PlxLocalFiducial.Items.Refresh();
                }
            }
        }

        //Combo box that controls display font's size
        private void ComboBox_FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsInitialized skips selection events raised while the control is still being built.
            if (IsInitialized)
            {
                for (int bi = 0; bi < _plxFile.Panel.Boards.Count; bi++)
                {
                    PlxBoardViewModel brdVM = _plxFile.Panel.Boards[bi];

                    // Every component of every board is redrawn so the reference designator text
                    // uses the newly selected size.
                    for (int ci = brdVM.Components.Count, i = 0; i < ci; i++)
                    {
                        PlxComponentViewModel compVM = brdVM.Components[i];
                        _RedrawComponent(compVM);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is mirrored when no boards are loaded.
        /// </summary>
        private void OnButtonClick_MirrorX(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            // Mirrors along X. The Y button below differs only in the direction passed.
            CartesianMirrorTransform mirrorTransform = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.X);
            _MirrorTransform(mirrorTransform);
        }

        private void OnButtonClick_MirrorY(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            CartesianMirrorTransform mirrorTransform = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.Y);
            _MirrorTransform(mirrorTransform);
        }

        private void OnButtonClick_TransformCad_90(object sender, RoutedEventArgs e)
        {
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            // The chosen angle is stored in _transformParam as shared state before the rotation
            // runs. The 180 and 270 buttons follow the same pattern.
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

        private void OnButtonClick_ResetOrigin(object sender, RoutedEventArgs e)
        {
            // The dialog is modal. Offsets of zero on both axes mean nothing moves, so the shift
            // is skipped.
            ResetBoardOrigin resetOrigin = new ResetBoardOrigin(_plxFile.Panel);
            resetOrigin.ShowDialog();
            if (resetOrigin.OffsetX == 0 && resetOrigin.OffsetY == 0)
            {
                return;
            }
            _ResetComponentOrigin(resetOrigin.OffsetX, resetOrigin.OffsetY);
        }

        #endregion

        /// <summary>
        /// Mirrors the layout in one pass: panel bound, coordinate system, boards, global then
        /// local fiducials, then components with their bounds, and finally ruler, arrow and text.
        /// </summary>
        private void _MirrorTransform(CartesianMirrorTransform mirrorTransform)
        {
            ////Stop raising event to avoid trace everytime change X, Y value of each component, fiducials
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            // Suspends the component handler for the whole pass. The fiducial handlers are not
            // gated by this flag, so they still react to the X and Y assignments below.
            _ignoreComponentPropChanged = true;

            // The panel bound is passed by ref to TransformBound before the coordinate system
            // bound is recomputed from the current data.
            CartesianRect mtPanelBound = _plxFile.Panel.PanelBound;

            mirrorTransform.TransformBound(ref mtPanelBound);

            _CalculateCoordinateSysBound();

            //pixel display for each csys unit
            int width = _coorSysBound.Right - _coorSysBound.Left;
            int height = _coorSysBound.Top - _coorSysBound.Bottom;

            width = (int)(width * PixelPerMicron);
            height = (int)(height * PixelPerMicron);

            _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);

            _DrawOrigin();
            _RedrawPanel(_plxFile.Panel);

            if (_plxFile.Panel.Boards != null)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel brdVM = _plxFile.Panel.Boards[i];
                    // Each board bound goes through TransformBound before that board is redrawn.
                    CartesianRect mtBrdBound = brdVM.BoardBound;

                    mirrorTransform.TransformBound(ref mtBrdBound);
                    _RedrawBoard(brdVM);
                }
            }

            if (_plxFile.Panel.Fiducials != null)
            {
                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel plxFVM = _plxFile.Panel.Fiducials[i];
                    // A fiducial is mirrored as a single point, and the result is written back
                    // through the view model's X and Y.
                    CartesianPoint fc = new CartesianPoint() { X = plxFVM.X, Y = plxFVM.Y };
                    mirrorTransform.Transform(ref fc);
                    plxFVM.X = fc.X;
                    plxFVM.Y = fc.Y;
                }
            }

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel brd = _plxFile.Panel.Boards[i];

                if (brd.Fiducials != null)
                {
                    for (int j = 0; j < brd.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxFVM = brd.Fiducials[j];
                        CartesianPoint fc = new CartesianPoint() { X = plxFVM.X, Y = plxFVM.Y };
                        mirrorTransform.Transform(ref fc);
                        plxFVM.X = fc.X;
                        plxFVM.Y = fc.Y;
                    }
                }
            }

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel brdVM = _plxFile.Panel.Boards[i];

                if (brdVM.Components != null)
                {
                    for (int j = 0; j < brdVM.Components.Count; j++)
                    {
                        PlxComponentViewModel compVM = brdVM.Components[j];
                        // A component is mirrored by its X and Y only. Its bound is recalculated
                        // afterwards and the component is redrawn.
                        CartesianPoint fc = new CartesianPoint() { X = compVM.X, Y = compVM.Y };
                        mirrorTransform.Transform(ref fc);
                        compVM.X = fc.X;
                        compVM.Y = fc.Y;
                        _CalculateComponentBound(compVM);
                        _RedrawComponent(compVM);
                    }
                }
            }

            _DrawRuller();
            _DrawArrow();       //In case we draw arrow inverse direction
            _DrawArrowText();

            // As in the component handler, pens, designator text and images are refreshed after
            // all geometry is redrawn.
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();

            _InvalidateDisplayImages();

            // The component handler resumes only after every component has been moved and redrawn.
            _ignoreComponentPropChanged = false;
        }

        /// <summary>
        /// Rotates the layout by 90, 180 or 270 degrees, using the same pass order as the mirror:
        /// panel, coordinate system, boards, fiducials, then components with their orientations.
        /// </summary>
        private void _RotateTransform(TransformDegree transformDeg)
        {
            ////Stop raising event to avoid trace everytime change X, Y value of each component, fiducials
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }
            _ignoreComponentPropChanged = true;

            int degree = 0;
            CartesianRotateTransform rotateTransform = null;

            // An enum value not listed here leaves degree at 0, so positions go through a rotation
            // of 0 and orientations are unchanged.
            switch (transformDeg)
            {
                case (TransformDegree.Deg90):
                    degree = 90;
                    break;
                case (TransformDegree.Deg180):
                    degree = 180;
                    break;
                case (TransformDegree.Deg270):
                    degree = 270;
                    break;
            }

            rotateTransform = null;
            // Points rotate by the negated angle, while component orientations below add the
            // positive angle.
            rotateTransform = new CartesianRotateTransform(-degree);

            CartesianRect rtPanelBound = _plxFile.Panel.PanelBound;
            rotateTransform.RotateBound(ref rtPanelBound);

            _CalculateCoordinateSysBound();

            int width = _coorSysBound.Right - _coorSysBound.Left;
            int height = _coorSysBound.Top - _coorSysBound.Bottom;

            width = (int)(width * PixelPerMicron);
            height = (int)(height * PixelPerMicron);

            _coorSys.InitCoordinateSystem(width, height, width, height, displayRectangle.ActualWidth, displayRectangle.ActualHeight);

            _DrawOrigin();
            _RedrawPanel(_plxFile.Panel);

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel brdVM = _plxFile.Panel.Boards[i];
                CartesianRect rtBrdBound = brdVM.BoardBound;

                rotateTransform.RotateBound(ref rtBrdBound);
                _RedrawBoard(brdVM);
            }

            if (_plxFile.Panel.Fiducials != null)
            {
                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel plxFVM = _plxFile.Panel.Fiducials[i];
                    CartesianPoint fc = new CartesianPoint() { X = plxFVM.X, Y = plxFVM.Y };
                    rotateTransform.Rotate(ref fc);
                    plxFVM.X = fc.X;
                    plxFVM.Y = fc.Y;
                }
            }

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel brd = _plxFile.Panel.Boards[i];

                if (brd.Fiducials != null)
                {
                    for (int j = 0; j < brd.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxFVM = brd.Fiducials[j];
                        CartesianPoint fc = new CartesianPoint() { X = plxFVM.X, Y = plxFVM.Y };
                        rotateTransform.Rotate(ref fc);
                        plxFVM.X = fc.X;
                        plxFVM.Y = fc.Y;
                    }
                }
            }

            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel brdVM = _plxFile.Panel.Boards[i];

                if (brdVM.Components != null)
                {
                    for (int j = 0; j < brdVM.Components.Count; j++)
                    {
                        PlxComponentViewModel compVM = brdVM.Components[j];
                        CartesianPoint fc = new CartesianPoint() { X = compVM.X, Y = compVM.Y };
                        rotateTransform.Rotate(ref fc);
                        compVM.X = fc.X;
                        compVM.Y = fc.Y;

                        //Modify orientation
                        int orientation = compVM.Orientation + degree;
                        // A sum just above 360 wraps once. Example: 270 plus 180 gives 450, stored
                        // as 90. A sum of exactly 360 is kept as 360.
                        if (orientation > 360)
                        {
                            orientation -= 360;
                        }
                        compVM.Orientation = orientation;

                        // The bound is recalculated after both the new position and the new
                        // orientation are set, then the component is redrawn.
                        _CalculateComponentBound(compVM);
                        _RedrawComponent(compVM);
                    }
                }
            }

            _DrawRuller();
            _DrawArrow();
            _DrawArrowText();

            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();

            _InvalidateDisplayImages();

            // The flag is cleared once every component has been rotated.
            _ignoreComponentPropChanged = false;
        }

        /// <summary>
        /// Shifts the panel, board bounds, global and local fiducials and components by the same
        /// offset, in microns as read from the reset-origin dialog.
        /// </summary>
        private void _ResetComponentOrigin(int offsetX, int offsetY)
        {
            ////Stop raising event to avoid trace everytime change X, Y value of each component, fiducials
            _ignoreComponentPropChanged = true;

            // All four edges move by the offset, so the panel keeps its size and only its position
            // changes.
            _plxFile.Panel.PanelBound.Top += offsetY;
            _plxFile.Panel.PanelBound.Left += offsetX;
            _plxFile.Panel.PanelBound.Right += offsetX;
            _plxFile.Panel.PanelBound.Bottom += offsetY;

            // The coordinate system bound is recomputed from the shifted panel before the origin
            // and panel are drawn.
            _CalculateCoordinateSysBound();

            _DrawOrigin();
            _RedrawPanel(_plxFile.Panel);

            if (_plxFile.Panel.Boards != null)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel brdVM = _plxFile.Panel.Boards[i];
                    // Board bounds are shifted edge by edge in the same way as the panel.
                    brdVM.BoardBound.Top += offsetY;
                    brdVM.BoardBound.Left += offsetX;
                    brdVM.BoardBound.Right += offsetX;
                    brdVM.BoardBound.Bottom += offsetY;

                    _RedrawBoard(brdVM);
                }
            }

            if (_plxFile.Panel.Fiducials != null)
            {
                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel plxFVM = _plxFile.Panel.Fiducials[i];
                    // Global fiducials move by the same offset as the bounds.
                    plxFVM.X += offsetX;
                    plxFVM.Y += offsetY;
                }
            }

            for (int i = 0; _plxFile.Panel.Boards != null && i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel brd = _plxFile.Panel.Boards[i];

                if (brd.Fiducials != null)
                {
                    for (int j = 0; j < brd.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel plxFVM = brd.Fiducials[j];
                        // Local fiducials on every board move by the same offset.
                        plxFVM.X += offsetX;
                        plxFVM.Y += offsetY;
                    }
                }
            }

            for (int i = 0; _plxFile.Panel.Boards != null && i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel brdVM = _plxFile.Panel.Boards[i];

                if (brdVM.Components != null)
                {
                    for (int j = 0; j < brdVM.Components.Count; j++)
                    {
                        PlxComponentViewModel compVM = brdVM.Components[j];
                        // Example: an offset of (500, -200) moves a component at (1000, 1000) to
                        // (1500, 800), then its bound is recalculated and the component is
                        // redrawn.
                        compVM.X += offsetX;
                        compVM.Y += offsetY;
                        _CalculateComponentBound(compVM);
                        _RedrawComponent(compVM);
                    }
                }
            }

            // Component change tracking resumes only after every component has been shifted.
            _ignoreComponentPropChanged = false;
        }
    }
}
