/*
 * Holds a program's PLX path, its database path and a folder flag, and derives file names from the
 * full paths for display.
 */
using System;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class SelectedProgramViewModel
    {
        private string _plxFullPath;
        private string _datFullPath;
        private bool _isFolder { get; set; }

        public SelectedProgramViewModel(string plxFullPath, string datFullPath, bool isFolder)
        {

            _plxFullPath = plxFullPath;
            _datFullPath = datFullPath;
            _isFolder = isFolder;
        }

        public bool IsFolder
        {
            get { return _isFolder; }
            set { _isFolder = value; }
        }

        public string PlxFullPath
        {
            get { return _plxFullPath; }
            set { _plxFullPath = value; }
        }

        public string PlxShortPath
        {
            // Returns the text after the last backslash; with no backslash, LastIndexOf gives -1
            // and the whole path comes back.
            get { return _plxFullPath.Substring(_plxFullPath.LastIndexOf("\\") + 1); }
        }

        public string PlxProgramName
        {
            get
            {
                int index = _plxFullPath.LastIndexOf("\\");
                // Drops the directory and the last four characters, taken as the extension. For
                // C:\p\abc.plx the index is 4 and the length is 12, so Substring(5, 3) gives abc.
                return _plxFullPath.Substring(index + 1, _plxFullPath.Length - 5 - index);
            }
        }

        public string DatFullPath
        {
            get { return _datFullPath; }
            set { _datFullPath = value; }
        }

        public string DatShortPath
        {
            get { return _datFullPath.Substring(_datFullPath.LastIndexOf("\\") + 1); }
        }


    }
}
