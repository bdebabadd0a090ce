using System.IO;
using JPBusinessLayerM.Application;

namespace JPBusinessLayerM.Program
{
    /// <summary>
    /// Finds the program files of the AOI machine.
    /// </summary>
    public static class AOIFileManager
    {
        /// <summary>
        /// Whether the active machine's CAD folder holds a .plx program for the board.
        /// </summary>
        public static bool HasLocalPLX(string boardName)
        {
            return File.Exists(Path.Combine(ConfigReader.Instance.Config.ActiveV510Path.CadFolder, boardName + ".plx"));
        }

        /// <summary>
        /// The program whose file (.plx or .dat) is given.
        /// </summary>
        public static BoardProgram GetBoardInfoFromPlx(string programFile)
        {
            return new BoardProgram(programFile);
        }
    }
}
