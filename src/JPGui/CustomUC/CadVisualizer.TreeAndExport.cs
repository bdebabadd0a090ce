/*
 * Rotates component orientations from the context menu, drives the component tree's search and
 * multi-selection highlighting, rebuilds the display caches after boards are rearranged, writes a
 * .home offset file and merges ePlx extended properties into a generated grid. The rotate handlers
 * read the scope and direction check boxes and pass each affected orientation through _Rotate,
 * either walking _plxFile.Panel.Boards and their Components or using the grid's selected rows.
 * Tree selection is shared across tvSelectedItems, the _selected* lists and
 * DataGrid_PlxComponents.SelectedItems. The _inTreeView and _textboxSearch flags decide whether a
 * tree selection event replaces the selection or only adds a highlight. For ePlx, the converter
 * dialog raises OnePlxFileConverted, _OnePlxConverted fills every component's ExtendProperties,
 * and _addNewColumns then builds the grid's columns and rows.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Resources;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Core;
using System.Collections.Generic;
using System.Linq;
using JPBusinessLayerM.Application;

namespace JPGui.CustomUC
{
    public partial class CadVisualizer : UserControl
    {
        #region Methods for menu item

        /// <summary>
        /// With no grid selection, only the All scope does anything: it rotates every component and
        /// returns. Otherwise the no-selection case ends in message13. The PartNumber and Shape
        /// scopes use the grid's SelectedItem as the key, and CheckBox_Clockwise gives the
        /// direction to _Rotate.
        /// </summary>
        private void MenuItemClick_Rotate90(object sender, RoutedEventArgs e)
        {
            // Without a selection, any scope other than All falls through to the outer test below,
            // which is false, so message13 is shown.
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if ((bool)CheckBox_All.IsChecked)
                {
                    // Every board and every component is visited. For example, boards with 3 and 5
                    // components give 8 _Rotate calls.
                    for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            _plxFile.Panel.Boards[i].Components[j].Orientation =
                                _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90,
                                    (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                    // Returning here keeps the empty selection from reaching the message13 branch
                    // after a rotation has already been done.
                    return;
                }
            }
            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                // A scope option must be checked, or message12 is shown. The options are one radio
                // group, so only one of them applies its rotation.
                if ((bool)CheckBox_PartNumber.IsChecked || (bool)CheckBox_Shape.IsChecked || (bool)CheckBox_This.IsChecked || (bool)CheckBox_Selected.IsChecked || (bool)CheckBox_All.IsChecked)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if ((bool)CheckBox_PartNumber.IsChecked)
                        {
                            // The cast assumes every grid item is a PlxComponentViewModel; any
                            // other type would throw InvalidCastException.
                            PlxComponentViewModel selectedItem = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string partNumber = selectedItem.PartNumber;
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    // Matching uses string ==, which is ordinal and
                                    // case-sensitive, so "ABC-1" and "abc-1" are treated as
                                    // different part numbers.
                                    if (_plxFile.Panel.Boards[i].Components[j].PartNumber == partNumber)
                                    {
                                        _plxFile.Panel.Boards[i].Components[j].Orientation =
                                            _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90,
                                                (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }
                        if ((bool)CheckBox_Shape.IsChecked)
                        {
                            PlxComponentViewModel selectedItem =
                                (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string shape = selectedItem.Shape;
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    // Every component on every board with the same Shape string is
                                    // rotated, including components that are not selected in the
                                    // grid.
                                    if (_plxFile.Panel.Boards[i].Components[j].Shape == shape)
                                    {
                                        _plxFile.Panel.Boards[i].Components[j].Orientation =
                                            _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90,
                                                (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }
                        if ((bool)CheckBox_This.IsChecked)
                        {
                            PlxComponentViewModel selectedItem =
                                (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            // Only the grid's SelectedItem is rotated, even when several rows are
                            // selected.
                            selectedItem.Orientation = _Rotate(selectedItem.Orientation, 90,
                                (bool)CheckBox_Clockwise.IsChecked);
                        }
                        if ((bool)CheckBox_Selected.IsChecked)
                        {
                            // Every selected row is rotated once. With two rows selected, each
                            // row's orientation goes through _Rotate once.
                            foreach (PlxComponentViewModel dataRow in (DataGrid_PlxComponents.SelectedItems))
                            {
                                dataRow.Orientation = _Rotate(dataRow.Orientation, 90,
                                    (bool)CheckBox_Clockwise.IsChecked);
                            }
                        }
                        // This branch covers All when rows are selected, so All rotates every
                        // component whether or not the grid has a selection.
                        if ((bool)CheckBox_All.IsChecked)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    _plxFile.Panel.Boards[i].Components[j].Orientation =
                                        _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 90,
                                            (bool)CheckBox_Clockwise.IsChecked);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message12);
                }
            }
            else
            {
                MessageBox.Show(message13);
            }
        }

        /// <summary>
        /// Same flow as the 90 degree handler, with a 180 degree step. The same options and the same
        /// messages apply.
        /// </summary>
        private void MenuItemClick_Rotate180(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if ((bool)CheckBox_All.IsChecked)
                {
                    // The empty-selection case behaves as in the 90 degree handler, with 180
                    // passed to _Rotate.
                    for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            _plxFile.Panel.Boards[i].Components[j].Orientation =
                                _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180,
                                    (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                    return;
                }
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                if ((bool)CheckBox_PartNumber.IsChecked || (bool)CheckBox_Shape.IsChecked || (bool)CheckBox_This.IsChecked || (bool)CheckBox_Selected.IsChecked || (bool)CheckBox_All.IsChecked)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if ((bool)CheckBox_PartNumber.IsChecked)
                        {
                            PlxComponentViewModel selectedItem = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string partNumber = selectedItem.PartNumber;
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (_plxFile.Panel.Boards[i].Components[j].PartNumber == partNumber)
                                    {
                                        // Each component whose PartNumber equals the selected
                                        // row's PartNumber is turned by 180 in the direction set
                                        // by CheckBox_Clockwise.
                                        _plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }
                        if ((bool)CheckBox_Shape.IsChecked)
                        {
                            PlxComponentViewModel selectedItem = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string shape = selectedItem.Shape;
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (_plxFile.Panel.Boards[i].Components[j].Shape == shape)
                                    {
                                        _plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }
                        if ((bool)CheckBox_This.IsChecked)
                        {
                            PlxComponentViewModel selectedItem = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            // As with 90 degrees, the This scope changes only SelectedItem and
                            // leaves the other selected rows as they are.
                            selectedItem.Orientation = _Rotate(selectedItem.Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                        }
                        if ((bool)CheckBox_Selected.IsChecked)
                        {
                            foreach (PlxComponentViewModel dataRow in (DataGrid_PlxComponents.SelectedItems))
                            {
                                dataRow.Orientation = _Rotate(dataRow.Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                            }
                        }
                        if ((bool)CheckBox_All.IsChecked)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    _plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 180, (bool)CheckBox_Clockwise.IsChecked);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message12);
                }
            }
            else
            {
                MessageBox.Show(message13);
            }
        }

        /// <summary>
        /// The branches are the same as in the 90 and 180 degree handlers; only the 270 passed to
        /// _Rotate differs, so a change to scope handling must be made in all three handlers.
        /// </summary>
        private void MenuItemClick_Rotate270(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if ((bool)CheckBox_All.IsChecked)
                {
                    for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            _plxFile.Panel.Boards[i].Components[j].Orientation =
                                _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270,
                                    (bool)CheckBox_Clockwise.IsChecked);
                        }
                    }
                    return;
                }
            }
            if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                if ((bool)CheckBox_PartNumber.IsChecked || (bool)CheckBox_Shape.IsChecked || (bool)CheckBox_This.IsChecked || (bool)CheckBox_Selected.IsChecked || (bool)CheckBox_All.IsChecked)
                {
                    if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                    {
                        if ((bool)CheckBox_PartNumber.IsChecked)
                        {
                            PlxComponentViewModel selectedItem = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string partNumber = selectedItem.PartNumber;
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (_plxFile.Panel.Boards[i].Components[j].PartNumber == partNumber)
                                    {
                                        _plxFile.Panel.Boards[i].Components[j].Orientation =
                                            _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270,
                                                (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }
                        if ((bool)CheckBox_Shape.IsChecked)
                        {
                            PlxComponentViewModel selectedItem =
                                (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            string shape = selectedItem.Shape;
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    if (_plxFile.Panel.Boards[i].Components[j].Shape == shape)
                                    {
                                        _plxFile.Panel.Boards[i].Components[j].Orientation =
                                            _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270,
                                                (bool)CheckBox_Clockwise.IsChecked);
                                    }
                                }
                            }
                        }
                        if ((bool)CheckBox_This.IsChecked)
                        {
                            PlxComponentViewModel selectedItem =
                                (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                            selectedItem.Orientation = _Rotate(selectedItem.Orientation, 270,
                                (bool)CheckBox_Clockwise.IsChecked);
                        }
                        if ((bool)CheckBox_Selected.IsChecked)
                        {
                            foreach (PlxComponentViewModel dataRow in (DataGrid_PlxComponents.SelectedItems))
                            {
                                // Each selected row's orientation is passed through _Rotate with
                                // 270 and the direction from CheckBox_Clockwise.
                                dataRow.Orientation = _Rotate(dataRow.Orientation, 270,
                                    (bool)CheckBox_Clockwise.IsChecked);
                            }
                        }
                        if ((bool)CheckBox_All.IsChecked)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                            {
                                for (int j = 0; j < _plxFile.Panel.Boards[i].Components.Count; j++)
                                {
                                    _plxFile.Panel.Boards[i].Components[j].Orientation =
                                        _Rotate(_plxFile.Panel.Boards[i].Components[j].Orientation, 270,
                                            (bool)CheckBox_Clockwise.IsChecked);
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageBox.Show(message12);
                }
            }
            else
            {
                MessageBox.Show(message13);
            }
        }

        #endregion

        /// <summary>
        /// Collapsed removes the toolbar from layout, so it takes up no space, unlike
        /// Visibility.Hidden.
        /// </summary>
        public void HideToolbar(ToolBar toolbar)
        {
            toolbar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only the Return key runs the search. _textboxSearch is reset after every key, so it is
        /// true only while the search and tree refresh run synchronously below.
        /// </summary>
        private void SearchRefDes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // While the flag is set, TreeViewSelectedItemChanged treats selections raised by
                // the search as new selections that replace the old one.
                _textboxSearch = true;
                _selectedDisplayBoards.Clear();
                _selectedDisplayComponents.Clear();
                _selectedBoards.Clear();
                DataGrid_PlxComponents.SelectedItems.Clear();
                // The highlight and expansion of every generated tree item are reset before the
                // search, so results are not mixed with the old selection.
                ClearTreeViewSelection(CadTreeView);
                viewModel.SearchCommand.Execute(null);
                // Refresh regenerates the tree item containers, and UpdateLayout runs the layout
                // pass now, while _textboxSearch is still true.
                CadTreeView.Items.Refresh();
                CadTreeView.UpdateLayout();
            }
            _textboxSearch = false;
        }

        private void SearchTVButton_Click(object sender, RoutedEventArgs e)
        {
            // This does the same steps as the Return key path in SearchRefDes_KeyDown, triggered
            // by the search button.
            _textboxSearch = true;
            _selectedDisplayBoards.Clear();
            _selectedDisplayComponents.Clear();
            _selectedBoards.Clear();
            DataGrid_PlxComponents.SelectedItems.Clear();
            ClearTreeViewSelection(CadTreeView);
            viewModel.SearchCommand.Execute(null);
            CadTreeView.Items.Refresh();
            CadTreeView.UpdateLayout();
            _textboxSearch = false;
        }

        /// <summary>
        /// The sender is the TreeViewItem that raised the event. Setting Handled stops the same
        /// selection from being handled again by ancestor items as the event bubbles. When the
        /// mouse is over the tree or a search is running, the selection is a user selection:
        /// without Ctrl, every selection list is emptied and only this item stays highlighted.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            _item = sender as TreeViewItem;

            if (_item != null)
            {
                if (_inTreeView || _textboxSearch)
                {
                    // The comparison needs exactly Ctrl, so Ctrl+Shift counts as no Ctrl and
                    // clears the previous selection.
                    if (Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        _selectedDisplayBoards.Clear();
                        _selectedDisplayComponents.Clear();
                        _selectedBoards.Clear();
                        _selectRegion.Clear();
                        DataGrid_PlxComponents.SelectedItems.Clear();
                        // The keys are copied first so that Deselect can remove entries from
                        // tvSelectedItems without changing the collection being enumerated.
                        var selectedItems = new List<TreeViewItem>();
                        foreach (var pair in tvSelectedItems)
                        {
                            selectedItems.Add(pair.Key);
                        }
                        foreach (var selectedItem in selectedItems)
                        {
                            Deselect(selectedItem);
                        }
                    }
                    // After a clear, the item is never in tvSelectedItems, so it gets highlighted.
                    // With Ctrl held, selecting an item that is already highlighted removes its
                    // highlight.
                    ChangeSelectedState(_item);
                    // This is a linear scan. Only refdes nodes, whose DataContext is
                    // CadComponentRefDesViewModel, match a component. A match adds the component's
                    // geometry, selects its grid row and shows it in the information panel.
                    foreach (var component in _allComponents)
                    {
                        if (_item.DataContext is CadComponentRefDesViewModel && component == ((CadComponentRefDesViewModel) _item.DataContext).Component)
                        {
                            _selectedDisplayComponents.Add(component.DisplayGeometry);
                            DataGrid_PlxComponents.SelectedItems.Add(component);
                            StackPanel_ComponentInformation.DataContext = component;
                        }
                    }
                }
                else
                {
                    // This is a programmatic selection, such as from viewModel.Select. With
                    // exactly one grid row selected, older highlights are cleared; with more rows,
                    // highlights accumulate so each selected component's item stays marked.
                    if (DataGrid_PlxComponents.SelectedItems.Count == 1)
                    {
                        var selectedItems = new List<TreeViewItem>();
                        foreach (var pair in tvSelectedItems)
                        {
                            selectedItems.Add(pair.Key);
                        }
                        foreach (var selectedItem in selectedItems)
                        {
                            Deselect(selectedItem);
                        }
                    }
                    // Unlike ChangeSelectedState, this path only adds the highlight, so repeated
                    // events for the same item never remove it.
                    if (!(tvSelectedItems.ContainsKey(_item)))
                    {
                        _item.Foreground = Brushes.OrangeRed;
                        _item.FontWeight = FontWeights.Bold;
                        tvSelectedItems.Add(_item, null);
                    }
                }
                // The item is scrolled into the visible part of the tree whichever branch ran.
                _item.BringIntoView();
            }
            e.Handled = true;
        }

        /// <summary>
        /// The local Black and Normal values replace the highlight. They are the same values
        /// ClearTreeViewItemsControlSelection writes.
        /// </summary>
        private void Deselect(TreeViewItem treeViewItem)
        {
            treeViewItem.Foreground = Brushes.Black;
            treeViewItem.FontWeight = FontWeights.Normal;
            tvSelectedItems.Remove(treeViewItem);
        }

        /// <summary>
        /// This toggles the highlight. The dictionary values are always null because only the keys
        /// are used.
        /// </summary>
        private void ChangeSelectedState(TreeViewItem treeViewItem)
        {
            if (!(tvSelectedItems.ContainsKey(treeViewItem)))
            {
                treeViewItem.Foreground = Brushes.OrangeRed;
                treeViewItem.FontWeight = FontWeights.Bold;
                tvSelectedItems.Add(treeViewItem, null);
            }
            else
            {
                Deselect(treeViewItem);
            }
        }

        /// <summary>
        /// Each selected item raises TreeViewItem.Selected once its container exists, and
        /// TreeViewSelectedItemChanged highlights it.
        /// </summary>
        private void SetTreeViewSelectedItem(List<PlxComponentViewModel> components)
        {
            viewModel.Select(components);
        }

        private void CadTreeView_MouseEnter(object sender, MouseEventArgs e)
        {
            // The flag stays true while the pointer is over the tree, which is how
            // TreeViewSelectedItemChanged tells user clicks from programmatic selections.
            _inTreeView = true;
        }

        private void CadTreeView_MouseLeave(object sender, MouseEventArgs e)
        {
            _inTreeView = false;
        }

        /// <summary>
        /// A null tree is ignored.
        /// </summary>
        private static void ClearTreeViewSelection(TreeView tv)
        {
            if (tv != null)
            {
                ClearTreeViewItemsControlSelection(tv.Items, tv.ItemContainerGenerator);
            }
        }

        /// <summary>
        /// The walk is recursive and depth first. ContainerFromIndex returns null for items without
        /// a generated container, so those subtrees are skipped. Only visual properties change
        /// here; tvSelectedItems is left untouched.
        /// </summary>
        private static void ClearTreeViewItemsControlSelection(ItemCollection ic, ItemContainerGenerator icg)
        {
            if ((ic != null) && (icg != null))
            {
                for (int i = 0; i < ic.Count; i++)
                {
                    TreeViewItem tvi = icg.ContainerFromIndex(i) as TreeViewItem;
                    if (tvi != null)
                    {
                        // Descendants are reset before the item itself, so a whole branch ends
                        // unselected and collapsed.
                        ClearTreeViewItemsControlSelection(tvi.Items, tvi.ItemContainerGenerator);
                        tvi.IsSelected = false;
                        tvi.IsExpanded = false;
                        tvi.Foreground = Brushes.Black;
                        tvi.FontWeight = FontWeights.Normal;
                    }
                }
            }
        }

        private void OnButtonClick_ResetArrangement(object sender, RoutedEventArgs e)
        {
            List<CartesianRect> _allBoardsCartesianRect = new List<CartesianRect>();
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel target = _plxFile.Panel.Boards[i];
                // Each board's BoardBound is recomputed from its current layout before the dialog
                // opens.
                _CalculateBoardBound(target);
                _allBoardsCartesianRect.Add(target.BoardBound);
            }
            // Component property-change handling is suppressed during the dialog and the rebuild
            // below; it is turned back on only at the end of this method.
            _ignoreComponentPropChanged = true;
            var resetBoardArrangement = new ResetBoardArrangement(_plxFile);
            // ShowDialog blocks until the dialog closes, so the rebuild below sees the arrangement
            // it produced.
            resetBoardArrangement.ShowDialog();


            // The global fiducial display list is refilled from the panel. When Fiducials is null,
            // the list stays empty.
            _allDisplayGlobalFiducials.Clear();
            if (_plxFile.Panel.Fiducials != null)
            {
                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel target = _plxFile.Panel.Fiducials[i];
                    _allDisplayGlobalFiducials.Add(target.DisplayFiducial);
                }
            }

            // The four component lists are refilled in one pass and stay parallel: index k refers
            // to the same component in each. For example, boards with 2 and 3 components give 5
            // entries, and the second board's first component is at index 2.
            _allLocalFiducials.Clear();
            _allDisplayLocalFiducials.Clear();
            _allComponents.Clear();
            _allDisplayComponents.Clear();
            _allCacheComponentRefdes.Clear();
            _allCacheComponentOrientations.Clear();
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel target = _plxFile.Panel.Boards[i];
                if (target.Components != null)
                {
                    for (int j = 0, iMaxj = target.Components.Count; j < iMaxj; j++)
                    {
                        PlxComponentViewModel component = target.Components[j];
                        // The display fields are nulled before _RedrawComponent, and the caches
                        // below read them after it, so they hold only what the redraw sets for the
                        // new layout.
                        component.DisplayRefdes = null;
                        component.DisplayOrientation = null;
                        component.DisplayGeometry = null;
                        _RedrawComponent(component);
                        _allComponents.Add(component);
                        _allDisplayComponents.Add(component.DisplayGeometry);
                        _allCacheComponentRefdes.Add(component.DisplayRefdes);
                        _allCacheComponentOrientations.Add(component.DisplayOrientation);
                    }
                }

                // Local fiducials are not redrawn here; their existing DisplayFiducial objects go
                // back into the display list.
                if (target.Fiducials != null)
                {
                    for (int j = 0, iMaxj = target.Fiducials.Count; j < iMaxj; j++)
                    {
                        PlxFiducialViewModel fiducial = target.Fiducials[j];
                        _allLocalFiducials.Add(fiducial);
                        _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                    }
                }
            }
            // The grids show the new board order and board numbers.
            DataGrid_PlxComponents.Items.Refresh();
            DataGrid_PlxLocalFiducial.Items.Refresh();

            // Board numbers, ruler, arrows, pen thickness, refdes text and images are redrawn once
            // every cache holds the new arrangement.
            _DrawBoardNo();
            _DrawRuller();
            _DrawArrow();
            _DrawArrowText();
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();

            _ignoreComponentPropChanged = false;
        }

        //Create Home File
        private void OnButtonClick_GenerateHomeFile(object sender, RoutedEventArgs e)
        {
            // The method writes one tab-separated line to <plx folder>\<plx name>.home: "o", the
            // file name, the X and Y offsets and 0. Example: a configured gantry top-right at
            // (500, 300) and a panel bound with Right 420 and Top 250 give the offsets 80 and 50,
            // so board.plx produces "o board 80 50 0" in board.home.
            if (_plxFile != null)
            {
                // An empty raw path means there is no source file to place the output next to, so
                // message14 is shown and nothing is written.
                if (_plxFile.RawPlxFile == "")
                {
                    MessageBox.Show(message14);
                    return;
                }
                int deltaX = 0;
                int deltaY = 0;

                int topRightX = _plxFile.Panel.PanelBound.Right;
                int topRightY = _plxFile.Panel.PanelBound.Top;
                // Each offset is the configured gantry top-right position minus the panel's
                // top-right corner, in the integer units of PanelBound.
                deltaX = ConfigReader.Instance.Config.GantryTopRightXPos - topRightX;
                deltaY = ConfigReader.Instance.Config.GantryTopRightYPos - topRightY;
                try
                {
                    string filePath = Path.GetDirectoryName(_plxFile.RawPlxFile);
                    string fileName = Path.GetFileNameWithoutExtension(_plxFile.RawPlxFile);

                    string outputPath = filePath + "\\" + fileName + ".home";
                    // FileMode.Create replaces any existing .home file of the same name.
                    using (FileStream fs = new FileStream(outputPath, FileMode.Create))
                    {
                        using (StreamWriter sw = new StreamWriter(fs))
                        {
                            sw.WriteLine("o" + "\t" + "{0}" + "\t" + "{1}" + "\t" + "{2}" + "\t" + "0", fileName.ToString(), deltaX, deltaY);
                            sw.Flush();
                            fs.Close();
                        }
                    }

                    MessageBox.Show(message15 + outputPath);
                }
                catch (Exception message)
                {
                    // Any exception, such as an I/O or access error, is shown as its message text
                    // and no success message appears.
                    MessageBox.Show(message.Message);
                }
            }
            else
            {
                MessageBox.Show(message16);
            }
        }


        //generate  ePlx file 
        private void OnButtonClick_GenerateEPlx(object sender, RoutedEventArgs e)
        {
            // A new converter is created on each click, so _OnePlxConverted is attached to that
            // instance only, before the modal dialog opens.
            PluginEPlxConvertor.EPlxConvertor ePlxConv = new PluginEPlxConvertor.EPlxConvertor();
            ePlxConv.OnePlxFileConverted += _OnePlxConverted;
            ePlxConv.ShowDialog();
        }

        /// <summary>
        /// Each component receives one value per header. Its refdes is lowercased and cut after the
        /// last colon before the lookup; for example "Board1:R12" becomes "r12". Values are taken
        /// only when that entry has exactly as many items as there are headers; otherwise every
        /// value is "". For example, 3 headers and 2 values give three empty strings.
        /// </summary>
        private void _OnePlxConverted(List<string> header, Dictionary<string, List<string>> extendInfoList)
        {
            foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
            {
                foreach (PlxComponentViewModel pcvm in board.Components)
                {
                    // Each merge builds a fresh list, so the new headers replace any earlier set
                    // for the component.
                    List<EvtaRix.DataLayer.ExtendProperty> expList = new List<EvtaRix.DataLayer.ExtendProperty>();
                    EvtaRix.DataLayer.ExtendProperties newEx = new EvtaRix.DataLayer.ExtendProperties();
                    int uiCount = header.Count();
                    for (int i = 0; i < uiCount; i++)
                    {
                        EvtaRix.DataLayer.ExtendProperty sTmp = new EvtaRix.DataLayer.ExtendProperty();
                        sTmp.Header = header[i];
                        string refdes = pcvm.ReferenceDesignator;
                        refdes = refdes.ToLower();
                        if (refdes.Contains(":"))
                        {
                            refdes = refdes.Substring(refdes.LastIndexOf(':') + 1);
                        }
                        // The dictionary is searched with the lowercased refdes as given, so
                        // entries whose keys are not lowercase are found only if the dictionary's
                        // comparer ignores case.
                        if (extendInfoList.ContainsKey(refdes) && extendInfoList[refdes].Count() == uiCount)
                        {
                            sTmp.Value = extendInfoList[refdes][i];
                        }
                        else
                        {
                            sTmp.Value = "";
                        }
                        expList.Add(sTmp);
                    }
                    newEx.ExtendPropertiesList = expList;
                    pcvm.ExtendProperties = newEx;
                }
            }
            // Columns are rebuilt only after every component has its new properties.
            _addNewColumns();
        }

        /// <summary>
        /// The columns are "No.", "RefDes" and then the headers of the first board's first
        /// component, so that component and its ExtendProperties must exist. Each row is a
        /// List&lt;string&gt; in the same order. For example, headers A and B give columns bound to
        /// [0] through [3], and the third component overall gives the row "3", its refdes, its A
        /// value, its B value.
        /// </summary>
        private void _addNewColumns()
        {
            DataGrid_ePlxComponents.Columns.Clear();
            DataGridTextColumn column;
            List<EvtaRix.DataLayer.ExtendProperty> expList = new List<EvtaRix.DataLayer.ExtendProperty>();
            List<EvtaRix.DataLayer.ExtendProperty> extendList = _plxFile.Panel.Boards[0].Components[0].ExtendProperties.ExtendPropertiesList;
            EvtaRix.DataLayer.ExtendProperty sTmp = new EvtaRix.DataLayer.ExtendProperty();
            sTmp.Header = "No.";
            expList.Add(sTmp);
            sTmp = new EvtaRix.DataLayer.ExtendProperty();
            sTmp.Header = "RefDes";
            expList.Add(sTmp);
            expList.AddRange(extendList);
            int uiCount = expList.Count();
            for (int i = 0; i < uiCount; i++)
            {
                column = new DataGridTextColumn();
                column.Header = expList[i].Header;
                // The "[i]" path binds through the List<string> indexer, so column i shows row
                // element i.
                column.Binding = new System.Windows.Data.Binding("[" + i + "]");
                DataGrid_ePlxComponents.Columns.Add(column);
            }
            int ii = 0;
            // A new list is built and assigned as ItemsSource, so the grid replaces all old rows.
            // Numbering in ii runs across all boards, starting at 1.
            _listOfExtendProperties = new List<System.Collections.Generic.List<string>>();
            foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
            {
                foreach (PlxComponentViewModel pcvm in board.Components)
                {
                    List<EvtaRix.DataLayer.ExtendProperty> expLis = pcvm.ExtendProperties.ExtendPropertiesList;
                    int uiCoun = expLis.Count();
                    List<string> expList1 = new List<string>();
                    ii++;
                    expList1.Add(ii.ToString());
                    expList1.Add(pcvm.ReferenceDesignator);
                    // Rows and columns line up because _OnePlxConverted gives every component one
                    // value per header.
                    for (int i = 0; i < uiCoun; i++)
                    {
                        string value = expLis[i].Value;
                        expList1.Add(value);
                    }
                    _listOfExtendProperties.Add(expList1);
                }
            }
            DataGrid_ePlxComponents.ItemsSource = _listOfExtendProperties;
        }
    }
}
