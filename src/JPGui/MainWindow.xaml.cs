/*
 * Main navigation window. Its constructor refuses a second running instance, ensures a hashed
 * password value under a local machine registry key, picks the UI culture from a text file, and
 * puts the file and engine versions in the title. Minimising hides the window from the taskbar and
 * shows a tray icon with a balloon; double-clicking the icon restores it.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace JPGui
{
    using System.Windows.Navigation;
    using System.IO;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.Threading;
    using System.Reflection;
    using JPGui.Properties;
    using JPBusinessLayerM.Application;
    using Microsoft.Win32;

    public partial class MainWindow : NavigationWindow
    {
        #region Private Members

        /// <summary>
        /// File whose whole text selects the language; read once, in the constructor.
        /// </summary>
        private string _filePath = ConfigReader.Instance.Config.V510InterfaceConfigFile;
        private string _subkey = "SOFTWARE\\SyviLix\\EvtaRix";
        private string _langSet;
        private NotifyIcon notifyIcon1 = new NotifyIcon();
        /// <summary>
        /// Static so the named mutex stays referenced, and owned, for the life of the process once
        /// the first instance creates it.
        /// </summary>
        private static Mutex mutex;
        
        #endregion

        #region Constructor
        public MainWindow()
        {
            if (!IsSingleInstance())
            {
                System.Windows.MessageBox.Show("Only a EvtaRix is allow to execute in a system.", 
                    "Message", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Shutdown does not end this constructor, so the return is needed to skip the
                // registry and engine setup.
                System.Windows.Application.Current.Shutdown();
                return;
            }
            
            // Creates the product key under the local machine hive on first run, and stores a
            // plain password that an earlier version left there as its hash; both need write
            // access there.
            RegistryKey regkey = Registry.LocalMachine.OpenSubKey(_subkey);
            if (regkey == null)
            {
                RegistryKey rk;
                rk = Registry.LocalMachine.CreateSubKey(_subkey);
                rk.SetValue("password", CustomUC.Login.HashPassword("PASSWORD_PLACEHOLDER"), RegistryValueKind.String);
            }
            else if (regkey.GetValue("password") is string password && !CustomUC.Login.IsHashed(password))
            {
                // Only a value not yet in hashed form is rewritten, so a stored hash is left alone
                // on later starts.
                Registry.LocalMachine.CreateSubKey(_subkey).SetValue("password", CustomUC.Login.HashPassword(password), RegistryValueKind.String);
            }

            // The resource base name is always the English set, whatever the file says; the file
            // only chooses the thread's UI culture.
            CustomUC.LanguageSetting.StrLanguage = "JPGui.Resources.Languages.English";
            // A missing file gives an empty string, which matches neither option and falls through
            // to en-US. The comparison is exact, so any extra text, such as a trailing newline,
            // also falls through.
            _langSet = readLangFile();  //Read Lang File
            //Language
            if (_langSet.Equals("Language English"))
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            }
            else if (_langSet.Equals("Language Simplified_Chinese"))
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
            }
            else
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en-US");
            }

            InitializeComponent();

            Assembly asm = Assembly.GetExecutingAssembly();
            FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
            string coreVer = info.FileVersion;

            string aoiEngineVersion =
                JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.GetAoiEngineVersion();

            var version1 = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.GetJPToEngineVersion2D();
            var version2 = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.GetJPToEngineVersion3D();
            this.Title = "EvtaRix " + coreVer + " (AoiEngine : " + aoiEngineVersion + ")";

            // When the engine reports no compatible mode, the title names the two engine versions
            // that enable the gantry feature.
            if (!JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.IsCompatibleV510Active())
            {
                this.Title += " you need AOIEngine version " + version1 + " or " +
                              version2 + " to enable gantry feature";
            }
        }

        #endregion
        
        #region Private Methods

        private string readLangFile()
        {
            string langSetStr = "";
            if (File.Exists(_filePath))
            {
                langSetStr = File.ReadAllText(_filePath);
            }

            return langSetStr;
        }

        private static Boolean IsSingleInstance()
        {
            try
            {
                // OpenExisting succeeds only if another process already made the mutex. Any
                // exception, not only a missing mutex, is taken as being the first instance, and
                // this process then creates and owns the mutex.
                Mutex.OpenExisting("JPGui");
            }
            catch
            {
                mutex = new Mutex(true, "JPGui");
                return true;
            }

            return false;
        }

        #endregion

        #region NotifyIcon Handler
        // Override OnStateChanged to intercept Window's minimize event,
        // and fire off notification as appropriate.
        protected override void OnStateChanged(EventArgs e)
        {
            // Only the minimised state is handled; any other state change skips both the tray
            // setup and the base call.
            if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {

                Assembly asm = Assembly.GetExecutingAssembly();
                FileVersionInfo info = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
                string coreVer = "Ver : " + info.FileVersion;
                notifyIcon1.DoubleClick
                    += new EventHandler(notifyIcon1_DoubleClick);
                notifyIcon1.Icon = JPGui.Properties.Resources.EvtaRixLogo_New;
                System.Windows.Application.Current.MainWindow.ShowInTaskbar = false;
                notifyIcon1.Visible = true;
                // Shows the file version in a balloon with a 1000 ms timeout.
                notifyIcon1.ShowBalloonTip(1000, "EvtaRix", coreVer, ToolTipIcon.Info);

                base.OnStateChanged(e);
            }
        }

        // The event handler for double-clicking the NotifyIcon.
        private void notifyIcon1_DoubleClick(
            Object Sender, EventArgs e)
        {
            // Show the form when the user double clicks on the notify icon.
            if (System.Windows.Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                // Undoes the window state and taskbar change that OnStateChanged made; the tray
                // icon itself stays visible.
                this.WindowState = WindowState.Normal;
            }
            System.Windows.Application.Current.MainWindow.ShowInTaskbar = true;
        }
        #endregion
        
        #region Handlers
        private void NavigationWindow_Deactivated(object sender, EventArgs e)
        {
            // Losing activation always clears Topmost.
            this.Topmost = false;
        }
        #endregion
    }
}
