/*
 * Hosts AlgoConflictVisualizer in a window. Reset forwards the data to a single control instance
 * created in the constructor and places that control in the content area. The control's save event
 * is relayed outward through this window's own Event_OnSaveAndExit.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using JPBusinessLayerM.Algorithm;

namespace JPGui.CustomUC.AlgoLibrary
{
    /// <summary>
    /// Interaction logic for AlgoConflictVisualizerWindow.xaml
    /// </summary>
    public partial class AlgoConflictVisualizerWindow : Window
    {
        public delegate void EventHandler_OnSaveAndExit(int ocvCOnflictOption);   // raised on save and exit with the chosen OCV conflict option
        public EventHandler_OnSaveAndExit Event_OnSaveAndExit;

        /// <summary>
        /// One instance lives for the whole life of the window, so repeated Reset calls reuse it.
        /// </summary>
        AlgoConflictVisualizer _algoConflictVisualizer;

        public AlgoConflictVisualizerWindow()
        {
            InitializeComponent();
            _algoConflictVisualizer = new AlgoConflictVisualizer();

            _algoConflictVisualizer.Event_OnSaveAndExit += new AlgoConflictVisualizer.EventHandler_OnSaveAndExit(OnSaveAndExit);
        }

        public void Reset(List<AlgorithmProgramPair> algos, int compareAlgoIndex, int ocvOptionValue)
        {
            _algoConflictVisualizer.Reset(algos, compareAlgoIndex, ocvOptionValue);
            this.ContentControl_UC.Content = _algoConflictVisualizer;
        }

        /// <summary>
        /// Relay target for the control's save. With no subscriber, the chosen option is dropped
        /// without error.
        /// </summary>
        private void OnSaveAndExit(int option)
        {
            if (Event_OnSaveAndExit != null)
                Event_OnSaveAndExit(option);
        }


    }
}
