namespace JPBusinessLayerM.Core
{
    /// <summary>
    /// A point in CAD coordinates: microns, Y up.
    /// </summary>
    public class CartesianPoint
    {
        public CartesianPoint()
        {
        }

        public CartesianPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
