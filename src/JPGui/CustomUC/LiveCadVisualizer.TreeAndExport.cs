/*
 * Handles the editing and output actions of the CAD view: turning components by 180 or 270
 * degrees, searching and selecting reference designators in the tree, zooming to a double-clicked
 * designator, redrawing after boards are rearranged, writing a .home offset file and filling the
 * ePlx property grid. Most handlers act on the shared _plxFile panel, boards and components. Tree
 * selection is tracked in tvSelectedItems and kept in step with the grid selection and with
 * _selectedDisplayComponents. The component caches rebuilt on reset (_allComponents,
 * _allDisplayComponents and the refdes and orientation caches) are filled together, one entry per
 * component, and the double-click zoom relies on their indexes lining up.
 */
#region NameSpaces

using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Data;
using Microsoft.Win32;

using EvtaRix.DataLayer;
using JPBusinessLayerM.Plx;
using JPBusinessLayerM.Core;
using JPBusinessLayerM.Application;
using System.Windows.Controls.Primitives;

#endregion

namespace JPGui.CustomUC
{
    /// <summary>
    /// LiveCADVisualizer.xaml 的交互逻辑
    /// </summary>
    public partial class LiveCadVisualizer : UserControl
    {
        #region Menu items for rotation
        /// <summary>
        /// Decides which components to turn by 180 degrees. With nothing selected in the grid, only
        /// the "All" option does anything; otherwise a message is shown. With a selection, the
        /// checked option applies; the options are one radio group, so only one is checked.
        /// </summary>
        private void MenuItemClick_Rotate180(object sender, RoutedEventArgs e)
        {
            // With no grid row selected, only the All option can act. If All is unchecked, the
            // test below fails and the final else shows message13.
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if ((bool)CheckBox_All.IsChecked)
                {
                    for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                    {
                        for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                        {
                            // The direction comes from CheckBox_Clockwise; the (bool) casts
                            // require each check box to hold true or false, not null.
                            _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 180, (bool)(CheckBox_Clockwise.IsChecked));
                        }
                    }
                    // Returning here keeps the "nothing selected" message at the end from showing
                    // after a successful rotation of all components.
                    return;
                }
            }
            // Example: one row selected but no option checked makes this test false, so the next
            // branch shows message12.
            if (DataGrid_PlxComponents.SelectedItems.Count > 0 && ((bool)CheckBox_PartNumber.IsChecked || (bool)CheckBox_Shape.IsChecked || (bool)CheckBox_This.IsChecked || (bool)CheckBox_Selected.IsChecked || (bool)CheckBox_All.IsChecked))
            {
                if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                {
                    if ((bool)CheckBox_PartNumber.IsChecked)
                    {
                        // SelectedItem is the first row of the current selection, so with several
                        // rows selected only that row's part number is matched.
                        PlxComponentViewModel selectedComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                        string pn = selectedComponent.PartNumber;
                        for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                            {
                                // Every component on every board is compared, the selected one
                                // included, so it turns together with the others that share its
                                // part number.
                                if (_plxFile.Panel.Boards[j].Components[i].PartNumber == pn)
                                {
                                    _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 180, (bool)(CheckBox_Clockwise.IsChecked));
                                }
                            }
                        }
                    }
                    if ((bool)CheckBox_Shape.IsChecked)
                    {
                        // As with part numbers, only the first selected row supplies the shape to
                        // match.
                        PlxComponentViewModel selectedComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                        string shape = selectedComponent.Shape;
                        for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                            {
                                if (_plxFile.Panel.Boards[j].Components[i].Shape == shape)
                                {
                                    _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 180, (bool)(CheckBox_Clockwise.IsChecked));
                                }
                            }
                        }
                    }
                    if ((bool)CheckBox_This.IsChecked)
                    {
                        PlxComponentViewModel selectedComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                        // Only the single SelectedItem turns, even when more rows are selected.
                        selectedComponent.Orientation = _Rotate(selectedComponent.Orientation, 180, (bool)(CheckBox_Clockwise.IsChecked));
                    }
                    if ((bool)CheckBox_Selected.IsChecked)
                    {
                        // Each selected row is cast to PlxComponentViewModel, so the grid must
                        // hold only that type.
                        foreach (PlxComponentViewModel selectedPlxComponent in DataGrid_PlxComponents.SelectedItems)
                        {
                            selectedPlxComponent.Orientation = _Rotate(selectedPlxComponent.Orientation, 180, (bool)(CheckBox_Clockwise.IsChecked));
                        }
                    }
                    // With rows selected, All still turns every component on every board, not just
                    // the selected ones.
                    if ((bool)CheckBox_All.IsChecked)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                            {
                                _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 180, (bool)(CheckBox_Clockwise.IsChecked));
                            }
                        }
                        return;
                    }
                }
            }
            else if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                // Reached when rows are selected but none of the options is checked.
                MessageBox.Show(message12);
                return;
            }
            else
            {
                // Reached when nothing is selected and All is unchecked.
                MessageBox.Show(message13);
                return;
            }
        }

        /// <summary>
        /// Same decision steps as MenuItemClick_Rotate180, with 270 passed to _Rotate in every
        /// branch.
        /// </summary>
        private void MenuItemClick_Rotate270(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0)
            {
                if ((bool)CheckBox_All.IsChecked)
                {
                    for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                    {
                        for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                        {
                            _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 270, (bool)(CheckBox_Clockwise.IsChecked));
                        }
                    }
                    return;
                }
            }
            // As in the 180 handler, a selection with no option checked falls through to
            // message12.
            if (DataGrid_PlxComponents.SelectedItems.Count > 0 && ((bool)CheckBox_PartNumber.IsChecked || (bool)CheckBox_Shape.IsChecked || (bool)CheckBox_This.IsChecked || (bool)CheckBox_Selected.IsChecked || (bool)CheckBox_All.IsChecked))
            {
                if (DataGrid_PlxComponents.SelectedItems.Count > 0)
                {
                    if ((bool)CheckBox_PartNumber.IsChecked)
                    {
                        PlxComponentViewModel selectedComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                        string pn = selectedComponent.PartNumber;
                        for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                            {
                                if (_plxFile.Panel.Boards[j].Components[i].PartNumber == pn)
                                {
                                    _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 270, (bool)(CheckBox_Clockwise.IsChecked));
                                }
                            }
                        }
                    }
                    if ((bool)CheckBox_Shape.IsChecked)
                    {
                        PlxComponentViewModel selectedComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                        string shape = selectedComponent.Shape;
                        for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                            {
                                if (_plxFile.Panel.Boards[j].Components[i].Shape == shape)
                                {
                                    _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 270, (bool)(CheckBox_Clockwise.IsChecked));
                                }
                            }
                        }
                    }
                    if ((bool)CheckBox_This.IsChecked)
                    {
                        PlxComponentViewModel selectedComponent = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                        selectedComponent.Orientation = _Rotate(selectedComponent.Orientation, 270, (bool)(CheckBox_Clockwise.IsChecked));
                    }
                    if ((bool)CheckBox_Selected.IsChecked)
                    {
                        foreach (PlxComponentViewModel selectedPlxComponent in DataGrid_PlxComponents.SelectedItems)
                        {
                            selectedPlxComponent.Orientation = _Rotate(selectedPlxComponent.Orientation, 270, (bool)(CheckBox_Clockwise.IsChecked));
                        }
                    }
                    if ((bool)CheckBox_All.IsChecked)
                    {
                        for (int j = 0; j < _plxFile.Panel.Boards.Count; j++)
                        {
                            for (int i = 0; i < _plxFile.Panel.Boards[j].Components.Count; i++)
                            {
                                _plxFile.Panel.Boards[j].Components[i].Orientation = _Rotate(_plxFile.Panel.Boards[j].Components[i].Orientation, 270, (bool)(CheckBox_Clockwise.IsChecked));
                            }
                        }
                        return;
                    }
                }
            }
            else if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                MessageBox.Show(message12);
                return;
            }
            else
            {
                MessageBox.Show(message13);
                return;
            }
        }
        #endregion
        /// <summary>
        /// Collapsed also removes the toolbar from layout, so it takes no space, unlike Hidden.
        /// </summary>
        public void HideToolbar(ToolBar toolbar)
        {
            toolbar.Visibility = Visibility.Collapsed;
        }

        #region Refdes Tree Display

        /// <summary>
        /// Only the Return key runs the search; _textboxSearch is reset after every key, including
        /// the ones that do nothing.
        /// </summary>
        private void SearchRefDes_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // While this flag is set, TreeViewSelectedItemChanged takes the full selection
                // path, just as for a click inside the tree.
                _textboxSearch = true;

                // The old board, component and grid selections and the tree highlights are cleared
                // first, so search results don't mix with the previous selection.
                _selectedDisplayBoards.Clear();
                _selectedDisplayComponents.Clear();
                _selectedBoards.Clear();
                DataGrid_PlxComponents.SelectedItems.Clear();
                ClearTreeViewSelection(CadTreeView);
                viewModel.SearchCommand.Execute(null);

                // Refresh regenerates the item containers, and UpdateLayout runs layout
                // immediately, before _textboxSearch is cleared below.
                CadTreeView.Items.Refresh();
                CadTreeView.UpdateLayout();
            }
            _textboxSearch = false;
        }

        /// <summary>
        /// Runs the same clear, search and refresh sequence as pressing Return in the search box.
        /// </summary>
        private void SearchTVButton_Click(object sender, RoutedEventArgs e)
        {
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
        /// Sender is the node whose selection changed; any other sender leaves only e.Handled set.
        /// </summary>
        private void TreeViewSelectedItemChanged(object sender, RoutedEventArgs e)
        {
            _item = sender as TreeViewItem;

            if (_item != null)
            {
                // Inside the tree or during a search, the grid and display selection follow the
                // node; otherwise the node is only highlighted.
                if (_inTreeView || _textboxSearch)
                {
                    #region Deselect

                    // Holding Ctrl alone keeps the existing selection so nodes add up; any other
                    // modifier state, Ctrl plus Shift included, clears it first.
                    if (Keyboard.Modifiers != ModifierKeys.Control)
                    {
                        _selectedDisplayBoards.Clear();
                        _selectedDisplayComponents.Clear();
                        _selectedBoards.Clear();
                        _selectRegion.Clear();
                        DataGrid_PlxComponents.SelectedItems.Clear();

                        // The keys are copied to a list first because Deselect removes entries
                        // from tvSelectedItems, and changing a dictionary while enumerating it
                        // throws.
                        List<TreeViewItem> lst = new List<TreeViewItem>();
                        foreach (TreeViewItem tvItem in tvSelectedItems.Keys)
                            lst.Add(tvItem);
                        foreach (TreeViewItem tvItem in lst)
                            Deselect(tvItem);
                    }

                    #endregion

                    // Toggles the highlight, so a Ctrl-click on an already highlighted node
                    // removes it.
                    ChangeSelectedState(_item);

                    #region Select

                    // Matches by reference against the node's component and adds its geometry,
                    // grid row and information panel binding; category nodes have another
                    // DataContext type and select nothing.
                    foreach (PlxComponentViewModel plxComponent in _allComponents)
                    {
                        if (_item.DataContext is CadComponentRefDesViewModel &&
                            plxComponent == ((CadComponentRefDesViewModel)_item.DataContext).Component)
                        {
                            _selectedDisplayComponents.Add(plxComponent.DisplayGeometry);
                            DataGrid_PlxComponents.SelectedItems.Add(plxComponent);
                            StackPanel_ComponentInformation.DataContext = plxComponent;
                        }
                    }

                    #endregion
                }
                else
                {
                    // Outside the tree, a single selected grid row clears the other highlights, so
                    // only this node stays marked.
                    if (DataGrid_PlxComponents.SelectedItems.Count == 1)
                    {
                        List<TreeViewItem> lst = new List<TreeViewItem>();
                        foreach (TreeViewItem tvItem in tvSelectedItems.Keys)
                            lst.Add(tvItem);
                        foreach (TreeViewItem tvItem in lst)
                            Deselect(tvItem);
                    }

                    // Adds the highlight without toggling, so a node that is already marked stays
                    // marked.
                    if (!tvSelectedItems.ContainsKey(_item))
                    {
                        _item.Foreground = Brushes.OrangeRed;
                        _item.FontWeight = FontWeights.Bold;
                        tvSelectedItems.Add(_item, null);
                    }
                }

                // Scrolls the tree so the chosen node is visible.
                _item.BringIntoView();
            }

            // Marking the routed event handled keeps handlers further along its route from
            // reacting to the same change.
            e.Handled = true;
        }

        /// <summary>
        /// Restores the default look; Remove on a node that isn't in the dictionary just returns
        /// false.
        /// </summary>
        private void Deselect(TreeViewItem treeViewItem)
        {
            treeViewItem.Foreground = Brushes.Black;
            treeViewItem.FontWeight = FontWeights.Normal;
            tvSelectedItems.Remove(treeViewItem);
        }

        /// <summary>
        /// tvSelectedItems serves as a set: keys are the highlighted nodes and values are always
        /// null.
        /// </summary>
        private void ChangeSelectedState(TreeViewItem treeViewItem)
        {
            if (!tvSelectedItems.ContainsKey(treeViewItem))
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
        /// _inTreeView tells TreeViewSelectedItemChanged whether the pointer is over the tree.
        /// </summary>
        private void CadTreeView_MouseEnter(object sender, MouseEventArgs e)
        {
            _inTreeView = true;
        }

        private void CadTreeView_MouseLeave(object sender, MouseEventArgs e)
        {
            _inTreeView = false;
        }

        /// <summary>
        /// _item is the node last passed to TreeViewSelectedItemChanged; the zoom targets that node
        /// only when it is a reference designator.
        /// </summary>
        private void CadTreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _inTreeView = true;

            if (_item == null) return;
            // The Header type is checked here, while the selection handler checks DataContext;
            // category nodes return at this point.
            if (!(_item.Header is CadComponentRefDesViewModel)) return;

            CadComponentRefDesViewModel refdes = _item.Header as CadComponentRefDesViewModel;
            string refdesName = refdes.RefDesName;

            #region Get Selected Refdes Position

            // If no selected geometry belongs to the designator, the view zooms around (0, 0).
            Point refdesPosition = new Point(0, 0);
            for (int i = 0; i < _selectedDisplayComponents.Count; i++)
            {
                // _allDisplayComponents and _allComponents are filled in the same order, so the
                // geometry's index also finds its component; geometry not in the cache is skipped.
                int indexOfRefdes = _allDisplayComponents.IndexOf(_selectedDisplayComponents.ElementAt(i));
                if (indexOfRefdes < 0) continue;

                PlxComponentViewModel selectedComponent = _allComponents.ElementAt(indexOfRefdes);
                if (selectedComponent.Contain(refdesName))
                {
                    Rect rect = _selectedDisplayComponents.ElementAt(i).Bounds;

                    refdesPosition = new Point();
                    // Example: Left 100 and Width 20 give X 110; Top 50 and Height 10 give Y 45.
                    refdesPosition.X = rect.Left + rect.Width * 0.5;
                    refdesPosition.Y = rect.Top - rect.Height * 0.5;
                    break;
                }
            }

            #endregion

            // Fitting first gives the four ZoomIn steps the same start scale whatever the view was
            // before.
            _coorSys.ZoomFitToScreen();
            _coorSys.GoToImage(refdesPosition.X, refdesPosition.Y);
            _coorSys.ZoomIn(refdesPosition.X, refdesPosition.Y);
            _coorSys.ZoomIn(refdesPosition.X, refdesPosition.Y);
            _coorSys.ZoomIn(refdesPosition.X, refdesPosition.Y);
            _coorSys.ZoomIn(refdesPosition.X, refdesPosition.Y);

            // Pen thickness, designator text and images are refreshed for the new scale and
            // position.
            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        /// <summary>
        /// Each node selected raises TreeViewSelectedItemChanged, which highlights it.
        /// </summary>
        private void SetTreeViewSelectedItem(List<PlxComponentViewModel> components)
        {
            viewModel.Select(components);
        }

        /// <summary>
        /// Lists the components of the .skip file under their own "Skip" category, after the part
        /// number categories of the inspected components.
        /// </summary>
        private void _UpdateSkipComponentTreeView()
        {
            // Without skipped components the tree keeps its current view model.
            if (_skipComponentList.Count == 0)
                return;

            List<PlxComponentViewModel> skipComponents = _skipComponentList.Values.ToList();
            // Except removes the skipped components from the part number categories, so each one
            // appears only under Skip.
            List<CadComponentCategories> categories = CadComponentTreeViewItemData.getCategories(_allComponents.Except(skipComponents).ToList());
            CadComponentCategories skipCategory = new CadComponentCategories("Skip");
            foreach (PlxComponentViewModel component in skipComponents)
            {
                skipCategory.RefDes.Add(new CadComponentRefDesViewModel(component));
            }
            categories.Add(skipCategory);

            // A new view model replaces the old one, and setting DataContext rebinds the tree grid
            // to it.
            viewModel = new CadComponentTreeViewModel(categories, _allComponents);
            CadTreeViewGrid.DataContext = viewModel;
        }

        /// <summary>
        /// Clears highlight, selection and expansion across the whole tree.
        /// </summary>
        private static void ClearTreeViewSelection(TreeView tv)
        {
            if (tv != null)
                ClearTreeViewItemsControlSelection(tv.Items, tv.ItemContainerGenerator);
        }

        /// <summary>
        /// ContainerFromIndex returns null for items without a generated container, such as
        /// children of nodes never expanded, and those are skipped.
        /// </summary>
        private static void ClearTreeViewItemsControlSelection(ItemCollection ic, ItemContainerGenerator icg)
        {
            if ((ic != null) && (icg != null))
                for (int i = 0; i < ic.Count; i++)
                {
                    TreeViewItem tvi = icg.ContainerFromIndex(i) as TreeViewItem;
                    if (tvi != null)
                    {
                        // Children are cleared before their parent is collapsed, while their
                        // containers still exist.
                        ClearTreeViewItemsControlSelection(tvi.Items, tvi.ItemContainerGenerator);
                        tvi.IsSelected = false;
                        tvi.IsExpanded = false;
                        tvi.Foreground = Brushes.Black;
                        tvi.FontWeight = FontWeights.Normal;
                    }
                }
        }

        #endregion

        #region OnButtonClick - Reset Arrangement

        /// <summary>
        /// Each board's BoardBound is recalculated before the dialog, which works on the same
        /// _plxFile.
        /// </summary>
        private void OnButtonClick_ResetArrangement(object sender, RoutedEventArgs e)
        {
            List<CartesianRect> boardBounds = new List<CartesianRect>();
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];
                _CalculateBoardBound(board);
                boardBounds.Add(board.BoardBound);
            }

            // Component property changes are ignored while the dialog moves boards and components
            // are redrawn; the flag is cleared at the end.
            _ignoreComponentPropChanged = true;
            ResetBoardArrangement rba = new ResetBoardArrangement(_plxFile);
            rba.ShowDialog();

            // The global fiducial display list is rebuilt from the panel; a null fiducial
            // collection leaves it empty.
            _allDisplayGlobalFiducials.Clear();
            if (_plxFile.Panel.Fiducials != null)
            {
                for (int i = 0; i < _plxFile.Panel.Fiducials.Count; i++)
                {
                    PlxFiducialViewModel plxFiducial = _plxFile.Panel.Fiducials[i];
                    _allDisplayGlobalFiducials.Add(plxFiducial.DisplayFiducial);
                }
            }


            // All component and local fiducial caches are emptied and refilled in board order, so
            // their indexes stay matched.
            _allLocalFiducials.Clear();
            _allDisplayLocalFiducials.Clear();
            _allComponents.Clear();
            _allDisplayComponents.Clear();
            _allCacheComponentRefdes.Clear();
            _allCacheComponentOrientations.Clear();
            for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
            {
                PlxBoardViewModel board = _plxFile.Panel.Boards[i];

                if (board.Components != null)
                {
                    int plxComponentCount = board.Components.Count;
                    for (int j = 0; j < plxComponentCount; j++)
                    {
                        PlxComponentViewModel plxComponent = board.Components[j];

                        // The display objects are cleared so none from before the rearrangement
                        // reaches the caches unless _RedrawComponent sets it again.
                        plxComponent.DisplayRefdes = null;
                        plxComponent.DisplayOrientation = null;
                        plxComponent.DisplayGeometry = null;

                        _RedrawComponent(plxComponent);

                        // The four lists are appended together, giving each component the same
                        // index in all of them; the double-click zoom depends on this.
                        _allComponents.Add(plxComponent);
                        _allDisplayComponents.Add(plxComponent.DisplayGeometry);
                        _allCacheComponentRefdes.Add(plxComponent.DisplayRefdes);
                        _allCacheComponentOrientations.Add(plxComponent.DisplayOrientation);
                    }
                }

                if (board.Fiducials != null)
                {
                    int plxFiducialCount = board.Fiducials.Count;
                    for (int j = 0; j < plxFiducialCount; j++)
                    {
                        PlxFiducialViewModel plxFiducial = board.Fiducials[j];
                        _allLocalFiducials.Add(plxFiducial);
                        _allDisplayLocalFiducials.Add(plxFiducial.DisplayFiducial);
                    }
                }
            }

            // Board numbers, ruler and arrows are redrawn for the new layout.
            _DrawBoardNo();
            _DrawRuller();
            _DrawArrow();
            _DrawArrowText();

            _InvalidatePenThickness();
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();

            // Re-enabled only after every redraw has finished.
            _ignoreComponentPropChanged = false;
        }

        #endregion

        #region Generate Home File

        private void OnButtonClick_GenerateHomeFile(object sender, RoutedEventArgs e)
        {
            if (_plxFile != null)
            {
                // Without a source file path there is no folder or name for the .home file.
                if (_plxFile.RawPlxFile == "")
                {
                    MessageBox.Show(message14);
                    return;
                }

                int OffsetX = 0;
                int OffsetY = 0;

                // The offsets move the panel's top-right corner onto the gantry's configured
                // top-right position. Example: gantry X 500000 and panel right 300000 give OffsetX
                // 200000.
                int panelRightmost = _plxFile.Panel.PanelBound.Right;
                int panelUppermost = _plxFile.Panel.PanelBound.Top;

                OffsetX = ConfigReader.Instance.Config.GantryTopRightXPos - panelRightmost;
                OffsetY = ConfigReader.Instance.Config.GantryTopRightYPos - panelUppermost;

                try
                {
                    string filePath = Path.GetDirectoryName(_plxFile.RawPlxFile);
                    string fileName = Path.GetFileNameWithoutExtension(_plxFile.RawPlxFile);
                    // The .home file sits next to the source file and shares its base name.
                    string homeFilePath = filePath + @"\" + fileName + ".home";

                    // FileMode.Create overwrites an existing .home file.
                    FileStream fs = new FileStream(homeFilePath, FileMode.Create);
                    StreamWriter sr = new StreamWriter(fs);

                    // One tab-separated line: "o", the base name, the X and Y offsets, and 0.
                    sr.WriteLine("o\t{0}\t{1}\t{2}\t0", fileName.ToString(), OffsetX, OffsetY);

                    sr.Flush();
                    fs.Close();

                    MessageBox.Show(message15 + homeFilePath);
                }
                catch (System.Exception ex)
                {
                    // File errors, such as a missing folder or no write access, are shown as a
                    // message instead of being thrown.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                // Shown when no file is loaded.
                MessageBox.Show(message16);
            }
        }

        #endregion Generate Home File

        #region EPLX convert

        private void OnButtonClick_GenerateEPlx(object sender, RoutedEventArgs e)
        {
            PluginEPlxConvertor.EPlxConvertor epvPanel = new PluginEPlxConvertor.EPlxConvertor();
            // The handler is attached before the modal dialog opens, so each conversion finished
            // in it reaches _OnePlxConverted.
            epvPanel.OnePlxFileConverted += this._OnePlxConverted;

            epvPanel.ShowDialog();
        }

        /// <summary>
        /// Gives every component one property per header, taking values from extendInfoList by
        /// reference designator, then rebuilds the ePlx grid.
        /// </summary>
        private void _OnePlxConverted(List<string> header, Dictionary<string, List<string>> extendInfoList)
        {
            List<ExtendProperty> extendPropList = null;

            foreach (var board in _plxFile.Panel.Boards)
            {
                foreach (var component in board.Components)
                {
                    // The new properties go into a fresh list, so a second conversion replaces
                    // the first set of headers instead of adding another after it.
                    extendPropList = new List<ExtendProperty>();

                    ExtendProperties newExtendProp = new ExtendProperties();
                    int headerCount = header.Count();

                    for (int i = 0; i < headerCount; i++)
                    {
                        ExtendProperty prop = new ExtendProperty();
                        prop.Header = header[i];
                        // The key is lower-cased and cut after its last colon. Example: "B2:R15"
                        // becomes "r15".
                        string refdesKey = component.ReferenceDesignator;
                        refdesKey = refdesKey.ToLower();
                        if (refdesKey.Contains(":"))
                        {
                            refdesKey = refdesKey.Substring(refdesKey.LastIndexOf(':') + 1);
                        }

                        // Values are used only when the row has exactly one entry per header;
                        // otherwise each value is an empty string, so every component gets the
                        // same number of properties.
                        if (extendInfoList.ContainsKey(refdesKey) && extendInfoList[refdesKey].Count() == headerCount)
                        {
                            prop.Value = extendInfoList[refdesKey][i];
                        }
                        else
                        {
                            prop.Value = "";
                        }

                        extendPropList.Add(prop);
                    }

                    newExtendProp.ExtendPropertiesList = extendPropList;
                    // Replaces any earlier properties on the component.
                    component.ExtendProperties = newExtendProp;
                }
            }

            // The grid columns are rebuilt from the new properties.
            _addNewColumns();

        }

        /// <summary>
        /// Columns are "No.", "RefDes" and then the headers of the first component on the first
        /// board, so at least one board and component with ExtendProperties set must exist.
        /// </summary>
        private void _addNewColumns()
        {
            DataGrid_ePlxComponents.Columns.Clear();

            DataGridTextColumn newColumn;
            List<ExtendProperty> headers = new List<ExtendProperty>();
            List<ExtendProperty> extHeaders = _plxFile.Panel.Boards[0].Components[0].ExtendProperties.ExtendPropertiesList;

            ExtendProperty extProp = new ExtendProperty();
            extProp.Header = "No.";
            headers.Add(extProp);

            extProp = new ExtendProperty();
            extProp.Header = "RefDes";
            headers.Add(extProp);

            headers.AddRange(extHeaders);

            int totalCount = headers.Count();
            for (int i = 0; i < totalCount; i++)
            {
                newColumn = new DataGridTextColumn();
                newColumn.Header = headers[i].Header;
                // Each row is a List<string>, so binding to "[i]" makes column i show rowList[i].
                newColumn.Binding = new Binding("[" + i.ToString() + "]");
                DataGrid_ePlxComponents.Columns.Add(newColumn);
            }

            // The row number runs across all boards and starts at 1.
            int widx = 0;
            _listOfExtendProperties = new List<List<string>>();

            foreach (var board in _plxFile.Panel.Boards)
            {
                foreach (var component in board.Components)
                {
                    List<ExtendProperty> extPropList = component.ExtendProperties.ExtendPropertiesList;

                        int count = extPropList.Count();
                        List<string> rowList = new List<string>();
                        widx++;
                        rowList.Add(widx.ToString());
                        // Rows follow the column order: number, reference designator, then
                        // property values.
                        rowList.Add(component.ReferenceDesignator);
                        for (int i = 0; i < count; i++)
                        {
                            string valueString = extPropList[i].Value;
                            rowList.Add(valueString);
                        }

                        _listOfExtendProperties.Add(rowList);                    
                }
            }

            // A new list is assigned each time, so the grid shows only the latest conversion.
            this.DataGrid_ePlxComponents.ItemsSource = _listOfExtendProperties;

        }

        #endregion

    }
}
