using System.IO;
using JPBusinessLayerM.Application;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// Finds the algorithm database of a V510 program: the .dat file of the program's name in the
    /// machine's CAD folder, beside the program's .plx.
    /// </summary>
    public class DatabaseMap
    {
        private readonly V510Database _v510Database;

        public DatabaseMap(V510Database v510Database)
        {
            _v510Database = v510Database;
        }

        /// <summary>
        /// The database file of the program; "" when it has none.
        /// </summary>
        public string GetDatabaseFullPath(string programName)
        {
            string path = Path.Combine(_v510Database.CadFolder, programName + ".dat");
            return File.Exists(path) ? path : string.Empty;
        }
    }
}
