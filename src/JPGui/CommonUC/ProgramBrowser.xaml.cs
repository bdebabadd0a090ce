/*
 * Shows the `.plx` program files of the selected configured database path in a tree and reports a
 * double-clicked program to a single subscriber. The combo box lists the configured paths.
 * Choosing one, or pressing Refresh, rebuilds `_databaseMap` for that entry and then refills the
 * tree from its `CadFolder`, in that order, so each program's `DatFullPath` is looked up through
 * the map that matches the folder. Folder nodes are filled only when first expanded, via a
 * placeholder child.
 */
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM.Application;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using JPGui.CustomUC;

namespace JPGui.CommonUC
{
	public partial class ProgramBrowser : UserControl
	{
		/// <summary>
		/// Requires at least one configured path, because the initial map and the initial selection
		/// both use entry 0.
		/// </summary>
		public ProgramBrowser()
		{
			this.InitializeComponent();
            _databaseMap = new DatabaseMap(ConfigReader.Instance.LibraryConfig.V510Paths[0]);
            ComboBox_ProgramRootFolder.ItemsSource = ConfigReader.Instance.LibraryConfig.V510Paths;

            // コンボボックスの選択肢に、登録してあるパスの結果を代入.

            V510PathViewModel vm = new V510PathViewModel();
            vm.V510Paths = ConfigReader.Instance.LibraryConfig.V510Paths;
            vm.SelectedV510Path = ConfigReader.Instance.LibraryConfig.V510Paths[0];
            this.ComboBox_ProgramRootFolder.DataContext = vm;
        }

        #region ***Private***

        /// <summary>
        /// Placeholder child that marks a folder node whose contents have not been read yet.
        /// </summary>
        private object _dummyNode;
		private DatabaseMap _databaseMap;

        /// <summary>
        /// `MouseDoubleClick` is raised on each ancestor `TreeViewItem` as well, so the
        /// `IsSelected` check lets only the selected item report its program.
        /// </summary>
        private void _OnTreeViewItemDoubleClick(object sender, MouseButtonEventArgs e)
		{
            // 変更点は、子要素を全て含めてフォルダ全てをプログラムとして受け取ってしまう点を修正.
            if (sender is TreeViewItem && !((TreeViewItem)sender).IsSelected)
                return;
            
            TreeViewItem item = (TreeViewItem)sender;
			ProgramViewModel program = (ProgramViewModel)item.Tag;

			// With no subscriber the double-click is ignored.
			if (Event_OnProgramSelected != null)
			{
				Event_OnProgramSelected(program);
			}
		}

		/// <summary>
		/// Folder nodes are added in the same state as newly built ones, each holding only the
		/// placeholder. The first expansion swaps the placeholder for real subfolders and `.plx`
		/// files, so each folder is read from disk once.
		/// </summary>
		private void _OnTreeViewFolderExpand(object sender, RoutedEventArgs e)
		{
			TreeViewItem item = (TreeViewItem)sender;

			// Check if there is an 'empty' node... if so, it's a place holder.
			// discard the node and actually contruct the sub folder tree.
			if (item.Items.Count == 1 &&
				item.Items[0] == _dummyNode)
			{
				// The placeholder is removed before reading. If reading throws, the node keeps
				// whatever children were added so far and is not read again on a later expand.
				item.Items.Clear();

				try
				{
					string fullPath = ((ProgramViewModel)item.Tag).PlxFullPath;

					// this is an empty node. let's ADD the directories/files.
					// first, let's add the folders...
					foreach (string s in Directory.GetDirectories(fullPath))
					{
						TreeViewItem treeProgramFolder = new TreeViewItem();
						ProgramViewModel programViewModel = new ProgramViewModel(s, s, true);
						treeProgramFolder.Header = programViewModel;
						treeProgramFolder.Tag = programViewModel;

						treeProgramFolder.FontWeight = FontWeights.Normal;
						treeProgramFolder.Items.Add(_dummyNode);
						treeProgramFolder.Expanded += new RoutedEventHandler(_OnTreeViewFolderExpand);
						item.Items.Add(treeProgramFolder);
					}

					// now let's add the plx files.
					foreach (string file in Directory.GetFiles(fullPath))
					{
						// The extension is lower-cased, so `A.PLX` and `A.plx` both match.
						string extension = System.IO.Path.GetExtension(file).ToLower();

						if (extension == ".plx") // Parallex Program File
						{
							ProgramViewModel programViewModel = new ProgramViewModel(file, string.Empty, false);

							// Get the path of the owner dat file ...
							string datFullPath = this._databaseMap.GetDatabaseFullPath(programViewModel.PlxProgramName);
							// Drops the trailing `plx` and appends `home`, so `D:/CAD/A.plx` gives
							// `D:/CAD/A.home`.
							string homeFullPath = file.Substring(0, file.Length - 3) + "home";

							TreeViewItem treeItem = new TreeViewItem();
							programViewModel.DatFullPath = datFullPath;
							
							treeItem.Header = programViewModel;
							treeItem.Tag = programViewModel;

							treeItem.FontWeight = FontWeights.Normal;
							treeItem.MouseDoubleClick += new MouseButtonEventHandler(_OnTreeViewItemDoubleClick);
							item.Items.Add(treeItem);
						}
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Lists only the `.plx` files directly in `folderPath`, as flat top-level items, replacing
		/// the previous tree contents.
		/// </summary>
		private void _LoadProgram(string folderPath)
		{
			TreeView_Program.Items.Clear();

			foreach (string file in Directory.GetFiles(folderPath))
			{
				string extension = System.IO.Path.GetExtension(file).ToLower();

				if (extension == ".plx") // Parallex Program File
				{
					TreeViewItem treeItem = new TreeViewItem();

					ProgramViewModel programViewModel = new ProgramViewModel(file, string.Empty, false);

					// Get the path of the owner dat file ...
					string datFullPath = this._databaseMap.GetDatabaseFullPath(programViewModel.PlxProgramName);
					// Same derivation as the expand handler: `X.plx` becomes `X.home`, and here it
					// is stored on the view model.
					string homeFullPath = file.Substring(0, file.Length - 3) + "home";

					programViewModel.DatFullPath = datFullPath;
					programViewModel.HomeFullPath = homeFullPath;

					treeItem.Header = programViewModel;
					treeItem.Tag = programViewModel;

					treeItem.FontWeight = FontWeights.Normal;
					treeItem.MouseDoubleClick += new MouseButtonEventHandler(_OnTreeViewItemDoubleClick);
					TreeView_Program.Items.Add(treeItem);
				}
			}
		}
		#endregion

		#region ***Event listener***
		private void ComboBox_ProgramRootFolder_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            // プログラム一覧取得部分の変更...
            // 直接パス指定したディレクトリ(D:/CAD/*.plx)しか読み込まないように仕様を変更.
            // このメソッドでは再度、Configureファイルを読み直すことは無くなった.
            if (ComboBox_ProgramRootFolder.IsInitialized)
            {
                V510Database directory = (V510Database)ComboBox_ProgramRootFolder.SelectedItem;
                if (directory != null)
                {
                    // The map is rebuilt before loading, because `_LoadProgram` resolves each
                    // program's dat path through it.
                    _databaseMap = new DatabaseMap(directory);
                    
                    _LoadProgram(directory.CadFolder);
                    
                }
            }
		}

		private void ButtonRefresh_Click(object sender, RoutedEventArgs e)
		{
            // combobox箇所を空白のままを、Refreshぼたん押下はエラーになるため、フォルダを変更すると
            // 再読み込みする用に変更.
            this.Refresh();
		}

		private void ButtonBrowse_Click(object sender, RoutedEventArgs e)
		{
		}
		#endregion

        #region ***Language Selection***

        /// <summary>
        /// Runs only when a language is set. Resources are looked up by the base name held in
        /// `LanguageSetting.StrLanguage`, in the assembly that contains `MainWindow`.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                
                this.TextBlock_ProgramFolder.Text = resourceManager.GetString("Common_ProgramFolder");
                this.Button_RefreshFolder.ToolTip = resourceManager.GetString("Common_RefreshFolder");
                this.Button_Browse.ToolTip = resourceManager.GetString("Common_BrowseFolder");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        #endregion

        #region ***Public***

        public delegate void EventHandler_OnProgramSelected(ProgramViewModel selectedProgram);
		public EventHandler_OnProgramSelected Event_OnProgramSelected;

		/// <summary>
		/// Assigns the handler, replacing any handlers attached before rather than adding to them.
		/// </summary>
		public void Subscribe(EventHandler_OnProgramSelected loadBoardLiveImage)
		{
			Event_OnProgramSelected = loadBoardLiveImage;
		}

		/// <summary>
		/// Returns the `ProgramViewModel` kept in the selected item's `Tag`, or null when nothing
		/// is selected.
		/// </summary>
		public ProgramViewModel SelectedProgram
		{
			get
			{
				if (TreeView_Program.SelectedItem != null)
					return (ProgramViewModel)((TreeViewItem)TreeView_Program.SelectedItem).Tag;

				return null;
			}
		}

		/// <summary>
		/// Walks only the top-level tree items and updates every program whose name matches, so
		/// duplicate names all receive the new path.
		/// </summary>
		public void SetDatPathForProgram(string programName, string dataPath)
		{
			foreach (TreeViewItem item in TreeView_Program.Items)
			{
				ProgramViewModel program = (ProgramViewModel)item.Tag;
				if (program.PlxProgramName == programName)
				{
					program.DatFullPath = dataPath;
				}
			}
		}

		public V510Database SelectedV510Path
		{
			get
			{
				return (V510Database)ComboBox_ProgramRootFolder.SelectedItem;
			}
		}

        /// <summary>
        /// Does the same work as a combo box selection change, and does nothing when no path is
        /// selected.
        /// </summary>
        public void Refresh()
        {
            V510Database directory = (V510Database)ComboBox_ProgramRootFolder.SelectedItem;
            if (directory != null)
            {
                _databaseMap = new DatabaseMap(directory);
                
                _LoadProgram(directory.CadFolder);
            }
        }

		#endregion
	}
}
