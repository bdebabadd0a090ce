using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace JPCore.Imaging
{
    /// <summary>
    /// An 8-bit grey image, one byte per pixel, rows top to bottom. A camera frame keeps one per
    /// colour plane (see JPBusinessLayerM.Imaging.ViewImages).
    /// </summary>
    public class ImageM : IDisposable
    {
        #region Private Members

        private byte[] _data;
        private int _width;
        private int _height;

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes width*height bytes as the image; the buffer is kept, not copied.
        /// </summary>
        public void LoadFromRawBuffer(byte[] buffer, int width, int height)
        {
            _data = buffer;
            _width = width;
            _height = height;
        }

        public int Width()
        {
            return _width;
        }

        public int Height()
        {
            return _height;
        }

        /// <summary>
        /// Saves the image as an 8-bit grey bitmap (.bmp).
        /// </summary>
        public void SaveImageToFile(string path)
        {
            using (Bitmap bitmap = new Bitmap(_width, _height, PixelFormat.Format8bppIndexed))
            {
                ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < 256; i++)
                {
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                }
                bitmap.Palette = palette;
                BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, _width, _height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
                for (int y = 0; y < _height; y++)
                {
                    Marshal.Copy(_data, y * _width, bits.Scan0 + y * bits.Stride, _width);
                }
                bitmap.UnlockBits(bits);
                bitmap.Save(path, ImageFormat.Bmp);
            }
        }

        /// <summary>
        /// Releases the pixels; the image is empty afterwards.
        /// </summary>
        public void Dispose()
        {
            _data = null;
            _width = 0;
            _height = 0;
        }

        #endregion

        #region Internal Properties

        /// <summary>The pixels, row after row.</summary>
        internal byte[] Data
        {
            get { return _data; }
        }

        #endregion
    }
}
