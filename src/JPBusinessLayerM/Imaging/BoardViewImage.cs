using System;
using JPCore.Imaging;

namespace JPBusinessLayerM.Imaging
{
    /// <summary>
    /// The board image stitched from camera frames taken on a grid of stage positions. The stage
    /// steps by the usable frame (the frame less its margins on each side), so each frame gives
    /// its usable part: row 0 is the top of the board image (the highest stage y), column 0 its
    /// left (the lowest stage x).
    /// </summary>
    public class BoardViewImage
    {
        #region Private Members

        private int _marginX;
        private int _marginY;
        private int _tileWidth;
        private int _tileHeight;

        #endregion

        #region Public Properties

        /// <summary>The stitched image, rows x cols usable frames.</summary>
        public ViewImages BoardImage { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Makes a black board image for rows x cols frames of frameWidth x frameHeight, of which
        /// marginX / marginY pixels on each side are left out.
        /// </summary>
        public void Initialize(int frameWidth, int frameHeight, int marginX, int marginY, int rows, int cols)
        {
            _marginX = marginX;
            _marginY = marginY;
            _tileWidth = frameWidth - 2 * marginX;
            _tileHeight = frameHeight - 2 * marginY;
            int width = _tileWidth * cols;
            int height = _tileHeight * rows;
            BoardImage = new ViewImages(_NewPlane(width, height), _NewPlane(width, height), _NewPlane(width, height));
        }

        /// <summary>
        /// Copies the usable part of the frame to the tile at (row, col).
        /// </summary>
        public void StitchViewImage(ViewImages frame, int row, int col)
        {
            _CopyTile(frame.VramR, BoardImage.VramR, row, col);
            _CopyTile(frame.VramG, BoardImage.VramG, row, col);
            _CopyTile(frame.VramB, BoardImage.VramB, row, col);
        }

        #endregion

        #region Private Methods

        private static ImageM _NewPlane(int width, int height)
        {
            ImageM plane = new ImageM();
            plane.LoadFromRawBuffer(new byte[width * height], width, height);
            return plane;
        }

        private void _CopyTile(ImageM source, ImageM board, int row, int col)
        {
            for (int y = 0; y < _tileHeight; y++)
            {
                Buffer.BlockCopy(source.Data, (_marginY + y) * source.Width() + _marginX,
                    board.Data, (row * _tileHeight + y) * board.Width() + col * _tileWidth, _tileWidth);
            }
        }

        #endregion
    }
}
