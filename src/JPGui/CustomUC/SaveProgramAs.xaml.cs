/*
 * Dialog that shows a program name and revision for editing and, on Save, copies both into its
 * public fields and passes them to OnSaveProgram without closing itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for SaveProgramAs.xaml
    /// </summary>
    public partial class SaveProgramAs : Window
    {
        public OnSaveProgramHandler OnSaveProgram { get; set; }

        /// <summary>
        /// Stay empty until Save is clicked; the constructor fills only the text boxes.
        /// </summary>
        public string programName = "";
        public string revision = "";

        public SaveProgramAs(string programName, string rev)
        {
            InitializeComponent();
            TextBox_ProgramName.Text = programName;
            TextBox_Revision.Text = rev;
        }

        public delegate void OnSaveProgramHandler(string programName, string revision);

        private void OnButtonClick_Save(object sender, RoutedEventArgs e)
        {
            programName = TextBox_ProgramName.Text;
            revision = TextBox_Revision.Text;
            // OnSaveProgram must be set before Save is clicked, since it is invoked without a null
            // check.
            OnSaveProgram(programName, revision);
        }
    }
}
