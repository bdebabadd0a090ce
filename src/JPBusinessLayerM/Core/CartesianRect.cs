namespace JPBusinessLayerM.Core
{
    /// <summary>
    /// A rectangle in CAD coordinates (microns, Y up): Top is the larger Y, Bottom the smaller.
    /// </summary>
    public class CartesianRect
    {
        public CartesianRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        #region Public Properties

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int X
        {
            get { return Left; }
        }

        public int Y
        {
            get { return Top; }
        }

        public int Width
        {
            get { return Right - Left; }
        }

        public int Height
        {
            get { return Top - Bottom; }
        }

        public int CenterX
        {
            get { return (Left + Right) / 2; }
        }

        public int CenterY
        {
            get { return (Top + Bottom) / 2; }
        }

        #endregion

        public CartesianRect Clone()
        {
            return new CartesianRect(Left, Top, Right, Bottom);
        }
    }
}
