/*
 * Checks CoordinateSystem, which places an image of known pixel and millimetre size in a window
 * and then pans and zooms it through CurImageRect.
 */
using System.Windows;
using JPGui.CustomUC;
using Xunit;

namespace EvtaRix.Tests.CadVisualizer
{
    public class CoordinateSystemTests
    {
        /// <summary>
        /// A 4000 x 2000 px image of 200 x 100 mm in a 1000 x 800 window.
        /// </summary>
        private static CoordinateSystem NewCoordinateSystem()
        {
            CoordinateSystem coorSys = new CoordinateSystem();
            coorSys.InitCoordinateSystem(4000, 2000, 200, 100, 1000, 800);
            return coorSys;
        }

        /// <summary>
        /// Maps an x in millimetres on the 200 mm wide image to a screen x: CurImageRect's left
        /// edge plus that share of its width. For example, 60 mm on a 1000 px wide rect at X 0
        /// gives 300.
        /// </summary>
        private static double ScreenX(CoordinateSystem coorSys, double imageX)
        {
            Rect rect = coorSys.CurImageRect;
            return rect.X + imageX * rect.Width / 200;
        }

        [Fact]
        public void ANewImageIsPlacedWithoutTheEarlierPan()
        {
            CoordinateSystem coorSys = NewCoordinateSystem();
            coorSys.PanImage(100, 50);

            coorSys.InitCoordinateSystem(4000, 2000, 200, 100, 1000, 800);

            Assert.Equal(NewCoordinateSystem().CurImageRect, coorSys.CurImageRect);
        }

        [Fact]
        public void ZoomAfterOriginalSizeKeepsThePointUnderTheMouse()
        {
            CoordinateSystem coorSys = NewCoordinateSystem();
            coorSys.ZoomInOriSize();
            double before = ScreenX(coorSys, 60);

            coorSys.ZoomIn(60, 40);

            // The comparison is to six decimal places, which allows for rounding in the zoom.
            Assert.Equal(before, ScreenX(coorSys, 60), 6);
        }
    }
}
