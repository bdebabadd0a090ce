using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JPCore.Imaging;

namespace JPBusinessLayerM.Imaging
{
    /// <summary>
    /// A colour image kept as its red, green and blue planes: a camera frame from the engine, or
    /// the board image stitched from such frames (see BoardViewImage).
    /// </summary>
    public class ViewImages
    {
        #region Constructor

        public ViewImages(ImageM vramR, ImageM vramG, ImageM vramB)
        {
            VramR = vramR;
            VramG = vramG;
            VramB = vramB;
        }

        #endregion

        #region Public Properties

        public ImageM VramR { get; private set; }

        public ImageM VramG { get; private set; }

        public ImageM VramB { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// The image as a 24-bit colour bitmap for display.
        /// </summary>
        public BitmapSource GetColorBitmap()
        {
            int width = VramR.Width();
            int height = VramR.Height();
            byte[] pixels = new byte[width * height * 3];
            for (int i = 0; i < width * height; i++)
            {
                pixels[3 * i] = VramB.Data[i];
                pixels[3 * i + 1] = VramG.Data[i];
                pixels[3 * i + 2] = VramR.Data[i];
            }
            BitmapSource bitmap = BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgr24, null, pixels, width * 3);
            bitmap.Freeze();
            return bitmap;
        }

        /// <summary>
        /// Saves the image as a JPEG. When a side is longer than maxSize, the image is scaled down
        /// (aspect kept) so that its longer side is maxSize.
        /// </summary>
        public void SaveColorImgAsJpeg(string path, int maxSize = int.MaxValue)
        {
            int width = VramR.Width();
            int height = VramR.Height();
            double scale = Math.Min(1.0, Math.Min(maxSize / (double)width, maxSize / (double)height));
            int outWidth = Math.Max(1, (int)Math.Round(width * scale));
            int outHeight = Math.Max(1, (int)Math.Round(height * scale));

            using (Bitmap bitmap = new Bitmap(outWidth, outHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                // 96 dpi, so the image reads back one unit per pixel (a new bitmap takes the
                // screen's dpi, which LiveCadVisualizer would take for a scale).
                bitmap.SetResolution(96, 96);
                BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, outWidth, outHeight), ImageLockMode.WriteOnly,
                    System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                byte[] row = new byte[outWidth * 3];
                for (int y = 0; y < outHeight; y++)
                {
                    // Nearest pixel of the full image for each pixel of the scaled one.
                    int source = (int)((long)y * height / outHeight) * width;
                    for (int x = 0; x < outWidth; x++)
                    {
                        int i = source + (int)((long)x * width / outWidth);
                        row[3 * x] = VramB.Data[i];
                        row[3 * x + 1] = VramG.Data[i];
                        row[3 * x + 2] = VramR.Data[i];
                    }
                    Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, row.Length);
                }
                bitmap.UnlockBits(bits);
                bitmap.Save(path, ImageFormat.Jpeg);
            }
        }

        #endregion
    }
}
