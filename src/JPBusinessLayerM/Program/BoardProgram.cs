using System.IO;

namespace JPBusinessLayerM.Program
{
    /// <summary>
    /// The files of one board program: those in the program's folder named like the given program
    /// file (its .plx, .eplx, .home, .skip, .dat ...).
    /// </summary>
    public class BoardProgram
    {
        private readonly string _programFile;

        internal BoardProgram(string programFile)
        {
            _programFile = programFile;
        }

        /// <summary>
        /// Copies the program's files into the folder (created when needed), overwriting older
        /// copies.
        /// </summary>
        public void BackupProgramFile(string folder)
        {
            Directory.CreateDirectory(folder);
            string pattern = Path.GetFileNameWithoutExtension(_programFile) + ".*";
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(_programFile)), pattern))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
        }
    }
}
