/*
 * Loads a delimited text file into DataGrid_Plx, lets the user tag each column through an editable
 * combo box header, and turns the rows into PlxComponentViewModel entries that it passes to
 * OnPlxFileCompared. BrowseFile resets state and calls _readFile, which counts the widest line,
 * rebuilds the columns and fills the rows. Each later separator checkbox, split-option or
 * skip-line change runs _readFile again and carries the header choices over. Templates store
 * checkbox states, the custom separator, skip counts and header choices one value per line in an
 * .eht file, and LoadHeaderTemplate replays them. Converting runs convertValidate to collect and
 * count the chosen headers, then _readDataGrid parses every row, shows failing rows in a
 * PromptError dialog and decides whether the callback fires.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using EvtaRix.DataLayer;
using JPBusinessLayerM.Application;
using JPBusinessLayerM.Plx;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Data;

namespace TelviVio
{
    public partial class TelviVio : Window
    {
        /// <summary>
        /// Header texts chosen at the last validation, with "No." first; _readDataGrid uses them to
        /// build the error dialog columns.
        /// </summary>
        public static List<String> convertHeader;
        /// <summary>
        /// Column most recently created, either in addNewColumns or for the error dialog; it is
        /// reassigned on every iteration.
        /// </summary>
        private DataGridTextColumn newcol;
        private ComboBox headerComboBox = new ComboBox();
        private ComboBoxItem header = new ComboBoxItem();
        /// <summary>
        /// Widest split line plus one for the "No." column; LoadHeaderTemplate checks a template's
        /// header count against it.
        /// </summary>
        private int _maxColumnsNumber = 0;
        /// <summary>
        /// Characters passed to String.Split. Each Checked handler appends its character and each
        /// Unchecked handler removes one occurrence of it.
        /// </summary>
        private List<char> separatorList = new List<char>();
        /// <summary>
        /// Template lines that follow the six booleans: the separator text, the two skip counts,
        /// then one header entry per data column.
        /// </summary>
        private List<String> selectedHeaderList = new List<string>();
        /// <summary>
        /// Checkbox states in the order Space, Tab, Comma, Semicolon, Others, RemoveEntry; that is
        /// the order LoadHeaderTemplate reads them back.
        /// </summary>
        private List<Boolean> cbValueList = new List<bool>();
        private int skipfirstLineNo = 0;
        private int skiplastLineNo = 0;
        /// <summary>
        /// Header texts captured before a reload clears the grid, so _readFile can put them back on
        /// the new combo boxes.
        /// </summary>
        private List<String> dgHeaderList = new List<String>();
        /// <summary>
        /// True from the start of BrowseFile until its first load finishes. While it is set, the
        /// checkbox handlers and _SkipLine do nothing, and _readFile seeds space and comma and
        /// skips the header capture and restore.
        /// </summary>
        private Boolean firstTime = true;
        /// <summary>
        /// Set while a template is being applied, so reloads raised by its checkbox changes do not
        /// capture the current headers.
        /// </summary>
        private Boolean loadTemplate = false;
        /// <summary>
        /// Converted rows keyed by lower-cased reference designator, taking the text after the last
        /// ':' when there is one.
        /// </summary>
        private Dictionary<string, PlxComponentViewModel> _componentList;
        /// <summary>
        /// Distinct header texts other than "Reference Designator", numbered from 1 in column
        /// order; convertValidate uses it to detect repeated headers.
        /// </summary>
        private Dictionary<int, string> _componentExtraInfo;
        /// <summary>
        /// convertValidate sets this to 1 and adds one for every repeated header text, so 1 means
        /// no header is used twice.
        /// </summary>
        private Int32 Info_IsSelected = 0;
        /// <summary>
        /// Number of columns tagged "Reference Designator"; conversion and template saving require
        /// exactly 1.
        /// </summary>
        private Int32 RefDes_IsSelected = 0;
        private PromptError newWin;
        /// <summary>
        /// Grid column index of each convertHeader entry, 0 for "No."; it maps error flags back to
        /// cells of the row array.
        /// </summary>
        private List<int> convertHeaderPosition;
        private List<string> colData;
        /// <summary>
        /// Per-row "empty cell" flags. Index 0 is a false placeholder for the "No." column, and
        /// each tagged column appends one entry.
        /// </summary>
        private List<Boolean> containNull;
        private List<List<Boolean>> containNullList;
        /// <summary>
        /// Per-row "parse failed" flags, appended in step with containNull.
        /// </summary>
        private List<Boolean> conversionError;
        /// <summary>
        /// ErrorModel cells of the current row, shown in the error dialog when the row is rejected.
        /// </summary>
        private List<ErrorModel> Error;
        private List<List<ErrorModel>> ErrorList;
        /// <summary>
        /// Set by Continue_Click once the user confirms converting without the rejected rows; the
        /// convert handlers reset it first.
        /// </summary>
        private Boolean convertContinue = false;
        /// <summary>
        /// Path of the loaded data file. While it is empty, the checkbox and skip handlers do
        /// nothing.
        /// </summary>
        public static String FileName = "";
        public TelviVio()
        {
            InitializeComponent();
            _componentList = new Dictionary<string, PlxComponentViewModel>();
        }

        /// <summary>
        /// Cancels the close and hides the window instead, so this same instance keeps its file,
        /// grid, headers and callback and can be shown again.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Receives the component dictionary built by a successful conversion.
        /// </summary>
        public delegate void OnPlxFileComparedHandler(
            Dictionary<string, PlxComponentViewModel> componentList);

        /// <summary>
        ///     Called when [PLX file compared].
        /// </summary>
        /// <value>
        ///     The on PLX file compared.
        /// </value>
        public OnPlxFileComparedHandler OnPlxFileCompared { get; set; }

        /// <summary>
        /// Starts a fresh import. The component list and header memory are reset, and firstTime
        /// stays true so the checkbox changes below do not trigger reloads. If the dialog is
        /// cancelled, firstTime stays true and the checkbox handlers stay idle.
        /// </summary>
        public void BrowseFile()
        {
            _componentList = new Dictionary<string, PlxComponentViewModel>();
            firstTime = true;
            dgHeaderList = new List<String>();
            // A Windows Forms file dialog is used from this WPF window.
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = "Please select new BOM file.";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FileName = openFileDialog.FileName;
                FileInfo fileInfo = new System.IO.FileInfo(FileName);
                if (fileInfo.Exists)
                {
                    // Resets the checkboxes and skip counts to their defaults before the list is
                    // cleared, so that the space and comma seeded by _readFile match the checked
                    // boxes.
                    _checkBoxLineSkipInit();
                    separatorList.Clear();
                    _readFile(FileName, skipfirstLineNo, skiplastLineNo);
                    firstTime = false;
                }
                else
                {
                    MessageBox.Show("File doesn't exist.");
                }
            }
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            BrowseFile();
        }

        /// <summary>
        /// Removes both the columns and the rows, so _readFile can rebuild the grid from scratch.
        /// </summary>
        private void _clearDataGrid()
        {
            if (DataGrid_Plx != null)
            {
                DataGrid_Plx.Columns.Clear();
                DataGrid_Plx.Items.Clear();
            }
        }

        /// <summary>
        /// Sets the split options to their defaults: space and comma on, tab, semicolon and others
        /// off, empty entries removed, no lines skipped. A checkbox whose state changes raises its
        /// Checked or Unchecked handler, which edits separatorList and reloads whenever firstTime
        /// is false, for example during LoadHeaderTemplate.
        /// </summary>
        private void _checkBoxLineSkipInit()
        {
            Space.IsChecked = true;
            Tab.IsChecked = false;
            Comma.IsChecked = true;
            Semicolon.IsChecked = false;
            Others.IsChecked = false;
            RemoveEntry.IsChecked = true;
            firstlineSkip.Text = "0";
            skipfirstLineNo = 0;
            lastlineSkip.Text = "0";
            skiplastLineNo = 0;
            SeparatorInput.Text = "";
            if (firstTime)
            {
                _SkipLine();
            }
        }

        /// <summary>
        /// Reads the text of every header combo box after the "No." column into the list, in column
        /// order. Because the combo box is editable, the text can be a typed value as well as a
        /// listed item.
        /// </summary>
        private void _readDGHeader(List<String> header)
        {
            ComboBox cb = new ComboBox();
            ComboBoxItem headerText = new ComboBoxItem();
            DataGridColumnHeader dch;
            String headerItem;
            foreach (DataGridColumn dc in DataGrid_Plx.Columns.Skip(1))
            {
                dch = GetColumnHeaderFromColumn(dc);
                // The header is reached through its rendered DataGridColumnHeader, found by
                // GetColumnHeaderFromColumn.
                cb = (ComboBox)dch.Column.Header;

                headerItem = cb.Text;
                header.Add(headerItem);
            }
        }

        /// <summary>
        /// Puts saved header texts back on the rebuilt columns by position, with list entry i going
        /// to grid column i+1. The list is first padded with "--Select--" to at least the column
        /// count, so new columns beyond the saved ones get the default. Example: 3 saved headers
        /// and a grid of "No." plus 5 columns pad the list to 6 entries, and columns 4 and 5 read
        /// "--Select--".
        /// </summary>
        private void _LoadDGHeader(List<String> header)
        {
            int i = 0;
            while (header.Count < DataGrid_Plx.Columns.Count)
            {
                header.Add("--Select--");
            }
            foreach (DataGridColumn dc in DataGrid_Plx.Columns.Skip(1))
            {
                ComboBox cb = new ComboBox();
                cb = (ComboBox)dc.Header;
                if (header[i] != "--Select--")
                {
                    cb.Text = header[i];
                }
                else
                {
                    cb.Text = "--Select--";
                }
                i++;
            }
        }

        /// <summary>
        ///     This function is to read the selected BOM file from the UI.
        /// </summary>
        /// <param name="filename"></param>
        private void _readFile(string filename, int skipfirstLineNumber, int skiplastLineNumber)
        {
            // On an ordinary reload the current header choices must be saved before _clearDataGrid
            // destroys the combo boxes that hold them.
            if (!firstTime && !loadTemplate)
            {
                dgHeaderList.Clear();
                _readDGHeader(dgHeaderList);
            }
            _clearDataGrid();
            try
            {
                // On the first load the list is seeded to match the Space and Comma boxes that
                // _checkBoxLineSkipInit checked.
                if (firstTime)
                {
                    separatorList.Add(' ');
                    separatorList.Add(',');
                }
                // One extra column for the "No." line counter. The columns are built before the
                // rows because each column binds to an index of the row array.
                _maxColumnsNumber = readMaxColumns(filename, separatorList) + 1;
                addNewColumns(_maxColumnsNumber);
                readAllLines(filename, separatorList, _maxColumnsNumber, skipfirstLineNumber, skiplastLineNumber);
                // Restores the captured headers. During a template load this list holds the
                // headers from before the template was applied, and the template overrides them
                // afterwards.
                if (!firstTime)
                {
                    _LoadDGHeader(dgHeaderList);
                }
            }
            catch (Exception ex)
            {
                String MessageText = "Failed to load from file " + filename + " : " + ex.Message;
                MessageBox.Show(MessageText);
            }
        }

        /// <summary>
        /// Creates maxColNumber columns. Column 0 is the plain "No." column. Each other column gets
        /// an editable combo box header with a fixed list of tags, so the user can also type a
        /// custom header, which conversion stores as an extra property.
        /// </summary>
        private void addNewColumns(int maxColNumber)
        {
            for (int i = 0; i < maxColNumber; i++)
            {
                newcol = new DataGridTextColumn();
                headerComboBox = new ComboBox();
                headerComboBox.IsEditable = true;
                headerComboBox.MinWidth = 120;
                if (i == 0)
                {
                    newcol.Header = "No.";
                }
                else
                {
                    header = new ComboBoxItem();
                    header.Content = "--Select--";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "X (micron)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "X (mils)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "X (inches)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "X (millimeters)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Y (micron)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Y (mils)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Y (inches)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Y (millimeters)";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Board No.";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Orientation";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Part Number";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Reference Designator";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Machine";
                    headerComboBox.Items.Add(header);
                    header = new ComboBoxItem();
                    header.Content = "Shape Code";
                    headerComboBox.Items.Add(header);
                    // Selecting "--Select--" makes the header text the value that every reader
                    // treats as an unassigned column.
                    headerComboBox.SelectedItem = (ComboBoxItem)headerComboBox.Items[0];
                    newcol.Header = headerComboBox;
                }
                DataGrid_Plx.Columns.Add(newcol);
                // The binding path "[i]" indexes the string[] row item, so column i shows word i-1
                // of the line, or the counter when i is 0.
                newcol.Binding = new System.Windows.Data.Binding("[" + i.ToString() + "]");
            }
        }

        /// <summary>
        /// Returns the largest token count of any line in the whole file, splitting with the same
        /// separators and empty-entry option as readAllLines. Skipped lines are counted too.
        /// Example: "R1, 10, 20" split on space and comma gives 3 words with RemoveEmptyEntries,
        /// and 5 without it because of the empty strings between ", ". An empty file gives 0,
        /// leaving only the "No." column.
        /// </summary>
        private int readMaxColumns(string filename, List<char> separatorList)
        {
            string[] lineOfData = File.ReadAllLines(filename);
            String[] words;
            int maxElements = 0;
            int columns;
            foreach (var line in lineOfData)
            {
                columns = 0;
                if (RemoveEntry.IsChecked == true)
                {
                    words = line.Split(separatorList.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    words = line.Split(separatorList.ToArray(), StringSplitOptions.None);
                }
                foreach (var word in words)
                {
                    columns++;
                }
                if (maxElements < columns)
                {
                    maxElements = columns;
                }
            }
            return maxElements;
        }

        /// <summary>
        /// Fills the grid with one string[] per kept line: slot 0 holds a 1-based counter and the
        /// following slots hold the split words. Slots beyond the line's word count stay null.
        /// </summary>
        private void readAllLines(string filename, List<char> separatorList, int MaxColNumber, int skipfirstLineNumber,
                                  int skiplastLineNumber)
        {
            string[] lineOfData = File.ReadAllLines(filename);
            String[] words;
            String[] tempWords;
            int lineCounter = 1;

            lineOfData = lineOfData.Skip(skipfirstLineNumber).ToArray();
            lineOfData = lineOfData.Take(lineOfData.Length - skiplastLineNumber).ToArray();

            foreach (var line in lineOfData)
            {
                int addIndex = 0;

                tempWords = new String[MaxColNumber];
                if (RemoveEntry.IsChecked == true)
                {
                    words = line.Split(separatorList.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    words = line.Split(separatorList.ToArray(), StringSplitOptions.None);
                }


                // The counter numbers kept lines only, so it does not match the line number in the
                // file when leading lines are skipped.
                tempWords[addIndex] = lineCounter.ToString();
                addIndex++;
                foreach (var word in words)
                {
                    // MaxColNumber comes from readMaxColumns over the same file and options, so a
                    // line yields at most MaxColNumber-1 words, which fit after slot 0.
                    if (addIndex <= MaxColNumber && word != null)
                    {
                        tempWords[addIndex] = word;
                        addIndex++;
                    }
                }
                lineCounter++;
                // Rows are stored as raw string arrays; _readDataGrid casts the items back to
                // String[].
                DataGrid_Plx.Items.Add(tempWords);
            }
        }

        /// <summary>
        /// Adds a space separator and reloads. Only once a file has been loaded and the first load
        /// has finished.
        /// </summary>
        private void Space_Checked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                separatorList.Add(' ');
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        /// <summary>
        /// Removes one space from the separators and reloads. When the custom separator box is
        /// empty, Others is also unchecked.
        /// </summary>
        private void Space_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                if (separatorList.Count != 0)
                {
                    separatorList.Remove(' ');
                }
                else
                {
                    separatorList = new List<char>();
                }
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
                if (string.IsNullOrEmpty(SeparatorInput.Text))
                {
                    Others.IsChecked = false;
                }
            }
        }

        private void Tab_Checked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                separatorList.Add('\t');
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        private void Tab_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                separatorList.Remove('\t');
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        private void Comma_Checked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                separatorList.Add(',');
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        private void Comma_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                separatorList.Remove(',');
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        private void Semicolon_Checked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                separatorList.Add(';');
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        private void Semicolon_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                separatorList.Remove(';');
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        /// <summary>
        /// The custom separator text must be a single character for Convert.ToChar. With no text
        /// entered, Space is checked instead, and Space_Checked adds a space and reloads if Space
        /// was not already checked.
        /// </summary>
        private void Others_Checked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                if (!string.IsNullOrWhiteSpace(SeparatorInput.Text))
                {
                    separatorList.Add(System.Convert.ToChar(SeparatorInput.Text));
                    _readFile(FileName, skipfirstLineNo, skiplastLineNo);
                }
                else
                {
                    Space.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Removes the custom separator character. With an empty box, Space is unchecked instead,
        /// which removes a space through Space_Unchecked.
        /// </summary>
        private void Others_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                if (!string.IsNullOrWhiteSpace(SeparatorInput.Text))
                {
                    separatorList.Remove(System.Convert.ToChar(SeparatorInput.Text));
                    _readFile(FileName, skipfirstLineNo, skiplastLineNo);
                }
                else
                {
                    Space.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Toggling empty-entry removal changes how many words a line splits into, so the columns
        /// and rows are rebuilt.
        /// </summary>
        private void RemoveEntry_Checked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        private void RemoveEntry_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime)
            {
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        private void SkipLine_Click(object sender, RoutedEventArgs e)
        {
            _SkipLine();
        }

        /// <summary>
        /// Reads both skip counts from their text boxes and reloads with them. It does nothing
        /// while either box is empty, no file is loaded, or the first load is still in progress.
        /// </summary>
        private void _SkipLine()
        {
            if (!string.IsNullOrEmpty(FileName) && !firstTime &&
                !string.IsNullOrEmpty(firstlineSkip.Text) && !string.IsNullOrEmpty(lastlineSkip.Text))
            {
                skipfirstLineNo = System.Convert.ToInt32(firstlineSkip.Text);
                skiplastLineNo = System.Convert.ToInt32(lastlineSkip.Text);
                _readFile(FileName, skipfirstLineNo, skiplastLineNo);
            }
        }

        /// <summary>
        ///     This is to ensure that the SelectLineTextBox are allowed to key-in digits only.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void firstlineSkip_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Cancels the typed input unless every character is a digit or a control character.
            e.Handled = !TextBoxTextAllowed(e.Text);
        }

        /// <summary>
        /// Array.TrueForAll returns true for an empty array, so an empty composition is accepted.
        /// Example: "12" passes and "1a" is rejected.
        /// </summary>
        private bool TextBoxTextAllowed(String p)
        {
            return Array.TrueForAll<Char>(p.ToCharArray(), delegate(Char c) { return Char.IsDigit(c) || Char.IsControl(c); });
        }

        /// <summary>
        /// Saves the current split settings and header tags as a template, but only when validation
        /// finds exactly one Reference Designator column and no repeated header. The template list
        /// is refilled afterwards, whether the save dialog was confirmed or cancelled.
        /// </summary>
        private void SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            selectedHeaderList.Clear();
            cbValueList.Clear();
            if (!string.IsNullOrEmpty(FileName))
            {
                // Resets the counters, because convertValidate increments RefDes_IsSelected
                // without resetting it.
                init_ComboboxSelected();
                convertValidate();

                if (Info_IsSelected == 1 && RefDes_IsSelected == 1)
                {
                    initPath(ConfigReader.Instance.Config.CadConvertorTemplatePath);
                    addTemplateList();
                    System.Windows.Forms.SaveFileDialog SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
                    SaveFileDialog.InitialDirectory = ConfigReader.Instance.Config.CadConvertorTemplatePath + "\\";
                    SaveFileDialog.Filter = "HeaderTemplate File|*.eht";
                    SaveFileDialog.Title = "Save as *.eht file";
                    if (SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        saveTemplate(SaveFileDialog.FileName, selectedHeaderList, cbValueList);
                    }
                    LoadTemplate_CB.Items.Clear();
                    LoadTemplate();
                }
                else
                {
                    MessageBox.Show("Invalid Template");
                }
            }
        }

        /// <summary>
        /// Makes sure the template folder exists. Creation errors are swallowed, so the save dialog
        /// still opens, and the path is returned unchanged.
        /// </summary>
        private string initPath(string path)
        {
            try
            {
                if (!(Directory.Exists(path)))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception) {/*Ignore the template folder creation error*/}
            return path;
        }

        /// <summary>
        /// Builds the template content in file order: six checkbox states, then the separator text
        /// ("empty" if none), the first and last skip counts ("0" if blank), then one entry per
        /// data column.
        /// </summary>
        private void addTemplateList()
        {
            cbValueList.Add(Space.IsChecked.Value);
            cbValueList.Add(Tab.IsChecked.Value);
            cbValueList.Add(Comma.IsChecked.Value);
            cbValueList.Add(Semicolon.IsChecked.Value);
            cbValueList.Add(Others.IsChecked.Value);
            cbValueList.Add(RemoveEntry.IsChecked.Value);

            if (!string.IsNullOrEmpty(SeparatorInput.Text))
            {
                selectedHeaderList.Add(SeparatorInput.Text);
            }
            else
            {
                selectedHeaderList.Add("empty");
            }
            if (!string.IsNullOrEmpty(firstlineSkip.Text))
            {
                selectedHeaderList.Add(firstlineSkip.Text);
            }
            else
            {
                selectedHeaderList.Add("0");
            }
            if (!string.IsNullOrEmpty(lastlineSkip.Text))
            {
                selectedHeaderList.Add(lastlineSkip.Text);
            }
            else
            {
                selectedHeaderList.Add("0");
            }
            _readDataGridHeader(selectedHeaderList);
        }

        /// <summary>
        /// Appends each data column's header text to selectedHeaderList, writing "0" for an
        /// unassigned column so _LoadDataGridHeader can tell it apart.
        /// </summary>
        private void _readDataGridHeader(List<String> header)
        {
            ComboBox cb = new ComboBox();
            ComboBoxItem headerText = new ComboBoxItem();
            DataGridColumnHeader dch;
            String headerItem;
            foreach (DataGridColumn dc in DataGrid_Plx.Columns.Skip(1))
            {
                dch = GetColumnHeaderFromColumn(dc);
                cb = (ComboBox)dch.Column.Header;
                headerItem = cb.Text;
                if (headerItem != "--Select--")
                {
                    selectedHeaderList.Add(headerItem);
                }
                else
                {
                    selectedHeaderList.Add("0");
                }
            }
        }

        /// <summary>
        /// Writes the booleans, then the text lines, one value per line. StreamWriter opened this
        /// way replaces an existing file.
        /// </summary>
        private void saveTemplate(string filename, List<String> headerTemplateList, List<bool> cbBoolList)
        {
            using (StreamWriter file = new StreamWriter(filename))
            {
                foreach (var item in cbBoolList)
                {
                    // Written as lowercase literals because LoadHeaderTemplate compares against
                    // "true" and "false" exactly, and bool.ToString would give "True" and "False".
                    if ((bool) item)
                    {
                        file.WriteLine("true");
                    }
                    else
                    {
                        file.WriteLine("false");
                    }
                }
                foreach (var line in headerTemplateList)
                {
                    file.WriteLine(line);
                }
            }
        }

        /// <summary>
        /// Clears first so repeated Loaded events do not duplicate the entries.
        /// </summary>
        private void LoadTemplate_CB_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTemplate_CB.Items.Clear();
            LoadTemplate();
        }

        /// <summary>
        /// Lists the .eht file names in the configured template folder after a "--Select--"
        /// placeholder. Only names are stored, and Load_Click adds the folder back. A missing
        /// folder makes GetFiles throw, which is reported and leaves just the placeholder.
        /// </summary>
        private void LoadTemplate()
        {
            try
            {
                LoadTemplate_CB.Items.Add("--Select--");
                LoadTemplate_CB.SelectedItem = "--Select--";
                string[] files = Directory.GetFiles(ConfigReader.Instance.Config.CadConvertorTemplatePath, "*.eht");
                foreach (string subdir in files)
                {
                    LoadTemplate_CB.Items.Add(Path.GetFileName(subdir));
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Unable to load template: " + ex.Message);
            }
        }

        /// <summary>
        /// Applies the selected template, but only if it is not the placeholder, the file exists
        /// and a data file is already loaded; loadTemplate is cleared once it finishes.
        /// </summary>
        private void Load_Click(object sender, RoutedEventArgs e)
        {
            string stringSelected = LoadTemplate_CB.SelectedItem.ToString();
            string fileName = ConfigReader.Instance.Config.CadConvertorTemplatePath + "\\" + stringSelected;
            FileInfo fileInfo = new System.IO.FileInfo(fileName);
            if (stringSelected != "--Select--")
            {
                if (fileInfo.Exists)
                {
                    if (!string.IsNullOrEmpty(FileName))
                    {
                        LoadHeaderTemplate(fileName);
                        loadTemplate = false;
                    }
                }
                else
                {
                    MessageBox.Show("File doesn't exist.");
                }
            }
        }

        /// <summary>
        /// Replays a template. The lines are read by fixed position: 0-5 checkbox states, 6
        /// separator text, 7-8 skip counts, 9 onward column headers. A file too short for these
        /// indices throws IndexOutOfRangeException, which is caught and reported.
        /// </summary>
        private void LoadHeaderTemplate(string filename)
        {
            loadTemplate = true;
            List<String> headerTemplateList = new List<String>();
            int templateColumns = 1;
            // Resets to defaults first; with a file loaded, each checkbox that changes state
            // reloads the grid through its handler.
            _checkBoxLineSkipInit();
            List <CheckBox> cbList = new List<CheckBox>();
            cbList.Add(Space);
            cbList.Add(Tab);
            cbList.Add(Comma);
            cbList.Add(Semicolon);
            cbList.Add(Others);
            cbList.Add(RemoveEntry);
            try
            {
                var lineOfTemplate = File.ReadAllLines(filename);
                // The separator text is set before the checkboxes, so Others_Checked finds the
                // character when the Others box is turned on.
                if (lineOfTemplate[6] != "empty")
                {
                    SeparatorInput.Text = lineOfTemplate[6];
                }
                else
                {
                    SeparatorInput.Text = null;
                }
                // Each box whose state changes fires its handler, which edits separatorList and
                // reloads. A line that is neither "true" nor "false" leaves the default state.
                for (int iClean = 0; iClean < 6; iClean++)
                {
                    if (lineOfTemplate[iClean] == "true")
                    {
                        cbList[iClean].IsChecked = true;
                    }
                    else if (lineOfTemplate[iClean] == "false")
                    {
                        cbList[iClean].IsChecked = false;
                    }
                }

                firstlineSkip.Text = lineOfTemplate[7];
                lastlineSkip.Text = lineOfTemplate[8];
                // Reloads with the template's skip counts, after which _maxColumnsNumber reflects
                // the template's separators.
                _SkipLine();
                foreach (var word in lineOfTemplate.Skip(9))
                {
                    headerTemplateList.Add(word);
                    templateColumns++;
                }
                // templateColumns is 1 plus the number of header lines, so the template may not
                // name more columns than the grid has. Example: a grid of "No." plus 5 columns
                // gives 6; a template with 5 headers gives 6 and is applied, one with 6 gives 7
                // and is rejected.
                if (templateColumns <= _maxColumnsNumber)
                {
                    _LoadDataGridHeader(headerTemplateList);
                }
                else
                {
                    MessageBox.Show("Invalid Template");
                }
            }
            catch (Exception ex)
            {
                String MessageText = "Failed to load from file " + filename + " : " + ex.Message;
                MessageBox.Show(MessageText);
            }
        }

        /// <summary>
        /// Applies template headers by position. "0" or a missing entry selects "--Select--", and
        /// any other text is set as the combo box text. Unlike _LoadDGHeader, the list is not
        /// padded.
        /// </summary>
        private void _LoadDataGridHeader(List<String> header)
        {
            int i = 0;
            foreach (DataGridColumn dc in DataGrid_Plx.Columns.Skip(1))
            {
                ComboBox cb = new ComboBox();
                cb = (ComboBox)dc.Header;
                if (i < header.Count)
                {
                    if (header[i] != "0")
                    {
                        cb.Text = header[i];
                    }
                    else
                    {
                        cb.SelectedItem = (ComboBoxItem)cb.Items[0];
                    }
                }
                else
                {
                    cb.SelectedItem = (ComboBoxItem)cb.Items[0];
                }
                i++;
            }
        }

        /// <summary>
        /// This function is to obtain the column header as it does not support ItemContainerGenerator.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private DataGridColumnHeader GetColumnHeaderFromColumn(DataGridColumn column)
        {
            List<DataGridColumnHeader> columnHeaders = GetVisualChildCollection<DataGridColumnHeader>(DataGrid_Plx);

            foreach (DataGridColumnHeader columnHeader in columnHeaders)
            {
                if (columnHeader.Column == column)
                {
                    return columnHeader;
                }
            }

            return null;
        }

        ///<summary>
        /// This function is for getting the class descendant. 
        /// Helper function to get visual child from the original GetVisualChildCollection.
        /// It recursively go thought WPF tree to obtain the desired UI visual elements
        /// </summary>
        ///<param name="parent">It is likely the UI component</param>
        ///<typeparam name="T">A UI visual animation </typeparam>
        public List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        private void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                else if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        /// <summary>
        /// Convert_Click_MergeToMaster function is to merge and replace the new BOM into the existing machine BOM.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Convert_Click_MergeToMaster(object sender, RoutedEventArgs e)
        {
            convertContinue = false;
            init_ComboboxSelected();
            convertValidate();
            if (RefDes_IsSelected == 1 && Info_IsSelected == 1)
            {
                if (_readDataGrid())
                {
                    OnPlxFileCompared(_componentList);
                }
            }
            else
            {
                MessageBox.Show("Invalid Format.");
            }
            
        }

        /// <summary>
        /// Convert_Click_GetThis function is to clear the existing machine BOM and replace it with the new BOM.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Convert_Click_GetThis(object sender, RoutedEventArgs e)
        {
            _componentList.Clear();
            convertContinue = false;
            init_ComboboxSelected();
            convertValidate();
            if (RefDes_IsSelected == 1 && Info_IsSelected == 1)
            {
                if (_readDataGrid())
                {
                    OnPlxFileCompared(_componentList);
                }
            }
            else
            {
                MessageBox.Show("Invalid Format.");
            }
        }

        /// <summary>
        /// Function is to validate the headers. Determine whether which is a valid and invalid combo box header.
        /// It also include number of required header during conversion.
        /// </summary>
        private void convertValidate()
        {
            convertHeader = new List<string>();
            convertHeaderPosition = new List<int>();
            int position = 1;
            ComboBox cb = new ComboBox();
            ComboBoxItem headerText = new ComboBoxItem();
            convertHeader.Add("No.");
            convertHeaderPosition.Add(0);
            int uniqueCol = 0;
            Info_IsSelected = 1;
            _componentExtraInfo = new Dictionary<int, string>();
            foreach (DataGridColumn dc in DataGrid_Plx.Columns.Skip(1))
            {
                DataGridColumnHeader dch = GetColumnHeaderFromColumn(dc);
                cb = (ComboBox)dch.Column.Header;

                var columnHeaderText = cb.Text;

                if (columnHeaderText != "--Select--")
                {
                    convertHeader.Add(columnHeaderText);
                    convertHeaderPosition.Add(position);
                    switch (columnHeaderText)
                    {
                        case "Reference Designator":
                            RefDes_IsSelected++;
                            break;
                        case "":
                            break;
                        default:
                            if (_componentExtraInfo.ContainsValue(columnHeaderText))
                            {
                                Info_IsSelected++;
                            }
                            else
                            {
                                uniqueCol++;
                                _componentExtraInfo.Add(uniqueCol, columnHeaderText);
                            }
                            break;
                    }
                }
                position++;
            }
        }

        /// <summary>
        /// Resets both validation counters; it must run before convertValidate.
        /// </summary>
        private void init_ComboboxSelected()
        {
            RefDes_IsSelected = 0;
            Info_IsSelected = 0;
        }

        /// <summary>
        /// This function is to read the data grid when the convert button is clicked.
        /// </summary>
        private bool _readDataGrid()
        {
            String value;
            // Factors to microns: 1 mil = 25.4, 1 inch = 25400, 1 mm = 1000.
            double mil2micron = 25.4;
            double inch2micron = 25400.0;
            double milli2micron = 1000.0;
            double numberHolderDll = 0.0;
            double numberHolderDlw = 0.0;
            int counter = 0;
            containNullList = new List<List<Boolean>>();
            ErrorList = new List<List<ErrorModel>>();
            int errorRow = 0;
            foreach (String[] line in (System.Collections.IEnumerable)DataGrid_Plx.Items)
            {
                var comp = new Component();
                containNull = new List<Boolean>() { false };
                conversionError = new List<Boolean>() { false };
                Error = new List<ErrorModel>();
                var extendProperties = new ExtendProperties();
                // Defaults kept when the file has no Machine or Shape Code column; DeviceType is
                // always this value.
                comp.DeviceType = "n0000";
                comp.Machine = "mc-1";
                comp.Shape = "Shape";
                // Each tagged column appends one flag to containNull and one to conversionError,
                // in column order, so index j lines up with convertHeaderPosition[j] in the error
                // loop below.
                foreach (DataGridColumn dc in DataGrid_Plx.Columns.Skip(1))
                {
                    ComboBox cb = new ComboBox();
                    cb = (ComboBox)dc.Header;

                    value = cb.Text;
                    switch (value)
                    {
                        case "X (micron)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                // double.TryParse uses the current culture. Convert.ToInt32 rounds
                                // half to even, so a half-micron value goes to the nearest even
                                // integer.
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDll))
                                {
                                    comp.X = System.Convert.ToInt32(numberHolderDll);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "X (mils)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDll))
                                {
                                    // Example: "12.5" mils becomes 317.5 microns and then 318.
                                    numberHolderDll *= mil2micron;
                                    comp.X = System.Convert.ToInt32(numberHolderDll);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "X (inches)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDll))
                                {
                                    // Example: "0.5" inches becomes 12700 microns.
                                    numberHolderDll *= inch2micron;
                                    comp.X = System.Convert.ToInt32(numberHolderDll);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "X (millimeters)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDll))
                                {
                                    numberHolderDll *= milli2micron;
                                    comp.X = System.Convert.ToInt32(numberHolderDll);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Y (micron)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDlw))
                                {
                                    comp.Y = System.Convert.ToInt32(numberHolderDlw);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Y (mils)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDlw))
                                {
                                    numberHolderDlw *= mil2micron;
                                    comp.Y = System.Convert.ToInt32(numberHolderDlw);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Y (inches)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDlw))
                                {
                                    numberHolderDlw *= inch2micron;
                                    comp.Y = System.Convert.ToInt32(numberHolderDlw);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Y (millimeters)":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderDlw))
                                {
                                    numberHolderDlw *= milli2micron;
                                    comp.Y = System.Convert.ToInt32(numberHolderDlw);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        // The board number is only checked to be an integer. The value is not
                        // stored on the component, and a failed parse counts as a conversion
                        // error.
                        case "Board No.":
                            try
                            {
                                if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                                {
                                    String ConvertHolderBdN = line[dc.DisplayIndex];
                                    System.Convert.ToInt32(ConvertHolderBdN);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(true);
                                    conversionError.Add(false);
                                }
                            }
                            catch (Exception)
                            {
                                containNull.Add(false);
                                conversionError.Add(true);
                            }

                            break;
                        case "Orientation":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                double numberHolderOr = 0.0;
                                if (double.TryParse(line[dc.DisplayIndex], out numberHolderOr))
                                {
                                    // Fractional angles are rounded to the nearest integer in the
                                    // same way.
                                    comp.Orientation = System.Convert.ToInt32(numberHolderOr);
                                    containNull.Add(false);
                                    conversionError.Add(false);
                                }
                                else
                                {
                                    containNull.Add(false);
                                    conversionError.Add(true);
                                }
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Part Number":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                comp.PartNumber = line[dc.DisplayIndex];
                                containNull.Add(false);
                                conversionError.Add(false);
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Reference Designator":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                comp.ReferenceDesignator = line[dc.DisplayIndex];
                                containNull.Add(false);
                                conversionError.Add(false);
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Machine":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                comp.Machine = line[dc.DisplayIndex];
                                containNull.Add(false);
                                conversionError.Add(false);
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;

                        case "Shape Code":
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                comp.Shape = line[dc.DisplayIndex];
                                containNull.Add(false);
                                conversionError.Add(false);
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;
                        // Unassigned and empty headers add no flags and no data.
                        case "--Select--":
                            break;
                        case "":
                            break;
                        // Any other header is a custom one typed by the user; its cell is kept as
                        // an extra property under that header text.
                        default:
                            if (!string.IsNullOrEmpty(line[dc.DisplayIndex]))
                            {
                                var extendProperty = new ExtendProperty();
                                extendProperty.Header = value;
                                extendProperty.Value = line[dc.DisplayIndex];
                                extendProperties.ExtendPropertiesList.Add(extendProperty);
                                containNull.Add(false);
                                conversionError.Add(false);
                            }
                            else
                            {
                                containNull.Add(true);
                                conversionError.Add(false);
                            }
                            break;
                    }
                }
                comp.ExtendProperties = extendProperties;
                // The secondary designator starts as a copy of the first.
                comp.ReferenceDesignator2 = comp.ReferenceDesignator;

                // A rejected row keeps only the "No." cell and the tagged cells, paired with their
                // parse-error flags, to match the dialog columns built from convertHeader.
                if (containNull.Contains(true) || conversionError.Contains(true))
                {
                    if (conversionError.Contains(true))
                    {
                        errorRow++;
                    }
                    colData = new List<string>();
                    for (int i = 0; i < line.Count(); i++)
                    {
                        for (int j = 0; j < convertHeaderPosition.Count; j++)
                        {
                            if (i == convertHeaderPosition[j])
                            {
                                Error.Add(new ErrorModel(conversionError[j], line[i]));
                                break;
                            }
                        }
                    }
                    if (Error.Count != 0)
                    {
                        if (containNull.Contains(true) || conversionError.Contains(true))
                        {
                            ErrorList.Add(Error);
                        }
                    }
                    containNullList.Add(containNull);
                }
                // Only rows with no empty tagged cell and no parse error become components.
                if (!containNull.Contains(true) && !conversionError.Contains(true))
                {
                    try
                    {
                        // 20120207 - to convert ReferenceDesignator to small letters for easier comparison
                        string searchKey = comp.ReferenceDesignator;
                        // The key is lower-cased and cut after the last ':', for example "1:R12"
                        // becomes "r12". Dictionary.Add throws on a repeated key; the exception is
                        // caught, so the later row is dropped after it has already used up a
                        // NumberId.
                        searchKey = searchKey.ToLower();
                        if (searchKey.Contains(':'))
                        {
                            // 20130501 - remove the Board No
                            searchKey = searchKey.Substring(searchKey.LastIndexOf(':') + 1);
                        }
                        var plxComponentViewModel = new PlxComponentViewModel(new PlxComponent { Component = comp })
                        {
                            // NumberId numbers the accepted rows from 1; every component gets
                            // board 1.
                            NumberId = ++counter,
                            BoardId = 1
                        };
                        _componentList.Add(searchKey, plxComponentViewModel);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            // Builds the error dialog with one column per header in convertHeader. Column i binds
            // to the i-th ErrorModel of a row, and its cell background passes the same ErrorModel
            // through GirdBackgroundConverter.
            if (ErrorList.Count != 0)
            {
                newWin = new PromptError();
                newWin.Continue.Click += Continue_Click;
                newWin.Cancel.Click += Cancel_Click;
                for (int iCounter = 0; iCounter < convertHeader.Count; iCounter++)
                {
                    newcol = new DataGridTextColumn();
                    newcol.Header = convertHeader[iCounter];
                    newcol.Binding = new System.Windows.Data.Binding("[" + iCounter.ToString() + "]");
                    newWin.ErrorData.Columns.Add(newcol);
                    var setter = new Setter();
                    setter.Property = BackgroundProperty;
                    var b = new Binding("[" + iCounter.ToString() + "]")
                    {
                        Mode = BindingMode.Default,
                        Converter = new GirdBackgroundConverter()
                    };
                    setter.Value = b;
                    var style = new Style();
                    style.TargetType = typeof(DataGridCell);
                    style.Setters.Add(setter);
                    newcol.CellStyle = style;
                }
                newWin.ErrorData.ItemsSource = ErrorList;
                newWin.Message.Text = "These rows failed to convert due to insuficient data or invalid format.";
                // Blocks until Continue (confirmed) or Cancel closes the dialog. Closing it any
                // other way leaves convertContinue false.
                newWin.ShowDialog();
                if (convertContinue)
                {
                    // 20130623 - do not mess up with machine bom if there is no component list
                    if (_componentList.Count() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        MessageBox.Show("No component list.");
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only a Yes answer sets the flag and closes the dialog; No leaves the dialog open.
        /// </summary>
        void Continue_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.DialogResult dialogResult =
                System.Windows.Forms.MessageBox.Show("Convert without these rows?", "Confirmation",
                                                     System.Windows.Forms.MessageBoxButtons.YesNo);
            if (dialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                convertContinue = true;
                newWin.Close();
            }
        }

        /// <summary>
        /// Closes without setting convertContinue, so _readDataGrid returns false and the callback
        /// is not invoked.
        /// </summary>
        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            newWin.Close();
        }
    }
}
