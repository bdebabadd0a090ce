/*
 * Loads a delimited text file into DataGrid_Plx and lets the user pick separator characters, skip
 * leading and trailing lines, and map each column's editable header to "Reference Designator" or
 * another field name. Each separator, skip or remove-entries change calls _readFile again, which
 * reads the current header choices into dgHeaderList before rebuilding the grid and puts them back
 * afterwards. The flags firstTime and loadTemplate keep the checkbox handlers from reloading, or
 * from reading headers, while Browse_Click or LoadHeaderTemplate set the controls. Settings and
 * header choices can be saved to and loaded from .eht template files in the configured template
 * folder. Convert_Click validates the mapping, turns complete rows into a dictionary keyed by
 * designator, shows incomplete rows in a PromptError window, and passes the result to
 * OnePlxFileConverted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Media;
using System.Windows.Input;
using System.Windows.Media;
using JPBusinessLayerM.Application;
using TelviVio;

namespace PluginEPlxConvertor
{
	/// <summary>
	/// Interaction logic for ePlxConvertor.xaml
	/// </summary>
	public partial class EPlxConvertor : Window
	{
		/// <summary>
		/// Scratch objects that addNewColumns replaces on every loop pass; newcol is also reused
		/// when the error grid's columns are built.
		/// </summary>
		private ComboBox headerComboBox = new ComboBox();
		private ComboBoxItem header = new ComboBoxItem();
		private DataGridTextColumn newcol
;
		/// <summary>
		/// Width of the widest split line plus one for the leading "No." column, so a file whose
		/// widest line splits into 4 fields gives 5.
		/// </summary>
		private int _maxColumnsNumber = 0;
		/// <summary>
		/// Characters passed to string.Split; the checkbox handlers add and remove entries one at a
		/// time, so the list mirrors the ticked boxes.
		/// </summary>
		private List<char> separatorList = new List<char>();
        /// <summary>
        /// Template lines written after the six checkbox values: separator text, the two skip
        /// counts, then one header per data column.
        /// </summary>
        private List<string> selectedHeaderList = new List<string>();
        /// <summary>
        /// Six values in the fixed order Space, Tab, Comma, Semicolon, Others, RemoveEntry, which
        /// LoadHeaderTemplate reads back by position.
        /// </summary>
        private List<bool> cbValueList = new List<bool>();
        private string _fileName = "";
        /// <summary>
        /// Header texts of the data columns, kept across a grid rebuild so the user's mapping
        /// survives a separator or skip change.
        /// </summary>
        private List<string> dgHeaderList = new List<string>();
        /// <summary>
        /// Line counts dropped from the start and end of the file; only _SkipLine and
        /// _checkBoxLineSkipInit change them.
        /// </summary>
        private int skipfirstLineNo = 0;
        private int skiplastLineNo = 0;

        /// <summary>
        /// True while Browse_Click resets the controls, so the checkbox handlers and _SkipLine do
        /// not reload the file halfway through.
        /// </summary>
        private bool firstTime;
        /// <summary>
        /// True while a template is applied, so _readFile does not overwrite dgHeaderList with the
        /// headers being replaced.
        /// </summary>
        private bool loadTemplate;
		/// <summary>
		/// Number of columns mapped to "Reference Designator"; validation passes only when it is
		/// exactly 1.
		/// </summary>
		private int RefDes_IsSelected = 0;
		/// <summary>
		/// convertValidate starts this at 1 and adds 1 for each repeated extra-field name, so 1
		/// means every extra-field name is unique.
		/// </summary>
		private int Info_IsSelected = 0;
		private PromptError newWin;
		/// <summary>
		/// Parallel lists filled by convertValidate: the name of every mapped column, starting with
		/// "No.", and that column's index in the row array.
		/// </summary>
		List<string> convertHeader;
		List<int> convertHeaderPosition;
		List<string> colData;
		/// <summary>
		/// Per-row flags with one entry per entry of convertHeaderPosition, index 0 standing for
		/// the "No." column, so they can be matched to row cells.
		/// </summary>
		List<bool> containNull;
		List<List<bool>> containNullList;
		List<bool> conversionError;
		List<ErrorModel> Error;
		List<List<ErrorModel>> ErrorList;
		/// <summary>
		/// Set by Continue_Click while the error window is open; _readDataGrid reads it after
		/// ShowDialog returns.
		/// </summary>
		private bool convertContinue;
        public delegate void OnFileConvertedHandler(List<string> header, Dictionary<string, List<string>> extendInfoList);
		/// <summary>
		/// Receives the extra-field names and the rows keyed by lowercased designator when a
		/// conversion succeeds.
		/// </summary>
		public OnFileConvertedHandler OnePlxFileConverted { get; set; }
        /// <summary>
        /// Extra-field names keyed 1, 2, 3… in column order; used to detect a name chosen for two
        /// columns.
        /// </summary>
        private Dictionary<int, string> _componentExtraInfo;
        private List<string> _headerList;
        /// <summary>
        /// Values of complete rows, one list per designator, in the same column order as
        /// _headerList.
        /// </summary>
        private Dictionary<string, List<string>> _extendInfoList;

        public EPlxConvertor()
		{
			InitializeComponent();
            _headerList = new List<string>();
            _extendInfoList = new Dictionary<string, List<string>>();
		}
		
		/// <summary>
		/// firstTime stays true until the file is read, so resetting the checkboxes neither reloads
		/// the file nor changes separatorList through the handlers.
		/// </summary>
		private void Browse_Click(object sender, RoutedEventArgs e)
		{
			firstTime = true;
			dgHeaderList = new List<string>();
			System.Windows.Forms.OpenFileDialog FileDialog = new System.Windows.Forms.OpenFileDialog();
			if (FileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				_fileName = FileDialog.FileName;

				FileInfo fileinfo = new FileInfo(_fileName);
				if (fileinfo.Exists)
				{
					// The controls must be reset and separatorList cleared before _readFile,
					// because with firstTime set _readFile adds the space and comma defaults to
					// match the reset checkboxes.
					_checkBoxLineSkipInit();
					separatorList.Clear();
					_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
					firstTime = false;
				}
				else
				{
					MessageBox.Show("File doesn't exist.");
				}
			}
			firstTime = false;
		}

		//clears data grid
		private void _clearDataGrid()
		{
            if (DataGrid_Plx != null)
            {
                DataGrid_Plx.Columns.Clear();
                DataGrid_Plx.Items.Clear();
            }
		}
		
		//resets checkbox values in the GUI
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
			// When called from Browse_Click, _SkipLine does nothing because its own guard needs
			// firstTime to be false.
			if (firstTime) 
			{
				_SkipLine();
			}
		
		}

		//saves all headers to list dgHeaderList
		private void _readDGHeader(List<string> header) 
        {
            ComboBox headerComboBox = new ComboBox();

            foreach (DataGridColumn DataGridColumns in DataGrid_Plx.Columns.Skip(1))
            {
                DataGridColumnHeader ColumnHeader = GetColumnHeaderFromColumn(DataGridColumns);
                headerComboBox = (ComboBox)ColumnHeader.Column.Header;
                string headerValue = headerComboBox.Text as string;
                header.Add(headerValue);
            }
                
        }

		//loads all headers from dgHeaderList into the datagrid columns
		private void _LoadDGHeader(List<string> header)
		{
			int i = 0;
			// Pads the list so indexing cannot run past its end when the new split gives more
			// columns; 3 saved headers and 6 columns become 6 entries, and the loop uses the first
			// 5.
			while (header.Count < DataGrid_Plx.Columns.Count) 
			{
				header.Add("--Select--");
			}
			foreach (DataGridColumn DataGridColumns in DataGrid_Plx.Columns.Skip(1))
			{
				ComboBox headerComboBox = new ComboBox();

				headerComboBox = (ComboBox)DataGridColumns.Header;
				if (header[i] != "--Select--")
				{
					headerComboBox.Text = (string)header[i];
				}
				else 
				{
					headerComboBox.Text = "--Select--";
				}
				i++;
			}
		}

		//reads the file, displays the file on the datagrid
		private void _readFile(string filename, int skipfirstLineNumber, int skiplastLineNumber)
		{
			// Headers must be read before _clearDataGrid removes the columns; during a template
			// load they are not read, so the template's headers are not mixed with old ones.
			if (!firstTime && !loadTemplate) 
			{
				dgHeaderList.Clear();
				_readDGHeader(dgHeaderList);
			}
			_clearDataGrid();
			try
			{
				// On a fresh browse these defaults match the Space and Comma boxes that
				// _checkBoxLineSkipInit has just ticked.
				if (firstTime)
				{
					separatorList.Add(' ');
					separatorList.Add(',');
				}
				// One extra column holds the row number.
				_maxColumnsNumber = readMaxColumns(filename, separatorList)+1;
				addNewColumns(_maxColumnsNumber);
				readAllLines(filename, separatorList, _maxColumnsNumber, skipfirstLineNumber, skiplastLineNumber);
				if (!firstTime) 
				{
					_LoadDGHeader(dgHeaderList);
				}
			}
			catch (Exception exc)
			{

				string msg = "Failed to load from file " + filename + " : " + exc.Message;
				MessageBox.Show(msg);
			}
		}

		//adding new columns to the datagrid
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
					header.Content = "Reference Designator";
					headerComboBox.Items.Add(header);
					headerComboBox.SelectedItem = (ComboBoxItem)headerComboBox.Items[0];
					newcol.Header = headerComboBox;
				}
				DataGrid_Plx.Columns.Add(newcol);
				// Each row is a string array, so the binding "[i]" shows element i of that array
				// in column i.
				newcol.Binding = new System.Windows.Data.Binding("[" + i.ToString() + "]");
			}
		}

		//calculates the maximum number of columns occupied with the usage of separators
		private int readMaxColumns(string filename, List<char> separatorList)
		{
			string[] data = System.IO.File.ReadAllLines(filename);
			string[] strArr = null;
			int MaxCol = 0;

			foreach (string part in data)
			{
				int count = 0;
				if (RemoveEntry.IsChecked == true)
				{
					// With comma as the separator, "R1,,10k" gives 2 fields here and 3 with
					// StringSplitOptions.None, so the grid width depends on this box.
					strArr = part.Split(separatorList.ToArray(), StringSplitOptions.RemoveEmptyEntries);
				}
				else
				{
					strArr = part.Split(separatorList.ToArray(), StringSplitOptions.None);
				}

				foreach (string newpart in strArr)
				{
					count++;
				}

				if (MaxCol < count)
				{
					MaxCol = count;
				}

			}
			return MaxCol;
		}

		//reading all lines from file
		private void readAllLines(string filename, List<char> separatorList, int MaxColNumber, int skipfirstLineNumber, int skiplastLineNumber)
		{
			// read all lines
			string[] data = System.IO.File.ReadAllLines(filename);
			string[] strArr = null, strArr2;
			int i = 1;

			//skipping first lines
			data = data.Skip(skipfirstLineNumber).ToArray();

			//skipping last lines
			data = data.Take(data.Length - skiplastLineNumber).ToArray();

			foreach (string part in data)
			{
				int count = 0;
				// Cells past the fields a line has stay null, which _readDataGrid treats as
				// missing data.
				strArr2 = new string[MaxColNumber];

				if (RemoveEntry.IsChecked == true)
				{
					strArr = part.Split(separatorList.ToArray(), StringSplitOptions.RemoveEmptyEntries);
				}
				else
				{
					strArr = part.Split(separatorList.ToArray(), StringSplitOptions.None);
				}

				// Row numbers count from 1 after the skipped lines, so they are not file line
				// numbers once leading lines are skipped.
				strArr2[count] = i.ToString();
				count++;

				foreach (string newpart in strArr)
				{
					if (count < MaxColNumber)
					{
						if (newpart != null)
						{
							strArr2[count] = newpart;
							count++;
						}
					}
				}
				i++;
				DataGrid_Plx.Items.Add(strArr2);
			}
		}

		//if space checked, adds space to the list of separators
		private void Space_Checked(object sender, RoutedEventArgs e)
		{
			// Ignores changes made while no file is open or while Browse_Click resets the
			// controls.
			if (_fileName != "" && !firstTime)
			{
				separatorList.Add(' ');
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//if space unchecked, removes space from the list of separators
		private void Space_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				if (separatorList.Count != 0) {
					separatorList.Remove(' ');
				}
				else 
				{
					separatorList = new List<char>();
				}
                _readFile(_fileName, skipfirstLineNo, skiplastLineNo);
				// When the textbox is empty, ticking Others only ticked Space, so unticking Space
				// also unticks Others.
				if (String.IsNullOrEmpty(SeparatorInput.Text)) 
				{
					Others.IsChecked = false;
				}
			}
		}
		
		//if tab checked, adds tab to the list of separators
		private void Tab_Checked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				separatorList.Add('\t');
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//if tab unchecked, removes tab from the list of separators
		private void Tab_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				separatorList.Remove('\t');
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}
		
		//if comma checked, adds comma to the list of separators
		private void Comma_Checked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				separatorList.Add(',');
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//if comma unchecked, removes comma from the list of separators
		private void Comma_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				separatorList.Remove(',');
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//if semicolon checked, adds semicolon to the list of separators
		private void Semicolon_Checked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				separatorList.Add(';');
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//if semicolon unchecked, removes semicolon from the list of separators
		private void Semicolon_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				separatorList.Remove(';');
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//if user ticks Others, takes what is in the SeparatorInput textbox as a new separator and adds it to the list of separators
		private void Others_Checked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				if (!(String.IsNullOrWhiteSpace(SeparatorInput.Text)))
				{
					if (SeparatorInput.Text.Length == 1)
					{
						// Only a single non-blank character is added; longer text is refused and
						// separatorList is left as it was.
						separatorList.Add(System.Convert.ToChar(SeparatorInput.Text));
						_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
					}
					else
					{
						MessageBox.Show("Separator must be a single character.");
					}
				}
				else
				{
					// With a blank textbox, ticking Others ticks Space instead, which fires
					// Space_Checked if Space was not ticked.
					Space.IsChecked = true;
				}
			}

		}

		//if the user unticks Others, the separator in the SeparatorInput textbox is removed
		private void Others_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				if (!(String.IsNullOrWhiteSpace(SeparatorInput.Text)))
				{
					if (SeparatorInput.Text.Length == 1)
					{
						// Removes only the character now in the textbox, so it must still be the
						// one that was added when Others was ticked.
						separatorList.Remove(System.Convert.ToChar(SeparatorInput.Text));
						_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
					}
				}
				else
				{
					// Mirrors Others_Checked: with a blank textbox, unticking Others unticks
					// Space.
					Space.IsChecked = false;
				}
			}
		}

		//if remove entries is ticked, reads the file to display its data on the grid
		private void RemoveEntry_Checked(object sender, RoutedEventArgs e)
		{

			if (_fileName != "" && !firstTime)
			{
				// The remove-entries choice is read inside readMaxColumns and readAllLines, so a
				// reload is enough to apply it.
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//if user unticks remove entries, reads the file to display its data on the data grid
		private void RemoveEntry_Unchecked(object sender, RoutedEventArgs e)
		{
			if (_fileName != "" && !firstTime)
			{
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//reads the number of lines to skip and the position to skip from from the GUI (this method is done when the Skip Line button is pressed)
		private void SkipLine_Click(object sender, RoutedEventArgs e)
		{
			_SkipLine();
		}

		//called by SkipLine_Click, reads the skipline values in the GUI textboxes to either the 'skipfirstLineNo' or 'skiplastLineNo' variable respectively
		private void _SkipLine()
		{
			// Both textboxes must hold text; the PreviewTextInput check lets through only digits
			// and control characters, so Convert.ToInt32 gets digit strings.
			if ((_fileName != "" && !firstTime && !String.IsNullOrEmpty(firstlineSkip.Text) && !String.IsNullOrEmpty(lastlineSkip.Text)))
			{

				skipfirstLineNo = System.Convert.ToInt32(firstlineSkip.Text);
				skiplastLineNo = System.Convert.ToInt32(lastlineSkip.Text);
				_readFile(_fileName, skipfirstLineNo, skiplastLineNo);
			}
		}

		//checks that all keyboard input is only numeric
		private void firstlineSkip_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			e.Handled = !TextBoxTextAllowed(e.Text);
		}

		//Checks that all entries in string p are digit or control keys
		private bool TextBoxTextAllowed(string p)
		{
			// An empty string passes because TrueForAll over no characters returns true.
			return Array.TrueForAll(p.ToCharArray(),
				c => Char.IsDigit(c) || Char.IsControl(c));
		}



		#region Template
        //saves all the headers, checkboxes & line skips into the list selectedHeaderList, then creates a .eht file & writes the contents of selectedHeaderList into the new file
		private void SaveTemplate_Click(object sender, RoutedEventArgs e)
		{
			selectedHeaderList.Clear();
			cbValueList.Clear();
			if (_fileName != "")
			{
				init_ComboboxSelected();
				convertValidate();
				// Uses the same rule as conversion: exactly one "Reference Designator" column and
				// no extra-field name used twice.
				if (RefDes_IsSelected == 1 && Info_IsSelected == 1)
				{
					// Makes sure the template folder exists before the save dialog opens there.
					initPath(ConfigReader.Instance.Config.CadConvertorTemplatePath);


					addTemplateList();

                    System.Windows.Forms.SaveFileDialog CreateFileDialog = new System.Windows.Forms.SaveFileDialog();
					CreateFileDialog.InitialDirectory = ConfigReader.Instance.Config.CadConvertorTemplatePath + "\\";
					CreateFileDialog.Filter = "HeaderTemplate File|*.eht";
					CreateFileDialog.Title = "Save as *.eht file";

					if (CreateFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						saveTemplate(CreateFileDialog.FileName, selectedHeaderList, cbValueList);
					}
					// The template list is rebuilt whether or not the user saved, so a new file
					// shows up at once.
					LoadTemplate_CB.Items.Clear();
					LoadTemplate();
				}
				else
				{
					MessageBox.Show("Invalid Template");
				}
			}
		}

        private string initPath(string path)
        {
            try
            {
                // Any error while creating the folder is ignored and the path is returned
                // unchanged.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception)
            {
            }
            return path;
        }
		
		//adds the string value of the checkboxes, textboxes to the global list selectedHeaderList
		private void addTemplateList() 
		{
			cbValueList.Add(Space.IsChecked.Value);
			cbValueList.Add(Tab.IsChecked.Value);
			cbValueList.Add(Comma.IsChecked.Value);
			cbValueList.Add(Semicolon.IsChecked.Value);
			cbValueList.Add(Others.IsChecked.Value);
			cbValueList.Add(RemoveEntry.IsChecked.Value);
			// Placeholders keep every line present, so LoadHeaderTemplate can read the separator
			// at index 6 and the skips at 7 and 8.
			if (!(String.IsNullOrEmpty(SeparatorInput.Text)))
			{
				selectedHeaderList.Add(SeparatorInput.Text);
			}
			else 
			{
				selectedHeaderList.Add("empty");
			}
			if (!(String.IsNullOrEmpty(firstlineSkip.Text)))
			{
				selectedHeaderList.Add(firstlineSkip.Text);
			}
			else { selectedHeaderList.Add("0"); }

			if (!(String.IsNullOrEmpty(lastlineSkip.Text)))
			{
				selectedHeaderList.Add(lastlineSkip.Text);
			}
			else { selectedHeaderList.Add("0"); }
			_readDataGridHeader(selectedHeaderList);
		}

		//saves all the data from the grid to the list selectedHeaderList
		private void _readDataGridHeader(List<string> header) 
        {
            // Appends to the selectedHeaderList field, writing "0" for each column still at
            // "--Select--".
            ComboBox headerComboBox = new ComboBox();

            foreach (DataGridColumn DataGridColumns in DataGrid_Plx.Columns.Skip(1))
            {
                DataGridColumnHeader ColumnHeader = GetColumnHeaderFromColumn(DataGridColumns);
                headerComboBox = (ComboBox)ColumnHeader.Column.Header;
                string headerValue = headerComboBox.Text as string;
                if (headerValue != "--Select--")
                {
                    selectedHeaderList.Add(headerValue);
                }
                else
                {
                    selectedHeaderList.Add("0");
                }
            }
		}

		//saves the values in the list into a .eht file
        private void saveTemplate(string filename, List<string> headerTemplateList, List<bool> cbBoolList)
        {
            // Example file for Space, Comma and remove-entries ticked and two columns: "true",
            // "false", "true", "false", "false", "true", "empty", "0", "0", "Reference
            // Designator", "0".
            using (StreamWriter outfile = new StreamWriter(filename))
            {
                foreach (bool cbValue in cbBoolList)
                {
                    if (cbValue)
                    {
                        outfile.WriteLine("true");
                    }
                    else
                    {
                        outfile.WriteLine("false");
                    }	
                }
                foreach (string header in headerTemplateList)
                {
                    outfile.WriteLine(header);
                }
            }
        }

		private void LoadTemplate_CB_Loaded(object sender, RoutedEventArgs e)
		{
			LoadTemplate_CB.Items.Clear();
			LoadTemplate();

		}

		
		//loads all .eht files in the path specified in the config file to the combobox LoadTemplate_CB
		private void LoadTemplate()
		{
			try
			{
				// "--Select--" is always the first entry and is the selection that Load_Click
				// ignores.
				LoadTemplate_CB.Items.Add("--Select--");
				LoadTemplate_CB.SelectedItem = "--Select--";
				// Only the file name goes into the list; Load_Click joins it back onto the
				// configured folder.
				string[] TemplateFiles = Directory.GetFiles(@ConfigReader.Instance.Config.CadConvertorTemplatePath, "*.eht");
				foreach (string templatefilename in TemplateFiles)
				{
					LoadTemplate_CB.Items.Add(Path.GetFileName(templatefilename));
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show("Unable to load template: " + exc.Message);
			}
		}

		private void Load_Click(object sender, RoutedEventArgs e)
		{
			// The combo holds plain strings, so ToString returns the file name.
			string selectedItems = LoadTemplate_CB.SelectedItem.ToString();
            string filename = ConfigReader.Instance.Config.CadConvertorTemplatePath + "\\" + selectedItems;
			FileInfo fileinfo = new FileInfo(filename);

			if (selectedItems != "--Select--")
			{
                if (fileinfo.Exists)
                {
                    // A template is applied only when a data file is open, since it maps the
                    // grid's columns.
                    if (_fileName != "")
                    {
                        LoadHeaderTemplate(filename);
                        loadTemplate = false;
                    }
                }
                else
                {
                    MessageBox.Show("File doesn't exist.");
                }
			}
		}

		//reads the file specified, sets the checkbox values, sets the textbox values and stores the headers in a list, then calls function _LoadDataGridHeader(list)
		private void LoadHeaderTemplate(string filename)
		{
			// Stays true through every reload the control changes below cause; Load_Click sets it
			// back to false.
			loadTemplate = true;
			List<string> header = new List<string>();
			int HeaderMaxPosition = 1;
			// With firstTime false, the resets here fire the checkbox handlers and reload the file
			// before the template's own values are set.
			_checkBoxLineSkipInit();
            List<CheckBox> cbBoolList = new List<CheckBox>();
            cbBoolList.Add(Space);
            cbBoolList.Add(Tab);
            cbBoolList.Add(Comma);
            cbBoolList.Add(Semicolon);
            cbBoolList.Add(Others);
            cbBoolList.Add(RemoveEntry);

			try
			{
				string[] headerTemplateList = System.IO.File.ReadAllLines(filename);

				// A file with fewer than nine lines throws here, and the catch block reports it.
				if (headerTemplateList[6] != "empty")
				{
					SeparatorInput.Text = headerTemplateList[6];
				}
				else 
				{
					SeparatorInput.Text = null;
				}

				for (int i = 0; i < 6; i 	++) 
				{
					// Lines other than "true" or "false" leave that checkbox as
					// _checkBoxLineSkipInit set it.
					if (headerTemplateList[i] == "true")
					{
						cbBoolList[i].IsChecked = true;
					}
					else if (headerTemplateList[i] == "false")
					{
						cbBoolList[i].IsChecked = false;
					}
				}
				
				firstlineSkip.Text = headerTemplateList[7];
				lastlineSkip.Text = headerTemplateList[8];
				// Applies the template's skip counts and reloads, so _maxColumnsNumber is current
				// for the check below.
				_SkipLine();

				foreach (string part in headerTemplateList.Skip(9))
				{
					header.Add(part);
					HeaderMaxPosition++;
				}
				// HeaderMaxPosition is 1 plus the header count; with a 5-column grid (4 data
				// columns) 4 headers give 5 and pass, while 5 headers give 6 and are refused.
				if (HeaderMaxPosition <= _maxColumnsNumber)
				{
					_LoadDataGridHeader(header);
				}
				else
				{
					MessageBox.Show("Invalid Template");
				}
				
			}
			catch (Exception exc) 
			{
				string msg = "Failed to load from file " + filename + " : " + exc.Message;
				MessageBox.Show(msg);
			}

		}

		//reads the list specified and loads the headers into the Datagrid columns respectively
		private void _LoadDataGridHeader(List<string> header) 
        {
            int i = 0;
            ComboBox headerComboBox;

            foreach (DataGridColumn DataGridColumns in DataGrid_Plx.Columns.Skip(1))
            {
                headerComboBox = new ComboBox();
                headerComboBox = (ComboBox)DataGridColumns.Header;
                if (i < header.Count)
                {
                    if (header[i] != "0")
                    {
                        // Setting Text on the editable combo also allows field names that are not
                        // among its items.
                        headerComboBox.Text = (string)header[i];
                    }
                    else
                    {
                        headerComboBox.SelectedItem = (ComboBoxItem)headerComboBox.Items[0];
                    }
                }
                else
                {
                    headerComboBox.SelectedItem = (ComboBoxItem)headerComboBox.Items[0];
                }
                i++;
            }
		}

		#endregion
		#region Find Columns
		//looks in the datagrid for the column specified
		private DataGridColumnHeader GetColumnHeaderFromColumn(DataGridColumn column)
		{
			List<DataGridColumnHeader> columnHeaders = GetVisualChildCollection<DataGridColumnHeader>(DataGrid_Plx);

			foreach (var columnHeader in columnHeaders)
			{
				if (columnHeader.Column == column)
				{
					return columnHeader;
				}

			}

			return null;
		}

		//gets the list of visual children of a specified parent (applies to the datagrid columns)
        public List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

		//iterates through the datagrid columns, adds the visual children to the list visualCollection
        private void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            // Children of type T are collected without searching below them; other children are
            // searched recursively.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i 	++)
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
		#endregion
		
		#region Convert
		private void Convert_Click(object sender, RoutedEventArgs e)
		{
			// Cleared on every attempt, so an earlier Continue does not carry over.
			convertContinue = false;
			init_ComboboxSelected();
			convertValidate();
			if (RefDes_IsSelected == 1 && Info_IsSelected == 1)
			{
				// _readDataGrid depends on convertHeaderPosition, filled by convertValidate just
				// above.
				if (_readDataGrid())
				{
					// _headerList and each value list in _extendInfoList share the column order of
					// the mapped extra fields.
					OnePlxFileConverted(_headerList, _extendInfoList);
					MessageBox.Show("ePlx convert successfully.");
					Close();
				}	
			}
			else
			{
				MessageBox.Show("Invalid Format.");
			}
		}

		//checks that the headers are valid
        private void convertValidate()
        {
            convertHeader = new List<string>();
            convertHeaderPosition = new List<int>();
            // Positions count from 1 because the loop skips the "No." column, so they line up with
            // indexes in the row arrays.
            int headerPosition = 1;
            ComboBox headerComboBox = new ComboBox();
            ComboBoxItem header = new ComboBoxItem();
            convertHeader.Add("No.");
            convertHeaderPosition.Add(0);
            int infocount = 0;

            // Starts at 1 so that after the loop a value of 1 means no extra-field name was seen
            // twice.
            Info_IsSelected = 1;
            _componentExtraInfo = new Dictionary<int, string>();
            _headerList.Clear();
            foreach (DataGridColumn DataGridColumns in DataGrid_Plx.Columns.Skip(1))
            {
                DataGridColumnHeader ColumnHeader = GetColumnHeaderFromColumn(DataGridColumns);
                headerComboBox = (ComboBox)ColumnHeader.Column.Header;
                string headerValue = headerComboBox.Text as string;
                if (headerValue != "--Select--")
                {
                    convertHeader.Add(headerValue);
                    convertHeaderPosition.Add(headerPosition);
                    switch (headerValue)
                    {
                        // A blank header is still listed in convertHeader but counts toward
                        // neither check and adds no field.
                        case "":
                            break;
                        case "Reference Designator":
                            RefDes_IsSelected++;
                            break;
                        default:
                            // A second column with the same name raises Info_IsSelected above 1,
                            // so validation fails and the name is not added again.
                            if (_componentExtraInfo.ContainsValue(headerValue))
                            {
                                Info_IsSelected++;
                            }
                            else
                            {
                                infocount++;
                                _componentExtraInfo.Add(infocount,headerValue);
                                _headerList.Add(headerValue);
                            }
                            break;
                    }
                }
                headerPosition++;
            }
		}

		//resets the values of comboboxes
		private void init_ComboboxSelected()
		{
			// Must run before convertValidate, which only increments RefDes_IsSelected.
			RefDes_IsSelected = 0;
			Info_IsSelected = 0;
		}

		//reads the data in the DataGrid_Plx
		private bool _readDataGrid()
		{
			string headervalue = "";

			containNullList = new List<List<bool>>();
			ErrorList = new List<List<ErrorModel>>();
			_extendInfoList.Clear();
			int count = 0;

			//iterates through the items in DataGrid_Plx
			foreach (string[] items in DataGrid_Plx.Items)
			{
				// Each list starts with one false entry for the "No." column, so index k lines up
				// with convertHeaderPosition[k].
				containNull = new List<bool>{false};
				conversionError = new List<bool>{false};
				Error = new List<ErrorModel>();

				string RefDes = string.Empty;
				List<string> csvdata = new List<string>();
				
				foreach (DataGridColumn DataGridColumns in DataGrid_Plx.Columns.Skip(1))
				{
					ComboBox headerComboBox = new ComboBox();

					headerComboBox = (ComboBox)DataGridColumns.Header;
					headervalue = headerComboBox.Text;
					int colIndex = DataGrid_Plx.Columns.IndexOf(DataGridColumns);
					
					switch (headervalue)
					{
						case "Reference Designator":
							
							// The column's position in Columns is used as the index into the row
							// array. This matches the binding index "[i]" even after the columns
							// are reordered.
							if (!(String.IsNullOrEmpty(items[colIndex])))
							{
								RefDes = items[colIndex];
								// The designator is lowercased and cut after its last colon, so
								// "Board:A:R12" becomes "r12".
								RefDes = RefDes.ToLower();
								if (RefDes.Contains(":"))
								{
									RefDes = RefDes.Substring(RefDes.LastIndexOf(':') + 1);
								}
								containNull.Add(false);
								conversionError.Add(false);
							}
							else
							{
								containNull.Add(true);
								conversionError.Add(false);
							}
							
							break;
						case "--Select--":
							// Unmapped columns add no entry to containNull or conversionError.
							// Blank ones add a false entry, as convertValidate counts them.
							continue;
						case "":
							containNull.Add(false);
							conversionError.Add(false);
							continue;
						default :
							if (!(String.IsNullOrEmpty(items[colIndex])))
							{
								csvdata.Add(items[colIndex]);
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
				// Only rows with a missing value in a mapped column reach the error list; they are
				// left out of _extendInfoList.
				if (containNull.Contains(true) || conversionError.Contains(true)) 
				{
					if (conversionError.Contains(true)) 
					{
						count++;
					}
					colData = new List<string>();
					// For each row cell whose index is a mapped position, one ErrorModel is built;
					// with positions [0, 2, 4] and a 6-cell row, cells 0, 2 and 4 give three
					// entries that match convertHeader.
					for (int j = 0; j < items.Count(); j++) 
					{
						for (int k = 0; k < convertHeaderPosition.Count; k++)
						{
							if (j == convertHeaderPosition[k] )
							{
								Error.Add(new ErrorModel (conversionError[k], items[j]));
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
				if (!containNull.Contains(true) && !conversionError.Contains(true))
				{
					// The lowercased designator is the dictionary key. A later complete row with
					// the same key replaces the earlier one.
					_extendInfoList[RefDes] = csvdata;
				}
			}
			#region Error Message
			if (ErrorList.Count != 0) 
			{
				newWin = new PromptError();
				newWin.Continue.Click += new RoutedEventHandler(Continue_Click);
				newWin.Cancel.Click += new RoutedEventHandler(Cancel_Click);
				// Each error grid column j shows entry j of a row's ErrorModel list, with its
				// background bound through GirdBackgroundConverter.
				for (int j = 0; j < convertHeader.Count; j++)
				{

					newcol = new DataGridTextColumn();
					newcol.Header = convertHeader[j];
					newcol.Binding = new System.Windows.Data.Binding("[" + j.ToString() + "]");
					newWin.ErrorData.Columns.Add(newcol);

					Style style = new Style();
					style.TargetType = typeof(DataGridCell);
					Setter set = new Setter();
					set.Property = DataGridCell.BackgroundProperty;
					System.Windows.Data.Binding bind = new System.Windows.Data.Binding("[" + j.ToString() + "]");
					bind.Mode = System.Windows.Data.BindingMode.Default;
					bind.Converter = new GirdBackgroundConverter();
					set.Value = bind;
					style.Setters.Add(set);
					newcol.CellStyle = style;
				}
				newWin.ErrorData.ItemsSource = ErrorList;
				newWin.Message.Text = "These rows failed to convert due to insuficient data or invalid format.";
				newWin.ShowDialog();
				// Continue_Click sets the flag before closing the window; Cancel or closing the
				// window leaves it false.
				if (convertContinue)
				{
					// Going on without the failed rows still needs at least one complete row.
					if (_extendInfoList.Count > 0)
					{
						return true;
					}
					else 
					{
						MessageBox.Show("No ePlx converted.");
						return false;
					}
				}
				else 
				{
					return false;
				}
			}
			#endregion
			else
			{
				return true;
			}
		}

		//Using error message (Continue Button is clicked)
		private void Continue_Click(object sender, RoutedEventArgs e)
		{
			// The error window stays open if the user answers No.
			System.Windows.Forms.DialogResult r = System.Windows.Forms.MessageBox.Show("Convert without these rows?", "Confirmation", System.Windows.Forms.MessageBoxButtons.YesNo);
			if (r == System.Windows.Forms.DialogResult.Yes)
			{
				convertContinue = true;
				newWin.Close();
			}
		}

		//Using error message (Cancel Button is clicked)
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			newWin.Close();
		}
		#endregion

        
	}
}
