/*
 * Context-menu, check-box, keyboard and mouse handlers for the SeedBoard control. The rotate
 * handlers change the Orientation of components on the loaded _plxFile panel, or of the selected
 * grid row, by a fixed step. Scope check boxes and a selected DataGrid row decide which components
 * turn. CheckBox_Clockwise sets the direction, and _Rotate wraps the result into a full turn. The
 * other handlers show or hide board numbers by changing brush opacity, map keys to pan/select
 * mode, zoom and delete, and open the control's context menu on a right-click in the grid.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Forms = System.Windows.Forms;
using JPGui.CustomUC.MultipleBoard.ManualSingleCad;
using PluginContracts;

namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    /// <summary>
    /// Interaction logic for SeedBoard.xaml
    /// </summary>
    public partial class SeedBoard : UserControl, IWizardWindow
    {
        /// <summary>
        /// Turns components 90 degrees in the direction set by CheckBox_Clockwise. With no row
        /// selected, only the All scope works. With a row selected, every checked scope is applied
        /// in turn: part number, shape, the row itself, then all.
        /// CheckBox_Clockwise.IsChecked.Value needs the box to hold true or false, because a null
        /// (indeterminate) state throws when read this way.
        /// </summary>
        private void MenuItemClick_Rotate90(object sender, RoutedEventArgs e)
        {
            // Without a selected row, All is the only scope that needs no reference component, so
            // it is handled here first.
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if (CheckBox_All.IsChecked == true)
                {
                    // Walks every component of every board on the panel, so each one turns once by
                    // the step.
                    for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                    {
                        for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                        {
                            _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                        }
                    }
                    // Returning here skips the selection checks below, which would otherwise show
                    // message15 because nothing is selected.
                    return;
                }
            }
            // Reached when a row is selected, or when nothing is selected and All is unchecked.
            // The second case falls to the else branch and shows message15.
            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                // At least one scope must be checked, or message14 is shown and nothing turns. The
                // scopes are not exclusive, so several blocks below can run in one click.
                if (CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_All.IsChecked == true)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if (CheckBox_PartNumber.IsChecked == true)
                        {
                            // SelectedItem is the first row of the current selection, so with
                            // several rows selected only that first row's part number is matched.
                            JPBusinessLayerM.Plx.PlxComponentViewModel selectedPlxComponent = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string string_partNumber = selectedPlxComponent.PartNumber;
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    // Plain string equality is ordinal and case-sensitive, and two
                                    // null part numbers count as equal. A component turns only
                                    // when its part number matches the selected row's part number
                                    // exactly.
                                    if (_plxFile.Panel.Boards[boardNumber].Components[compNumber].PartNumber == string_partNumber)
                                    {
                                        _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                            = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                                    }
                                }
                            }
                        }
                        // Runs even if the part-number block already ran. A component that shares
                        // both part number and shape with the selection is turned once for each
                        // matching box.
                        if (CheckBox_Shape.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel pv = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            // The match is by shape string on every board, in the same way as the
                            // part-number match above.
                            string string_shape = pv.Shape;
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    if (_plxFile.Panel.Boards[boardNumber].Components[compNumber].Shape == string_shape)
                                    {
                                        _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                            = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                                    }
                                }
                            }
                        }
                        if (CheckBox_This.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel pv = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            // Sets the selected row's view model directly instead of searching the
                            // panel's boards for a matching component.
                            pv.Orientation
                                = _Rotate(pv.Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                        }
                        // All runs after the other scopes. Components already turned above by part
                        // number, shape or This get another full step here.
                        if (CheckBox_All.IsChecked == true)
                        {
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                        = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                                }
                            }
                            // Returning here only skips the remaining closing braces, because the
                            // message branches belong to the outer if statements.
                            return;
                        }
                    }
                }
                else
                {
                    // A row is selected but no scope box is checked.
                    MessageBox.Show(message14);
                }
            }
            else
            {
                // No row is selected and All is unchecked, so there is nothing to turn.
                MessageBox.Show(message15);
            }
        }

        /// <summary>
        /// Uses the same flow and scope rules as the 90-degree handler, with a step of 180. A
        /// 180-degree step lands on the same angle whichever way CheckBox_Clockwise is set.
        /// </summary>
        private void MenuItemClick_Rotate180(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if (CheckBox_All.IsChecked == true)
                {
                    for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                    {
                        for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                        {
                            _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                        }
                    }
                    return;
                }
            }
            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                // At least one scope must be checked, or message14 is shown.
                if (CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_All.IsChecked == true)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if (CheckBox_PartNumber.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel selectedPlxComponent = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string string_partNumber = selectedPlxComponent.PartNumber;
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    if (_plxFile.Panel.Boards[boardNumber].Components[compNumber].PartNumber == string_partNumber)
                                    {
                                        _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                            = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                                    }
                                }
                            }
                        }
                        if (CheckBox_Shape.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel pv = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string string_shape = pv.Shape;
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    if (_plxFile.Panel.Boards[boardNumber].Components[compNumber].Shape == string_shape)
                                    {
                                        _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                            = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                                    }
                                }
                            }
                        }
                        if (CheckBox_This.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel pv = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            pv.Orientation
                                = _Rotate(pv.Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                        }
                        // As in the 90-degree handler, All runs last and adds a step to components
                        // already turned by the earlier scopes.
                        if (CheckBox_All.IsChecked == true)
                        {
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                        = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                                }
                            }
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message14);
                }
            }
            else
            {
                MessageBox.Show(message15);
            }
        }

        /// <summary>
        /// Uses the same flow and scope rules as the 90-degree handler, with a step of 270.
        /// Clockwise 270 gives the same angle as anticlockwise 90.
        /// </summary>
        private void MenuItemClick_Rotate270(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if (CheckBox_All.IsChecked == true)
                {
                    for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                    {
                        for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                        {
                            _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                        }
                    }
                    return;
                }
            }
            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                // At least one scope must be checked, or message14 is shown.
                if (CheckBox_PartNumber.IsChecked == true || CheckBox_Shape.IsChecked == true || CheckBox_This.IsChecked == true || CheckBox_All.IsChecked == true)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if (CheckBox_PartNumber.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel selectedPlxComponent = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string string_partNumber = selectedPlxComponent.PartNumber;
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    if (_plxFile.Panel.Boards[boardNumber].Components[compNumber].PartNumber == string_partNumber)
                                    {
                                        _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                            = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                                    }
                                }
                            }
                        }
                        if (CheckBox_Shape.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel pv = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string string_shape = pv.Shape;
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    if (_plxFile.Panel.Boards[boardNumber].Components[compNumber].Shape == string_shape)
                                    {
                                        _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                            = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                                    }
                                }
                            }
                        }
                        if (CheckBox_This.IsChecked == true)
                        {
                            JPBusinessLayerM.Plx.PlxComponentViewModel pv = (JPBusinessLayerM.Plx.PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            pv.Orientation
                                = _Rotate(pv.Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                        }
                        // As in the other handlers, All runs last and adds a step to components
                        // already turned by the earlier scopes.
                        if (CheckBox_All.IsChecked == true)
                        {
                            for (int boardNumber = 0; boardNumber < _plxFile.Panel.Boards.Count; boardNumber++)
                            {
                                for (int compNumber = 0; compNumber < _plxFile.Panel.Boards[boardNumber].Components.Count; compNumber++)
                                {
                                    _plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation
                                        = _Rotate(_plxFile.Panel.Boards[boardNumber].Components[compNumber].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                                }
                            }
                            return;
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message14);
                }
            }
            else
            {
                MessageBox.Show(message15);
            }
        }

        /// <summary>
        /// Shows board numbers by making the two named brushes opaque. The shapes painted with them
        /// stay in place, so nothing is added or rebuilt.
        /// </summary>
        private void checkBoxBoard_Checked(object sender, RoutedEventArgs e)
        {
            // FindName looks the brushes up by their XAML names. If a name is not registered, the
            // cast yields null and setting Opacity throws.
            SolidColorBrush myBrushBoardNoPen = (SolidColorBrush)FindName("BoardNoPen");
            SolidColorBrush myBrushBoardNoBrush  = (SolidColorBrush)FindName("BoardNoBrush");
            myBrushBoardNoPen.Opacity = 1;
            myBrushBoardNoBrush.Opacity = 1;
        }

        /// <summary>
        /// Hides board numbers by making the same two brushes fully transparent. The shapes keep
        /// their layout and can be shown again by the Checked handler.
        /// </summary>
        private void checkBoxBoard_Unchecked(object sender, RoutedEventArgs e)
        {
            SolidColorBrush myBrushBoardNoPen = (SolidColorBrush)FindName("BoardNoPen");
            SolidColorBrush myBrushBoardNoBrush  = (SolidColorBrush)FindName("BoardNoBrush");
            myBrushBoardNoPen.Opacity = 0;
            myBrushBoardNoBrush.Opacity = 0;
        }

        /// <summary>
        /// Keyboard shortcuts for the drawing area. They act when a key is released, so holding a
        /// key down triggers the action only once.
        /// </summary>
        private void displayRectangle_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.M:
                    // M switches to pan mode and S to select mode through _SetMode.
                    _SetMode(MODE.Pan);
                    break;
                case Key.S:
                    _SetMode(MODE.Select);
                    break;
                // Both the main-keyboard plus key and the numeric-pad Add key zoom in. The minus
                // keys below zoom out in the same way.
                case Key.OemPlus:
                case Key.Add:
                    _ZoomInGraphic();
                    break;
                case Key.OemMinus:
                case Key.Subtract:
                    _ZoomOutGraphic();
                    break;

                // Delete acts on whatever board is currently selected in the graphic, not on the
                // DataGrid row.
                case Key.Delete:
                    //REMOVE CURRENT SELECTION
                    _DeleteSelectedBoard();

                    break;

                // The comma and separator keys are caught here and nothing is done for them.
                case Key.OemComma:
                case Key.Separator:
                    break;
            }
        }

        /// <summary>
        /// A right-button release in the grid opens the context menu of this control, not of the
        /// grid. The null check skips this when no menu is attached.
        /// </summary>
        private void DataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.ContextMenu != null)
            {
                this.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Turns an orientation by the given degrees, clockwise adding and anticlockwise
        /// subtracting, kept within 0..359.
        /// </summary>
        private int _Rotate(int currectDegree, int rotation, bool clockwise)
        {
            // Anticlockwise is handled by negating the step, so the same addition covers both
            // directions.
            if (!clockwise)
            {
                rotation = -rotation;
            }
            // With currectDegree = 300 and a clockwise step of 90, value is 390 and wraps to 30.
            // With currectDegree = 30 and an anticlockwise step of 90, value is -60 and becomes
            // 300.
            int value = currectDegree + rotation;
            // A single subtraction is enough only while the input is within 0..359 and the step is
            // at most 360. These handlers pass steps of 90, 180 and 270.
            if (value >= 360)
            {
                value -= 360;
            }
            // Negative sums come only from anticlockwise steps. Adding 360 once brings them back
            // into range, for example 90 - 270 = -180 becomes 180.
            if (value < 0)
            {
                value = 360 + value;
            }
            return value;
        }
    }
}
