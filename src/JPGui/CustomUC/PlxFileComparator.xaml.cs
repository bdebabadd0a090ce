/*
 * Lets the user view a loaded placement file's components, rotate their orientations, and merge
 * them with a second component list read through a TelviVio dialog. LoadPlx flattens the parsed
 * panel's boards into the main grid and builds an extend-property grid. The compare flow,
 * BrowseNewBomFile followed by the _OnPlxFileCompared callback, splits components into matched,
 * current-only and new-only lists and marks each matched cell by whether it agrees. SavePlxFile
 * then rebuilds the panel from whichever of those three lists are checked and writes .plx and
 * .eplx files, either to a chosen path or into a revision folder under the configured CAD store.
 * LoadPlx must run before rotating or comparing, and a compare must finish before either new-file
 * save, because those saves read the lists and the source path that the compare fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using JPBusinessLayerM.Plx;
using TelviVio;
using JPCore;
using JPBusinessLayerM.Application;
using EvtaRix.DataLayer;
using System.IO;

namespace JPGui.CustomUC
{
    /// <summary>
    ///     Interaction logic for PlxFileComparator.xaml
    /// </summary>
    public partial class PlxFileComparator : UserControl
    {
        private static int CameraResolution = 20;
        private static double PixelPerMicron = (double)1 / CameraResolution;
        private enum MODE { Select, Pan };

        /// <summary>
        /// Parsed file shown in the main grids; the rotation handlers change its components in
        /// place, and SavePlxFile rebuilds its boards.
        /// </summary>
        private PlxFileParser _plxFile;
        /// <summary>
        /// One row per component: a running number, the reference designator, then the
        /// extend-property values, bound to the grid columns by index.
        /// </summary>
        private List<List<string>> _listOfExtendProperties;
        /// <summary>
        /// Flat list of every component across all boards, in board order; it holds the same
        /// view-model objects as the panel, so rotations made through the panel show up here.
        /// </summary>
        private List<PlxComponentViewModel> _allComponents; 

        //Comparator
        private PlxFileParser _newPlxFile;
        /// <summary>
        /// Dialog for the second file; it is recreated for each compare and closed once its result
        /// is processed.
        /// </summary>
        private TelviVio.TelviVio _telviVio;
        private SaveProgramAs _savePorgramUI;
        /// <summary>
        /// Components found in both files, holding the merged values.
        /// </summary>
        private List<PlxComponentViewModel> _similarComponentList;
        /// <summary>
        /// Components of the loaded file that have no match in the second file.
        /// </summary>
        private List<PlxComponentViewModel> _currentPlxOnlyComponentList;
        /// <summary>
        /// Components only in the second file, left over after matching removed the others.
        /// </summary>
        private List<PlxComponentViewModel> _newPlxOnlyComponentList;
        /// <summary>
        /// Components written by SavePlxFile; also the first, empty source of the three compare
        /// grids.
        /// </summary>
        private List<PlxComponentViewModel> _newComponentsList;
        /// <summary>
        /// Path of the second file, copied into the revision's Raw folder on save.
        /// </summary>
        private string _newBomFilePath;
        /// <summary>
        /// Source path of the loaded file; its name without extension becomes the default program
        /// name.
        /// </summary>
        private string _currentFilePath;

        #region Constructor
        public PlxFileComparator()
        {
            InitializeComponent();

            // Starts empty so the field is not null before any file is loaded.
            _listOfExtendProperties = new List<List<string>>();
        }
        #endregion

        #region Events
        /// <summary>
        ///     User load a plx file or from the list in database.
        /// </summary>
        /// <param name="plxFile">Plx file to display</param>
        public void LoadPlx(PlxFileParser plxFile)
        {
            _plxFile = plxFile;
            // Taken from the parser's RawPlxFile, so it replaces the path stored by
            // OnButtonClick_Load.
            _currentFilePath = _plxFile.RawPlxFile;

            // Flattens all boards into one list for the main grid; for example, two boards of 3
            // and 4 components give 7 rows, first board first.
            _allComponents = new List<PlxComponentViewModel>();

            foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
            {
                foreach (PlxComponentViewModel comp in board.Components)
                {
                    _allComponents.Add(comp);
                }
            }

            // Needs _plxFile already set, since it reads headers from the first board's first
            // component.
            _addNewePlxColumns();

            DataGrid_PlxComponents.ItemsSource = _allComponents;

            // All three comparison grids share this one empty list until a compare gives them
            // their own sources.
            _newComponentsList = new List<PlxComponentViewModel>();
            DataGrid_NewPlxComponentsCompare.ItemsSource = _newComponentsList;
            DataGrid_NewBOMComponent.ItemsSource = _newComponentsList;
            DataGrid_NewBOMMissingComponent.ItemsSource = _newComponentsList;

            TabItem_PlxComponentList.Focus();


        }

        /// <summary>
        ///     User choose the new board to compare with
        /// </summary>
        public void BrowseNewBomFile()
        {
            // Clears the old comparison results before the dialog opens, so nothing from a
            // previous compare stays visible while the new one runs.
            _newComponentsList = new List<PlxComponentViewModel>();
            DataGrid_NewBOMComponent.ItemsSource = _newComponentsList;
            DataGrid_NewBOMMissingComponent.ItemsSource = _newComponentsList;
            

            // _OnPlxFileCompared adds its eleven columns on every compare, so they are removed
            // here or they would pile up on repeated compares.
            DataGrid_NewPlxComponentsCompare.Columns.Clear();
            DataGrid_NewPlxComponentsCompare.ItemsSource = _newComponentsList;

            // Subscribes before the modal dialog is shown so the result reaches
            // _OnPlxFileCompared; each compare gets a fresh dialog, so no handler from an earlier
            // compare is attached to it.
            _telviVio = new TelviVio.TelviVio();
            _telviVio.OnPlxFileCompared += _OnPlxFileCompared;
            _telviVio.BrowseFile();
            _telviVio.ShowDialog();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TabItem_PlxComponentList.Focus();
        }

        /// <summary>
        ///     User want save the plx file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonClick_SavePlx(object sender, RoutedEventArgs e)
        {
            // Writes the loaded file as it is now, including any rotations, plus an .eplx
            // companion with the same base name in the same folder.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "PLX File|*.plx";
            saveFileDialog.Title = "Save as *.PLX file";

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _plxFile.SaveToFile(saveFileDialog.FileName);

                //save extend file (.eplx)
                string directory = Path.GetDirectoryName(saveFileDialog.FileName);
                // For example, D:\out\board.plx gives D:\out\board.eplx.
                string savePath = directory + "\\" + Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + ".eplx";
                _plxFile.SaveToEPlxFile(savePath);

                System.Windows.MessageBox.Show("Plx export success to " + saveFileDialog.FileName + ", ePlx export success to " + savePath + ".");
            }
        }

        private void DataGrid_PlxComponents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void DataGrid_ePlxComponents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }


        /// <summary>
        /// Adds a step in degrees to an orientation and wraps the sum once into 0..359; for a
        /// counterclockwise turn the step is negated first. Examples: 315 plus 90 clockwise is 405,
        /// which wraps to 45; 45 turned 90 counterclockwise is -45, which wraps to 315. A single
        /// wrap is enough while the input is already within 0..359 and the step is at most 360,
        /// which holds for the 45, 90, 180 and 270 steps used here.
        /// </summary>
        private int _Rotate(int currectDegree, int rotation, bool clockwise)
        {
            if (!clockwise)
                rotation = -rotation;
            int newDegree = currectDegree + rotation;
            if (newDegree >= 360)
            {
                newDegree = newDegree - 360;
            }
            if (newDegree < 0)
            {
                newDegree = 360 + newDegree;
            }

            if (Math.Abs(newDegree) == 360)
            {
                newDegree = 0;
            }

            return newDegree;
        }

        /// <summary>
        /// Rotates components by 45 degrees, in the direction set by CheckBox_Clockwise. With no
        /// grid selection, only the All option acts. Otherwise every checked option is applied in
        /// turn, so the options add up: with Part Number and All both checked, components sharing
        /// the selected part number turn twice, 90 degrees in total.
        /// </summary>
        private void MenuItemClick_Rotate45(object sender, RoutedEventArgs e)
        {
            // All is handled before the selection check below, which would otherwise report that
            // nothing is selected.
            if (DataGrid_PlxComponents.SelectedItems.Count == 0 && CheckBox_All.IsChecked == true)
            {
                //All radio button checked and haven't chosen any single component
                for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                {
                    for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                    {
                        this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 45, CheckBox_Clockwise.IsChecked.Value);
                    }
                }

                return;
            }

            // At least one row must be selected, because the Part Number, Shape and This options
            // read the selected item.
            if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                (CheckBox_PartNumber.IsChecked == true ||
                CheckBox_Shape.IsChecked == true ||
                CheckBox_This.IsChecked == true ||
                CheckBox_Selected.IsChecked == true ||
                CheckBox_All.IsChecked == true))
            {
                if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                    CheckBox_PartNumber.IsChecked == true)
                {
                    // SelectedItem is the first selected row, so with several rows selected only
                    // that row's part number is matched.
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenPartNumber = selectedComp.PartNumber;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            // Exact, case-sensitive string comparison; components on every board
                            // are searched, not only those on the selected row's board.
                            if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == chosenPartNumber)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 45, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_Shape.IsChecked == true)
                {
                    // Same panel-wide search as for part number, keyed on the selected row's shape
                    // string.
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenShape = selectedComp.Shape;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (this._plxFile.Panel.Boards[i].Components[j].Shape == chosenShape)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 45, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_Selected.IsChecked == true)
                {
                    // Turns each selected row once; if This is also checked, the first selected
                    // row turns a second time.
                    foreach (PlxComponentViewModel selectedComp in DataGrid_PlxComponents.SelectedItems)
                        selectedComp.Orientation = _Rotate(selectedComp.Orientation, 45, CheckBox_Clockwise.IsChecked.Value);
                }
                if (CheckBox_This.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    selectedComp.Orientation = _Rotate(selectedComp.Orientation, 45, CheckBox_Clockwise.IsChecked.Value);
                }
                // Turns the whole panel again, even though earlier options may already have turned
                // some components.
                if (CheckBox_All.IsChecked == true)
                {
                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 45, CheckBox_Clockwise.IsChecked.Value);
                        }
                    }

                }
            }
            else if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                // Reached only with a selection but no option checked; with no selection and All
                // unchecked, the next message is shown instead.
                System.Windows.MessageBox.Show("No option is checked!");
            }
            else
            {
                System.Windows.MessageBox.Show("No component selected!");
            }
        }

        /// <summary>
        /// Same option logic as the 45-degree handler, with a 90-degree step.
        /// </summary>
        private void MenuItemClick_Rotate90(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0 && CheckBox_All.IsChecked == true)
            {
                //All radio button checked and haven't chosen any single component
                for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                {
                    for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                    {
                        this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                    }
                }

                return;
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                (CheckBox_PartNumber.IsChecked == true ||
                CheckBox_Shape.IsChecked == true ||
                CheckBox_This.IsChecked == true ||
                CheckBox_Selected.IsChecked == true ||
                CheckBox_All.IsChecked == true))
            {
                if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                    CheckBox_PartNumber.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenPartNumber = selectedComp.PartNumber;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == chosenPartNumber)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_Shape.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenShape = selectedComp.Shape;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (this._plxFile.Panel.Boards[i].Components[j].Shape == chosenShape)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_This.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    selectedComp.Orientation = _Rotate(selectedComp.Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                }
                if (CheckBox_Selected.IsChecked == true)
                {

                    foreach (PlxComponentViewModel selectedComp in DataGrid_PlxComponents.SelectedItems)
                        selectedComp.Orientation = _Rotate(selectedComp.Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                }
                if (CheckBox_All.IsChecked == true)
                {
                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 90, CheckBox_Clockwise.IsChecked.Value);
                        }
                    }

                }
            }
            else if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                System.Windows.MessageBox.Show("No option is checked!");
            }
            else
            {
                System.Windows.MessageBox.Show("No component selected!");
            }
        }

        /// <summary>
        /// Same option logic with a 180-degree step; clockwise and counterclockwise give the same
        /// result, since 90 plus 180 and 90 minus 180 both wrap to 270.
        /// </summary>
        private void MenuItemClick_Rotate180(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0 && CheckBox_All.IsChecked == true)
            {
                //All radio button checked and haven't chosen any single component
                for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                {
                    for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                    {
                        this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                    }
                }

                return;
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                (CheckBox_PartNumber.IsChecked == true ||
                CheckBox_Shape.IsChecked == true ||
                CheckBox_This.IsChecked == true ||
                CheckBox_Selected.IsChecked == true ||
                CheckBox_All.IsChecked == true))
            {
                if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                    CheckBox_PartNumber.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenPartNumber = selectedComp.PartNumber;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == chosenPartNumber)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_Shape.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenShape = selectedComp.Shape;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (this._plxFile.Panel.Boards[i].Components[j].Shape == chosenShape)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_This.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    selectedComp.Orientation = _Rotate(selectedComp.Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                }
                if (CheckBox_Selected.IsChecked == true)
                {

                    foreach (PlxComponentViewModel selectedComp in DataGrid_PlxComponents.SelectedItems)
                        selectedComp.Orientation = _Rotate(selectedComp.Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                }
                if (CheckBox_All.IsChecked == true)
                {
                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 180, CheckBox_Clockwise.IsChecked.Value);
                        }
                    }

                }
            }
            else if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                System.Windows.MessageBox.Show("No option is checked!");
            }
            else
            {
                System.Windows.MessageBox.Show("No component selected!");
            }
        }

        /// <summary>
        /// Same option logic with a 270-degree step, which counterclockwise equals 90 clockwise: 0
        /// minus 270 wraps to 90.
        /// </summary>
        private void MenuItemClick_Rotate270(object sender, RoutedEventArgs e)
        {
            if (DataGrid_PlxComponents.SelectedItems.Count == 0 && CheckBox_All.IsChecked == true)
            {
                //All radio button checked and haven't chosen any single component
                for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                {
                    for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                    {
                        this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                    }
                }

                return;
            }

            if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                (CheckBox_PartNumber.IsChecked == true ||
                CheckBox_Shape.IsChecked == true ||
                CheckBox_This.IsChecked == true ||
                CheckBox_Selected.IsChecked == true ||
                CheckBox_All.IsChecked == true))
            {
                if (DataGrid_PlxComponents.SelectedItems.Count > 0 &&
                    CheckBox_PartNumber.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenPartNumber = selectedComp.PartNumber;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (this._plxFile.Panel.Boards[i].Components[j].PartNumber == chosenPartNumber)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_Shape.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    string chosenShape = selectedComp.Shape;

                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            if (this._plxFile.Panel.Boards[i].Components[j].Shape == chosenShape)
                            {
                                this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                            }
                        }
                    }

                }
                if (CheckBox_This.IsChecked == true)
                {
                    PlxComponentViewModel selectedComp = (PlxComponentViewModel)DataGrid_PlxComponents.SelectedItem;
                    selectedComp.Orientation = _Rotate(selectedComp.Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                }
                if (CheckBox_Selected.IsChecked == true)
                {

                    foreach (PlxComponentViewModel selectedComp in DataGrid_PlxComponents.SelectedItems)
                        selectedComp.Orientation = _Rotate(selectedComp.Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                }
                if (CheckBox_All.IsChecked == true)
                {
                    for (int i = 0; i < this._plxFile.Panel.Boards.Count; i++)
                    {
                        for (int j = 0; j < this._plxFile.Panel.Boards[i].Components.Count; j++)
                        {
                            this._plxFile.Panel.Boards[i].Components[j].Orientation = _Rotate(this._plxFile.Panel.Boards[i].Components[j].Orientation, 270, CheckBox_Clockwise.IsChecked.Value);
                        }
                    }

                }
            }
            else if (DataGrid_PlxComponents.SelectedItems.Count > 0)
            {
                System.Windows.MessageBox.Show("No option is checked!");
            }
            else
            {
                System.Windows.MessageBox.Show("No component selected!");
            }
        }

        /// <summary>
        /// Rebuilds the extend-property grid with two fixed columns, No. and RefDes, followed by
        /// one column per extend property of the first component on the first board. Each row is a
        /// List&lt;string&gt;, and column i binds to the list indexer [i], so a row's values line
        /// up with the headers only by position. For example, with two extend properties the
        /// columns bind [0] through [3].
        /// </summary>
        private void _addNewePlxColumns()
        {
            // Clears previous columns so that loading another file does not append a second set.
            DataGrid_ePlxComponents.Columns.Clear();

            DataGridTextColumn textColumn;

            List<ExtendProperty> curHeader = new List<ExtendProperty>();
            // Requires at least one board with at least one component; headers come from this one
            // component only.
            List<ExtendProperty> temp = _plxFile.Panel.Boards[0].Components[0].ExtendProperties.ExtendPropertiesList;

            // NO
            ExtendProperty eProperty = new ExtendProperty();
            eProperty.Header = "No.";
            curHeader.Add(eProperty);

            // REF DES
            eProperty = new ExtendProperty();
            eProperty.Header = "RefDes";
            curHeader.Add(eProperty);

            curHeader.AddRange(temp);

            int count = curHeader.Count();
            for (int i = 0; i < count; i++)
            {
                textColumn = new DataGridTextColumn();
                textColumn.Header = curHeader[i].Header;
                textColumn.Binding = new Binding("[" + i.ToString() + "]");
                DataGrid_ePlxComponents.Columns.Add(textColumn);
            }

            //Add values
            int nr = 0;
            _listOfExtendProperties = new List<List<string>>();
            foreach (PlxBoardViewModel componentList in _plxFile.Panel.Boards)
            {
                foreach (PlxComponentViewModel component in componentList.Components)
                {
                    var eProperties = component.ExtendProperties.ExtendPropertiesList;

                    int eProCount = eProperties.Count();

                    var _rowItem = new List<string>();

                    // NO
                    nr++;
                    _rowItem.Add(nr.ToString());
                    _rowItem.Add(component.ReferenceDesignator);

                    // Values are placed by position, so they match the headers only if this
                    // component's properties come in the same order as the first component's.
                    for (int i = 0; i < eProCount; i++)
                    {
                        var pro_val = eProperties[i].Value;
                        _rowItem.Add(pro_val);
                    }

                    _listOfExtendProperties.Add(_rowItem);
                }
            }

            DataGrid_ePlxComponents.ItemsSource = _listOfExtendProperties;
        }

        private void OnButtonClick_Compare(object sender, RoutedEventArgs e)
        {
            // The Compare button runs the same flow as an outside call to BrowseNewBomFile.
            BrowseNewBomFile();
        }



        /// <summary>
        ///     The compare process finish.
        /// </summary>
        /// <param name="newComponentList"></param>
        private void _OnPlxFileCompared(Dictionary<string, PlxComponentViewModel> newComponentList)
        {
            // Called by the TelviVio dialog with the second file's components keyed by reference
            // designator; the second file's path is read from the dialog's static FileName first.
            // Each loaded component is looked up by a normalised designator. Matches go to the
            // similar list together with a row of eleven ErrorModel cells, and misses go to the
            // current-only list. Each matched key is removed from the dictionary passed in, so
            // what remains is new-only.
            _newBomFilePath = TelviVio.TelviVio.FileName;

            _similarComponentList = new List<PlxComponentViewModel>();
            _currentPlxOnlyComponentList = new List<PlxComponentViewModel>();
            _newPlxOnlyComponentList = new List<PlxComponentViewModel>();

            // Each flag becomes 1 when the second file's converted header has that column. A flag
            // of 0 means the column was not imported, so the current file's value is kept and the
            // cell counts as matching. X and Y are recognised in any of four units.
            int bid = 0, x = 0, y = 0, ori = 0, pn = 0, m = 0, sc = 0;

            List<String> convertHeader = TelviVio.TelviVio.convertHeader;
            for (int i = 0; i < convertHeader.Count; i++)
            {
                if (convertHeader[i] == "X (micron)" 
                    || convertHeader[i] == "X (mils)" 
                    || convertHeader[i] == "X (inches)" 
                    || convertHeader[i] == "X (millimeters)")
                {
                    x = 1;
                }
                else if (convertHeader[i] == "Y (micron)" 
                    || convertHeader[i] == "Y (mils)" 
                    || convertHeader[i] == "Y (inches)" 
                    || convertHeader[i] == "Y (millimeters)")
                {
                    y = 1;
                }
                else if (convertHeader[i] == "Orientation")
                {
                    ori = 1;
                }
                else if (convertHeader[i] == "Part Number")
                {
                    pn = 1;
                }
                else if (convertHeader[i] == "Machine")
                {
                    m = 1;
                }
                else if (convertHeader[i] == "Shape Code")
                {
                    sc = 1;
                }
                else if (convertHeader[i] == "Board No.")
                {
                    bid = 1;
                }
            }

            List<List<ErrorModel>> listForColorChange = new List<List<ErrorModel>>();//colorchange List

            foreach (PlxBoardViewModel comps in _plxFile.Panel.Boards)
            {
                foreach (PlxComponentViewModel comp in comps.Components)
                {
                    // Eleven cells, one per compare column in the header order built below; a
                    // first argument of true marks a cell taken as agreeing, and false marks one
                    // that differs.
                    var _Erow = new ErrorModel[11];
                    var _Erowitem = new List<ErrorModel>(_Erow);//colorchange save

                    // Lowercases and keeps only the text after the last colon, so B2:R15 and r15
                    // both look up r15; a lookup succeeds only if the dictionary keys use this
                    // same form.
                    var currentPlxOnlyComponent = comp.ReferenceDesignator;
                    currentPlxOnlyComponent = currentPlxOnlyComponent.ToLower();
                    if (currentPlxOnlyComponent.Contains(":"))
                    {
                        currentPlxOnlyComponent = currentPlxOnlyComponent.Substring(currentPlxOnlyComponent.LastIndexOf(':') + 1);
                    }
                    
                    // Two loaded components that normalise to the same key, such as 1:R1 and 2:R1,
                    // cannot both match: the first one removes the key, so the second lands in the
                    // current-only list.
                    if (newComponentList.ContainsKey(currentPlxOnlyComponent))
                    {
                        PlxComponentViewModel newComp = newComponentList[currentPlxOnlyComponent];

                        // The merged component takes the loaded file's full designators, including
                        // any prefix.
                        newComp.ReferenceDesignator = comp.ReferenceDesignator;
                        newComp.ReferenceDesignator2 = comp.ReferenceDesignator2;

                        // The number and both designator cells are always marked as matching; the
                        // other cells start as differing and are flipped below when they agree.
                        _Erowitem[0] = new ErrorModel(true, newComp.NumberId.ToString());
                        _Erowitem[1] = new ErrorModel(false, newComp.BoardId.ToString());
                        _Erowitem[2] = new ErrorModel(false, newComp.X.ToString());
                        _Erowitem[3] = new ErrorModel(false, newComp.Y.ToString());
                        _Erowitem[4] = new ErrorModel(true, newComp.ReferenceDesignator);
                        _Erowitem[5] = new ErrorModel(false, newComp.DeviceType);
                        _Erowitem[6] = new ErrorModel(false, newComp.Orientation.ToString());
                        _Erowitem[7] = new ErrorModel(false, newComp.PartNumber);
                        _Erowitem[8] = new ErrorModel(false, newComp.Machine);
                        _Erowitem[9] = new ErrorModel(true, newComp.ReferenceDesignator2);
                        _Erowitem[10] = new ErrorModel(false, newComp.Shape);

                        // For each field, agreement, or a column absent from the import,
                        // overwrites the new value with the current one and marks the cell true;
                        // on disagreement the new file's value is kept and the cell stays false.
                        // Example: current orientation 90, new 180, Orientation imported: the
                        // merged part keeps 180 and its Orientation cell is false.
                        if (pn == 0 || newComp.PartNumber == comp.PartNumber)
                        {
                            newComp.PartNumber = comp.PartNumber;
                            _Erowitem[7] = new ErrorModel(true, newComp.PartNumber);
                        }
                        if (x == 0 || newComp.X == comp.X)
                        {
                            newComp.X = comp.X;
                            _Erowitem[2] = new ErrorModel(true, newComp.X.ToString());
                        }
                        if (y == 0 || newComp.Y == comp.Y)
                        {
                            newComp.Y = comp.Y;
                            _Erowitem[3] = new ErrorModel(true, newComp.Y.ToString());
                        }
                        if (ori == 0 || newComp.Orientation == comp.Orientation)
                        {
                            newComp.Orientation = comp.Orientation;
                            _Erowitem[6] = new ErrorModel(true, newComp.Orientation.ToString());
                        }
                        // A machine value of mc-1 in the new file is accepted like a match and
                        // replaced by the current machine.
                        if (m == 0 || newComp.Machine == "mc-1" || newComp.Machine == comp.Machine)
                        {
                            newComp.Machine = comp.Machine;
                            _Erowitem[8] = new ErrorModel(true, newComp.Machine);
                        }
                        if (bid == 0 || newComp.BoardId == comp.BoardId)
                        {
                            newComp.BoardId = comp.BoardId;
                            _Erowitem[1] = new ErrorModel(true, newComp.BoardId.ToString());
                        }
                        // A shape equal to the literal text Shape is accepted the same way.
                        if (sc == 0 || newComp.Shape == "Shape" || newComp.Shape == comp.Shape)
                        {
                            newComp.Shape = comp.Shape;
                            _Erowitem[10] = new ErrorModel(true, newComp.Shape);
                        }
                        // Device type has no header flag; an empty value or n0000 in the new file
                        // is replaced by the current type.
                        if (newComp.DeviceType == "" || newComp.DeviceType == "n0000" || newComp.DeviceType == comp.DeviceType)
                        {
                            newComp.DeviceType = comp.DeviceType;
                            _Erowitem[5] = new ErrorModel(true, newComp.DeviceType);
                        }
                       
                        //update extendProperty
                        List<ExtendProperty> newExtProperties1 = newComp.ExtendProperties.ExtendPropertiesList;
                        // The current component's extend properties are copied one by one and
                        // appended after the entries of the list read from the new component, and
                        // that list is then set on a new ExtendProperties.
                        ExtendProperties newExtProperties2 = new ExtendProperties();
                        List<ExtendProperty> extProperties = comp.ExtendProperties.ExtendPropertiesList;

                        int count = extProperties.Count();
                        for (int i = 0; i < count; i++)
                        {
                            ExtendProperty extProperty = new ExtendProperty();
                            extProperty.Header = extProperties[i].Header;
                            extProperty.Value = extProperties[i].Value;
                            newExtProperties1.Add(extProperty);
                        }
                        newExtProperties2.ExtendPropertiesList = newExtProperties1;
                        newComp.ExtendProperties = newExtProperties2;

                        _similarComponentList.Add(newComp);
                        listForColorChange.Add(_Erowitem);//colorchange Add

                        // Removing the key stops a second match on it and leaves only unmatched
                        // entries for the new-only pass below.
                        newComponentList.Remove(currentPlxOnlyComponent);
                    }
                    else
                    {
                        // Unmatched loaded components are added as they are, with their current
                        // rotations and values.
                        _currentPlxOnlyComponentList.Add(comp);
                    }
                }
            }

            // Get Header
            {
                // The header order must match the ErrorModel indices above: No. is 0, BoardId is
                // 1, and so on through Shape at 10.
                List<string> ConvertnormalList = new List<string>();
                ConvertnormalList.Add("No.");
                ConvertnormalList.Add("BoardId");
                ConvertnormalList.Add("X");
                ConvertnormalList.Add("Y");
                ConvertnormalList.Add("RefDes");
                ConvertnormalList.Add("DeviceType");
                ConvertnormalList.Add("Orientation");
                ConvertnormalList.Add("PartNumber");
                ConvertnormalList.Add("Machine");
                ConvertnormalList.Add("RefDes2");
                ConvertnormalList.Add("Shape");

                // Set columns
                {
                    for (int i = 0; i < ConvertnormalList.Count; i++)
                    {
                        var textColumn = new DataGridTextColumn();
                        textColumn.Header = ConvertnormalList[i];
                        // Both the cell text and, through the converter, the cell background read
                        // row element [i], which is one ErrorModel.
                        textColumn.Binding = new Binding("[" + i.ToString() + "]");
                        textColumn.CanUserSort = true;
                        {
                            var ds = new Style();
                            ds.TargetType = typeof(DataGridCell);
                            var dss = new Setter();
                            dss.Property = BackgroundProperty;
                            dss.Value = new Binding("[" + i.ToString() + "]") { Mode = BindingMode.Default, Converter = new PlxDifferenceGirdBackgroundConverter() };
                            ds.Setters.Add(dss);
                            textColumn.CellStyle = ds;

                            DataGrid_NewPlxComponentsCompare.Columns.Add(textColumn);
                            DataGrid_NewPlxComponentsCompare.CanUserSortColumns = true;
                        }
                    }
                    // Rows are the ErrorModel lists built above, one per matched component, in the
                    // loaded file's board order.
                    DataGrid_NewPlxComponentsCompare.ItemsSource = listForColorChange;
                }
            }

            // The remaining entries have no counterpart in the loaded file; their designators are
            // normalised the same way and written to both designator fields, so new-only parts
            // lose any prefix and any uppercase letters.
            foreach (var compKeyPair in newComponentList)
            {
                PlxComponentViewModel comp = compKeyPair.Value;

                // 统一小写比较
                var compName = comp.ReferenceDesignator;
                compName = compName.ToLower();
                if (compName.Contains(":"))
                {
                    compName = compName.Substring(compName.LastIndexOf(':') + 1);
                }
                comp.ReferenceDesignator = compName;
                comp.ReferenceDesignator2 = compName;

                _newPlxOnlyComponentList.Add(comp);
            }
            // The result grids are rebound here, and SavePlxFile later reads these same three
            // lists.
            _ShowNewBOMOnlyComponentList(_newPlxOnlyComponentList);
            _ShowNewBOMMissingComponentList(_currentPlxOnlyComponentList);

            // Only reports whether any component matched.
            _ShowSimilarComponentList(_similarComponentList);
            // Closes the dialog from within its own callback, after all lists are built.
            _telviVio.Close();

            TabItem_NewPlxComponent.Focus();
        }


        private void _ShowSimilarComponentList(List<PlxComponentViewModel> componentList)
        {
            // The message depends only on the match count: with zero matches it says nothing was
            // converted, even if new-only components exist.
            if (componentList.Count() > 0)
            {
                System.Windows.MessageBox.Show("File import successfully.");
            }
            else
            {
                System.Windows.MessageBox.Show("No Component is converted.");
            }
        }

        private void _ShowNewBOMOnlyComponentList(List<PlxComponentViewModel> componentList)
        {
            DataGrid_NewBOMComponent.ItemsSource = componentList;
        }

        private void _ShowNewBOMMissingComponentList(List<PlxComponentViewModel> componentList)
        {
            DataGrid_NewBOMMissingComponent.ItemsSource = componentList;
        }

        private void OnButtonClick_SaveNewRev(object sender, RoutedEventArgs e)
        {
            // The default program name is the loaded file's name without extension, and the
            // default revision is today's date as day.month.year.
            var programName = System.IO.Path.GetFileNameWithoutExtension(_currentFilePath);

            _savePorgramUI = new SaveProgramAs(programName, DateTime.Now.ToString("dd.MM.yyy"));
            _savePorgramUI.OnSaveProgram += _OnProgramSaved;
            _savePorgramUI.ShowDialog();
        }

        private void _OnProgramSaved(string programName, string rev)
        {
            // Writes into CadStorePath\program\rev; for program Main and revision R2 the file is
            // ...\Main\R2\Main.plx. An existing folder is reused, and an existing .plx needs
            // confirmation. Answering No skips both writes but still closes the dialog.
            var cadPath = ConfigReader.Instance.Config.CadStorePath;
            var folderName = cadPath + "\\" + programName + "\\" + rev;

            var dirExist = System.IO.Directory.Exists(folderName);
            if (!dirExist)
            {
                System.IO.Directory.CreateDirectory(folderName);
            }

            var plxFilePath = folderName + "\\" + programName + ".plx";
            if (System.IO.File.Exists(plxFilePath))
            {
                var r = System.Windows.MessageBox.Show("Program already exist. Do you want to continue?", "Warning",
                                                       MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (r == MessageBoxResult.Yes)
                {
                    SavePlxFile(plxFilePath);
                    SaveRawFile(folderName);
                }
            }
            else
            {
                SavePlxFile(plxFilePath);
                SaveRawFile(folderName);
            }

            _savePorgramUI.Close();
        }

        /// <summary>
        /// Copies the second file into a Raw subfolder of the revision folder, keeping its file
        /// name and overwriting any earlier copy; it needs _newBomFilePath from a completed
        /// compare.
        /// </summary>
        private void SaveRawFile(string folder)
        {
            var rawFolderName = folder + "\\Raw";
            var dirExist = System.IO.Directory.Exists(rawFolderName);
            if (!dirExist)
            {
                System.IO.Directory.CreateDirectory(rawFolderName);
            }

            var fileName = System.IO.Path.GetFileName(_newBomFilePath);
            var newFilePath = rawFolderName + "\\" + fileName;

            System.IO.File.Copy(_newBomFilePath, newFilePath, true);
        }

        #endregion
        private void OnButtonClick_SaveNewPlx(object sender, RoutedEventArgs e)
        {
            // Writes the same output as a revision save, but to a path the user chooses and
            // without copying the raw file.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "PLX File|*.plx";
            saveFileDialog.Title = "Save as *.PLX file";

            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SavePlxFile(saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Builds the output from _newComponentsList, refilled from the checked lists on each
        /// call, so saving twice after one compare writes the same components.
        /// </summary>
        private void SavePlxFile(string filePath)
        {
            // Output order is similar components, then new-only, then loaded-only, each group
            // included only if its box is checked.
            _newComponentsList.Clear();
            if (CheckBox_Similar.IsChecked == true)
                _newComponentsList.AddRange(_similarComponentList);
            if (CheckBox_NewBOM.IsChecked == true)
                _newComponentsList.AddRange(_newPlxOnlyComponentList);
            if (CheckBox_Master.IsChecked == true)
                _newComponentsList.AddRange(_currentPlxOnlyComponentList);

            // _newPlxFile is the same object as _plxFile, so clearing its boards empties the
            // loaded panel too; after a save, the panel holds only the rebuilt boards.
            _newPlxFile = _plxFile;
            _newPlxFile.Panel.Boards.Clear();

            //Create board list
            Dictionary<int, int> boardList = new Dictionary<int, int>();
            // Maps a running index to each distinct board id in order of first appearance; for ids
            // 3, 1, 3 it holds index 0 for board 3 and index 1 for board 1, so board 3 is written
            // first.
            int num = 0;
            foreach (PlxComponentViewModel comp in _newComponentsList)
            {
                var boardId = comp.BoardId;
                if (!boardList.ContainsValue(boardId))
                {
                    boardList.Add(num, boardId);
                    num += 1;
                }
            }

            //Save into new plx file
            foreach (KeyValuePair<int, int> boardKeyPair in boardList)
            {
                // create new board
                var newBoard = new PlxBoardViewModel();
                // Only the component list is set on each new board.
                newBoard.Components = new List<PlxComponentViewModel>();

                // Get board id
                var boardId = boardKeyPair.Value;

                // Add component to new board
                foreach (PlxComponentViewModel comp in _newComponentsList)
                {
                    // Scans all chosen components for each board and keeps their list order within
                    // that board.
                    if (comp.BoardId == boardId)
                    {
                        newBoard.Components.Add(comp);
                    }
                }
                _newPlxFile.Panel.Boards.Add(newBoard);
            }

            // The .eplx companion goes next to the .plx, with the same base name.
            _newPlxFile.SaveToFile(filePath);
            //create eplx extend file
            var directory = Path.GetDirectoryName(filePath);
            var savePath = directory + "\\" + Path.GetFileNameWithoutExtension(filePath) + ".eplx";
            _newPlxFile.SaveToEPlxFile(savePath);
            System.Windows.MessageBox.Show("Program save successfully to " + filePath + ".");
        }

        private void OnButtonClick_Load(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "PLX File|*.plx";
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Load from *.PLX file";

            System.Windows.Forms.DialogResult result = openFileDialog.ShowDialog();
            // Both OK and Yes count as confirming the dialog; if parsing fails, nothing new is
            // displayed.
            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
            {
                PlxFileParser plx = new PlxFileParser();
                // Stored before parsing; on success, LoadPlx replaces it with the parser's
                // RawPlxFile.
                _currentFilePath = openFileDialog.FileName;
                if (plx.LoadFromFile(_currentFilePath))
                {
                    LoadPlx(plx);
                }
            }
        }
    }
}
