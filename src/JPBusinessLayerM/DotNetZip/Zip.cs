using System.IO;
using System.IO.Compression;

namespace DotNetZip
{
    /// <summary>
    /// Zips a folder into one file and back (the algorithm history of the golden library).
    /// </summary>
    public static class Zip
    {
        /// <summary>
        /// Writes the folder's content to the zip file, replacing it; its folder is created.
        /// </summary>
        public static void ZipFolder(string zipFile, string folder)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(zipFile)));
            File.Delete(zipFile);
            ZipFile.CreateFromDirectory(folder, zipFile);
        }

        /// <summary>
        /// Extracts the zip file's content into the folder.
        /// </summary>
        public static void UnZipFolder(string zipFile, string folder)
        {
            ZipFile.ExtractToDirectory(zipFile, folder);
        }
    }
}
