/*
 * Checks that ImageM16 cuts a sub-image out of a 16-bit height map, estimates the size of the
 * raised body in it, and saves it as a binary PGM whose samples read back unchanged.
 */
using System.Drawing;
using System.IO;
using System.Text;
using JPCore.Imaging;
using Xunit;

namespace EvtaRix.Tests.Imaging
{
    public class ImageM16Tests
    {
        [Fact]
        public void SubImageHoldsItsSamplesAndItsPgmReadsBack()
        {
            // A 6 x 5 height map at 1000 with a 2 x 2 body of 40000 and 50000 at (3, 1); one
            // sample above 65535 is clamped.
            int[] heights = new int[30];
            for (int i = 0; i < 30; i++)
            {
                heights[i] = 1000;
            }
            heights[1 * 6 + 3] = 40000;
            heights[1 * 6 + 4] = 50000;
            heights[2 * 6 + 3] = 70000;
            heights[2 * 6 + 4] = 40000;
            ImageM16 map = new ImageM16();
            map.LoadFromRawBuffer(heights, 6, 5);

            // Takes four columns and four rows from (2, 0): columns 2 to 5 and rows 0 to 3. This
            // puts the body at (1, 1) to (2, 2) of the sub-image.
            ImageM16 sub = map.CreateSubImage(2, 0, 4, 4);
            Assert.Equal(new Size(2, 2), sub.EstimateBodySize());
            string file = Path.Combine(TestFolder.Create(), "sub.pgm");
            sub.Save16bitPgmFromImageM(file);

            byte[] bytes = File.ReadAllBytes(file);
            string header = "P5\n4 4\n65535\n";
            Assert.Equal(header, Encoding.ASCII.GetString(bytes, 0, header.Length));
            int[] samples = new int[16];
            for (int i = 0; i < 16; i++)
            {
                // With a maximum value above 255, PGM stores each sample in two bytes, most
                // significant byte first.
                samples[i] = bytes[header.Length + 2 * i] << 8 | bytes[header.Length + 2 * i + 1];
            }
            Assert.Equal(new[]
            {
                1000, 1000, 1000, 1000,
                1000, 40000, 50000, 1000,
                1000, 65535, 40000, 1000,
                1000, 1000, 1000, 1000,
            }, samples);
        }
    }
}
