/*
 * Event handlers of a WPF control that shows a CAD panel of boards, components and fiducials,
 * optionally over a loaded image. The two delete routines remove view models and their display
 * geometries from the control's shared lists and the panel model, then recompute bounds; only if
 * the panel bound moved do they rebuild the coordinate system and redraw every layer. The mouse
 * handlers pan on a right-drag or a left-drag in Pan mode, draw a rubber-band rectangle in Select
 * mode, zoom with the wheel and show the cursor position in mm. They share _prevMouse,
 * _firstMouseMove, _dragging and _selectRegion, so the button-down handlers must run before the
 * matching move and up handlers. Set_Language fills the captions and the messageN fields that the
 * delete prompts and error boxes use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

using JPBusinessLayerM;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Core;
using JPInterProcessCOM;

using System.Windows.Shapes;
using System.Windows.Threading;
using System.Reflection;
using JPGui.Properties;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for LiveCadVisualizer.xaml
    /// </summary>
    public partial class LiveCadVisualizer : UserControl
    {
        #region EVENT HANDLERS
        /// <summary>
        /// Toolbar zoom-out handler; it does no more than call _ZoomOutGraphic.
        /// </summary>
        private void OnButtonClick_ZoomOut(Object sender, RoutedEventArgs e)
        {
            _ZoomOutGraphic();
        }

        /// <summary>
        /// Deletes the rows selected in the component grid from every cache and display list and
        /// from their owning board, then redraws the whole scene if the panel bound changed as a
        /// result.
        /// </summary>
        private void _DeleteSelectedComponent()
        {
            try
            {
                // With no grid selection the method does nothing and shows no prompt.
                if (DataGrid_PlxComponents.SelectedItems != null && DataGrid_PlxComponents.SelectedItems.Count > 0)
                {
                    // confirm
                    MessageBoxResult result = MessageBox.Show(message5 + " " + DataGrid_PlxComponents.SelectedItems.Count.ToString() + " " + message6, message7, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // The prompt text is message5, the selected count and message6. Only an
                    // explicit No leaves the method, and it returns before the suppression flag is
                    // set.
                    if (result == MessageBoxResult.No)
                        return;

                    // Raised for the whole removal and redraw. It is lowered at the end of the
                    // block and again in the catch, so no exit after this line leaves it set.
                    _ignoreComponentPropChanged = true;

                    // A copy of the bound is taken before anything is removed, so the four-edge
                    // comparison below can tell whether the deletion changed the panel extent.
                    CartesianRect lastPanelBound = _plxFile.Panel.PanelBound.Clone();

                    // Each selected item is a PlxComponentViewModel. Its outline, its orientation
                    // marker and its reference text are removed from both the cached and the
                    // displayed lists, so none of them is drawn again.
                    foreach (PlxComponentViewModel component in DataGrid_PlxComponents.SelectedItems)
                    {
                        _allComponents.Remove(component);
                        _allDisplayComponents.Remove(component.DisplayGeometry);

                        // remove orientation(target + arrow head)
                        _allCacheComponentOrientations.Remove(component.DisplayOrientation);
                        _displayedComponentOrientations.Remove(component.DisplayOrientation);

                        _allCacheComponentRefdes.Remove(component.DisplayRefdes);
                        _displayedComponentRefdes.Remove(component.DisplayRefdes);
                        // BoardIndex is used directly as an index into Panel.Boards, so it must
                        // match the board's current position in that list.
                        _plxFile.Panel.Boards[component.BoardIndex].Components.Remove(component);
                    }

                    // The selection highlight list is emptied because it referred to components
                    // that no longer exist.
                    _selectedDisplayComponents.Clear();

                    // The edit is committed before Items.Refresh so the grid shows the removed
                    // rows as gone.
                    DataGrid_PlxComponents.CommitEdit();
                    DataGrid_PlxComponents.Items.Refresh();


                    // Every board bound is recomputed before the panel bound, and only the panel
                    // bound is compared with the snapshot taken above.
                    foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
                        _CalculateBoardBound(board);
                    _CalculatePanelBound(_plxFile.Panel);

                    // compute coordinate system
                    if (lastPanelBound.Left != _plxFile.Panel.PanelBound.Left ||
                        lastPanelBound.Top != _plxFile.Panel.PanelBound.Top ||
                        lastPanelBound.Right != _plxFile.Panel.PanelBound.Right ||
                        lastPanelBound.Bottom != _plxFile.Panel.PanelBound.Bottom)
                    {
                        // drew at least one component / board
                        if (ImageTuning.ImageSource != null)
                        {
                            // has image, depends on image
                            BitmapImage image = (BitmapImage)ImageTuning.ImageSource;
                            // With an image loaded, the coordinate system takes the bitmap's pixel
                            // size, its device-independent size and the current display area size.
                            _CalculateImageCoordinateSysBound(image);
                            _coorSys.InitCoordinateSystem(
                                image.PixelWidth, image.PixelHeight,
                                image.Width, image.Height,
                                this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);
                        }
                        else
                        {
                            // none, compute manually
                            _CalculateCoordinateSysBound();
                            // Without an image, the size comes from the coordinate-system bound.
                            // Height is Top minus Bottom, so Top is expected to be the larger
                            // value. For example, with PixelPerMicron 0.1, a bound 50000 wide and
                            // 30000 tall gives 5000 by 3000; the int cast drops any fraction.
                            int WidthPixel = this._coorSysBound.Right - this._coorSysBound.Left;
                            int HeightPixel = this._coorSysBound.Top - this._coorSysBound.Bottom;

                            WidthPixel = (int)(((double)WidthPixel) * PixelPerMicron);
                            HeightPixel = (int)(((double)HeightPixel) * PixelPerMicron);

                            // The same numbers are passed as both the pixel size and the image
                            // size, because no bitmap supplies a separate device-independent size.
                            _coorSys.InitCoordinateSystem(
                                WidthPixel, HeightPixel,
                                WidthPixel, HeightPixel,
                                this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);
                        }

                        // re-draw origin
                        _DrawOrigin();

                        // re-draw Panel Outline
                        _RedrawPanel(_plxFile.Panel);

                        // re-draw Global fiducial (if have)
                        _allDisplayGlobalFiducials.Clear();
                        // The global fiducial display list is rebuilt from the panel, in the
                        // panel's order.
                        if (_plxFile.Panel.Fiducials != null)
                        {
                            for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                            {
                                PlxFiducialViewModel fiducial = _plxFile.Panel.Fiducials[i];
                                _RedrawFiducial(fiducial);
                                _allDisplayGlobalFiducials.Add(fiducial.DisplayFiducial);
                            }
                        }
                        // These three lists are emptied and then refilled by the board loop below.
                        // _allDisplayComponents is not cleared here, and the loop only calls
                        // _RedrawComponent without adding anything to it.
                        this._allDisplayLocalFiducials.Clear();
                        this._allDisplayBoards.Clear();
                        this._allDisplayBoardsNo.Clear();

                        // The local fiducial grid is refreshed after its display list has been
                        // cleared.
                        this.DataGrid_PlxLocalFiducial.CommitEdit();
                        this.DataGrid_PlxLocalFiducial.Items.Refresh();

                        // re-draw board(and board outline, warning outline, no, & local fiducial)
                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            // The board number is drawn from the loop index i, so the labels
                            // follow each board's current position in Panel.Boards.
                            PlxBoardViewModel board = _plxFile.Panel.Boards[i];

                            _RedrawBoard(board);
                            _allDisplayBoards.Add(board.DisplayGeometry);
                            _RedrawBoardNo(board, i);
                            _allDisplayBoardsNo.Add(board.DisplayTextGeometry);

                            // re-draw all component and component orientation
                            if (board.Components != null)
                            {
                                // The component count is read once, in the loop initializer.
                                for (int cIdx = board.Components.Count, j = 0; j < cIdx; j++)
                                {
                                    PlxComponentViewModel component = board.Components[j];
                                    _RedrawComponent(component);
                                }
                            }

                            // re-draw all local fiducial (if have)
                            if (board.Fiducials != null)
                            {
                                for (int fidIdx = board.Fiducials.Count, j = 0; j < fidIdx; j++)
                                {
                                    PlxFiducialViewModel fiducial = board.Fiducials[j];
                                    _RedrawFiducial(fiducial);
                                    _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                                }
                            }
                        }

                        // re-draw ruler
                        _DrawRuller();

                        // re- draw arrow
                        _DrawArrow();

                        // re- draw arrow text
                        _DrawArrowText();

                        // calculate pen thickness
                        _InvalidatePenThickness();

                        // Reference-designator text and the display images are refreshed last,
                        // after the pen thickness has been recalculated for the new coordinate
                        // system.
                        _ReloadRefDesTextDisplay();

                        _InvalidateDisplayImages();
                    }

                    // Reached whether or not the redraw ran. If the panel bound did not change,
                    // the removals stand but no redraw happens.
                    _ignoreComponentPropChanged = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported as message8 followed by its text. Removals made before
                // the failure are not undone.
                MessageBox.Show(message8+ex.Message);
                _ignoreComponentPropChanged = false;
            }
        }

        /// <summary>
        /// Deletes every board in _selectedBoards along with the display items of its components
        /// and local fiducials. If the panel bound then differs, it rebuilds the coordinate system
        /// and redraws everything in the same order as the component delete.
        /// </summary>
        private void _DeleteSelectedBoard()
        {
            try
            {
                // A null or empty board selection does nothing and shows no prompt.
                if (_selectedBoards != null && _selectedBoards.Count > 0)
                {
                    // confirm
                    MessageBoxResult result = MessageBox.Show(message9 + _selectedBoards.Count.ToString() + message10, message11, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // The prompt text is message9, the board count and message10, with message11
                    // as the caption. Only No cancels.
                    if (result == MessageBoxResult.No)
                        return;

                    // Lowered again after the block and in the catch.
                    _ignoreComponentPropChanged = true;

                    // A copy of the bound taken before removal, used by the edge comparison below.
                    CartesianRect lastPanelBound = _plxFile.Panel.PanelBound.Clone();

                    // Components are not removed from board.Components. Only their display items
                    // and cache entries are dropped, and the board itself then leaves
                    // Panel.Boards.
                    foreach (PlxBoardViewModel board in _selectedBoards)
                    {
                        // remove components of the board
                        if (board.Components != null)
                        {
                            // These are the same six list removals the component delete makes, for
                            // each component on the board.
                            foreach (PlxComponentViewModel component in board.Components)
                            {
                                _allComponents.Remove(component);
                                _allDisplayComponents.Remove(component.DisplayGeometry);

                                // remove orientation(target + arrow head)
                                _allCacheComponentOrientations.Remove(component.DisplayOrientation);
                                _displayedComponentOrientations.Remove(component.DisplayOrientation);

                                _allCacheComponentRefdes.Remove(component.DisplayRefdes);
                                _displayedComponentRefdes.Remove(component.DisplayRefdes);
                            }
                        }

                        // remove fiducial of the board
                        if (board.Fiducials != null)
                        {
                            // Only the local fiducial display geometry is removed here. The grid
                            // is refreshed below.
                            foreach (PlxFiducialViewModel fiducial in board.Fiducials)
                            {
                                _allDisplayLocalFiducials.Remove(fiducial.DisplayFiducial);
                            }
                        }

                        // remove board outline
                        _allDisplayBoards.Remove(board.DisplayGeometry);

                        // remove board
                        _allDisplayBoardsNo.Remove(board.DisplayTextGeometry); // remove board number
                        // Removing a board shifts the index of every board after it, and the
                        // redraw below renumbers the boards that remain.
                        _plxFile.Panel.Boards.Remove(board);
                    }

                    _selectedDisplayBoards.Clear(); // the last remove operation is not commit, commit when _selectedBoards.Clear()
                    // The selected board list is emptied after the highlight list. A second delete
                    // would find it empty and do nothing.
                    _selectedBoards.Clear();

                    DataGrid_PlxLocalFiducial.CommitEdit();
                    DataGrid_PlxLocalFiducial.Items.Refresh();

                    // the last remove operation is not commit and need refresh
                    DataGrid_PlxComponents.CommitEdit();
                    // The component grid is refreshed because rows belonging to the deleted boards
                    // may still be shown.
                    DataGrid_PlxComponents.Items.Refresh();

                    // Only the panel bound is recomputed. The bounds of the remaining boards are
                    // left as they are.
                    _CalculatePanelBound(_plxFile.Panel);

                    // compute coordinate system
                    if (lastPanelBound.Left != _plxFile.Panel.PanelBound.Left ||
                        lastPanelBound.Top != _plxFile.Panel.PanelBound.Top ||
                        lastPanelBound.Right != _plxFile.Panel.PanelBound.Right ||
                        lastPanelBound.Bottom != _plxFile.Panel.PanelBound.Bottom)
                    {
                        // drew at least one component / board
                        if (ImageTuning.ImageSource != null)
                        {
                            // has image, depends on image
                            BitmapImage image = (BitmapImage)ImageTuning.ImageSource;
                            _CalculateImageCoordinateSysBound(image);
                            // With an image loaded, the coordinate system is sized from the
                            // bitmap, as in the component delete.
                            _coorSys.InitCoordinateSystem(
                                image.PixelWidth, image.PixelHeight,
                                image.Width, image.Height,
                                this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);
                        }
                        else
                        {
                            // none, compute manually
                            _CalculateCoordinateSysBound();
                            // Same manual sizing as the component delete: the bound extent is
                            // multiplied by PixelPerMicron and truncated to int.
                            int WidthPixel = this._coorSysBound.Right - this._coorSysBound.Left;
                            int HeightPixel = this._coorSysBound.Top - this._coorSysBound.Bottom;

                            WidthPixel = (int)(((double)WidthPixel) * PixelPerMicron);
                            HeightPixel = (int)(((double)HeightPixel) * PixelPerMicron);

                            _coorSys.InitCoordinateSystem(
                                WidthPixel, HeightPixel,
                                WidthPixel, HeightPixel,
                                this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);
                        }

                        // re-draw origin
                        _DrawOrigin();

                        // re-draw Panel Outline
                        _RedrawPanel(_plxFile.Panel);

                        // re-draw Global fiducial (if have)
                        _allDisplayGlobalFiducials.Clear();
                        // The global fiducials are redrawn because the coordinate system was just
                        // rebuilt.
                        if (_plxFile.Panel.Fiducials != null)
                        {
                            for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                            {
                                PlxFiducialViewModel fiducial = _plxFile.Panel.Fiducials[i];
                                _RedrawFiducial(fiducial);
                                _allDisplayGlobalFiducials.Add(fiducial.DisplayFiducial);
                            }
                        }
                        // These three lists are cleared and refilled from the remaining boards, so
                        // no display item of a deleted board survives.
                        this._allDisplayLocalFiducials.Clear();
                        this._allDisplayBoards.Clear();
                        this._allDisplayBoardsNo.Clear();

                        this.DataGrid_PlxLocalFiducial.CommitEdit();
                        this.DataGrid_PlxLocalFiducial.Items.Refresh();

                        // re-draw board(and board outline, warning outline, no, & local fiducial)
                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            PlxBoardViewModel board = _plxFile.Panel.Boards[i];

                            _RedrawBoard(board);
                            _allDisplayBoards.Add(board.DisplayGeometry);
                            // Boards are renumbered by list position, so deleting board 1 of three
                            // turns the old board 2 into 1.
                            _RedrawBoardNo(board, i);
                            _allDisplayBoardsNo.Add(board.DisplayTextGeometry);

                            // re-draw all component and component orientation
                            if (board.Components != null)
                            {
                                // Each remaining component is redrawn against the rebuilt
                                // coordinate system.
                                for (int cIdx = board.Components.Count, j = 0; j < cIdx; j++)
                                {
                                    PlxComponentViewModel component = board.Components[j];
                                    _RedrawComponent(component);
                                }
                            }

                            // re-draw all local fiducial (if have)
                            if (board.Fiducials != null)
                            {
                                // The local fiducial display list is rebuilt from the remaining
                                // boards only.
                                for (int fidIdx = board.Fiducials.Count, j = 0; j < fidIdx; j++)
                                {
                                    PlxFiducialViewModel fiducial = board.Fiducials[j];
                                    _RedrawFiducial(fiducial);
                                    _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                                }
                            }
                        }

                        // re-draw ruler
                        _DrawRuller();

                        // re- draw arrow
                        _DrawArrow();

                        // re- draw arrow text
                        _DrawArrowText();

                        // calculate pen thickness
                        _InvalidatePenThickness();

                        // Reference text and images are refreshed only after the full redraw.
                        _ReloadRefDesTextDisplay();

                        _InvalidateDisplayImages();
                    }

                    // This is the normal exit; it is also reached when the bound did not change
                    // and no redraw ran.
                    _ignoreComponentPropChanged = false;
                }
            }
            catch (Exception ex)
            {
                // Errors show message8 and the exception text, and the suppression flag is
                // cleared.
                MessageBox.Show(message8+  ex.Message);
                _ignoreComponentPropChanged = false;
            }
        }

        /// <summary>
        /// Components are deleted first, then boards. Each step prompts separately and does nothing
        /// when its own selection is empty, so the user can see two confirmations.
        /// </summary>
        private void OnButtonClick_DeleteBoard(Object sender, RoutedEventArgs e)
        {
            this._DeleteSelectedComponent();
            this._DeleteSelectedBoard();
        }

        /// <summary>
        /// On a resize only the grid size, the pen widths and the images are updated. The
        /// coordinate system is not initialised again.
        /// </summary>
        private void ViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _coorSys.UpdateGridSize(displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            _InvalidatePenThickness();
            _InvalidateDisplayImages();
        }

        /// <summary>
        /// Takes one of three branches: pan, rubber-band update, or cursor and coordinate readout.
        /// _firstMouseMove is cleared at the end of every path except the early return for a panel
        /// without boards.
        /// </summary>
        private void onMouseMove_displayRectangle(object sender, MouseEventArgs e)
        {
            Point p = e.GetPosition(displayRectangle);

            // Pans while the right button is held, or the left button in Pan mode. It does not pan
            // on the first move after the context menu opened, because right-button-up sets
            // _firstMouseMove for that case.
            if ((e.RightButton == MouseButtonState.Pressed && this._firstMouseMove == false) ||
                (e.LeftButton == MouseButtonState.Pressed && this._firstMouseMove == false && _mode == MODE.Pan))
            {
                // move image
                double ox = p.X - _prevMouse.X;
                // The delta is in screen units since the last event. For example, a previous point
                // (100,50) and a current point (110,45) pan by (10,-5).
                double oy = p.Y - _prevMouse.Y;

                _coorSys.PanImage(ox, oy);
                // Storing the current point keeps each later delta incremental rather than
                // measured from the press point.
                _prevMouse = p;
                _InvalidateDisplayImages();

                // This flag tells right-button-up to skip the context menu after a drag.
                _dragging = true;
            }
            else if (e.LeftButton == MouseButtonState.Pressed && _mode == MODE.Select)
            {
                // Only a region started by left-button-down exists here; that handler always
                // leaves exactly one rectangle in the list.
                if (_selectRegion.Count == 1)
                {
                    // update region
                    p.X = _coorSys.OffsetX + (p.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio;
                    // Converts screen to map space as OffsetX + (screen - RefPoint) * MoveRatio.
                    // For example, OffsetX 200, RefPoint.X 100, MoveRatio 2 and p.X 150 give 300.
                    p.Y = _coorSys.OffsetY + (p.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio;

                    RectangleGeometry rect = (RectangleGeometry)_selectRegion[0];
                    // Rect built from two points encloses both, so dragging up or left from the
                    // anchor still gives a valid rectangle.
                    rect.Rect = new Rect(_selectRegionPos, new Point(p.X, p.Y));
                    _selectRegion[0] = rect;
                    _InvalidateDisplayImages();

                    // In this branch _prevMouse holds a map-space point, whereas the pan branch
                    // stores screen points.
                    _prevMouse = p;
                }
            }
            else
            {
                // Outside the current image rectangle the cursor becomes an arrow and the X/Y
                // readout is left unchanged.
                if (p.X < _coorSys.CurImageRect.Left
                    || p.X > _coorSys.CurImageRect.Right
                    || p.Y < _coorSys.CurImageRect.Top
                    || p.Y > _coorSys.CurImageRect.Bottom)
                {
                    displayRectangle.Cursor = Cursors.Arrow;
                }
                else
                {
                    displayRectangle.Cursor = Cursors.Cross;
                    // Returns before _firstMouseMove is cleared when the panel has no board list.
                    if (_plxFile.Panel.Boards == null) return;
                    // X is the map coordinate plus the reference X. Y is the reference Y minus the
                    // map Y, because screen Y grows downward.
                    double x = _coorSys.OffsetX + (p.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio + _coorSysReferencePt.X;
                    // Dividing by PixelPerMicron gives microns and multiplying by 0.001 gives mm,
                    // rounded to 3 places. For example, 500 at 0.1 pixel per micron gives 5000
                    // microns, shown as 5 mm.
                    x = Math.Round(x / PixelPerMicron * 0.001, 3);
                    double y = _coorSysReferencePt.Y - (_coorSys.OffsetY + (p.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio);
                    y = Math.Round(y / PixelPerMicron * 0.001, 3);

                    TextBlock_XLoc.Text = "X = " + x.ToString() + " mm";
                    TextBlock_YLoc.Text = "Y = " + y.ToString() + " mm";
                }
            }

            _firstMouseMove = false;
        }

        /// <summary>
        /// Does nothing when no language is set, so captions keep their markup text and the
        /// messageN fields keep their earlier values.
        /// </summary>
        private void Set_Language()
        {
            // setting language
            if (LanguageSetting.StrLanguage != null)
            {
                // StrLanguage is the base name of a resource set in the assembly that holds
                // MainWindow. GetString returns null for a key it cannot find.
                System.Resources.ResourceManager rs = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                this.TabItem_BoardGraphicView.Header = rs.GetString("CadVis_SelObj_Tab1");
                this.TabItem_ComponentGridView.Header = rs.GetString("CadVis_SelObj_Tab2");
                this.TabItem_FuducialGridView.Header = rs.GetString("CadVis_SelObj_Tab3");
                this.TabItem_ePLXComponentGridView.Header = rs.GetString("CadVis_SelObj_Tab4");

                this.CADTREEVIEW.Header = rs.GetString("CadVis_SelObj_CadTreeView");
                this.Search.Content = rs.GetString("Btn_Search");
                this.TextBlock_FontSize.Text = rs.GetString("CadVis_SelObj_TB_FontSize");
                this.checkBoxBoard.Content = rs.GetString("CadVis_SelObj_TB_Show_Board_Number");

                this.ToolBar_PanelTransformation.Header = rs.GetString("CadVis_SelObj_ToolBar_PanelTransformation");
                this.ToolBar_Fiducial.Header = rs.GetString("LiveCadVis_SelObj_ToolBar_Fiducial");
                this.ToolBar_Opacity.Header = rs.GetString("LiveCadVis_SelObj_ToolBar_Opacity");
                this.Rotate90.ToolTip = rs.GetString("CadVis_SelObj_Lb_Rotate90");
                this.Rotate180.ToolTip = rs.GetString("CadVis_SelObj_Lb_Rotate180");
                this.Rotate270.ToolTip = rs.GetString("CadVis_SelObj_Lb_Rotate270");
                this.MirrorVertical.ToolTip = rs.GetString("CadVis_SelObj_Lb_MirrorVertical");
                this.MirrorHoriz.ToolTip = rs.GetString("CadVis_SelObj_Lb_MirrorHoriz");
                this.ResetBoard.ToolTip = rs.GetString("CadVis_SelObj_Lb_ResetBoardArrangement");
                this.btnResetOrigin.ToolTip = rs.GetString("CadVis_SelObj_Btn_ResetOri");
                this.btnGetFiducial.ToolTip = rs.GetString("CadVis_SelObj_Btn_FiducialMode");
                this.Button_Select.ToolTip = rs.GetString("CadVis_SelObj_Btn_Select");
                this.Button_Pan.ToolTip = rs.GetString("CadVis_SelObj_Btn_PANVIEW");
                this.Button_origin.ToolTip = rs.GetString("CadVis_SelObj_Btn_Origin");
                this.zoom_1to1.ToolTip = rs.GetString("CadVis_SelObj_Btn_ZOOMONE");
                this.Zoom_fit_screen.ToolTip = rs.GetString("CadVis_SelObj_Btn_ZoomFitScreen");
                this.Zoom_in.ToolTip = rs.GetString("CadVis_SelObj_Btn_Zoomin");
                this.Zoom_out.ToolTip = rs.GetString("CadVis_SelObj_Btn_Zoomout");
                this.Rotate_90clockwise.ToolTip = rs.GetString("CadVis_SelObj_Btn_Rotate90clock");
                this.Rotate_90anticlockwise.ToolTip = rs.GetString("CadVis_SelObj_Btn_Rotate90anti");
                this.DELETESELECTED.ToolTip = rs.GetString("CadVis_SelObj_Btn_DELETESELECTED");
                this.Export_file.ToolTip = rs.GetString("CadVis_SelObj_Btn_Export");
                this.New_project.ToolTip = rs.GetString("CadVis_SelObj_Btn_Homefile");

                this.Number_Id.Text = rs.GetString("CadVis_TextBlock_NumberId");
                this.Device_Type.Text = rs.GetString("CadVis_TextBlock_DeviceType");
                this.Board_Id.Text = rs.GetString("CadVis_TextBlock_Board_Id");
                this.Orientation.Text = rs.GetString("CadVis_TextBlock_Orientation");
                this.Part_Number.Text = rs.GetString("CadVis_TextBlock_Part_Number");
                this.Machine.Text = rs.GetString("CadVis_TextBlock_Machine");
                this.RefDes.Text = rs.GetString("CadVis_TextBlock_RefDes");
                this.Shape.Text = rs.GetString("CadVis_TextBlock_Shape");
                 
                this.NUMBER.Header = rs.GetString("CadVis_CGV_NUMBER");
                this.BOARDID.Header = rs.GetString("CadVis_CGV_BOARDID");
                this.REFDES.Header = rs.GetString("CadVis_CGV_REFDES");
                this.DEVICETYPE.Header = rs.GetString("CadVis_CGV_DEVICETYPE");
                this.ORIENTATION.Header = rs.GetString("CadVis_CGV_ORIENTATION");
                this.PARTNUMBER.Header = rs.GetString("CadVis_CGV_PARTNUMBER");
                this.MACHINE.Header = rs.GetString("CadVis_CGV_MACHINE");
                this.REFDES2.Header = rs.GetString("CadVis_CGV_REFDES2");
                this.SHAPE.Header = rs.GetString("CadVis_CGV_SHAPE");

                this.GlobalFiducial.Text = rs.GetString("CadVis__FGV_GlobalFiducial");
                this.AddNewGlobalFiducial.Content = rs.GetString("CadVis__FGV_AddNewGlobalFiducial");
                this.DeleteSelectedGlobalFiducial.Content = rs.GetString("CadVis__FGV_DeleteSelectedGlobalFiducial");
                this.GlobalNo.Header = rs.GetString("CadVis__FGV_LocalNo");
                this.LocalFiducial.Text = rs.GetString("CadVis__FGV_LocalFiducial");
                this.AddNewLocalFiducial.Content = rs.GetString("CadVis__FGV_AddNewLocalFiducial");
                this.DeleteSelectedLocalFiducial.Content = rs.GetString("CadVis__FGV_DeleteSelectedLocalFiducial");
                this.LocalNo.Header = rs.GetString("CadVis__FGV_LocalNo");
                this.LocalBoardId.Header = rs.GetString("CadVis__FGV_LocalBoardId");

                // These fields are the texts of the delete prompts and error boxes above. message5
                // and message9 come from the same key.
                message1 = rs.GetString("CadVis_SelObj_message1"); message2 = rs.GetString("CadVis_SelObj_message2");
                message3 = rs.GetString("CadVis_SelObj_message3"); message4 = rs.GetString("CadVis_SelObj_message4");
                message5 = rs.GetString("MultiBoa_SeedBoard_message10"); message6 = rs.GetString("CadVis__message6");
                message7 = rs.GetString("CadVis__message7"); message8 = rs.GetString("MultiBoa_SeedBoard_message13");
                message9 = rs.GetString("MultiBoa_SeedBoard_message10"); message10 = rs.GetString("MultiBoa_SeedBoard_message11");
                message11 = rs.GetString("MultiBoa_SeedBoard_message12"); message12 = rs.GetString("CadVis_SelObj_message5");
                message13 = rs.GetString("CadVis__message13"); message14 = rs.GetString("CadVis__message14");
                message15 = rs.GetString("CadVis__message15"); message16 = rs.GetString("CadVis__message16");

            }
        }

        /// <summary>
        /// The cursor position is converted to map space before it is passed to ZoomIn or ZoomOut.
        /// </summary>
        private void OnMouseWheel_displayRectangle(object sender, MouseWheelEventArgs e)
        {
            Point p = e.GetPosition(displayRectangle);
            _ConvertToMapCoordinate(ref p);

            // A positive Delta zooms in. Zero or a negative Delta zooms out.
            if (e.Delta > 0)
            {
                // The cursor image comes from an embedded resource wrapped in a memory stream.
                MemoryStream stream = new System.IO.MemoryStream(JPGui.Properties.Resources.Mouse_ZoomIn);
                displayRectangle.Cursor = new Cursor(stream);
                _coorSys.ZoomIn(p.X, p.Y);
            }
            else
            {
                MemoryStream stream = new System.IO.MemoryStream(JPGui.Properties.Resources.Mouse_ZoomOut);
                displayRectangle.Cursor = new Cursor(stream);
                _coorSys.ZoomOut(p.X, p.Y);
            }

            // Images, pen widths and reference text are refreshed after every wheel step.
            _InvalidateDisplayImages();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
        }

        /// <summary>
        /// Starts a possible right-drag pan. _dragging is reset and the screen anchor used by the
        /// pan delta is recorded.
        /// </summary>
        private void OnMouseRightButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            this._dragging = false;

            _prevMouse = e.GetPosition(displayRectangle);

            MemoryStream stream = new System.IO.MemoryStream(JPGui.Properties.Resources.Mouse_Move);
            displayRectangle.Cursor = new Cursor(stream);
        }

        /// <summary>
        /// After a drag, only the reference text is refreshed. A click without a drag opens the
        /// context menu and sets _firstMouseMove so the next move does not pan.
        /// </summary>
        private void OnMouseRightButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            if (_dragging == true)
            {
                _ReloadRefDesTextDisplay();
                return;
            }

            MyContextMenu.IsOpen = true;
            this._firstMouseMove = true;
        }

        /// <summary>
        /// The mode and fiducial checks are separate ifs, so a fiducial target can be drawn in
        /// Select or Pan mode as well.
        /// </summary>
        private void OnMouseLeftButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            this.TabItem_BoardGraphicView.Focus();

            // The screen position is kept for a following left-drag pan in Pan mode.
            _prevMouse = e.GetPosition(displayRectangle);

            // default select mode
            if (_mode == MODE.Select)
            {
                // Any previous rubber band is discarded, so a new one starts at every press.
                _selectRegion.Clear();

                Point p = e.GetPosition(displayRectangle);
                p.X = _coorSys.OffsetX + (p.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio;
                p.Y = _coorSys.OffsetY + (p.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio;
                // The anchor is stored in map space, using the same conversion as the move
                // handler.
                _selectRegionPos = new Point(p.X, p.Y);

                // A 1 by 1 rectangle makes the region count exactly one, which is the condition
                // the move handler checks.
                _selectRegion.Add(new RectangleGeometry(new Rect(_selectRegionPos.X, _selectRegionPos.Y, 1.0, 1.0)));

            }

            if (_mode == MODE.Pan)
            {
                // In Pan mode only the cursor changes; the panning itself happens in the move
                // handler.
                MemoryStream stream = new System.IO.MemoryStream(JPGui.Properties.Resources.Mouse_Move);
                displayRectangle.Cursor = new Cursor(stream);
            }

            if (_isFiducial==true)
            {
                Point MousePosition = e.GetPosition(displayRectangle);
                // The target is drawn at the raw screen position, not the map-space point.
                _DrawTarget(MousePosition, true);
            }

           
        }
        #endregion
 
    }
}
