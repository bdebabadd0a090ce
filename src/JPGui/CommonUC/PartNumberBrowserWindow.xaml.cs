/*
 * Shows a PartNumberBrowser inside this window and closes the window when the browser reports a
 * selection, keeping that set so the caller can read SelectedPartnums afterwards.
 */
using System.Collections.Generic;
using System.Windows;

namespace JPGui.CommonUC
{
    /// <summary>
    /// Interaction logic for PartnumberBrowserWindow.xaml
    /// </summary>
    public partial class PartNumberBrowserWindow : Window
    {
        PartNumberBrowser _partNumberBrowser;
        HashSet<string> _selectedPartNums;

        /// <summary>
        /// Stores the reported set, then closes the window.
        /// </summary>
        void _OnPartnumSelected(HashSet<string> partnums)
        {
            this._selectedPartNums = partnums;
            this.Close();
        }

        public PartNumberBrowserWindow()
        {
            InitializeComponent();

            this._partNumberBrowser = new PartNumberBrowser();
            this._partNumberBrowser.Event_OnPartnumSelected += _OnPartnumSelected;
            this.ContentControl_UC.Content = this._partNumberBrowser;
            // Starts empty, so SelectedPartnums is non-null if the window closes without a
            // selection.
            this._selectedPartNums = new HashSet<string>();
        }

        public PartNumberBrowser PartNumberBrowser
        {
            get { return _partNumberBrowser; }
            // The new browser is not subscribed or displayed.
            set { _partNumberBrowser = value; }
        }

        public HashSet<string> SelectedPartnums
        {
            get { return _selectedPartNums; }
        }
    }
}
