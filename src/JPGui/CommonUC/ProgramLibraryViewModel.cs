/*
 * Pairs a program view model with a library path. `PlxProgramName` reads through to `Program`, so
 * `Program` must be set before that property is read.
 */
namespace JPGui.CommonUC
{
	public class ProgramLibraryViewModel
	{
		private ProgramViewModel _program;
		private string _libraryPath;

		public ProgramViewModel Program
		{
			get { return _program; }
			set { _program = value; }
		}

		public string PlxProgramName
		{
			get { return _program.PlxProgramName; }
		}

		public string LibraryPath
		{
			get { return _libraryPath; }
			set { _libraryPath = value; }
		}
	}
}
