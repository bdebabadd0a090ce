/*
 * A WPF test panel whose buttons drive the machine through the shared V510Machine.Instance
 * wrapper: stepping through views, visiting fiducials, jogging to a component, reloading the
 * program and saving images. Several handlers pull the current VRAM colour image and a height map
 * copied straight out of the engine process's memory with ReadProcessMemory, at addresses parsed
 * from an INI file. They write the results as JPEG and 16-bit PGM files under a fixed folder, then
 * launch a batch render script. The previous-view, next-view and go-to-component handlers call
 * Construct3D after moving. A separate path loads an algorithm database file and serializes one
 * device's algorithm into a library folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;

using System.Globalization;
using System.Windows.Media;
using JPCore;
using JPCore.Imaging;
using JPInterProcessCOM;

using JPBusinessLayerM.Application;
using Optical_Color_Inspection;
using JPBusinessLayerM.Algorithm;
using System.Drawing.Imaging;
using System.Drawing;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Resources;
using JPGui.CustomUC;
using JPBusinessLayerM;
using V510Com.Common;
using Point = System.Drawing.Point;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for Testing.xaml
    /// </summary>
    public partial class Testing : UserControl
    {
        /// <summary>
        /// The base address is an Int32, so only addresses that fit in 32 bits can be passed.
        /// SetLastError lets Marshal.GetLastWin32Error report why a read failed.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ReadProcessMemory(
              IntPtr hProcess,
              Int32 lpBaseAddress,
              [Out] byte[] lpBuffer,
              int size,
              out int lpNumberOfBytesRead
           );

        /// <summary>
        /// Replaces captions with localized strings from the resource set named by
        /// LanguageSetting.StrLanguage, looked up in the main window's assembly. When that name is
        /// null, the captions defined in XAML stay as they are.
        /// </summary>
        private void Set_Language()
        {
            if (LanguageSetting.StrLanguage != null)
            {
                ResourceManager resources = new ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                Button_RunFiducial.Content = resources.GetString("Testing_RunFiducial");
                Button_BreakLink.Content = resources.GetString("Testing_BreakLink");
                NumView.Text = resources.GetString("Testing_NumberView");
                Button_SaveAllImage.Content = resources.GetString("Testing_SaveAllImgae");
                Button_GoPrevView.Content = resources.GetString("Testing_GoPrevView");
                Button_GoNextView.Content = resources.GetString("Testing_GoNextView");
                Button_VisitAllView.Content = resources.GetString("Testing_VisitAllView");
                CurrentView.Text = resources.GetString("Testing_CurrentView");
                Button_GoToComponent.Content = resources.GetString("Testing_GoToComponent");
                Component.Text = resources.GetString("Testing_Component");
            }
        }

        /// <summary>
        /// Applies the language on every Loaded event, so each time the control is shown again it
        /// picks up the current language setting.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        public Testing()
        {
            InitializeComponent();

            // The view count reads 0 until the RunFiducial handler asks the machine for the real
            // count.
            int NoOfView = 0;
            TextBox_noOfView.Text = NoOfView.ToString();
        }
       
        /// <summary>
        /// Finds the JPEG encoder and passes the quality as the only encoder parameter; the callers
        /// pass 100, which is the highest quality. If no JPEG encoder is installed, the method
        /// returns without writing a file.
        /// </summary>
        private void saveJpeg(string path, Bitmap img, long quality)
        {
           // Encoder parameter for image quality 
            EncoderParameter qualityParam =
                new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            // Jpeg image codec 
            ImageCodecInfo jpegCodec = this.getEncoderInfo("image/jpeg");
            if (jpegCodec == null)
            {
                return;
            }
            EncoderParameters encoderParams = new EncoderParameters(1);
            encoderParams.Param[0] = qualityParam;
            // Save with path, codec and parameters 
            img.Save(path, jpegCodec, encoderParams);
        }


        /// <summary>
        /// Searches the installed GDI+ encoders linearly for an exact, case-sensitive MIME type
        /// match and returns null when none matches.
        /// </summary>
        private ImageCodecInfo getEncoderInfo(String mimeType)
        {
            // Get image codecs for all image formats 
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
            // Find the correct image codec 
            for (int i = 0; i < codecs.Length; i++)
            {
                if (codecs[i].MimeType == mimeType)
                {
                    return codecs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads and shows the view count first, then starts the visit of both fiducials.
        /// </summary>
        private void onButtonClick_RunFiducial(object sender, RoutedEventArgs e)
        {
            int _NoOfView = V510Machine.Instance.V510ComWrapper.View().GetViewCount();
            TextBox_noOfView.Text = _NoOfView.ToString();

            V510Machine.Instance.V510ComWrapper.Fiducial().StartVisitingBothFiducials();
        }

        /// <summary>
        /// Shows the current database name only when a local PLX exists for the fixed board name
        /// "DemoBoard"; otherwise it shows placeholder text.
        /// </summary>
        private void onButtonClick_BreakLink(object sender, RoutedEventArgs e)
        {
            String name = V510Machine.Instance.V510ComWrapper.Database().GetCurrentDatabaseName();
            bool hasLocalPLX = JPBusinessLayerM.Program.AOIFileManager.HasLocalPLX("DemoBoard");
            if(hasLocalPLX)
                Database_Name.Text = name;
            else
                Database_Name.Text = "Hello";
        }

        private void onButtonClick_CLPP(object sender, RoutedEventArgs e)
        {
        }

		/// <summary>
		/// Reloads the program through the GS1 wrapper and displays whatever message the call wrote
		/// into msg through the ref parameter.
		/// </summary>
		private void onButtonClick_GetUserAccessLevel(object sender, RoutedEventArgs e)
		{
		    string msg = "";
            V510Machine.Instance.V510ComWrapper.GS1().ReloadProgram(ref msg);
		    MessageBox.Show(msg);
		}

        /// <summary>
        /// Fiducials are numbered from 1 to the count, inclusive. The crosshair is the reported
        /// position plus the inspection offset; for example, position (100, 200) with offset (3,
        /// -2) gives a crosshair at (103, 198).
        /// </summary>
        private void onButtonClick_fiducialData(object sender, RoutedEventArgs e)
        {
            int fName_Count = 0;
            String strFiducialData = "";

            V510Machine.Instance.V510ComWrapper.Fiducial().GetFiducialCount(ref fName_Count);
            // If the count stays 0, the loop body never runs and the dialog shows only "Fiducial
            // Count: 0".
            for (int i = 1; i <= fName_Count; i++)
            {
            int iDataX = 0, iDataY = 0, iPosX = 0, iPosY = 0, iScore = 0;

            V510Machine.Instance.V510ComWrapper.Fiducial().InspectFiducial(i, false, ref iScore, ref iDataX, ref iDataY);

            int fiducialNumberNow = V510Machine.Instance.V510ComWrapper.Fiducial().GetCurrentFiducial();
            // The position is read for whichever fiducial the wrapper reports as current after the
            // inspection, not directly for the loop index i.
            V510Machine.Instance.V510ComWrapper.Fiducial().GetFiducialPos(fiducialNumberNow, ref iPosX, ref iPosY);

                strFiducialData += "Current Fiducial: " + fiducialNumberNow +
                                    "\nX Offset: " + iDataX + "\nY Offset: " + iDataY +
                                    "\nInspection Score: " + iScore +
                                    "\nCurrent X Coordinate (Red)     : " + iPosX +
                                    "\nCurrent Y Coordinate (Red)     : " + iPosY +
                                    "\nCrossHair X Coordinate (Green): " + (iPosX+iDataX) +
                                    "\nCrossHair Y Coordinate (Green): " + (iPosY+iDataY) + "\n\n";
            }

            MessageBox.Show("Fiducial Count: " + fName_Count +
                                            "\n\n" + strFiducialData, "Fiducial Data");
        }

        private void onButtonClick_SaveAllImage(object sender, RoutedEventArgs e)
        {
            VRAMAccess.SaveAllVRamImage();
        }

        private void onButtonClick_GoPrevView(object sender, RoutedEventArgs e)
        {
            // Shows the view id returned by the move, then rebuilds the 3D data for the new view.
            int viewId = V510Machine.Instance.V510ComWrapper.View().GotoPreviousView();
            TextBox_CurrentView.Text = viewId.ToString();
            Construct3D();
        }

        private void onButtonClick_GoNextView(object sender, RoutedEventArgs e)
        {
            int viewId = V510Machine.Instance.V510ComWrapper.View().GotoNextView();
            TextBox_CurrentView.Text = viewId.ToString();
            Construct3D();
        }

        private void onButtonClick_VisitAllView(object sender, RoutedEventArgs e)
        {
            int viewCount = V510Machine.Instance.V510ComWrapper.View().GetViewCount();
            // Visits views 0 to count-1 and saves each VRAM image as view{k}.jpg. No Construct3D
            // call happens in this loop.
            for (int k = 0; k < viewCount; k++)
            {
                V510Machine.Instance.V510ComWrapper.View().GotoView(k);
                System.Drawing.Bitmap bm = VRAMAccess.GetVRAMImage();
                saveJpeg(@"C:\drarotix\img\view" + k + ".jpg", bm, 100);
            }
        }

        /// <summary>
        /// Jogs to the named component, rebuilds the 3D data and grabs the colour frame. It then
        /// crops the same search-box rectangle from the colour image and from the height map, so
        /// the two saved crops line up, and starts the render script.
        /// </summary>
        private void onButtonClick_GoToComponent(object sender, RoutedEventArgs e)
        {
            string compName = TextBox_Component.Text;
            V510Machine.Instance.V510ComWrapper.Database().JogToComponent(compName, Designator.Null, false);

            int x1 = 0, x2 = 0, y1 = 0, y2 = 0;

            // The ref parameters come in the order x1, x2, y1, y2, not x1, y1, x2, y2.
            V510Machine.Instance.V510ComWrapper.Database().GetSearchBoxCoordinates(ref x1, ref x2, ref y1, ref y2);
            TextBox_Box.Text = "x1 : " + x1 + ",X2 : " + x2 + ",y1 : " + y1 + ",y2 : " + y2;

            Construct3D();

            Bitmap bm = VRAMAccess.GetVRAMImage();

            // For example, x1=50, x2=150, y1=20, y2=80 gives width 100 and height 60, so the crop
            // rectangle is (50, 20, 100, 60).
            int width = Math.Abs(x1 - x2);
            int height = Math.Abs(y1 - y2);
            if (width == 0 || height == 0)
            {
                MessageBox.Show("Empty search box !!");
                return;
            }
            Rectangle _cloneRect = new Rectangle(x1, y1, width, height);
            // Clone throws OutOfMemoryException when the rectangle is outside the bitmap or empty,
            // so a zero-size search box returns before this point.
            Bitmap _CloneBitmap = bm.Clone(_cloneRect, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

            saveJpeg(@"C:\drarotix\img\allView.jpg", _CloneBitmap, 100);
            // Loads the full frame's height map from engine memory and then cuts the sub-image at
            // the same origin and size as the colour crop.
            ImageM16 heightMap = new ImageM16();
            _ReadHeightMapMemory(heightMap);
            ImageM16 img_16bit = heightMap.CreateSubImage(x1, y1, width, height);
            img_16bit.EstimateBodySize();
            img_16bit.Save16bitPgmFromImageM(@"C:\drarotix\img\allView.pgm");

            // The batch file name is relative, so it is looked up from the process's current
            // working directory.
            Process.Start("start3DRender.bat");
        }

        /// <summary>
        /// Scans every running process and returns the first one whose main module's internal name,
        /// lower-cased, equals "aoinengine", or null if none does. Reading MainModule throws for
        /// processes that cannot be inspected, and InternalName may be null. Both cases are caught,
        /// so those processes are simply skipped.
        /// </summary>
        public static Process FindAOInEngine()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process pro in processes)
            {
                try
                {
                    if (pro.MainModule.FileVersionInfo.InternalName.ToLower() == "aoinengine")
                        return pro;
                }
                catch (Exception)
                {
                    // ignore errors
                }
            }
            return null;
        }

       /// <summary>
       /// only use this method inside AOI loop
       /// </summary>
       /// <param name="dst"></param>
       /// <returns></returns>
        private bool _ReadHeightMapMemory(ImageM16 dst)
        {
            //
            // loads the variable address of 2 images from INI
            //
            try
            {
                // Each of the first two INI lines must look like "label: hexaddress". The text
                // after the first colon is trimmed and parsed as hexadecimal, so "A: 1A2B" yields
                // 0x1A2B. A missing line or colon throws, which the catch reports.
                string[] lines = System.IO.File.ReadAllLines(@"C:\drarotix\HeightMap.ini");
                // pretty_unsafe 
                int pVar = Int32.Parse(lines[0].Split(':')[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                int pVarRaw = Int32.Parse(lines[1].Split(':')[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);

                // once AOInEngine is launched, it is possible to attach here
                Process pp = V510Machine.Instance.V510ComWrapper.GetAOInEngineProcess();

                // The buffers are sized from the machine's configured frame size, so the read
                // covers one full frame.
                int image_width = V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameWidth;
                int image_height = V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameHeight;

                // Without an engine process, the method returns false and leaves dst untouched.
                if (pp == null) return false;

                int bytesRead = 0;
                // For example, a 640x480 frame needs 640*480*4 = 1,228,800 bytes.
                int size = image_width*image_height * 4; // <- !important: each pixel has 4 bytes size, if not then the result will have colour shift!
                byte[] buffer = new byte[size];
                int[] depthBuffer = new int[image_width*image_height];

                // loads from memory
                if (ReadProcessMemory(pp.Handle, pVar, buffer, size, out bytesRead))
                {
                    // Pixels are stored row-major. The pixel at row i and column c starts at byte
                    // (i*width + c)*4; with a width of 640, row 2, column 5 starts at (1280+5)*4 =
                    // 5140.
                    for (int i = 0; i < image_height; i++ )
                    {
                        // read one pixel at a time, cannot load async because of 3D interlace has a skew X
                        for (int result = 0; result < (image_width); result++)
                        {
                            int address = (i*image_width + result) * 4;
                            int depth = buffer[address];
                            // BitConverter reads the four bytes in the machine's byte order, which
                            // is little-endian on x86 and x64.
                            depth = BitConverter.ToInt32(buffer, address);
                            depthBuffer[i*image_width + result] = depth;
                        }
                    }
                }

                // If ReadProcessMemory returns false, depthBuffer keeps its initial zeros; it is
                // still loaded into dst and the method returns true.
                dst.LoadFromRawBuffer(depthBuffer,image_width,image_height);
                return true;
            }
            catch (Exception ex)
            {
               // Any exception from the file, parsing or the read is shown in a dialog and turned
               // into false.
               System.Windows.MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// pixel_x_size, pixel_y_size are the number of pixels that will be read!
        /// </summary>
        /// <param name="pixel_x_size"></param>
        /// <param name="pixel_y_size"></param>
        /// <returns></returns>
        private bool ReadHeightMapMemory(int pixel_x_size, int pixel_y_size)
        {
            //
            // loads the variable address of 2 images from INI
            //
            string[] lines = System.IO.File.ReadAllLines(@"C:\drarotix\HeightMap.ini");
            // ReadAllLines runs before this try, so a missing INI file propagates to the caller.
            // Only parsing and read errors reach the dialog below.
            try
            {
                // pretty_unsafe 
                int pVar = Int32.Parse(lines[0].Split(':')[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                int pVarRaw = Int32.Parse(lines[1].Split(':')[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);

                // once AOInEngine is launched, it is possible to attach here
                Process pp = FindAOInEngine();

                // Finds the engine by scanning processes with FindAOInEngine, whereas
                // _ReadHeightMapMemory asks the wrapper for the engine process.
                if (pp == null) return false;

                int bytesRead = 0;
                // The size comes from the caller's pixel counts rather than from the machine
                // settings, so the caller controls how much memory is read.
                int size = pixel_x_size * pixel_y_size * 4; // <- !important: each pixel has 4 bytes size, if not then the result will have colour shift!
                byte[] buffer = new byte[size];
                int[] depthBuffer = new int[pixel_x_size * pixel_y_size];

                // loads from memory
                if (ReadProcessMemory(pp.Handle, pVar, buffer, size, out bytesRead))
                {
                    // Uses the same row-major, 4-bytes-per-pixel layout as _ReadHeightMapMemory.
                    for (int i = 0; i < (pixel_y_size); i++)
                    {
                        // read one pixel at a time, cannot load async because of 3D interlace has a skew X
                        for (int result = 0; result < (pixel_x_size); result++)
                        {
                            int address = (i * pixel_x_size + result) * 4;
                            int depth = buffer[address];
                            depth = BitConverter.ToInt32(buffer, address);
                            depthBuffer[i * pixel_x_size + result] = depth;
                        }
                    }
                }

                ImageM16 img_16bit = new ImageM16();
                img_16bit.LoadFromRawBuffer(depthBuffer, pixel_x_size, pixel_y_size);
                // Writes to the same PGM path that the go-to-component handler uses.
                img_16bit.Save16bitPgmFromImageM(@"C:\drarotix\img\allView.pgm");

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Asks the engine to build 3D data over the whole frame, from origin (0, 0) to the
        /// configured frame width and height.
        /// </summary>
        void Construct3D()
        {
            int img_west = V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameWidth;
            int img_north = V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameHeight;
            V510Machine.Instance.V510ComWrapper.Images().Construct3D(0, 0, img_west, img_north);
        }

        /// <summary>
        /// Reads the full-frame height map and the colour frame, saves both, and then starts the
        /// render script.
        /// </summary>
        private void onButtonClick_InspectComponent(object sender, RoutedEventArgs e)
        {
            int width = V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameWidth;
            int height = V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameHeight;

            ReadHeightMapMemory(width, height);

            Bitmap bm = VRAMAccess.GetVRAMImage();
            saveJpeg(@"C:\drarotix\img\allView.jpg", bm, 100);

            Process.Start("start3DRender.bat");
        }

        private void onButtonClick_SaveAlgo(object sender, RoutedEventArgs e)
        {
            saveAlgoToEvtaRixLibrary(TextBox_DatFile.Text, TextBox_AlgoName.Text);
        }

        /// <summary>
        /// Rejects empty inputs before touching any file, loads the database with its alternates,
        /// and looks up the device's algorithm by key. It then serializes that algorithm into the
        /// library folder together with an empty list of alternates.
        /// </summary>
        private void saveAlgoToEvtaRixLibrary(string datPath, string deviceName)
        {
            string libDest = @"C:\drarotix\evtarix\library";

            List<AlternateAlgo> al_algo = new List<AlternateAlgo>();
            Algorithm algo = new Algorithm();

            if (datPath == string.Empty)
            {
                MessageBox.Show("Invalid dat file path !!");
                return;
            }

            if (deviceName == string.Empty)
            {
                MessageBox.Show("Invalid device name !!");
                return;
            }
            
            //load dat
            AlgoDatabaseManager _AlgoDatabaseManager = new AlgoDatabaseManager();
            // The database must be loaded before the lookup, because AlgoDeviceMap is filled from
            // the loaded file.
            _AlgoDatabaseManager.LoadDatabaseWithAlternate(datPath);

            //get algo from dat
            if (_AlgoDatabaseManager.AlgoMapTable.AlgoDeviceMap.ContainsKey(deviceName))
            {
                MessageBox.Show("Algorithm found");
                algo = _AlgoDatabaseManager.AlgoMapTable.AlgoDeviceMap[deviceName];
            }
            else
            {
                MessageBox.Show("Algorithm not found !!");
                return;
            }

            // MessageBox.Show blocks, so serialization starts only after the user dismisses this
            // dialog.
            MessageBox.Show("Saving....");
            //save algo
            algo.SerializeIntoLibraryFolder(libDest, al_algo);
            MessageBox.Show("Saved");
        }

        #region Event Handler
        private void Database_Name_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void User_Access_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
        #endregion
    }
}
