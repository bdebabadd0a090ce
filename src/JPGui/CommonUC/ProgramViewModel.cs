using JPGui.CustomUC.AlgoLibrary;

namespace JPGui.CommonUC
{
    /// <summary>
    /// A program in the program browsers: the plx and database paths of SelectedProgramViewModel
    /// plus the program's .home file path.
    /// </summary>
    public class ProgramViewModel : SelectedProgramViewModel
    {
        public ProgramViewModel(string plxFullPath, string datFullPath, bool isFolder)
            : base(plxFullPath, datFullPath, isFolder)
        {
        }

        public string HomeFullPath { get; set; }
    }
}
