/*
 * Main page that hosts the application's tools: each menu button lazily creates a user control
 * once, keeps it in a field and swaps it into ContentControl_UC. Page_Loaded applies language
 * texts, sets button visibility from the engine state, then starts a named pipe server whose
 * protocol handlers let another process open the CAD viewer, converter, library or multi-board
 * view. Those handlers queue work onto the page's dispatcher and reuse the click handlers, then
 * bring the main window to the front. Finally it signals a global event so a waiting process knows
 * the page is ready.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using JPInterProcessCOM.NamedPipeLib;
using JPInterProcessCOM.ProtocolLib;

namespace JPGui.EvtaRixGui
{
    public partial class MainGui : Page
    {
        CustomUC.AlgoLibrary.ProgramAnalyzer _programAnalyzerGui;
        CustomUC.Imager.ImageAcquisition _imgAcqGui;
        CustomUC.CadVisualizer _cadVisualizer;
        CustomUC.PlxFileComparator _telviVio;
        CustomUC.MultipleBoard.HostWindow _multipleBoardsGui;
        CustomUC.CadConvertor.ConvertManager _convertorManagerGui;
        CustomUC.Testing _testingGui;
        CustomUC.Imager.ImageScanner _imageScannerGui;
        AlgorithmUC.MainAlgo _algorithmGui;
        CustomUC.AlgoLibrary.AlgoLibrary _algorithmLibraryGui;
        CustomUC.LanguageSetting _langSet;
        CustomUC.AlgoLibrary.AlgoAnalyzer _algoAnalyzerGui;
        CustomUC.ProgramManager.ProgramManager _programManagerGui;
        CustomUC.BoardImageManager.BoardLiveImage _boardLiveImagerGui;
        /// <summary>
        /// Rebuilt by Set_Language; stays null while no language has been set.
        /// </summary>
        ResourceManager _rcManager;
        private ProtocolManager _protocolManager;
        private NamePipeServer _namePipeServer;

        /// <summary>
        /// Subscribed as a protocol handler in _InitPipeServer; BeginInvoke queues _OpenCad on the
        /// page's dispatcher thread and returns immediately, so the caller does not wait for the
        /// file to load.
        /// </summary>
        public void OpenCad(string filePath)
        {
            this.Dispatcher.BeginInvoke(
                new _OpenCadHandler(_OpenCad),
                new object[] { filePath }
                );
        }

        /// <summary>
        /// Relies on _cadVisualizer having been created by _InitGUI; if the file fails to load, the
        /// current view is unchanged but the window is still brought forward.
        /// </summary>
        private void _OpenCad(string filePath)
        {
            JPBusinessLayerM.Plx.PlxFileParser plxFile = new JPBusinessLayerM.Plx.PlxFileParser();

            if (plxFile.LoadFromFile(filePath))
            {
                _cadVisualizer.LoadPlx(plxFile);
                _NavigateUIControl(_cadVisualizer);
            }

            FocusWindow();
        }

        public void OpenCadConverter()
        {
            this.Dispatcher.BeginInvoke(
                new _OpenUIControl(_OpenCadConverter),
                null
                );
        }

        /// <summary>
        /// Reuses the click handler with null arguments; that handler reads neither sender nor
        /// event args.
        /// </summary>
        private void _OpenCadConverter()
        {
            onButtonClick_CadConvertor(null, null);

            FocusWindow();
        }

        public void OpenLibrary()
        {
            this.Dispatcher.BeginInvoke(
                new _OpenUIControl(_OpenLibrary),
                null
                );
        }

        private void _OpenLibrary()
        {
            onButtonClick_AlgorithmLibrary(null, null);

            FocusWindow();
        }

        public void OpenMultiBoard()
        {
            this.Dispatcher.BeginInvoke(
                new _OpenUIControl(_OpenMultiBoard),
                null
                );
        }

        /// <summary>
        /// Goes through the same click path, so if the multi-board view already exists the user is
        /// asked before it is replaced.
        /// </summary>
        private void _OpenMultiBoard()
        {
            onButtonClick_MultipleBoards(null, null);

            FocusWindow();
        }

        public void OpenEvtaRix()
        {
            this.Dispatcher.BeginInvoke(
                new _OpenUIControl(_OpenEvtaRix),
                null
                );
        }

        /// <summary>
        /// Only brings the window forward; the displayed tool is left as it is.
        /// </summary>
        private void _OpenEvtaRix()
        {
            FocusWindow();
        }

        /// <summary>
        /// Signature BeginInvoke needs to pass the file path through to _OpenCad.
        /// </summary>
        private delegate void _OpenCadHandler(string filePath);

        /// <summary>
        /// Parameterless signature used to queue the other open requests.
        /// </summary>
        private delegate void _OpenUIControl();

        public MainGui()
        {
            this.InitializeComponent();
            this.ShowsNavigationUI = false;
            
        }

        public void Update_Language()
        {
            Set_Language();
        }

        /// <summary>
        /// Maximizes, makes topmost and activates the main window so a request from another process
        /// becomes visible to the user.
        /// </summary>
        public void FocusWindow()
        {
            Application.Current.MainWindow.WindowState = WindowState.Maximized;
            Application.Current.MainWindow.Topmost = true;
            Application.Current.MainWindow.Activate();
        }

        /// <summary>
        /// Three cases: engine active and compatible V510 keeps Golden Library, Multiple Board, CAD
        /// Converter and Board Live Imager visible; engine active but not compatible hides Multiple
        /// Board only; engine inactive hides all four. The buttons after the if/else are hidden in
        /// every case.
        /// </summary>
        private void _InitGUI()
        {
            //Gui visibility (Start)

            if (JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.isAOInEngineActive())
            {
                if (!JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.IsCompatibleV510Active())
                {
                    Button_MultipleBoard.Visibility = Visibility.Hidden;
                }

            }
            else
            {
                Button_GoldenLibrary.Visibility = Visibility.Hidden;
                Button_MultipleBoard.Visibility = Visibility.Hidden;
                Button_CadConvertor.Visibility = Visibility.Hidden;
                Button_BoardLiveImager.Visibility = Visibility.Hidden;

            }

            Button_ImageAcquisition.Visibility = Visibility.Hidden;
            Button_TelviVio.Visibility = Visibility.Hidden;
            Button_ProgramManager.Visibility = Visibility.Hidden;

            Button_ImageScanner.Visibility = Visibility.Hidden;
            Button_Algorithm.Visibility = Visibility.Hidden;

            Button_AlgorithmAnalyzer.Visibility = Visibility.Hidden;
            Button_ProgramAnalyzer.Visibility = Visibility.Hidden; 
            
            Button_Testing.Visibility = Visibility.Hidden;

            //Gui visibility (End)
            
            _cadVisualizer = new CustomUC.CadVisualizer();
        }

        /// <summary>
        /// All handlers are subscribed before StartListening, so no incoming request can arrive
        /// before its handler is registered.
        /// </summary>
        private void _InitPipeServer()
        {
            _protocolManager = new ProtocolManager();

            _protocolManager.BridgeCommon.Subscribe(
                new BridgeCommon.EventHandller_OpenCad(OpenCad));

            _protocolManager.BridgeCommon.Subscribe(
                new BridgeCommon.EventHandler_OpenConverter(OpenCadConverter));

            _protocolManager.BridgeCommon.Subscribe(
                new BridgeCommon.EventHandler_OpenLibrary(OpenLibrary));

            _protocolManager.BridgeCommon.Subscribe(
                new BridgeCommon.EventHandler_OpenMultiBoard(OpenMultiBoard));

            _protocolManager.BridgeCommon.Subscribe(
                new BridgeCommon.EventHandler_OpenEvtaRix(OpenEvtaRix));

            _namePipeServer = new NamePipeServer(_protocolManager);
            _namePipeServer.StartListening();
        }

        /// <summary>
        /// Runs the given file through Process.Start and reports whether it started. On a
        /// Win32Exception, such as a missing file, it asks for a registerDLL .bat and calls itself
        /// with the choice, so it repeats until a start succeeds or the dialog is cancelled. Any
        /// other exception shows its message and returns false.
        /// </summary>
        private bool _RegisterDLL(string path)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = path;
            try
            {
                Process.Start(startInfo);
                return true;

            }
            catch (Win32Exception ex)
            {
                MessageBox.Show(ex.Message + ". Please select the registerDLL.bat");
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

                dialog.FileName = "registerDLL*";
                dialog.Filter = "Bat files| *.bat";
                // ShowDialog returns a nullable bool; cancelling or closing the dialog gives false
                // here.
                if (dialog.ShowDialog().Value)
                {
                    return _RegisterDLL(dialog.FileName);   
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Tests for the class key under HKEY_CLASSES_ROOT; a missing key or any exception while
        /// opening it, such as denied access, counts as not registered.
        /// </summary>
        private bool _CheckComExist()
        {
            try
            {
                Microsoft.Win32.RegistryKey registryKey =
                Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("JPInterProcessCOM.ProtocolLib.BridgeCommonProtocol");
                if (registryKey == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The previous control is only detached, not discarded; its field still holds it, so
        /// reopening a tool shows the same instance with its state.
        /// </summary>
        private void _NavigateUIControl(object userControl)
        {
            Image_EvtaRixLogo.Visibility = System.Windows.Visibility.Hidden;
            ContentControl_UC.Content = userControl;
        }
        #region GUI update Language
        /// <summary>
        /// When no language is set nothing changes and _rcManager keeps its previous value;
        /// GetString returns null for keys absent from the resources.
        /// </summary>
        private void Set_Language()
        {
            if (CustomUC.LanguageSetting.StrLanguage != null)
            {
                _rcManager = new ResourceManager(CustomUC.LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                TextBlock_CadVisualizer.Text = _rcManager.GetString("MainGui_CadVisual");
                Button_CadVisualizer.ToolTip = _rcManager.GetString("MainGui_CadVisual");

                Button_MultipleBoard.ToolTip = _rcManager.GetString("MainGui_MultipleBoard");
                TextBlock_MultipleBoard.Text = _rcManager.GetString("MainGui_MultipleBoard");

                Button_CadConvertor.ToolTip = _rcManager.GetString("MainGui_CADConverter");
                TextBlock_CadConvertor.Text = _rcManager.GetString("MainGui_CADConverter");

                Button_LanguageSetting.ToolTip = _rcManager.GetString("MainGui_LanguageSetting");
                TextBlock_Setting.Text = _rcManager.GetString("MainGui_LanguageSetting");

                Button_GoldenLibrary.ToolTip = _rcManager.GetString("MainGui_GoldenLibrary");
                TextBlock_GoldenLibrary.Text = _rcManager.GetString("MainGui_GoldenLibrary");

                Button_BoardLiveImager.ToolTip = _rcManager.GetString("MainGui_BoardLiveImager");
                TextBlock_BoardLiveImager.Text = _rcManager.GetString("MainGui_BoardLiveImager");

                TextBlock_Menu.Text = _rcManager.GetString("MainGui_Menu");
            }
        }
        #endregion
        #region Gui related

        /// <summary>
        /// Order matters: texts are set first, _InitGUI must create _cadVisualizer before the pipe
        /// server can deliver an OpenCad request.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
            _InitGUI();
            _InitPipeServer();

            try
            {
                // The named event must already exist; OpenExisting throws otherwise, and the empty
                // catch lets the page run when no process is waiting for the ready signal.
                EventWaitHandle ewh = EventWaitHandle.OpenExisting(
                    "Global\\IsEvtaRixReady");
                ewh.Set();
                ewh.Close();

            }
            catch { }

        }

        private void onButtonClick_ImageAcquisition(object sender, RoutedEventArgs e)
        {
            if (_imgAcqGui == null)
            {
                _imgAcqGui = new CustomUC.Imager.ImageAcquisition();
            }

            _NavigateUIControl(_imgAcqGui);
        }

        /// <summary>
        /// The visualizer is reused across files; a new parse is loaded into it only when the user
        /// confirms a file and it parses successfully.
        /// </summary>
        private void onButtonClick_CadVisualizer(object sender, RoutedEventArgs e)
        {
            if(_cadVisualizer == null)
            {
                _cadVisualizer = new CustomUC.CadVisualizer();
            }

            System.Windows.Forms.OpenFileDialog openFileDialog
            = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "PLX File|*.plx";
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Load from *.PLX file";

            System.Windows.Forms.DialogResult dialogResult = openFileDialog.ShowDialog();

            // The WinForms dialog normally returns OK; Yes is accepted as well.
            if (dialogResult == System.Windows.Forms.DialogResult.Yes || dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                JPBusinessLayerM.Plx.PlxFileParser plxFile = new JPBusinessLayerM.Plx.PlxFileParser();

                if (plxFile.LoadFromFile(openFileDialog.FileName))
                {                
                    _cadVisualizer.LoadPlx(plxFile);
                    _NavigateUIControl(_cadVisualizer);                    
                }
            }

        }

        /// <summary>
        /// The first click creates the view. Later clicks ask Yes/No: Yes replaces it with a fresh
        /// HostWindow and drops the old one's state; No returns without navigating.
        /// </summary>
        private void onButtonClick_MultipleBoards(object sender, RoutedEventArgs e)
        {
            if (_multipleBoardsGui == null)
            {
                _multipleBoardsGui = new CustomUC.MultipleBoard.HostWindow();
            }
            else
            {
                // Reloads _rcManager before it is read; if no language is set it is still null
                // here and the texts are left empty.
                Set_Language();
                string message = _rcManager != null ? _rcManager.GetString("MainGui_message") : null;
                string messageTitle = _rcManager != null ? _rcManager.GetString("MainGui_messageTitle") : null;


                MessageBoxResult result = MessageBox.Show(message, messageTitle,
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    _multipleBoardsGui = new CustomUC.MultipleBoard.HostWindow();
                }
                else
                {
                    return;
                }
            }
            _NavigateUIControl(_multipleBoardsGui);
        }

        /// <summary>
        /// Captions are refreshed on every visit so they follow a language chosen after the
        /// converter was created.
        /// </summary>
        private void onButtonClick_CadConvertor(object sender, RoutedEventArgs e)
        {
            if (_convertorManagerGui == null)
            {
                _convertorManagerGui = new CustomUC.CadConvertor.ConvertManager();
            }
            _convertorManagerGui.UpdateLanguage();
            _NavigateUIControl(_convertorManagerGui);
        }

        private void onButtonClick_Credit(object sender, RoutedEventArgs e)
        {
            About aboutForm = new About();
            aboutForm.ShowDialog();
        }

        private void onButtonClick_Testing(object sender, RoutedEventArgs e)
        {
            if (_testingGui == null)
            {
                _testingGui = new CustomUC.Testing();
            }           

            _NavigateUIControl(_testingGui);
        }

        private void onButtonClick_ImageScanner(object sender, RoutedEventArgs e)
        {
            if (_imageScannerGui == null)
            {
                _imageScannerGui = new CustomUC.Imager.ImageScanner();
            }

            _NavigateUIControl(_imageScannerGui);
        }

        private void onButtonClick_Algorithm(object sender, RoutedEventArgs e)
        {
            if (_algorithmGui == null)
            {
                _algorithmGui = new AlgorithmUC.MainAlgo();
            }

            _NavigateUIControl(_algorithmGui);
        }

        private void onButtonClick_LanguageSetting(object sender, RoutedEventArgs e)
        {
            if (_langSet == null)
            {
                _langSet = new CustomUC.LanguageSetting();
                // The setting control receives this page when it is first created.
                _langSet.SetGui(this);
            }

            _NavigateUIControl(_langSet);
        }

        private void onButtonClick_AlgorithmLibrary(object sender, RoutedEventArgs e)
        {
            if (_algorithmLibraryGui == null)
            {
                _algorithmLibraryGui = new CustomUC.AlgoLibrary.AlgoLibrary();
            }
            // Called on every visit, so the library always reopens on its first tab.
            _algorithmLibraryGui.FocusToFirstTab();
            _NavigateUIControl(_algorithmLibraryGui);
        }

        private void onButtonClick_AlgorithmAnalyzer(object sender, RoutedEventArgs e)
        {
            if (_algoAnalyzerGui == null)
            {
                _algoAnalyzerGui = new CustomUC.AlgoLibrary.AlgoAnalyzer();
            }

            _NavigateUIControl(_algoAnalyzerGui);
        }

        private void onButtonClick_ProgramAnalyzer(object sender, RoutedEventArgs e)
        {
            if (_programAnalyzerGui == null)
            {
                _programAnalyzerGui = new CustomUC.AlgoLibrary.ProgramAnalyzer();
            }

            _NavigateUIControl(_programAnalyzerGui);
        }

        /// <summary>
        /// A single comparator instance is reused; each confirmed file that parses is loaded into
        /// it before it is shown.
        /// </summary>
        private void onButtonClick_TelviVio(object sender, RoutedEventArgs e)
        {
            if (_telviVio == null)
            {
                _telviVio = new CustomUC.PlxFileComparator();
            }

            System.Windows.Forms.OpenFileDialog openFileDialog
            = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "PLX File|*.plx";
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Load from *.PLX file";

            System.Windows.Forms.DialogResult dialogResult = openFileDialog.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.Yes || dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                JPBusinessLayerM.Plx.PlxFileParser plxFile1 = new JPBusinessLayerM.Plx.PlxFileParser();

                if (plxFile1.LoadFromFile(openFileDialog.FileName))
                {
                    _telviVio.LoadPlx(plxFile1);
                    _NavigateUIControl(_telviVio);
                }
            }
        }

        private void onButtonClick_ProgramManager(object sender, RoutedEventArgs e)
        {
            if (_programManagerGui == null)
            {
                _programManagerGui = new CustomUC.ProgramManager.ProgramManager();
            }

            _NavigateUIControl(_programManagerGui);
        }

        private void onButtonClick_BoardLiveImager(object sender, RoutedEventArgs e)
        {
            if (_boardLiveImagerGui == null)
            {
                _boardLiveImagerGui = new CustomUC.BoardImageManager.BoardLiveImage();
            }

            _NavigateUIControl(_boardLiveImagerGui);
        }

        #endregion
        
    }
}
