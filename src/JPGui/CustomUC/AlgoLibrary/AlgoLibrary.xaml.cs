/*
 * Switches the main content area between library pages in response to button clicks. Each page is
 * created the first time it is shown and kept in a field. Switching back therefore shows the same
 * instance with whatever state it had. The management page is created up front and also serves as
 * the fallback when the builder login does not succeed.
 */
using System.Windows;
using System.Windows.Controls;
using JPBusinessLayerM.Algorithm;
using System.Xml.Serialization;

using JPBusinessLayer;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for AlgoLibrary.xaml
    /// </summary>
    public partial class AlgoLibrary : UserControl
    {
        GoldenLibraryManagement _goldenLibManagementUI;
        GoldenLibraryLinker _goldenLibLinkerUI;
        GoldenLibraryBuilder _goldenLibBuilderUI;
        LibrarySynchronizer _librarySynchronizerUI;
        ProgramAlgorithmAssignment _programAlgoAssignment;

        public AlgoLibrary()
        {
            InitializeComponent();
            _goldenLibLinkerUI = null;
            _goldenLibBuilderUI = null;
            // Created eagerly so FocusToFirstTab can show it without a null check.
            _goldenLibManagementUI = new GoldenLibraryManagement();
        }

        public void FocusToFirstTab() 
        {
            ContentControl_Main.Content = _goldenLibManagementUI;
        }

        private void OnButtonClick_EvtaRixGoldenLibrary(object sender, RoutedEventArgs e)
        {
            if(_goldenLibManagementUI == null)
            {
                _goldenLibManagementUI = new GoldenLibraryManagement();
            }
            ContentControl_Main.Content = _goldenLibManagementUI;
        }

        private void OnButtonClick_GoldenLibraryLinker(object sender, RoutedEventArgs e)
        {
            
            if(_goldenLibLinkerUI == null)
            {
                _goldenLibLinkerUI = new GoldenLibraryLinker();
            }
            ContentControl_Main.Content = _goldenLibLinkerUI;
        }

        private void OnButtonClick_GoldenLibraryBuilder(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the login window closes, so success is read only after the
            // user finishes or cancels. A login is asked for on every click, even once the builder
            // page already exists.
            Login loginForm = new Login();
            loginForm.ShowDialog();
            if (loginForm.success == true)
            {
                if (_goldenLibBuilderUI == null)
                {
                    _goldenLibBuilderUI = new GoldenLibraryBuilder();
                }
                ContentControl_Main.Content = _goldenLibBuilderUI;
            }
            else
            {
                // A failed or cancelled login switches to the management page, replacing whatever
                // page was shown before.
                OnButtonClick_EvtaRixGoldenLibrary(sender, e);
            }
        }

        private void OnButtonClick_GoldenLibrarySynchronizer(object sender, RoutedEventArgs e)
        {

            // Same lazy create-once pattern as the other pages, so the synchronizer keeps its
            // state between visits.
            if(_librarySynchronizerUI == null)
            {
                _librarySynchronizerUI = new LibrarySynchronizer();
            }
            ContentControl_Main.Content = _librarySynchronizerUI;
        }

        private void OnButtonClick_ProgramAlgorithmAssignment(object sender, RoutedEventArgs e)
        {

            if(_programAlgoAssignment == null)
            {
                _programAlgoAssignment = new ProgramAlgorithmAssignment();
            }
            ContentControl_Main.Content = _programAlgoAssignment;
        }


    }
}
