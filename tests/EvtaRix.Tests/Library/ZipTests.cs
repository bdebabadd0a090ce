/*
 * Checks that Zip.ZipFolder packs a folder and its subfolder into a zip whose folders do not exist
 * yet, and that UnZipFolder restores the same files into a new folder.
 */
using System.IO;
using DotNetZip;
using Xunit;

namespace EvtaRix.Tests.Library
{
    public class ZipTests
    {
        [Fact]
        public void ZippedFolderUnzipsToTheSameFiles()
        {
            string folder = TestFolder.Create();
            Directory.CreateDirectory(Path.Combine(folder, "images"));
            File.WriteAllText(Path.Combine(folder, "jp_r0603.alg"), "algorithm");
            File.WriteAllText(Path.Combine(folder, "images", "R1.bmp"), "image");
            string zip = Path.Combine(TestFolder.Create(), "history", "r0603", "r0603_1.zip");
            string restored = Path.Combine(TestFolder.Create(), "jp_r0603");

            // A second call on the same zip path must not fail or change what is restored.
            Zip.ZipFolder(zip, folder);
            Zip.ZipFolder(zip, folder);
            Zip.UnZipFolder(zip, restored);

            Assert.Equal("algorithm", File.ReadAllText(Path.Combine(restored, "jp_r0603.alg")));
            Assert.Equal("image", File.ReadAllText(Path.Combine(restored, "images", "R1.bmp")));
        }
    }
}
