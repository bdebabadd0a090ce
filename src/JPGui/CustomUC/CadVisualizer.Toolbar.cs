/*
 * Handles the CAD visualizer's toolbar, keyboard and mouse input. It rotates and deletes boards,
 * deletes components, saves the program as .plx plus .eplx, switches between select and pan mode,
 * zooms and pans, and shows the cursor position in mm. Edits change the view models in
 * _plxFile.Panel and keep the parallel display caches (_allDisplay*, _allCache*, _displayed*) in
 * step with them. When an edit changes the panel bound, the coordinate system is rebuilt and every
 * panel, board, component and fiducial is redrawn; otherwise only the affected items are redrawn.
 * View changes finish by refreshing pen thickness, ref-des text and display images through
 * _coorSys.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;

using JPBusinessLayerM.Core;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Application;
using System.Windows.Controls.Primitives;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for CadVisualizer.xaml
    /// </summary>
    public partial class CadVisualizer : UserControl
    {
        /// <summary>
        /// Rotates each board in the list about the integer centre of its own BoardBound, moving
        /// fiducials and components and turning component orientations. It then recomputes the
        /// panel bound to choose between a full redraw and a redraw of only the rotated boards.
        /// </summary>
        private void _RotateBoard(TransformDegree transformDeg, List<PlxBoardViewModel> boards)
        {
            // Returns before _ignoreComponentPropChanged is set, so this early exit leaves the
            // flag untouched.
            if (_plxFile.Panel.Boards == null)
                return;

            // Turns off component property-change handling while X, Y and Orientation are written
            // in bulk below. It is set back to false at the end of the method.
            _ignoreComponentPropChanged = true;

            int angle = 0;
            // A TransformDegree other than Deg90, Deg180 or Deg270 leaves angle at 0, which makes
            // every rotation below an identity.
            switch (transformDeg)
            {
                case TransformDegree.Deg90:
                    angle = 90;
                    break;
                case TransformDegree.Deg180:
                    angle = 180;
                    break;
                case TransformDegree.Deg270:
                    angle = 270;
                    break;
            }

            List<CartesianRotateTransform> transformList = new List<CartesianRotateTransform>();
            foreach (PlxBoardViewModel board in boards)
            {
                CartesianRotateTransform rotateTransform = null;
                // The transform gets the negated angle while component orientation adds the
                // positive one. For example, Deg90 builds a transform of -90 and adds +90 to each
                // Orientation. The centre coordinates are truncated to int.
                rotateTransform = new CartesianRotateTransform(-angle, (int)board.BoardBound.CenterX, (int)board.BoardBound.CenterY);
                transformList.Add(rotateTransform);

                CartesianRect boardBound = board.BoardBound;
                // The board's bound is rotated with the same transform as its contents.
                rotateTransform.RotateBound(ref boardBound);

                if (board.Fiducials != null)
                {
                    for (int j = 0; j < board.Fiducials.Count; j++)
                    {
                        PlxFiducialViewModel fid = board.Fiducials[j];

                        // Fiducial positions are rotated about the board centre and written back
                        // through a temporary CartesianPoint.
                        CartesianPoint startPt = new CartesianPoint() { X = fid.X, Y = fid.Y };
                        rotateTransform.Rotate(ref startPt);

                        fid.X = startPt.X;
                        fid.Y = startPt.Y;
                    }
                }

                if (board.Components != null)
                {
                    for (int j = 0; j < board.Components.Count; j++)
                    {
                        PlxComponentViewModel component = board.Components[j];

                        // Component positions are rotated the same way as the fiducials, then
                        // orientation is updated.
                        CartesianPoint startPt = new CartesianPoint() { X = component.X, Y = component.Y };
                        rotateTransform.Rotate(ref startPt);

                        component.X = startPt.X;
                        component.Y = startPt.Y;

                        // Wraps the orientation by one subtraction and only above 360. For
                        // example, 270 + 180 = 450 becomes 90, while 270 + 90 = 360 stays 360.
                        Int32 newOrient = component.Orientation + angle;
                        if (newOrient > 360)
                            newOrient -= 360;
                        component.Orientation = newOrient;

                        // The component's bound depends on its new position and orientation, so it
                        // is recomputed after both are set.
                        _CalculateComponentBound(component);
                    }
                }
            }

            // Copies the four edges before _CalculatePanelBound updates PanelBound, so the
            // comparison below sees the pre-rotation values.
            CartesianRect oldPanelBound = new CartesianRect(_plxFile.Panel.PanelBound.Left, _plxFile.Panel.PanelBound.Top,
                _plxFile.Panel.PanelBound.Right, _plxFile.Panel.PanelBound.Bottom);
            _CalculatePanelBound(_plxFile.Panel);

            // If rotation changed the panel extent, the coordinate system and everything on the
            // panel must be rebuilt. Otherwise only the rotated boards need redrawing.
            if(_plxFile.Panel.PanelBound.Left != oldPanelBound.Left || _plxFile.Panel.PanelBound.Top != oldPanelBound.Top ||
                _plxFile.Panel.PanelBound.Right != oldPanelBound.Right || _plxFile.Panel.PanelBound.Bottom != oldPanelBound.Bottom)
            {
                _CalculateCoordinateSysBound();

                // Height is Top minus Bottom because the Cartesian Y axis grows upward. For
                // example, a bound with Left 0, Right 200000, Top 100000 and Bottom 0 gives 200000
                // x 100000. If PixelPerMicron were 0.01, that becomes 2000 x 1000 pixels.
                int newWidth = _coorSysBound.Right - _coorSysBound.Left;
                int newHeight = _coorSysBound.Top - _coorSysBound.Bottom;
                newWidth = (int)(newWidth * CadVisualizer.PixelPerMicron);
                newHeight = (int)(newHeight * CadVisualizer.PixelPerMicron);
                
                // Reinitialises the coordinate system with the new pixel size, passed twice, and
                // the current size of the display rectangle.
                _coorSys.InitCoordinateSystem(newWidth, newHeight, newWidth, newHeight, this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);

                _DrawOrigin();                
                _RedrawPanel(_plxFile.Panel);

                // The local fiducial display list is rebuilt from scratch in board order, because
                // every fiducial geometry is redrawn here.
                _allDisplayLocalFiducials.Clear();
                for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                {
                    PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                    _RedrawBoard(board);

                    if (board.Components != null)
                    {
                        // Components and fiducials are walked from last index to first, so each
                        // board's fiducials are appended to _allDisplayLocalFiducials in reverse
                        // order.
                        for (int j = board.Components.Count; j > 0; j--)
                        {
                            PlxComponentViewModel component = board.Components[j - 1];
                            _RedrawComponent(component);
                        }
                    }

                    if (board.Fiducials != null)
                    {
                        for (int j = board.Fiducials.Count; j > 0; j--)
                        {
                            PlxFiducialViewModel fid = board.Fiducials[j - 1];
                            _RedrawFiducial(fid);

                            _allDisplayLocalFiducials.Add(fid.DisplayFiducial);
                        }
                    }
                }

                if (_plxFile.Panel.Fiducials != null)
                {
                    int fidCount = _plxFile.Panel.Fiducials.Count;
                    // Panel-level (global) fiducials are redrawn and their new display objects
                    // collected. The clear happens only when Panel.Fiducials is not null.
                    _allDisplayGlobalFiducials.Clear();
                    for (int i = 0; i < fidCount; i++)
                    {
                        PlxFiducialViewModel fid = _plxFile.Panel.Fiducials[i];
                        _RedrawFiducial(fid);

                        _allDisplayGlobalFiducials.Add(fid.DisplayFiducial);
                    }
                }
                // Board numbers, ruler and arrow depend on the new coordinate system, so they are
                // drawn again after the rebuild.
                _DrawBoardNo();
                _DrawRuller();
                _DrawArrow();
                _DrawArrowText();
            }
            else
            {
                // The panel bound is unchanged, so only the boards that were rotated are redrawn.
                // Other boards and the coordinate system stay as they were.
                foreach (PlxBoardViewModel board in boards)
                {
                    _RedrawBoard(board);

                    if (board.Components != null)
                    {
                        for (int j = 0; j < board.Components.Count; j++)
                        {
                            PlxComponentViewModel component = board.Components[j];
                            _RedrawComponent(component);
                        }
                    }

                    if (board.Fiducials != null)
                    {
                        for (int j = board.Fiducials.Count; j > 0; j--)
                        {
                            PlxFiducialViewModel fid = board.Fiducials[j - 1];

                            // Looks up the fiducial's current display object before the redraw and
                            // then writes the redrawn object into the same slot. This keeps the
                            // list order. Fiducials whose display object is not in the list are
                            // neither redrawn nor added.
                            int index = _allDisplayLocalFiducials.IndexOf(fid.DisplayFiducial);
                            if (index >= 0)
                            {
                                _RedrawFiducial(fid);

                                _allDisplayLocalFiducials[index] = fid.DisplayFiducial;
                            }
                        }
                    }
                }
            }

            // Refreshes pen thickness, ref-des text and display images after the geometry has
            // changed.
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();

            this._ignoreComponentPropChanged = false;
        }

        /// <summary>
        /// Clockwise passes Deg90, which _RotateBoard turns into a -90 transform and a +90
        /// orientation change.
        /// </summary>
        private void ButtonRotateClockWise90_Click(object sender, RoutedEventArgs e)
        {
            _RotateBoard(TransformDegree.Deg90, _selectedBoards);
        }

        /// <summary>
        /// Anticlockwise passes Deg270 rather than a negative angle. For example, a component at
        /// orientation 90 ends up at 360.
        /// </summary>
        private void ButtonRotateAntiClockWise90_Click(object sender, RoutedEventArgs e)
        {
            _RotateBoard(TransformDegree.Deg270, _selectedBoards);
        }

        /// <summary>
        /// Offers the raw PLX file name, without its extension, as the program name and "Master" as
        /// the revision. _OnProgramSaved is subscribed before ShowDialog, which blocks until the
        /// dialog closes.
        /// </summary>
        private void OnButtonClick_SaveNewFormat(object sender, RoutedEventArgs e)
        {
            string programName = System.IO.Path.GetFileNameWithoutExtension(_plxFile.RawPlxFile);
            this._savePorgramUI = new SaveProgramAs(programName, "Master");
            this._savePorgramUI.OnSaveProgram += this._OnProgramSaved;
            this._savePorgramUI.ShowDialog();
        }

        /// <summary>
        /// Saves into &lt;CadStorePath&gt;\&lt;programName&gt;\&lt;rev&gt;\&lt;programName&gt;.plx
        /// and creates the folder if it is missing. For example, program "A" with revision "Master"
        /// goes to &lt;CadStorePath&gt;\A\Master\A.plx.
        /// </summary>
        private void _OnProgramSaved(string programName, string rev)
        {
            string cadStorePath = ConfigReader.Instance.Config.CadStorePath;

            string dir = cadStorePath + @"\" + programName + @"\" + rev;
            if (!System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }

            string fileName = dir + @"\" + programName + @".plx";
            // An existing file needs a Yes to be overwritten. On No nothing is saved, but the
            // dialog is still closed below.
            if (System.IO.File.Exists(fileName))
            {
                MessageBoxResult result = MessageBox.Show("Program already exist. Do you want to continue?", "Warning",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    this._SavePlx(fileName);
                }
            }
            else
            {
                this._SavePlx(fileName);
            }

            this._savePorgramUI.Close();
        }

        /// <summary>
        /// Uses the WinForms SaveFileDialog. Cancelling does nothing, and the confirmation message
        /// is shown only after _SavePlx returns.
        /// </summary>
        private void OnButtonClick_SavePlx(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "PLX File|*.plx";
            saveFileDialog.Title = "Save as *.PLX file";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _SavePlx(saveFileDialog.FileName);
                MessageBox.Show(message4 + saveFileDialog.FileName + ".");
            }
        }

        /// <summary>
        /// Writes the .plx file and then a .eplx file with the same base name in the same folder.
        /// For example, C:\x\p.plx also produces C:\x\p.eplx. If SaveToFile throws, the .eplx is
        /// not written.
        /// </summary>
        private void _SavePlx(string fileName)
        {
            _plxFile.SaveToFile(fileName);

            //create the .ePlx file
            string eplxDir = System.IO.Path.GetDirectoryName(fileName);
            eplxDir = eplxDir + @"\" + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".eplx";
            _plxFile.SaveToEPlxFile(eplxDir);
        }

        /// <summary>
        /// Keyboard shortcuts: M pans, S selects, both plus keys zoom in, both minus keys zoom out.
        /// Delete removes only the selected boards, unlike the toolbar delete button, which also
        /// removes selected components.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.M:
                    _SetMode(MODE.Pan);
                    break;
                case Key.S:
                    _SetMode(MODE.Select);
                    break;
                case Key.Add:
                case Key.OemPlus:
                    _ZoomInGraphic();
                    break;
                case Key.Subtract:
                case Key.OemMinus:
                    _ZoomOutGraphic();
                    break;
                case Key.Delete:
                    _DeleteSelectedBoard();
                    break;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Moves focus into the graphic view tab, so key presses there bubble up to
            // UserControl_KeyUp.
            this.TabItem_BoardGraphicView.Focus();

            Set_Language();
        }

        //----------------------------------------------------------------

        private void _SetMode(MODE mode) {
            // Sets _mode and marks the active button orange. ClearValue removes the other button's
            // local Background so its styled value shows again. MODE values other than Select and
            // Pan are ignored.
            switch ( mode ) {
            case MODE.Select:
                _mode = MODE.Select;
                Button_Select.Background = System.Windows.Media.Brushes.Orange;
                Button_Pan.ClearValue(Control.BackgroundProperty);
                break;
            case MODE.Pan:
                _mode = MODE.Pan;
                Button_Pan.Background = System.Windows.Media.Brushes.Orange;
                Button_Select.ClearValue(Control.BackgroundProperty);
                break;
            }
        }

        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            _SetMode( MODE.Select );
        }

        private void ButtonPanView_Click(object sender, RoutedEventArgs e)
        {
            _SetMode( MODE.Pan );
        }

        private void OnButtonClick_Zoom1to1(object sender, RoutedEventArgs e)
        {
            // Resets the zoom to original size, then refreshes pen thickness, ref-des text and
            // images for the new scale.
            _coorSys.ZoomInOriSize();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void OnButtonClick_GoToOrigin(object sender, RoutedEventArgs e)
        {
            // Without boards there is no reference point to go to.
            if (_plxFile.Panel.Boards == null)
                return;

            // X is negated and Y is passed as is, matching the cursor readout below, which adds
            // the reference X but subtracts map Y from the reference Y.
            _coorSys.GoToImage(-_coorSysReferencePt.X, _coorSysReferencePt.Y);
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void OnButtonClick_FitToScreen(object sender, RoutedEventArgs e)
        {
            // Fits the whole image to the display, followed by the same three refreshes as the
            // other view changes.
            _coorSys.ZoomFitToScreen();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }


        /// <summary>
        /// Zooms in around the mouse when it has positive coordinates in displayRectangle;
        /// otherwise around the rectangle's centre. For example, an 800 x 600 rectangle with the
        /// mouse outside its left or top edge zooms at (400, 300).
        /// </summary>
        private void _ZoomInGraphic()
        {
            Point mouseLoc = Mouse.GetPosition(displayRectangle);
            Point zoomInPt;
            if (mouseLoc.X > 0 && mouseLoc.Y > 0)
            {
                zoomInPt = mouseLoc;
            }
            else
            {
                zoomInPt = new Point(this.displayRectangle.ActualWidth * 0.5, this.displayRectangle.ActualHeight * 0.5);
            }
            
            // ZoomIn works in map coordinates, so the screen point is converted first.
            _ConvertToMapCoordinate(ref zoomInPt);

            // Loads the zoom-in cursor from an embedded resource stream.
            System.IO.MemoryStream s = new System.IO.MemoryStream(global::JPGui.Properties.Resources.Mouse_ZoomIn);
            this.displayRectangle.Cursor = new Cursor(s);
            _coorSys.ZoomIn(zoomInPt.X, zoomInPt.Y);
            // Keeps the component drawing brush's Viewbox aligned with the coordinate system's new
            // offset and visible size. This path does not call _InvalidateDisplayImages.
            this.ComponentDrawingBrush.Viewbox = new Rect(_coorSys.OffsetX, _coorSys.OffsetY, _coorSys.CurWidth, _coorSys.CurHeight);
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
        }

        private void OnButtonClick_ZoomIn(object sender, RoutedEventArgs e)
        {
            _ZoomInGraphic();
        }


        /// <summary>
        /// Mirrors _ZoomInGraphic, with the same anchor rule but the zoom-out cursor and ZoomOut.
        /// </summary>
        private void _ZoomOutGraphic()
        {
            Point mouseLoc = Mouse.GetPosition(displayRectangle);
            Point zoomOutPt;
            if (mouseLoc.X > 0 && mouseLoc.Y > 0)
            {
                zoomOutPt = mouseLoc;
            }
            else
            {
                zoomOutPt = new Point(this.displayRectangle.ActualWidth * 0.5, this.displayRectangle.ActualHeight * 0.5);
            }

            _ConvertToMapCoordinate(ref zoomOutPt);

            System.IO.MemoryStream s = new System.IO.MemoryStream(global::JPGui.Properties.Resources.Mouse_ZoomOut);
            this.displayRectangle.Cursor = new Cursor(s);
            _coorSys.ZoomOut(zoomOutPt.X, zoomOutPt.Y);
            this.ComponentDrawingBrush.Viewbox = new Rect(_coorSys.OffsetX, _coorSys.OffsetY, _coorSys.CurWidth, _coorSys.CurHeight);
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
        }

        private void OnButtonClick_ZoomOut(object sender, RoutedEventArgs e)
        {
            _ZoomOutGraphic();
        }

        /// <summary>
        /// Deletes the rows selected in the component grid after a Yes/No confirmation. Each
        /// component is removed from every display cache and from its board, then board and panel
        /// bounds are recomputed. A full redraw runs only if the panel bound changed. Any exception
        /// is shown with its message and the suppression flag is reset.
        /// </summary>
        private void _DeleteSelectedComponent()
        {
            try
            {
                if (this.DataGrid_PlxComponents.SelectedItems != null && this.DataGrid_PlxComponents.SelectedItems.Count > 0)
                {
                    MessageBoxResult result = MessageBox.Show(message5 + this.DataGrid_PlxComponents.SelectedItems.Count.ToString() + message6,
                        message7, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Only an explicit No cancels; nothing has been changed yet at this point.
                    if (result == MessageBoxResult.No)
                        return;

                    _ignoreComponentPropChanged = true;
                    // Cloned so the later edge comparison is not affected when
                    // _CalculatePanelBound updates PanelBound.
                    CartesianRect oldPanelBound = _plxFile.Panel.PanelBound.Clone();

                    foreach (var component in this.DataGrid_PlxComponents.SelectedItems)
                    {
                        var realComponent = component as PlxComponentViewModel;
                        _allComponents.Remove(realComponent);
                        _allDisplayComponents.Remove(realComponent.DisplayGeometry);
                        _allCacheComponentOrientations.Remove(realComponent.DisplayOrientation);
                        _displayedComponentOrientations.Remove(realComponent.DisplayOrientation);
                        _allCacheComponentRefdes.Remove(realComponent.DisplayRefdes);
                        _displayedComponentRefdes.Remove(realComponent.DisplayRefdes);

                        // BoardIndex picks the owning board in Panel.Boards. A stale or
                        // out-of-range index throws and lands in the catch below.
                        _plxFile.Panel.Boards[realComponent.BoardIndex].Components.Remove(realComponent);
                    }

                    // Clears the display selection and refreshes the grid so deleted rows are not
                    // shown or edited.
                    _selectedDisplayComponents.Clear();
                    DataGrid_PlxComponents.CommitEdit();
                    DataGrid_PlxComponents.Items.Refresh();

                    // Removing components can shrink a board, so every board bound is recomputed
                    // before the panel bound.
                    foreach (var board in _plxFile.Panel.Boards)
                    {
                        _CalculateBoardBound(board);
                    }

                    _CalculatePanelBound(_plxFile.Panel);

                    if (oldPanelBound.Left != _plxFile.Panel.PanelBound.Left || oldPanelBound.Top != _plxFile.Panel.PanelBound.Top ||
                        oldPanelBound.Right != _plxFile.Panel.PanelBound.Right || oldPanelBound.Bottom != _plxFile.Panel.PanelBound.Bottom)
                    {
                        _CalculateCoordinateSysBound();

                        int newWidth = _coorSysBound.Right - _coorSysBound.Left;
                        int newHeight = _coorSysBound.Top - _coorSysBound.Bottom;
                        newWidth = (int)(newWidth * CadVisualizer.PixelPerMicron);
                        newHeight = (int)(newHeight * CadVisualizer.PixelPerMicron);

                        _coorSys.InitCoordinateSystem(newWidth, newHeight, newWidth, newHeight, this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);

                        _DrawOrigin();
                        _RedrawPanel(_plxFile.Panel);

                        // Full rebuild: global fiducials, local fiducials, board outlines and
                        // board numbers are cleared and refilled in the current board order.
                        _allDisplayGlobalFiducials.Clear();
                        if (_plxFile.Panel.Fiducials != null)
                        {
                            for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                            {
                                PlxFiducialViewModel fid = _plxFile.Panel.Fiducials[i];
                                _RedrawFiducial(fid);

                                _allDisplayGlobalFiducials.Add(fid.DisplayFiducial);
                            }
                        }

                        _allDisplayLocalFiducials.Clear();

                        _allDisplayBoards.Clear();
                        _allDisplayBoardsNo.Clear();

                        this.DataGrid_PlxLocalFiducial.CommitEdit();
                        this.DataGrid_PlxLocalFiducial.Items.Refresh();

                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                            _RedrawBoard(board);

                            _allDisplayBoards.Add(board.DisplayGeometry);
                            // Board numbers are redrawn per board from the loop index i instead of
                            // through _DrawBoardNo.
                            _RedrawBoardNo(board, i);
                            _allDisplayBoardsNo.Add(board.DisplayTextGeometry);

                            if (board.Components != null)
                            {
                                for (int j = 0; j < board.Components.Count; j++)
                                {
                                    PlxComponentViewModel component = board.Components[j];
                                    _RedrawComponent(component);
                                }
                            }

                            if (board.Fiducials != null)
                            {
                                for (int j = 0; j < board.Fiducials.Count; j++)
                                {
                                    PlxFiducialViewModel fid = board.Fiducials[j];
                                    _RedrawFiducial(fid);

                                    _allDisplayLocalFiducials.Add(fid.DisplayFiducial);
                                }
                            }
                        }
                        // Ruler, arrow and arrow text follow the rebuilt coordinate system, then
                        // pen thickness, text and images are refreshed.
                        _DrawRuller();
                        _DrawArrow();
                        _DrawArrowText();
                        _InvalidatePenThickness();
                        _ReloadRefDesTextDisplay();
                        _InvalidateDisplayImages();
                    }

                    _ignoreComponentPropChanged = false;
                }
            }
            catch (Exception ex)
            {
                // Resets the flag here as well, since the normal reset above is skipped when an
                // exception is thrown.
                MessageBox.Show(message8 + ex.Message);
                _ignoreComponentPropChanged = false;
            }
        }

        /// <summary>
        /// Deletes every board in _selectedBoards after a Yes/No confirmation. It removes the
        /// board's components and local fiducials from the display caches, then its outline and
        /// number, then the board itself. Board bounds are not recomputed, only the panel bound.
        /// Errors are reported the same way as in component deletion.
        /// </summary>
        private void _DeleteSelectedBoard()
        {
            try
            {
                if (_selectedBoards != null && _selectedBoards.Count > 0 )
                {
                    MessageBoxResult result = MessageBox.Show(message9 + _selectedBoards.Count.ToString() + message10,
                        message11, MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result == MessageBoxResult.No)
                        return;

                    _ignoreComponentPropChanged = true;
                    CartesianRect oldPanelBound = _plxFile.Panel.PanelBound.Clone();

                    // _selectedBoards is iterated while Panel.Boards is modified; the two are
                    // separate lists here, and the selection is cleared only after the loop.
                    foreach (var board in _selectedBoards)
                    {
                        if (board.Components != null)
                        {
                            foreach (var component in board.Components)
                            {
                                _allComponents.Remove(component);
                                _allDisplayComponents.Remove(component.DisplayGeometry);
                                _allCacheComponentOrientations.Remove(component.DisplayOrientation);
                                _displayedComponentOrientations.Remove(component.DisplayOrientation);
                                _allCacheComponentRefdes.Remove(component.DisplayRefdes);
                                _displayedComponentRefdes.Remove(component.DisplayRefdes);
                            }
                        }

                        if (board.Fiducials != null)
                        {
                            foreach (var fid in board.Fiducials)
                            {
                                _allDisplayLocalFiducials.Remove(fid.DisplayFiducial);
                            }
                        }

                        _allDisplayBoards.Remove(board.DisplayGeometry);
                        _allDisplayBoardsNo.Remove(board.DisplayTextGeometry);

                        _plxFile.Panel.Boards.Remove(board);
                    }

                    // Clears the selection so later rotate or delete calls do not act on boards
                    // that are no longer on the panel.
                    _selectedDisplayBoards.Clear();
                    _selectedBoards.Clear();

                    this.DataGrid_PlxLocalFiducial.CommitEdit();
                    this.DataGrid_PlxLocalFiducial.Items.Refresh();

                    this.DataGrid_PlxComponents.CommitEdit();
                    this.DataGrid_PlxComponents.Items.Refresh();

                    _CalculatePanelBound(_plxFile.Panel);

                    if (oldPanelBound.Left != _plxFile.Panel.PanelBound.Left || oldPanelBound.Top != _plxFile.Panel.PanelBound.Top ||
                        oldPanelBound.Right != _plxFile.Panel.PanelBound.Right || oldPanelBound.Bottom != _plxFile.Panel.PanelBound.Bottom)
                    {
                        _CalculateCoordinateSysBound();

                        int newWidth = _coorSysBound.Right - _coorSysBound.Left;
                        int newHeight = _coorSysBound.Top - _coorSysBound.Bottom;
                        newWidth = (int)(newWidth * CadVisualizer.PixelPerMicron);
                        newHeight = (int)(newHeight * CadVisualizer.PixelPerMicron);

                        _coorSys.InitCoordinateSystem(newWidth, newHeight, newWidth, newHeight, this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);

                        _DrawOrigin();
                        _RedrawPanel(_plxFile.Panel);

                        _allDisplayGlobalFiducials.Clear();
                        if (_plxFile.Panel.Fiducials != null)
                        {
                            for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                            {
                                PlxFiducialViewModel fid = _plxFile.Panel.Fiducials[i];
                                _RedrawFiducial(fid);

                                _allDisplayGlobalFiducials.Add(fid.DisplayFiducial);
                            }
                        }

                        _allDisplayLocalFiducials.Clear();

                        _allDisplayBoards.Clear();
                        _allDisplayBoardsNo.Clear();

                        this.DataGrid_PlxLocalFiducial.CommitEdit();
                        this.DataGrid_PlxLocalFiducial.Items.Refresh();

                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                            _RedrawBoard(board);

                            _allDisplayBoards.Add(board.DisplayGeometry);
                            // Passes each remaining board's new position. For example, after
                            // deleting the first of three boards, the former second board is drawn
                            // with index 0.
                            _RedrawBoardNo(board, i);
                            _allDisplayBoardsNo.Add(board.DisplayTextGeometry);

                            if (board.Components != null)
                            {
                                for (int j = 0; j < board.Components.Count; j++)
                                {
                                    PlxComponentViewModel component = board.Components[j];
                                    _RedrawComponent(component);
                                }
                            }

                            if (board.Fiducials != null)
                            {
                                for (int j = 0; j < board.Fiducials.Count; j++)
                                {
                                    PlxFiducialViewModel fid = board.Fiducials[j];
                                    _RedrawFiducial(fid);

                                    _allDisplayLocalFiducials.Add(fid.DisplayFiducial);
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

                    _ignoreComponentPropChanged = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(message8 + ex.Message);
                _ignoreComponentPropChanged = false;
            }
        }

        /// <summary>
        /// Removes selected components first and then selected boards. Each step asks its own
        /// confirmation and does nothing if its selection is empty.
        /// </summary>
        private void OnButtonClick_DeleteBoard(object sender, RoutedEventArgs e)
        {
            _DeleteSelectedComponent();
            _DeleteSelectedBoard();
        }

        /// <summary>
        /// Tells the coordinate system the new display size, then refreshes pen thickness and
        /// images; ref-des text is not reloaded here.
        /// </summary>
        private void ViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _coorSys.UpdateGridSize(displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            _InvalidatePenThickness();
            _InvalidateDisplayImages();
        }

        /// <summary>
        /// Runs one of three branches: panning, dragging a selection rectangle, or hover, which
        /// updates the cursor and the mm readout. &amp;&amp; binds tighter than ||, so panning
        /// happens with the right button in any mode, or with the left button in Pan mode. In both
        /// cases it is skipped while _firstMouseMove is true.
        /// </summary>
        private void onMouseMove_displayRectangle(object sender, MouseEventArgs e)
        {
            // Retrieve the coordinate of the mouse position.
            Point pt = e.GetPosition( this.displayRectangle );

            //and the user is pan the view
            if (e.RightButton == MouseButtonState.Pressed && !_firstMouseMove || 
                e.LeftButton == MouseButtonState.Pressed && !_firstMouseMove && _mode == MODE.Pan)
            {
                // The delta is in screen pixels from the previous point. For example, moving from
                // (100, 100) to (110, 95) pans by (10, -5).
                double deltaX = pt.X - _prevMouse.X;
                double deltaY = pt.Y - _prevMouse.Y;
                _coorSys.PanImage(deltaX, deltaY);
                _prevMouse = pt;

                //reload ref des display
                _InvalidateDisplayImages();
                // Records that a drag happened.
                _dragging = true;
            }
            //the user is selecting region
            else if (e.LeftButton == MouseButtonState.Pressed && _mode == MODE.Select) {
                // Updates the selection only when exactly one region geometry exists. The screen
                // point is mapped as OffsetX + (x - RefPoint.X) * MoveRatio. For example, with
                // offset 500, RefPoint 0, ratio 2 and x 100, the result is 700.
                if (_selectRegion.Count == 1) {
                    pt.X = _coorSys.OffsetX + ((pt.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio);
                    pt.Y = _coorSys.OffsetY + ((pt.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio);

                    RectangleGeometry rect = (RectangleGeometry)_selectRegion[0];
                    rect.Rect = new Rect(_selectRegionPos, new Point(pt.X, pt.Y));
                    _selectRegion[0] = rect;

                    //reload ref des display
                    _InvalidateDisplayImages();
                    // Stores the converted map point, not the screen point as the pan branch does.
                    _prevMouse = pt;
                }
            }
            else
            {
                // Outside the current image rectangle, the cursor reverts to an arrow and the
                // readout is left unchanged.
                if (pt.X < this._coorSys.CurImageRect.Left || pt.X > this._coorSys.CurImageRect.Right || pt.Y < this._coorSys.CurImageRect.Top || pt.Y > this._coorSys.CurImageRect.Bottom)
                {
                    this.displayRectangle.Cursor = System.Windows.Input.Cursors.Arrow;
                }
                else
                {
                    this.displayRectangle.Cursor = System.Windows.Input.Cursors.Cross;

                    // With no boards there is no reference point, so no coordinates are shown.
                    if (_plxFile.Panel.Boards == null)
                        return;

                    //Coordinate in micrometer
                    double offsetX = _coorSys.OffsetX + ((pt.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio) + _coorSysReferencePt.X;
                    // Map X plus the reference X is scaled by CameraResolution and 0.001, then
                    // rounded to three decimals. For example, 10000 with a CameraResolution of 1
                    // reads 10 mm.
                    offsetX = Math.Round(offsetX * CadVisualizer.CameraResolution * 0.001, 3);

                    // Y is the reference Y minus map Y, so the readout grows as the cursor moves
                    // up the screen.
                    double offsetY = _coorSysReferencePt.Y - (_coorSys.OffsetY + ((pt.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio));
                    offsetY = Math.Round(offsetY * CadVisualizer.CameraResolution * 0.001, 3);

                    this.TextBlock_XLoc.Text = "X = " + offsetX.ToString() + " mm";
                    this.TextBlock_YLoc.Text = "Y = " + offsetY.ToString() + " mm";
                }
            }

            // Cleared on every move, so the pan branch becomes active from the second move onward.
            _firstMouseMove = false;
        }
    }
}
