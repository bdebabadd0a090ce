/*
 * Finds a running process whose main module's internal name is AOInEngine and copies raw 8-bit
 * image planes out of its memory at addresses read from a fixed ini file. InitializeVRAMAddress
 * must run before any read, since it fills the shared static addresses, the locator rectangle and
 * the rotated locator offset. SaveAllVRamImage chains the steps: it parses the ini, finds the
 * engine, takes the frame size from the registry and saves each plane as a bitmap while logging
 * progress and errors.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using JPCore.Imaging;
using System.IO;
using System.Data;
using JPBusinessLayerM.Application;
using System.Drawing;
using System.Drawing.Imaging;

namespace Optical_Color_Inspection
{
    class VRAMAccess

    {
        /// <summary>
        /// Addresses of the red, green and blue planes in the engine process, parsed as hexadecimal
        /// from the text after the colon on the first three ini lines.
        /// </summary>
        public static int VRAMR = 0;
        public static int VRAMG = 0;
        public static int VRAMB = 0;
        /// <summary>
        /// Five further values from the fifth ini line, parsed as decimal and used as plane
        /// addresses by SaveAllVRamImage.
        /// </summary>
        public static int VRAM3 = 0;
        public static int VRAMN = 0;
        public static int VRAMS = 0;
        public static int VRAME = 0;
        public static int VRAMW = 0;
        public static int NearestAngle = 0;

        public static bool EnableAutoRotate = true;

        /// <summary>
        /// Copies dwSize bytes from the given process's address space into lpBuffer; ReadGrayscale
        /// treats a false return as a failed read.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadProcessMemory(IntPtr hProcess,
              int lpBaseAddress, [Out] byte[] lpBuffer, int dwSize, out int lpNumberOfBytesRead);


        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteProcessMemory(IntPtr hProcess, int lpBaseAddress,
          byte[] lpBuffer, uint nSize, out int lpNumberOfBytesWritten);
        /// <summary>
        /// Locator ROI corners from the first four numbers on the fourth ini line, with (x1, y1)
        /// one corner and (x2, y2) the opposite one.
        /// </summary>
        public static int x1 = 0;
        public static int y1 = 0;
        public static int x2 = 0;
        public static int y2 = 0;

        public static bool InitializeVRAMAddress()
        {
           
            // The file is read outside the try, so a missing or unreadable ini throws instead of
            // returning false.
            string[] vram_ini = System.IO.File.ReadAllLines(@"C:\cpi\vram.ini");
            try
            {
                // Each of these lines must have the form key:value with a hex value; a missing
                // colon or a bad digit throws and the method returns false, while fields set
                // before the failure keep their new values.
                VRAMR = int.Parse(vram_ini[0].Split(':')[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                VRAMG = int.Parse(vram_ini[1].Split(':')[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                VRAMB = int.Parse(vram_ini[2].Split(':')[1].Trim(), System.Globalization.NumberStyles.AllowHexSpecifier);
                string[] roi_info = vram_ini[3].Split(' ');
                x1 = Convert.ToInt32(roi_info[0]);
                y1 = Convert.ToInt32(roi_info[1]);
                x2 = Convert.ToInt32(roi_info[2]);
                y2 = Convert.ToInt32(roi_info[3]);
                int locator_offset_x = Convert.ToInt32(roi_info[4]);
                int locator_offset_y = Convert.ToInt32(roi_info[5]);
                // The angle on the sixth line is read before the rotation call because
                // RotateLocatorROI needs it; the fifth line is parsed afterwards.
                NearestAngle = Convert.ToInt32(vram_ini[5]);

                RotateLocatorROI(NearestAngle, locator_offset_x, locator_offset_y);

                string[] max_min = vram_ini[4].Split(' ');
                VRAM3 = Convert.ToInt32(max_min[0]);
                VRAMN = Convert.ToInt32(max_min[1]);
                VRAMS = Convert.ToInt32(max_min[2]);
                VRAME = Convert.ToInt32(max_min[3]);
                VRAMW = Convert.ToInt32(max_min[4]);
                return true;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// Rotate the locator ROI and offset accordingly to the angle
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="locator_offset_x"></param>
        /// <param name="locator_offset_y"></param>
        public static void RotateLocatorROI(int angle, int locator_offset_x, int locator_offset_y)
        {
            // Width and height come from the corner difference, so x1=100, y1=50, x2=300, y2=150
            // gives a 200 by 100 rectangle at (100, 50); the rectangle itself is not rotated.
            LocatorROI = new Rectangle(x1, y1, x2 - x1, y2 - y1);
            switch(angle)
            {
                case 0 : LocatorOffsetAfterRotate = new Point(locator_offset_x, locator_offset_y); break;
                // A 90 degree turn maps (x, y) to (-y, x), so an offset of (10, 4) becomes (-4,
                // 10), and 270 gives (4, -10); any other angle leaves the previous offset
                // unchanged.
                case 90: LocatorOffsetAfterRotate = new Point(-locator_offset_y, locator_offset_x); break;
                case 180: LocatorOffsetAfterRotate = new Point(-locator_offset_x, -locator_offset_y); break;
                case 270: LocatorOffsetAfterRotate = new Point(locator_offset_y, -locator_offset_x); break;
                default: break;
            }
        }
       
        public static Rectangle LocatorROI = new Rectangle();
        public static Point LocatorOffsetAfterRotate = new Point();
        /// <summary>
        /// Returns the first process whose main module's internal file name equals aoinengine
        /// ignoring case, or null; processes whose main module cannot be read throw and are
        /// skipped.
        /// </summary>
        public static Process FindAOInEngine()
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process p in processes)
            {
                try
                {
                    if (p.MainModule.FileVersionInfo.InternalName.ToLower() == "aoinengine")
                    {
                        return p;
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return null;
        }


        /// <summary>
        /// Reads width*height bytes, one per pixel, from the engine at address, so a 1280 by 1024
        /// plane reads 1,310,720 bytes; it returns null when the engine is not running and throws
        /// when the read fails.
        /// </summary>
        public static JPCore.Imaging.ImageM ReadGrayscale(int address, int width, int height)
        {
            Process p = FindAOInEngine();
            
            if (p == null)
            {
                return null;
            }

            int numBytesRead = 0;
            int count = width * height;
            byte[] buffer = new byte[count];
            if (ReadProcessMemory(p.Handle, address, buffer, count, out numBytesRead))
            {
                ImageM img = new ImageM();
                img.LoadFromRawBuffer(buffer, width, height);
                return img;
            }
            else
                throw new Exception("Read failed"); // address specified may not exist
        }



        /// <summary>
        /// The engine's current colour frame (its red, green and blue planes) as a 24-bit bitmap.
        /// </summary>
        public static Bitmap GetVRAMImage()
        {
            // The frame comes from the machine's image store, not from the engine process memory
            // that the other methods read.
            System.Windows.Media.Imaging.BitmapSource frame = V510Machine.Instance.ImageStore.GetCurrentViewImage().GetColorBitmap();
            Bitmap bitmap = new Bitmap(frame.PixelWidth, frame.PixelHeight, PixelFormat.Format24bppRgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            // Int32Rect.Empty copies the whole frame, and the buffer size (stride times height)
            // and the row stride come from the locked bitmap, so each row lands on its padded row
            // boundary.
            frame.CopyPixels(System.Windows.Int32Rect.Empty, bits.Scan0, bits.Stride * bits.Height, bits.Stride);
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        /// <summary>
        /// Turns a false result from InitializeVRAMAddress into an exception, so callers that need
        /// valid addresses stop here.
        /// </summary>
        public static void ReadVRAMINI()
        {
            if (!InitializeVRAMAddress())
            {
                throw new Exception("Error initializing AOInEngine VRAM");
            }
        }

        /// <summary>
        /// Returns the first installed GDI+ encoder whose MIME type matches exactly, or null if
        /// none does.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            int j;
            ImageCodecInfo[] encoders;
            encoders = ImageCodecInfo.GetImageEncoders();
            for (j = 0; j < encoders.Length; ++j)
            {
                if (encoders[j].MimeType == mimeType)
                    return encoders[j];
            }
            return null;
        }

        public static void SaveAllVRamImage()
        {
            // FileMode.Create overwrites any existing log at the configured path, so each run
            // keeps only its own log.
            FileStream fs = new FileStream(ConfigReader.Instance.Config.LogFilePath, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            try
            {
                // An ini failure throws here and is caught by the outer handler, which logs it and
                // skips all reads.
                ReadVRAMINI();
                Process p = FindAOInEngine();
                if (p == null)
                {
                    sw.Close();
                    fs.Close();
                    return;
                }
                // get src_width and src_height
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\MV Technology\\GS-1\\FrameStore");
                if (rk == null)
                {
                    throw new Exception(@"Failed to read registry value: Software\MV Technology\GS-1\FrameStore");
                }
                // The Active value names the frame store subkey whose FrameWidth and FrameHeight
                // give the plane size.
                string value = rk.GetValue("Active").ToString();
                string rel_path = @"Software\MV Technology\GS-1\FrameStore\" + value;
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rel_path);
                if (rk == null)
                {
                    throw new Exception(@"Failed to read registry value: " + rel_path);
                }
                // The registry values are cast straight to int, so they must be stored as 32-bit
                // integers; otherwise the cast throws and the outer handler logs it.
                int src_width = 1280;
                int src_height = 1024;
                if (rk != null)
                {
                    src_width = (int)rk.GetValue("FrameWidth");
                    src_height = (int)rk.GetValue("FrameHeight");
                }
            
                sw.WriteLine("Before VRAMR : ");
                sw.WriteLine("VRAMR Address: " + VRAMR);
                sw.WriteLine("VRAMG Address: " + VRAMG);
                sw.WriteLine("VRAMB Address: " + VRAMB);
                sw.WriteLine("VRAM3 Address: " + VRAM3);
                sw.WriteLine("VRAMN Address: " + VRAMN);
                sw.WriteLine("VRAMS Address: " + VRAMS);
                sw.WriteLine("VRAME Address: " + VRAME);
                sw.WriteLine("VRAMW Address: " + VRAMW);
                sw.WriteLine("src_width : " + src_width);
                sw.WriteLine("src_height : " + src_height);
                // Flushing here writes the addresses and frame size to the file before any plane
                // is read.
                sw.Flush();

                try
                {
                    // Each plane has its own try, so one failed read is logged and the remaining
                    // planes are still saved; a null image from a missing engine throws on
                    // SaveImageToFile and is logged the same way.
                    ImageM i1 = ReadGrayscale(VRAMR, src_width, src_height);
                    i1.SaveImageToFile(@"C:\cpi\img\VRAMR.bmp");
                }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAMR : " + ex.Message); }
                try
                
                {
                    ImageM i2 = ReadGrayscale(VRAMG, src_width, src_height);
                    i2.SaveImageToFile(@"C:\cpi\img\VRAMG.bmp");
                
                }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAMG : " + ex.Message); }
                try
                
                { 
                    ImageM i3 = ReadGrayscale(VRAMB, src_width, src_height);
                    i3.SaveImageToFile(@"C:\cpi\img\VRAMB.bmp");
                
                 }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAMB : " + ex.Message); }
                try
                { 

                    ImageM ir3 = ReadGrayscale(VRAM3, src_width, src_height);
                    ir3.SaveImageToFile(@"C:\cpi\img\VRAM3.bmp");
                
                }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAM3 : " + ex.Message); }
                try
                
                {
                    ImageM irN = ReadGrayscale(VRAMN, src_width, src_height);
                    irN.SaveImageToFile(@"C:\cpi\img\VRAMN.bmp");
                
                }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAMN : " + ex.Message); }
                try
                
                {
                    ImageM irS = ReadGrayscale(VRAMS, src_width, src_height);
                    irS.SaveImageToFile(@"C:\cpi\img\VRAMS.bmp");
                
                    }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAMS : " + ex.Message); }
                try
                { 
                    ImageM irE = ReadGrayscale(VRAME, src_width, src_height);
                    irE.SaveImageToFile(@"C:\cpi\img\VRAME.bmp");
                
                }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAME : " + ex.Message); }
                try
                {

                    ImageM irW = ReadGrayscale(VRAMW, src_width, src_height);
                    irW.SaveImageToFile(@"C:\cpi\img\VRAMW.bmp");
                
                }
                catch (Exception ex) { sw.WriteLine("Exception on ReadGrayscale VRAMW : " + ex.Message); }
            }
            catch (Exception ex)
            {
                sw.WriteLine("Exception catched : " + ex.Message);
            }
            // The log is closed here on both the normal path and the caught-exception path.
            sw.Close();
            fs.Close();
        }
    }
}
