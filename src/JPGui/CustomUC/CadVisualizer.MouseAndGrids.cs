/*
 * Localizes the visualizer's labels and handles mouse work on displayRectangle: wheel zoom,
 * right-button pan or context menu, and left-button selection of boards and components, plus a
 * 45-degree rotation command. Screen points are turned into map coordinates through _coorSys
 * (RefPoint, MoveRatio, OffsetX/OffsetY). For hit tests they go one step further into the
 * Cartesian frame of the CAD data, by flipping Y about _coorSysReferencePt and scaling by
 * CameraResolution. The handlers update several parallel selection stores together:
 * _selectedDisplayComponents and _selectedDisplayBoards for drawing, _selectedBoards,
 * DataGrid_PlxComponents.SelectedItems, TreeViewSelectedItems and the DataContext of
 * StackPanel_ComponentInformation. After a zoom, _InvalidatePenThickness and
 * _ReloadRefDesTextDisplay run so that stroke widths and RefDes labels follow the new view.
 */
namespace JPGui.CustomUC
{
    using JPBusinessLayerM.Core;
    using JPBusinessLayerM.Plx;
    using JPCore;
    using JPGui.Properties;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    public partial class CadVisualizer : UserControl, IComponentConnector, IStyleConnector
    {
        #region Multilingual
        /// <summary>
        /// Replaces tab headers, tooltips, labels, grid column headers and message strings with
        /// text from the resource set named by LanguageSetting.StrLanguage, which is loaded from
        /// the assembly that holds MainWindow. When StrLanguage is null, nothing is touched and the
        /// texts already set stay in place. ResourceManager.GetString returns null for a key the
        /// set does not contain, so that element is left with no text instead of its earlier one.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager rm = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                this.TabItem_BoardGraphicView.Header = rm.GetString("CadVis_SelObj_Tab1");
                this.TabItem_ComponentGridView.Header = rm.GetString("CadVis_SelObj_Tab2");
                this.TabItem_FuducialGridView.Header = rm.GetString("CadVis_SelObj_Tab3");
                this.TabItem_ePLXComponentGridView.Header = rm.GetString("CadVis_SelObj_Tab4");
                this.CADTREEVIEW.Header = rm.GetString("CadVis_SelObj_CadTreeView");
                this.Search.Content = rm.GetString("Btn_Search");
                this.TextBlock_FontSize.Text = rm.GetString("CadVis_SelObj_TB_FontSize");
                this.checkBoxBoard.Content = rm.GetString("CadVis_SelObj_TB_Show_Board_Number");
                this.ToolBar_PanelTransformation.Header = rm.GetString("CadVis_SelObj_ToolBar_PanelTransformation");
                this.Rotate90.ToolTip = rm.GetString("CadVis_SelObj_Lb_Rotate90");
                this.Rotate180.ToolTip = rm.GetString("CadVis_SelObj_Lb_Rotate180");
                this.Rotate270.ToolTip = rm.GetString("CadVis_SelObj_Lb_Rotate270");
                this.MirrorVertical.ToolTip = rm.GetString("CadVis_SelObj_Lb_MirrorVertical");
                this.MirrorHoriz.ToolTip = rm.GetString("CadVis_SelObj_Lb_MirrorHoriz");
                this.ResetBoard.ToolTip = rm.GetString("CadVis_SelObj_Lb_ResetBoardArrangement");
                this.btnResetOrigin.ToolTip = rm.GetString("CadVis_SelObj_Btn_ResetOri");
                this.Button_Select.ToolTip = rm.GetString("CadVis_SelObj_Btn_Select");
                this.Button_Pan.ToolTip = rm.GetString("CadVis_SelObj_Btn_PANVIEW");
                this.Button_origin.ToolTip = rm.GetString("CadVis_SelObj_Btn_Origin");
                this.zoom_1to1.ToolTip = rm.GetString("CadVis_SelObj_Btn_ZOOMONE");
                this.Zoom_fit_screen.ToolTip = rm.GetString("CadVis_SelObj_Btn_ZoomFitScreen");
                this.Zoom_in.ToolTip = rm.GetString("CadVis_SelObj_Btn_Zoomin");
                this.Zoom_out.ToolTip = rm.GetString("CadVis_SelObj_Btn_Zoomout");
                this.Rotate_90clockwise.ToolTip = rm.GetString("CadVis_SelObj_Btn_Rotate90clock");
                this.Rotate_90anticlockwise.ToolTip = rm.GetString("CadVis_SelObj_Btn_Rotate90anti");
                this.DELETESELECTED.ToolTip = rm.GetString("CadVis_SelObj_Btn_DELETESELECTED");
                this.Export_file.ToolTip = rm.GetString("CadVis_SelObj_Btn_Export");
                this.New_project.ToolTip = rm.GetString("CadVis_SelObj_Btn_Homefile");
                this.Number_Id.Text = rm.GetString("CadVis_TextBlock_NumberId");
                this.Device_Type.Text = rm.GetString("CadVis_TextBlock_DeviceType");
                this.Board_Id.Text = rm.GetString("CadVis_TextBlock_Board_Id");
                this.Orientation.Text = rm.GetString("CadVis_TextBlock_Orientation");
                this.Part_Number.Text = rm.GetString("CadVis_TextBlock_Part_Number");
                this.Machine.Text = rm.GetString("CadVis_TextBlock_Machine");
                this.RefDes.Text = rm.GetString("CadVis_TextBlock_RefDes");
                this.Shape.Text = rm.GetString("CadVis_TextBlock_Shape");
                this.NUMBER.Header = rm.GetString("CadVis_CGV_NUMBER");
                this.BOARDID.Header = rm.GetString("CadVis_CGV_BOARDID");
                this.REFDES.Header = rm.GetString("CadVis_CGV_REFDES");
                this.DEVICETYPE.Header = rm.GetString("CadVis_CGV_DEVICETYPE");
                this.ORIENTATION.Header = rm.GetString("CadVis_CGV_ORIENTATION");
                this.PARTNUMBER.Header = rm.GetString("CadVis_CGV_PARTNUMBER");
                this.MACHINE.Header = rm.GetString("CadVis_CGV_MACHINE");
                this.REFDES2.Header = rm.GetString("CadVis_CGV_REFDES2");
                this.SHAPE.Header = rm.GetString("CadVis_CGV_SHAPE");
                this.GlobalFiducial.Text = rm.GetString("CadVis__FGV_GlobalFiducial");
                this.AddNewGlobalFiducial.Content = rm.GetString("CadVis__FGV_AddNewGlobalFiducial");
                this.DeleteSelectedGlobalFiducial.Content = rm.GetString("CadVis__FGV_DeleteSelectedGlobalFiducial");
                this.GlobalNo.Header = rm.GetString("CadVis__FGV_LocalNo");
                this.LocalFiducial.Text = rm.GetString("CadVis__FGV_LocalFiducial");
                this.AddNewLocalFiducial.Content = rm.GetString("CadVis__FGV_AddNewLocalFiducial");
                this.DeleteSelectedLocalFiducial.Content = rm.GetString("CadVis__FGV_DeleteSelectedLocalFiducial");
                this.LocalNo.Header = rm.GetString("CadVis__FGV_LocalNo");
                this.LocalBoardId.Header = rm.GetString("CadVis__FGV_LocalBoardId");
                // The messageN fields hold text that is shown later in message boxes.
                // MenuItemClick_Rotate45 below uses message12 and message13.
                this.message1 = rm.GetString("CadVis_SelObj_message1");
                this.message2 = rm.GetString("CadVis_SelObj_message2");
                this.message3 = rm.GetString("CadVis_SelObj_message3");
                this.message4 = rm.GetString("CadVis_SelObj_message4");
                this.message5 = rm.GetString("MultiBoa_SeedBoard_message10");
                this.message6 = rm.GetString("CadVis__message6");
                this.message7 = rm.GetString("CadVis__message7");
                this.message8 = rm.GetString("MultiBoa_SeedBoard_message13");
                this.message9 = rm.GetString("MultiBoa_SeedBoard_message10");
                this.message10 = rm.GetString("MultiBoa_SeedBoard_message11");
                this.message11 = rm.GetString("MultiBoa_SeedBoard_message12");
                this.message12 = rm.GetString("CadVis_SelObj_message5");
                this.message13 = rm.GetString("CadVis__message13");
                this.message14 = rm.GetString("CadVis__message14");
                this.message15 = rm.GetString("CadVis__message15");
                this.message16 = rm.GetString("CadVis__message16");
            }
        }
        #endregion

        #region Mouse Event
        /// <summary>
        /// Zooms about the point under the cursor. The screen position is first converted to map
        /// coordinates, so _coorSys gets the anchor in the same units as its offsets. A positive
        /// Delta zooms in; zero or a negative Delta zooms out. Afterwards the Viewbox, the pen
        /// widths and the RefDes labels are refreshed, in that order.
        /// </summary>
        private void OnMouseWheel_displayRectangle(object sender, MouseWheelEventArgs e)
        {
            Point mousePosition = e.GetPosition(displayRectangle);
            this._ConvertToMapCoordinate(ref mousePosition);
            if (e.Delta > 0)
            {
                // Each cursor is built from an embedded cursor resource read through a
                // MemoryStream. The move and arrow cursors further down are set the same way.
                MemoryStream stream = new MemoryStream(Properties.Resources.Mouse_ZoomIn);
                displayRectangle.Cursor = new System.Windows.Input.Cursor(stream);
                this._coorSys.ZoomIn(mousePosition.X, mousePosition.Y);
            }
            else
            {
                MemoryStream stream2 = new MemoryStream(Properties.Resources.Mouse_ZoomOut);
                displayRectangle.Cursor = new System.Windows.Input.Cursor(stream2);
                this._coorSys.ZoomOut(mousePosition.X, mousePosition.Y);
            }
            // Same Viewbox update as _InvalidateDisplayImages: the brush shows the map window that
            // starts at OffsetX/OffsetY and has the zoomed CurWidth/CurHeight.
            this.ComponentDrawingBrush.Viewbox = new Rect(this._coorSys.OffsetX, this._coorSys.OffsetY, this._coorSys.CurWidth, this._coorSys.CurHeight);
            this._InvalidatePenThickness();
            this._ReloadRefDesTextDisplay();
        }

        /// <summary>
        /// A right press only resets _dragging and records the start point. Whether the release
        /// ends a pan or counts as a click depends on the value of _dragging when the button comes
        /// up.
        /// </summary>
        private void OnMouseRightButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            this._dragging = false;
            this._prevMouse = e.GetPosition(displayRectangle);
            MemoryStream stream = new MemoryStream(Properties.Resources.Mouse_Move);
            displayRectangle.Cursor = new System.Windows.Input.Cursor(stream);
        }

        private void OnMouseRightButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            // If _dragging is still false at release, the press counts as a plain click and
            // MyContextMenu opens. After a drag, only the RefDes labels are reloaded, because the
            // visible window has moved.
            if (this._dragging)
            {
                this._ReloadRefDesTextDisplay();
            }
            else
            {
                MyContextMenu.IsOpen = true;
                this._firstMouseMove = true;
            }
        }

        private void OnMouseLeftButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            // Focus moves to the board tab so that later keyboard input goes there. _prevMouse
            // keeps the press point in screen coordinates.
            this.TabItem_BoardGraphicView.Focus();
            this._prevMouse = e.GetPosition(displayRectangle);
            if (this._mode == MODE.Select)
            {
                // In Select mode a new selection region starts as a 1 by 1 rectangle at the press
                // point in map units. At release, the size of that region decides whether the
                // gesture was a click or a drag.
                this._selectRegion.Clear();
                Point mousePosition = e.GetPosition(displayRectangle);
                // Same conversion as _ConvertToMapCoordinate, written inline. Example: with
                // RefPoint (0,0), MoveRatio 2 and offset (10,20), a press at (5,5) gives the map
                // point (20,30).
                mousePosition.X = this._coorSys.OffsetX + ((mousePosition.X - this._coorSys.RefPoint.X) * this._coorSys.MoveRatio);
                mousePosition.Y = this._coorSys.OffsetY + ((mousePosition.Y - this._coorSys.RefPoint.Y) * this._coorSys.MoveRatio);
                this._selectRegionPos = new Point(mousePosition.X, mousePosition.Y);
                this._selectRegion.Add(new RectangleGeometry(new Rect(this._selectRegionPos.X, this._selectRegionPos.Y, 1.0, 1.0)));
            }
            if (this._mode == MODE.Pan)
            {
                MemoryStream stream = new MemoryStream(Properties.Resources.Mouse_Move);
                displayRectangle.Cursor = new System.Windows.Input.Cursor(stream);
            }
        }

        /// <summary>
        /// Ends a Select or Pan gesture and restores the arrow cursor. In Select mode the release
        /// is either a rubber-band selection over all components or a click hit test against boards
        /// and then their components.
        /// </summary>
        private void OnMouseLeftButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            MemoryStream stream = new MemoryStream(Properties.Resources.Mouse_Cursor);
            displayRectangle.Cursor = new System.Windows.Input.Cursor(stream);
            // Screen to Cartesian CAD coordinates: first screen to map, then X is shifted by
            // _coorSysReferencePt.X and Y is flipped about _coorSysReferencePt.Y, because map Y
            // grows downward and CAD Y grows upward, and both are then scaled by CameraResolution.
            // Example: map (20,30) with reference point (100,500) and CameraResolution 1 gives
            // (120,470).
            Point mousePosition = e.GetPosition(displayRectangle);
            mousePosition.X = this._coorSys.OffsetX + ((mousePosition.X - this._coorSys.RefPoint.X) * this._coorSys.MoveRatio);
            mousePosition.X += this._coorSysReferencePt.X;
            mousePosition.X *= CameraResolution;
            mousePosition.Y = this._coorSysReferencePt.Y - (this._coorSys.OffsetY + ((mousePosition.Y - this._coorSys.RefPoint.Y) * this._coorSys.MoveRatio));
            mousePosition.Y *= CameraResolution;
            switch (this._mode)
            {
                case MODE.Select:
                    // The tree-view bookkeeping is reset on every Select release, whatever else
                    // the release does.
                    this.tvSelectedItems = new Dictionary<TreeViewItem, string>();
                    ClearTreeViewSelection(this.CadTreeView);

                    // A single region wider or taller than 5 map units counts as a drag selection.
                    // Anything smaller is handled as a click on the point.
                    if ((this._selectRegion.Count == 1) && ((this._selectRegion[0].Bounds.Width > 5.0) || (this._selectRegion[0].Bounds.Height > 5.0)))
                    {
                        // The region's corners go into the same Cartesian frame as the components.
                        // Because of the Y flip, the map's Top becomes the larger Cartesian value.
                        // Example: with reference Y 500, map Top 100 and map Bottom 150 give top
                        // 400 and bottom 350, which is the Top ≥ Bottom order that _IsPointInRect
                        // expects. The int casts truncate fractional values.
                        int select_left = (int) ((this._selectRegion[0].Bounds.Left + this._coorSysReferencePt.X) * CameraResolution);
                        int select_right = (int) ((this._selectRegion[0].Bounds.Right + this._coorSysReferencePt.X) * CameraResolution);
                        int select_top = (int) ((this._coorSysReferencePt.Y - this._selectRegion[0].Bounds.Top) * CameraResolution);
                        int select_bottom = (int) ((this._coorSysReferencePt.Y - this._selectRegion[0].Bounds.Bottom) * CameraResolution);
                        CartesianRect selectRect = new CartesianRect(select_left, select_top, select_right, select_bottom);
                        // _dragSelect stays raised while rows are added to DataGrid_PlxComponents.
                        // DataGrid_PlxComponents_SelectionChanged checks this flag, so it does not
                        // rebuild the selection halfway through this loop.
                        this._dragSelect = true;
                        this._selectedBoards.Clear();
                        this._selectedDisplayBoards.Clear();
                        // With Shift held, a drag adds to the existing component selection and
                        // never removes from it. Without Shift it replaces the selection. A drag
                        // always clears the board selection.
                        if (Keyboard.Modifiers != ModifierKeys.Shift)
                        {
                            this._selectedDisplayComponents.Clear();
                            this.DataGrid_PlxComponents.SelectedItems.Clear();
                            this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
                        }
                        // A component is caught when its X/Y point lies inside the rectangle. Its
                        // extent is not checked, so a component that is only partly covered counts
                        // only if that point is inside.
                        foreach (PlxComponentViewModel component in this._allComponents)
                        {
                            if (this._IsPointInRect(new Point(component.X, component.Y), selectRect))
                            {
                                this._selectedDisplayComponents.Add(component.DisplayGeometry);
                                this.DataGrid_PlxComponents.SelectedItems.Add(component);
                                this.TreeViewSelectedItems.Add(component);
                                // When several components are caught, the info panel ends up
                                // showing the last one found in _allComponents order.
                                this.StackPanel_ComponentInformation.DataContext = component;
                            }
                        }
                        if (this.DataGrid_PlxComponents.SelectedItems.Count > 0)
                        {
                            this.SetTreeViewSelectedItem(this.TreeViewSelectedItems);
                        }
                        if (this.DataGrid_PlxComponents.SelectedItems.Count <= 0)
                        {
                            this.StackPanel_ComponentInformation.DataContext = null;
                        }
                        this._dragSelect = false;
                    }
                    else
                    {
                        // Click path. Every board whose BoardBound contains the point is
                        // processed, because the loop does not stop at the first hit. Inside a
                        // board, only the first component whose ComponentBound contains the point
                        // is handled.
                        if (this._plxFile.Panel.Boards != null)
                        {
                            bool boardFound = false;
                            for (int brdIdx = 0; brdIdx < this._plxFile.Panel.Boards.Count; brdIdx++)
                            {
                                PlxBoardViewModel localBoard = this._plxFile.Panel.Boards[brdIdx];
                                if (this._IsPointInRect(mousePosition, localBoard.BoardBound))
                                {
                                    int totalComponents = this._plxFile.Panel.Boards[brdIdx].Components.Count;
                                    bool componentFound = false;
                                    for (int cmpIdx = 0; cmpIdx < totalComponents; cmpIdx++)
                                    {
                                        PlxComponentViewModel localComponent = this._plxFile.Panel.Boards[brdIdx].Components[cmpIdx];
                                        if (this._IsPointInRect(mousePosition, localComponent.ComponentBound))
                                        {
                                            // Hitting a component always drops the board
                                            // selection, so boards and components are not selected
                                            // at the same time by a click.
                                            this._selectedDisplayBoards.Clear();
                                            this._selectedBoards.Clear();
                                            // Shift or Control toggles the clicked component in or
                                            // out of the selection and leaves the others selected.
                                            if ((Keyboard.Modifiers == ModifierKeys.Shift) || (Keyboard.Modifiers == ModifierKeys.Control))
                                            {
                                                if (this._selectedDisplayComponents.Contains(localComponent.DisplayGeometry))
                                                {
                                                    this._selectedDisplayComponents.Remove(localComponent.DisplayGeometry);
                                                    this.DataGrid_PlxComponents.SelectedItems.Remove(localComponent);
                                                    this.StackPanel_ComponentInformation.DataContext = null;
                                                }
                                                else
                                                {
                                                    this._selectedDisplayComponents.Add(localComponent.DisplayGeometry);
                                                    this.DataGrid_PlxComponents.SelectedItems.Add(localComponent);
                                                }
                                            }
                                            else if (this._selectedDisplayComponents.Contains(localComponent.DisplayGeometry))
                                            {
                                                // A plain click on a component that is already
                                                // selected deselects it. The info panel then shows
                                                // the last remaining selected row, or nothing if
                                                // none is left.
                                                this._selectedDisplayComponents.Remove(localComponent.DisplayGeometry);
                                                this.DataGrid_PlxComponents.SelectedItems.Remove(localComponent);
                                                if (this.DataGrid_PlxComponents.SelectedItems.Count > 0)
                                                {
                                                    this.StackPanel_ComponentInformation.DataContext = this.DataGrid_PlxComponents.SelectedItems[this.DataGrid_PlxComponents.SelectedItems.Count - 1];
                                                }
                                                else
                                                {
                                                    this.StackPanel_ComponentInformation.DataContext = null;
                                                }
                                            }
                                            else
                                            {
                                                // A plain click on an unselected component makes it
                                                // the only selected one.
                                                this._selectedDisplayComponents.Clear();
                                                this.DataGrid_PlxComponents.SelectedItems.Clear();
                                                this._selectedDisplayComponents.Add(localComponent.DisplayGeometry);
                                                this.DataGrid_PlxComponents.SelectedItems.Add(localComponent);
                                            }
                                            componentFound = true;
                                            break;
                                        }
                                    }
                                    // A click inside a board but on no component clears all
                                    // component selections. It then applies the same toggle rules
                                    // to the board: with Shift or Control it toggles that board; a
                                    // plain click deselects it if it was selected, or otherwise
                                    // makes it the only selected board.
                                    if (!componentFound)
                                    {
                                        this._selectedDisplayComponents.Clear();
                                        this.DataGrid_PlxComponents.SelectedItems.Clear();
                                        ClearTreeViewSelection(this.CadTreeView);
                                        this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
                                        this.StackPanel_ComponentInformation.DataContext = null;
                                        if ((Keyboard.Modifiers == ModifierKeys.Shift) || (Keyboard.Modifiers == ModifierKeys.Control))
                                        {
                                            if (this._selectedDisplayBoards.Contains(localBoard.DisplayGeometry))
                                            {
                                                this._selectedDisplayBoards.Remove(localBoard.DisplayGeometry);
                                                this._selectedBoards.Remove(localBoard);
                                            }
                                            else
                                            {
                                                this._selectedDisplayBoards.Add(localBoard.DisplayGeometry);
                                                this._selectedBoards.Add(localBoard);
                                            }
                                        }
                                        else if (this._selectedDisplayBoards.Contains(localBoard.DisplayGeometry))
                                        {
                                            this._selectedDisplayBoards.Remove(localBoard.DisplayGeometry);
                                            this._selectedBoards.Remove(localBoard);
                                        }
                                        else
                                        {
                                            this._selectedDisplayBoards.Clear();
                                            this._selectedDisplayBoards.Add(localBoard.DisplayGeometry);
                                            this._selectedBoards.Clear();
                                            this._selectedBoards.Add(localBoard);
                                        }
                                    }
                                    boardFound = true;
                                }
                            }
                            // A click outside every board clears all boards, components, grid
                            // rows, tree items and the info panel.
                            if (!boardFound)
                            {
                                this._selectedDisplayBoards.Clear();
                                this._selectedDisplayComponents.Clear();
                                this.DataGrid_PlxComponents.SelectedItems.Clear();
                                this._selectedBoards.Clear();
                                ClearTreeViewSelection(this.CadTreeView);
                                this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
                                this.StackPanel_ComponentInformation.DataContext = null;
                            }
                        }
                    }
                    break;

                case MODE.Pan:
                    // A pan moves the visible window, so the RefDes labels are rebuilt for the new
                    // view.
                    this._ReloadRefDesTextDisplay();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// 1. It reset the Image.Viewbox to the current Rect.
        /// </summary>
        private void _InvalidateDisplayImages()
        {
            this.ComponentDrawingBrush.Viewbox = new Rect(this._coorSys.OffsetX, this._coorSys.OffsetY, this._coorSys.CurWidth, this._coorSys.CurHeight);
        }

        /// <summary>
        /// 1. It set the displayed RefDes based on the current Rect.
        /// </summary>
        private void _ReloadRefDesTextDisplay()
        {
            // Both label lists are cleared first. When Magnify is 0.4 or more they stay empty, so
            // no RefDes text is shown at that zoom.
            this._displayedComponentOrientations.Clear();
            this._displayedComponentRefdes.Clear();

            /// 단계적인 RefDes Text를 표시하자. 
            if (this._coorSys.Magnify < 0.4)
            {
                if (this.ComponentGeometryDrawing.Geometry != null)
                {
                    // The casts require the drawing's geometry to be a GeometryGroup made only of
                    // RectangleGeometry children. Any other kind throws InvalidCastException.
                    GeometryGroup gg = (GeometryGroup) this.ComponentGeometryDrawing.Geometry;
                    // Visible map window: its top-left is the map point under screen (0,0), and
                    // its size is the view's actual size in screen pixels times MoveRatio.
                    // Example: offset (10,20), RefPoint (0,0), MoveRatio 2 and a 400 by 300 view
                    // give a window from (10,20) that is 800 by 600 units.
                    Rect viewRect = new Rect(this._coorSys.OffsetX - (this._coorSys.RefPoint.X * this._coorSys.MoveRatio),
                        this._coorSys.OffsetY - (this._coorSys.RefPoint.Y * this._coorSys.MoveRatio),
                        this._coorSys.ViewWindowActualWidth * this._coorSys.MoveRatio,
                        this._coorSys.ViewWindowActualHeight * this._coorSys.MoveRatio);
                    int totalChildren = gg.Children.Count;
                    for (int i = 0; i < totalChildren; i++)
                    {
                        RectangleGeometry comp = (RectangleGeometry) gg.Children[i];
                        // A label is kept only when the centre of the component's rectangle is
                        // strictly inside the window. A centre that lies exactly on an edge is
                        // left out.
                        double x = comp.Rect.X + (comp.Rect.Width / 2.0);
                        double y = comp.Rect.Y + (comp.Rect.Height / 2.0);
                        if ((((x > viewRect.Left) && (x < viewRect.Right)) && (y > viewRect.Top)) && (y < viewRect.Bottom))
                        {
                            // Index i must address the same component in gg.Children,
                            // _allCacheComponentOrientations and _allCacheComponentRefdes. This
                            // relies on those lists being built in the same order.
                            this._displayedComponentOrientations.Add(this._allCacheComponentOrientations[i]);
                            this._displayedComponentRefdes.Add(this._allCacheComponentRefdes[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets every drawing pen's thickness to MoveRatio, which is the number of map units per
        /// screen pixel, so strokes keep about the same width on screen at any zoom. Example: at
        /// MoveRatio 0.25 a stroke is 0.25 map units, which is one pixel wide.
        /// </summary>
        private void _InvalidatePenThickness()
        {
            // Each pen is cloned before it is changed, because the pens assigned below are frozen
            // and a frozen Freezable cannot be modified. Every call therefore works on fresh
            // copies.
            Pen clone_component = ComponentGeometryDrawing.Pen.Clone();
            Pen clone_fiducialGlobal = GlobalFiducialGeometryDrawingPen.Clone();
            Pen clone_fiducialLocal = LocalFiducialGeometryDrawingPen.Clone();
            Pen clone_board = BoardGeometryDrawingPen.Clone();
            Pen clone_panel = PanelGeometryDrawingPen.Clone();
            Pen clone_sideTape = SideTapeGeometryDrawingPen.Clone();
            Pen clone_origin = OriginGeometryDrawingPen.Clone();
            Pen clone_scale = RullerGeometryDrawingPen.Clone();
            Pen clone_transform = ArrowGeometryDrawingPen.Clone();
            Pen clone_transformText = ArrowTextGeometryDrawingPen.Clone();
            Pen clone_selectedComponent = SelectedComponentGeometryDrawingPen.Clone();
            Pen clone_selectRegion = SelectRegionGeometryDrawingPen.Clone();
            clone_component.Thickness = this._coorSys.MoveRatio;
            clone_fiducialGlobal.Thickness = this._coorSys.MoveRatio;
            clone_fiducialLocal.Thickness = this._coorSys.MoveRatio;
            clone_board.Thickness = this._coorSys.MoveRatio;
            clone_panel.Thickness = this._coorSys.MoveRatio;
            clone_origin.Thickness = this._coorSys.MoveRatio;
            clone_scale.Thickness = this._coorSys.MoveRatio;
            clone_transform.Thickness = this._coorSys.MoveRatio;
            clone_transformText.Thickness = this._coorSys.MoveRatio;
            clone_selectedComponent.Thickness = this._coorSys.MoveRatio;
            clone_selectRegion.Thickness = this._coorSys.MoveRatio;
            this.ComponentGeometryDrawing.Pen = clone_component;
            this.GlobalFiducialGeometryDrawing.Pen = clone_fiducialGlobal;
            this.LocalFiducialGeometryDrawing.Pen = clone_fiducialLocal;
            this.BoardGeometryDrawing.Pen = clone_board;
            this.PanelGeometryDrawing.Pen = clone_panel;
            // The side-tape clone is assigned and frozen like the others, but its Thickness is not
            // set to MoveRatio.
            this.SideTapeGeometryDrawing.Pen = clone_sideTape;
            this.OriginGeometryDrawing.Pen = clone_origin;
            this.RullerGeometryDrawing.Pen = clone_scale;
            this.ArrowGeometryDrawing.Pen = clone_transform;
            this.ArrowTextGeometryDrawing.Pen = clone_transformText;
            this.SelectedComponentGeometryDrawing.Pen = clone_selectedComponent;
            this.SelectRegionGeometryDrawing.Pen = clone_selectRegion;
            // Freezing makes each pen read-only, so WPF can render it without watching it for
            // changes.
            this.ComponentGeometryDrawing.Pen.Freeze();
            this.GlobalFiducialGeometryDrawing.Pen.Freeze();
            this.LocalFiducialGeometryDrawing.Pen.Freeze();
            this.BoardGeometryDrawing.Pen.Freeze();
            this.PanelGeometryDrawing.Pen.Freeze();
            this.SideTapeGeometryDrawing.Pen.Freeze();
            this.OriginGeometryDrawing.Pen.Freeze();
            this.RullerGeometryDrawing.Pen.Freeze();
            this.ArrowGeometryDrawing.Pen.Freeze();
            this.ArrowTextGeometryDrawing.Pen.Freeze();
            this.SelectedComponentGeometryDrawing.Pen.Freeze();
            this.SelectRegionGeometryDrawing.Pen.Freeze();
        }

        /// <summary>
        /// Converts a screen point on displayRectangle into map coordinates in place: subtract
        /// RefPoint, scale by MoveRatio, then add the offsets. Example: RefPoint (50,40), MoveRatio
        /// 0.5 and offset (100,200) map screen (150,140) to (150,250).
        /// </summary>
        private void _ConvertToMapCoordinate(ref Point mousePosition)
        {
            mousePosition.X -= this._coorSys.RefPoint.X;
            mousePosition.Y -= this._coorSys.RefPoint.Y;
            mousePosition.X *= this._coorSys.MoveRatio;
            mousePosition.Y *= this._coorSys.MoveRatio;
            mousePosition.X += this._coorSys.OffsetX;
            mousePosition.Y += this._coorSys.OffsetY;
        }

        /// <summary>
        /// Uses Cartesian orientation: Top is the larger Y and Bottom the smaller, and all edges
        /// count as inside. Example: a rect with Left 0, Right 10, Top 20 and Bottom 5 contains
        /// (10,5) but not (5,25). A rect whose Top is below its Bottom contains no point at all.
        /// </summary>
        private bool _IsPointInRect(Point p, CartesianRect r)
        {
            return ((((p.X >= r.Left) && (p.X <= r.Right)) && (p.Y <= r.Top)) && (p.Y >= r.Bottom));
        }
        #endregion

        #region TreeView
        /// <summary>
        /// Mirrors a grid selection into the drawing and the tree. The handler does nothing while a
        /// drag selection, a tree-view update or a text search is in progress, as marked by
        /// _dragSelect, _inTreeView and _textboxSearch. Those paths fill
        /// DataGrid_PlxComponents.SelectedItems themselves. It also does nothing when the grid
        /// selection is empty.
        /// </summary>
        private void DataGrid_PlxComponents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((this.DataGrid_PlxComponents.SelectedItems.Count > 0) && !this._dragSelect) && ((this.DataGrid_PlxComponents.SelectedItems.Count > 0) && !this._inTreeView) && ((this.DataGrid_PlxComponents.SelectedItems.Count > 0) && !this._textboxSearch))
            {
                this.TreeViewSelectedItems = new List<PlxComponentViewModel>();
                if ((Keyboard.Modifiers != ModifierKeys.Shift) || (Keyboard.Modifiers != ModifierKeys.Control))
                {
                    this._selectedDisplayBoards.Clear();
                    this._selectedDisplayComponents.Clear();
                    this._selectedBoards.Clear();
                    this._selectRegion.Clear();
                }
                // Each selected row toggles its geometry in _selectedDisplayComponents. A row
                // whose geometry is still present is removed instead of added. The info panel
                // shows the last row that was added.
                foreach (PlxComponentViewModel item in this.DataGrid_PlxComponents.SelectedItems)
                {
                    if (this._selectedDisplayComponents.Contains(item.DisplayGeometry))
                    {
                        this._selectedDisplayComponents.Remove(item.DisplayGeometry);
                        this.TreeViewSelectedItems.Remove(item);
                    }
                    else
                    {
                        this._selectedDisplayComponents.Add(item.DisplayGeometry);
                        this.StackPanel_ComponentInformation.DataContext = item;
                        this.TreeViewSelectedItems.Add(item);
                    }
                }
                this.SetTreeViewSelectedItem(this.TreeViewSelectedItems);
            }
        }
        #endregion

        #region ePLX
        private void DataGrid_ePlxComponents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataGrid_ePlxComponents.SelectedItems != null)
            {
                foreach (List<string> component in this.DataGrid_ePlxComponents.SelectedItems)
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// Opens the UserControl's own ContextMenu, if one is set, on a right release over a grid.
        /// This is a different menu from MyContextMenu, which the drawing area uses.
        /// </summary>
        private void DataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ContextMenu != null)
            {
                this.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Adds or subtracts the step and wraps the result back into the 0 to 359 range by one
        /// correction of 360. Examples: 350 + 45 clockwise gives 395, which becomes 35; 0 − 45
        /// anticlockwise gives −45, which becomes 315. A single wrap is enough as long as the
        /// current value is already in range and the step is at most 360.
        /// </summary>
        private int _Rotate(int currectDegree, int rotation, bool clockwise)
        {
            if (!clockwise)
            {
                rotation = -rotation;
            }
            int x = currectDegree + rotation;
            if (x >= 360)
            {
                x -= 360;
            }
            if (x < 0)
            {
                x = 360 + x;
            }
            // Catches a result of exactly ±360 that the single correction above leaves, for
            // example a current value of 720, and reports it as 0.
            if (Math.Abs(x) == 360)
            {
                x = 0;
            }
            return x;
        }

        /// <summary>
        /// Turns components by 45 degrees in the direction set by CheckBox_Clockwise. Which
        /// components are turned depends on the grid selection and the scope check boxes.
        /// </summary>
        private void MenuItemClick_Rotate45(object sender, RoutedEventArgs e)
        {
            // With no grid row selected, the All option still turns every component on every board
            // and returns at once.
            if (this.DataGrid_PlxComponents.SelectedItems.Count == 0 && CheckBox_All.IsChecked == true)
            {
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                    {
                        _plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                    }
                }
                return;
            }
            if (this.DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                // With rows selected, a scope option is required. If none is chosen, message12 is
                // shown and nothing turns.
                if (!(CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_Selected.IsChecked == true || CheckBox_All.IsChecked == true))
                {
                    MessageBox.Show(this.message12);
                    return;
                }
                // The options are one radio group, so a component is turned by one option only.
                if (CheckBox_PartNumber.IsChecked == true)
                {
                    // DataGrid.SelectedItem is the first item of the current selection. Its part
                    // number picks every component, on all boards, whose PartNumber string is
                    // equal to it, including the selected component itself.
                    PlxComponentViewModel component = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
                    string partNumber = component.PartNumber;
                    for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (_plxFile.Panel.Boards[i].Components[j].PartNumber == partNumber)
                                _plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                }
                if (CheckBox_Shape.IsChecked == true)
                {
                    // Same as the part-number scope, but matching on the Shape string of the first
                    // selected row.
                    PlxComponentViewModel component = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
                    string shape = component.Shape;
                    for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (_plxFile.Panel.Boards[i].Components[j].Shape == shape)
                                _plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                }
                if (CheckBox_Selected.IsChecked == true)
                {
                    // Turns exactly the rows selected in the grid, each by one step.
                    foreach (PlxComponentViewModel component in this.DataGrid_PlxComponents.SelectedItems)
                    {
                        component.Orientation = _Rotate(component.Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                    }
                }
                if (CheckBox_This.IsChecked == true)
                {
                    // Turns only the first selected row, even when several rows are selected.
                    PlxComponentViewModel component = (PlxComponentViewModel)this.DataGrid_PlxComponents.SelectedItem;
                    component.Orientation = _Rotate(component.Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                }
                if (CheckBox_All.IsChecked == true)
                {
                    // With rows selected, All still turns every component on every board, not only
                    // the selected ones.
                    for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            _plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 45, (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                }
            }
            else
            {
                // No row is selected and All is not checked, so message13 is shown and nothing
                // turns.
                MessageBox.Show(this.message13);
            }
        }
    }
}
