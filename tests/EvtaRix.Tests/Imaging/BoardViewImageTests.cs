/*
 * Checks that BoardViewImage stitches camera frames into one board image by row and column, drops
 * each frame's margins, and saves the result as a full-size JPEG and a resized JPEG. Each frame is
 * built from three colour planes with black margins, and every tile has its own colour. A
 * misplaced tile or a margin left in therefore shows up in the pixels read back from the saved
 * files.
 */
using System;
using System.Drawing;
using System.IO;
using JPBusinessLayerM.Imaging;
using JPCore.Imaging;
using Xunit;

namespace EvtaRix.Tests.Imaging
{
    public class BoardViewImageTests
    {
        // Frames of 24 x 20 with margins of 4 x 3: each gives a 16 x 14 tile.
        private const int FrameWidth = 24, FrameHeight = 20, MarginX = 4, MarginY = 3;

        /// <summary>
        /// Row and column give distinct colours. Red is 40, 120 or 200 by column, green is 60 or
        /// 180 by row, and blue is 200, 140 or 80 by column, all within 0 to 255.
        /// </summary>
        private static Color _TileColor(int row, int col)
        {
            return Color.FromArgb(40 + 80 * col, 60 + 120 * row, 200 - 60 * col);
        }

        /// <summary>A frame whose usable part has the tile's colour and whose margins are black.</summary>
        private static ViewImages _Frame(Color color)
        {
            byte[][] planes = { new byte[FrameWidth * FrameHeight], new byte[FrameWidth * FrameHeight], new byte[FrameWidth * FrameHeight] };
            for (int y = MarginY; y < FrameHeight - MarginY; y++)
            {
                for (int x = MarginX; x < FrameWidth - MarginX; x++)
                {
                    planes[0][y * FrameWidth + x] = color.R;
                    planes[1][y * FrameWidth + x] = color.G;
                    planes[2][y * FrameWidth + x] = color.B;
                }
            }
            ImageM[] images = new ImageM[3];
            for (int i = 0; i < 3; i++)
            {
                images[i] = new ImageM();
                images[i].LoadFromRawBuffer(planes[i], FrameWidth, FrameHeight);
            }
            return new ViewImages(images[0], images[1], images[2]);
        }

        /// <summary>
        /// JPEG is lossy, so each channel may differ by up to 39.
        /// </summary>
        private static void _AssertNear(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) < 40 && Math.Abs(expected.G - actual.G) < 40 && Math.Abs(expected.B - actual.B) < 40,
                "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void StitchesTilesByRowAndColumnAndSavesFullAndResizedJpeg()
        {
            BoardViewImage board = new BoardViewImage();
            // Two rows by three columns of 16 x 14 tiles make a 48 x 28 board.
            board.Initialize(FrameWidth, FrameHeight, MarginX, MarginY, 2, 3);
            for (int row = 0; row < 2; row++)
            {
                // Columns go right to left, so placement must come from the indexes passed and not
                // from the call order.
                for (int col = 2; col >= 0; col--)
                {
                    board.StitchViewImage(_Frame(_TileColor(row, col)), row, col);
                }
            }
            string folder = TestFolder.Create();
            board.BoardImage.SaveColorImgAsJpeg(Path.Combine(folder, "board.jpg"));
            board.BoardImage.SaveColorImgAsJpeg(Path.Combine(folder, "board-resize.jpg"), 24);

            using (Bitmap full = new Bitmap(Path.Combine(folder, "board.jpg")))
            {
                Assert.Equal(new Size(48, 28), full.Size);
                // Every pixel, the tile edges included: a margin left in would show black there.
                for (int y = 0; y < 28; y++)
                {
                    for (int x = 0; x < 48; x++)
                    {
                        _AssertNear(_TileColor(y / 14, x / 16), full.GetPixel(x, y));
                    }
                }
            }
            using (Bitmap resized = new Bitmap(Path.Combine(folder, "board-resize.jpg")))
            {
                Assert.Equal(new Size(24, 14), resized.Size);
                // Resized to width 24, the board halves to 24 x 14. Pixel (20, 10) maps to (40,
                // 20) of the full image, which lies in row 20 / 14 = 1 and column 40 / 16 = 2.
                _AssertNear(_TileColor(1, 2), resized.GetPixel(20, 10));
            }
        }
    }
}
