namespace JPBusinessLayerM.Core
{
    /// <summary>
    /// Mirrors CAD points and bounds across an axis through the origin.
    /// </summary>
    public class CartesianMirrorTransform
    {
        /// <summary>
        /// X mirrors across the X (horizontal) axis, flipping Y; Y mirrors across the Y (vertical)
        /// axis, flipping X.
        /// </summary>
        public enum Direction
        {
            X,
            Y
        }

        private readonly Direction _direction;

        public CartesianMirrorTransform(Direction direction)
        {
            _direction = direction;
        }

        #region Public Methods

        /// <summary>
        /// Mirrors the point in place.
        /// </summary>
        public void Transform(ref CartesianPoint point)
        {
            if (_direction == Direction.X)
            {
                point.Y = -point.Y;
            }
            else
            {
                point.X = -point.X;
            }
        }

        /// <summary>
        /// Mirrors the bound in place; it stays ordered (Left &lt;= Right, Bottom &lt;= Top).
        /// </summary>
        public void TransformBound(ref CartesianRect bound)
        {
            if (_direction == Direction.X)
            {
                int top = bound.Top;
                bound.Top = -bound.Bottom;
                bound.Bottom = -top;
            }
            else
            {
                int left = bound.Left;
                bound.Left = -bound.Right;
                bound.Right = -left;
            }
        }

        #endregion
    }
}
