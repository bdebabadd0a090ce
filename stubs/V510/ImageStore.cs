// Stand-in for the AOI engine's frame store (the camera images of the current view). The stand-in
// has no camera: the frame is a checkerboard of 5 mm squares fixed to the board, seen from the
// stage position, so jogging moves it and a board scan stitches into one whole checkerboard.
namespace JPBusinessLayerM.Application
{
    using JPBusinessLayerM.Imaging;
    using JPCore.Imaging;
    using V510Com.Wrapper;

    public class ImageStore
    {
        private const int SquareSize = 5000;

        private readonly V510ComWrapper _wrapper;

        public ImageStore(V510ComWrapper wrapper) { _wrapper = wrapper; }

        /// <summary>
        /// A FrameWidth x FrameHeight frame centred on the stage position; image x runs with stage
        /// x, image y against stage y.
        /// </summary>
        public ViewImages GetCurrentViewImage()
        {
            int width = _wrapper.V510MachineSetting.FrameWidth;
            int height = _wrapper.V510MachineSetting.FrameHeight;
            double resolutionX = _wrapper.GetXResolution();
            double resolutionY = _wrapper.GetYResolution();
            Stage stage = _wrapper.Stage();
            byte[] r = new byte[width * height], g = new byte[width * height], b = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                long squareY = (long)System.Math.Floor((stage.Y - (y - height / 2) * resolutionY) / SquareSize);
                for (int x = 0; x < width; x++)
                {
                    long squareX = (long)System.Math.Floor((stage.X + (x - width / 2) * resolutionX) / SquareSize);
                    bool light = ((squareX + squareY) & 1) == 0;
                    r[y * width + x] = light ? (byte)200 : (byte)40;
                    g[y * width + x] = light ? (byte)190 : (byte)90;
                    b[y * width + x] = light ? (byte)160 : (byte)50;
                }
            }
            return new ViewImages(_Plane(r, width, height), _Plane(g, width, height), _Plane(b, width, height));
        }

        private static ImageM _Plane(byte[] data, int width, int height)
        {
            ImageM plane = new ImageM();
            plane.LoadFromRawBuffer(data, width, height);
            return plane;
        }
    }
}
