/*
 * Checks the integer Cartesian transforms on a point and on a rectangle given as left, top, right
 * and bottom with Y pointing up. It also checks the affine matrix built from pairs of matching
 * points. Points and bounds are passed by ref and changed in place.
 */
using System.Windows;
using JPBusinessLayer.Imaging;
using JPBusinessLayerM.Core;
using Xunit;

namespace EvtaRix.Tests.Plx
{
    public class CartesianTransformTests
    {
        /// <summary>
        /// Puts the sides in the order the expected arrays are written: left, top, right, bottom.
        /// </summary>
        private static int[] Sides(CartesianRect rect)
        {
            return new[] { rect.Left, rect.Top, rect.Right, rect.Bottom };
        }

        [Fact]
        public void RotateTurnsPointsAndBoundsAnticlockwiseAboutTheCentre()
        {
            CartesianRotateTransform rotate = new CartesianRotateTransform(90, 1000, 1000);
            CartesianPoint point = new CartesianPoint(3000, 1000);
            CartesianRect bound = new CartesianRect(1000, 2000, 5000, 1000);
            CartesianRect held = bound;

            // Worked example: (3000, 1000) lies 2000 to the right of the centre (1000, 1000), and
            // a 90 degree anticlockwise turn puts it 2000 above the centre, at (1000, 3000).
            rotate.Rotate(ref point);
            rotate.RotateBound(ref bound);

            Assert.Equal(new[] { 1000, 3000 }, new[] { point.X, point.Y });
            // The corners (1000, 2000) and (5000, 1000) turn to (0, 1000) and (1000, 5000), so the
            // new bound spans x 0 to 1000 and y 1000 to 5000.
            Assert.Equal(new[] { 0, 5000, 1000, 1000 }, Sides(bound));
            // In place: a board's bound reached through a local variable changes too.
            Assert.Same(held, bound);
        }

        [Fact]
        public void MirrorFlipsAcrossTheNamedAxis()
        {
            CartesianPoint point = new CartesianPoint(3000, 1000);
            CartesianRect bound = new CartesianRect(1000, 2000, 5000, 1000);
            CartesianMirrorTransform mirrorX = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.X);
            mirrorX.Transform(ref point);
            mirrorX.TransformBound(ref bound);
            // Mirroring across X negates only Y. The bound's top 2000 and bottom 1000 become a top
            // of -1000 and a bottom of -2000, so the top stays the larger value.
            Assert.Equal(new[] { 3000, -1000 }, new[] { point.X, point.Y });
            Assert.Equal(new[] { 1000, -1000, 5000, -2000 }, Sides(bound));

            CartesianMirrorTransform mirrorY = new CartesianMirrorTransform(CartesianMirrorTransform.Direction.Y);
            mirrorY.Transform(ref point);
            mirrorY.TransformBound(ref bound);
            // Mirroring across Y then negates X and swaps the sides, giving left -5000 and right
            // -1000.
            Assert.Equal(new[] { -3000, -1000 }, new[] { point.X, point.Y });
            Assert.Equal(new[] { -5000, -1000, -1000, -2000 }, Sides(bound));
        }

        [Fact]
        public void AffineMatrixMapsSourcePointsOntoTargets()
        {
            // Gantry = CAD turned 90 degrees anticlockwise, scaled by 2 and shifted by (100, 50);
            // the matrix is built from CAD (target) and gantry (source) pairs.
            System.Func<Point, Point> toGantry = p => new Point(100 - 2 * p.Y, 50 + 2 * p.X);
            Point[] cad = { new Point(0, 0), new Point(1000, 0), new Point(0, 500), new Point(300, 700) };

            AffineMatrix three = new AffineMatrix();
            three.CalculateAffineMatrix(cad[0], cad[1], cad[2], toGantry(cad[0]), toGantry(cad[1]), toGantry(cad[2]));
            AffineMatrix two = new AffineMatrix();
            two.CalculateAffineMatrix(cad[0], cad[1], toGantry(cad[0]), toGantry(cad[1]));

            foreach (AffineMatrix matrix in new[] { three, two })
            {
                // Neither the three-pair nor the two-pair matrix was built from (300, 700). Both
                // must still send its gantry image back to (300, 700), within six decimal places.
                Point mapped = matrix.Transform(toGantry(cad[3]));
                Assert.Equal(300, mapped.X, 6);
                Assert.Equal(700, mapped.Y, 6);
            }
        }
    }
}
