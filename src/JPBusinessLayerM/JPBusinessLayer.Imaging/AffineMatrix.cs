using System.Windows;

namespace JPBusinessLayer.Imaging
{
    /// <summary>
    /// A 2D affine transform as a 3x3 matrix: x' = R1C1*x + R1C2*y + R1C3, y' = R2C1*x + R2C2*y +
    /// R2C3; the third row is 0 0 1. A new matrix is the identity. CalculateAffineMatrix takes the
    /// target points first, then the source points, and builds the matrix that maps each source
    /// point onto its target (the multi-board wizard passes CAD points, then gantry points, and
    /// then turns gantry positions into CAD positions).
    /// </summary>
    public class AffineMatrix
    {
        public AffineMatrix()
        {
            R1C1 = 1;
            R2C2 = 1;
            R3C3 = 1;
        }

        #region Public Properties

        public double R1C1 { get; private set; }
        public double R1C2 { get; private set; }
        public double R1C3 { get; private set; }
        public double R2C1 { get; private set; }
        public double R2C2 { get; private set; }
        public double R2C3 { get; private set; }
        public double R3C1 { get; private set; }
        public double R3C2 { get; private set; }
        public double R3C3 { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Exact affine transform mapping source1..3 onto target1..3. Collinear source points give
        /// no transform: the matrix is left as it was.
        /// </summary>
        public void CalculateAffineMatrix(Point target1, Point target2, Point target3,
            Point source1, Point source2, Point source3)
        {
            double det = source1.X * (source2.Y - source3.Y) + source2.X * (source3.Y - source1.Y) + source3.X * (source1.Y - source2.Y);
            if (det == 0)
            {
                return;
            }

            double[] row1 = _SolveRow(source1, source2, source3, target1.X, target2.X, target3.X, det);
            double[] row2 = _SolveRow(source1, source2, source3, target1.Y, target2.Y, target3.Y, det);
            R1C1 = row1[0];
            R1C2 = row1[1];
            R1C3 = row1[2];
            R2C1 = row2[0];
            R2C2 = row2[1];
            R2C3 = row2[2];
        }

        /// <summary>
        /// Rotation, uniform scale and shift mapping source1, source2 onto target1, target2. Equal
        /// source points give no transform: the matrix is left as it was.
        /// </summary>
        public void CalculateAffineMatrix(Point target1, Point target2, Point source1, Point source2)
        {
            // As complex numbers: target = c * source + t, with c = a + ib.
            double sx = source2.X - source1.X;
            double sy = source2.Y - source1.Y;
            double tx = target2.X - target1.X;
            double ty = target2.Y - target1.Y;
            double norm = sx * sx + sy * sy;
            if (norm == 0)
            {
                return;
            }

            double a = (tx * sx + ty * sy) / norm;
            double b = (ty * sx - tx * sy) / norm;
            R1C1 = a;
            R1C2 = -b;
            R2C1 = b;
            R2C2 = a;
            R1C3 = target1.X - (a * source1.X - b * source1.Y);
            R2C3 = target1.Y - (b * source1.X + a * source1.Y);
        }

        public Point Transform(Point point)
        {
            return new Point(R1C1 * point.X + R1C2 * point.Y + R1C3, R2C1 * point.X + R2C2 * point.Y + R2C3);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Solves a*x + b*y + c = v for the three source points (Cramer's rule).
        /// </summary>
        private static double[] _SolveRow(Point p1, Point p2, Point p3, double v1, double v2, double v3, double det)
        {
            double a = (v1 * (p2.Y - p3.Y) + v2 * (p3.Y - p1.Y) + v3 * (p1.Y - p2.Y)) / det;
            double b = (p1.X * (v2 - v3) + p2.X * (v3 - v1) + p3.X * (v1 - v2)) / det;
            double c = (p1.X * (p2.Y * v3 - p3.Y * v2) + p2.X * (p3.Y * v1 - p1.Y * v3) + p3.X * (p1.Y * v2 - p2.Y * v1)) / det;
            return new[] { a, b, c };
        }

        #endregion
    }
}
