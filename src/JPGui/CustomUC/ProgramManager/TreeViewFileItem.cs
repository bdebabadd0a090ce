/*
 * Holds a tree node's full path and whether it is a folder.
 */
namespace JPGui.CustomUC.ProgramManager
{
    public class TreeViewFileItem
    {
        public string FullPath { get; set; }
        public bool IsFolder { get; set; }
    }
}
