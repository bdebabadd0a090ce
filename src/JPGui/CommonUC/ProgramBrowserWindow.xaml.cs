/*
 * Hosts a `ProgramBrowser` in a window and closes as soon as a program is double-clicked. The
 * chosen program stays readable through `SelectedProgram` after the window closes, and is null if
 * the window was closed any other way.
 */
using System.Windows;
using System.Windows.Controls;

namespace JPGui.CommonUC
{
	public partial class ProgramBrowserWindow : Window
	{
		public ProgramBrowserWindow()
		{
			this.InitializeComponent();

            _programBrowser = new ProgramBrowser();
            // Attached with `+=`, so it is added alongside any handler set through `Subscribe`.
            _programBrowser.Event_OnProgramSelected += new ProgramBrowser.EventHandler_OnProgramSelected(_OnProgramSelected);

            ContentControl_UC.Content = _programBrowser;
            _selectedProgram = null;
		}

		#region ***Private***
		private ProgramBrowser _programBrowser;
		private ProgramViewModel _selectedProgram;

		private void _OnProgramSelected(ProgramViewModel program)
		{
			_selectedProgram = program;
			base.Close();
		}
		#endregion

		#region ***Public***

		public ProgramViewModel SelectedProgram
		{
			get
			{
				return _selectedProgram;
			}
		}
		#endregion
	}
}
