/*
 * Holds a path and whether it names a folder.
 */
namespace JPGui.CustomUC.AlgoLibrary
{
    public class TreeViewFileItem
    {
        public string FullPath { get; set; }
        public bool IsFolder { get; set; }
    }
}
