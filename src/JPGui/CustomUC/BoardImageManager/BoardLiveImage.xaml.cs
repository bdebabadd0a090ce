/*
 * A WPF control that shows the live camera view and a CAD overlay of a board, jogs the machine
 * stage in small steps, and scans a whole panel into one stitched image. A scan reads the home
 * offset from the selected program's home file and the panel bounds from its PLX file. It then
 * moves the stage over a serpentine grid of frames, stitches each current view image into a
 * BoardViewImage, saves the result under a per-program folder, and loads the program into the
 * visualizer. Programs picked in the browser arrive through LoadBoardLiveImage, which queues the
 * load on the UI dispatcher. The other buttons import an image or PLX file, or hand matrix save
 * and load to the visualizer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JPGui.CommonUC;
using System.IO;
using System.Windows.Media.Imaging;
using JPBusinessLayerM.Imaging;
using JPBusinessLayerM.Plx;
using JPInterProcessCOM;
using JPBusinessLayerM.Algorithm;

namespace JPGui.CustomUC.BoardImageManager
{
    /// <summary>
    /// Interaction logic for BoardLiveImage.xaml
    /// </summary>
    public partial class BoardLiveImage : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Single visualizer hosted in UserControl_LiveCadVisualizer; every clear, load and matrix
        /// call in this control goes to this instance.
        /// </summary>
        LiveCadVisualizer _liveCadVisualizer;
        public BoardLiveImage()
        {
            InitializeComponent();
            // The field is per instance, so it is still null when the constructor runs and a new
            // visualizer is always created here.
            if(_liveCadVisualizer == null)
            {//only create if first time instance
                _liveCadVisualizer = new LiveCadVisualizer();
            }
            UserControl_LiveCadVisualizer.Content = _liveCadVisualizer;
            
            if(UserControl_ProgramBrowser != null)
            {
                // Passes LoadBoardLiveImage to the browser so it can hand a ProgramViewModel back
                // to this control.
                UserControl_ProgramBrowser.Subscribe(LoadBoardLiveImage);
            }
        }

        /// <summary>
        /// Each jog handler moves the stage one small step and only then reads the image, so the
        /// camera view refreshes after the move call has returned.
        /// </summary>
        private void Button_Click_MoveLeft(object sender, RoutedEventArgs e)
        {
            JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.Stage().Move(V510Com.Wrapper.Stage.Direction.LEFT, V510Com.Wrapper.Stage.MoveSize.SMALL, V510Com.Wrapper.Stage.MoveOption.MO_MATN);
            _LoadImage();
        }

        private void Button_Click_MoveRight(object sender, RoutedEventArgs e)
        {
            JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.Stage().Move(V510Com.Wrapper.Stage.Direction.RIGHT, V510Com.Wrapper.Stage.MoveSize.SMALL, V510Com.Wrapper.Stage.MoveOption.MO_MATN);
            _LoadImage();
        }

        private void Button_Click_MoveTop(object sender, RoutedEventArgs e)
        {
            JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.Stage().Move(V510Com.Wrapper.Stage.Direction.UP, V510Com.Wrapper.Stage.MoveSize.SMALL, V510Com.Wrapper.Stage.MoveOption.MO_MATN);
            _LoadImage();
        }

        private void Button_Click_MoveBottom(object sender, RoutedEventArgs e)
        {
            JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.Stage().Move(V510Com.Wrapper.Stage.Direction.DOWN, V510Com.Wrapper.Stage.MoveSize.SMALL, V510Com.Wrapper.Stage.MoveOption.MO_MATN);
            _LoadImage();
        }

        /// <summary>
        /// Takes the store's current view image, converts it to a color bitmap and shows it in
        /// CameraView; any failure is reported in a message box and not rethrown.
        /// </summary>
        private void _LoadImage()
        {
            try
            {
                ViewImages viewimages = JPBusinessLayerM.Application.V510Machine.Instance.ImageStore.GetCurrentViewImage();
                System.Windows.Media.Imaging.BitmapSource bitmapimage = viewimages.GetColorBitmap();
                CameraView.SetImage(bitmapimage);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Unable to show image, error : " + ex.Message);
            }
        }

        private void Button_Click_Scan(object sender, RoutedEventArgs e)
        {
            try
            {
                // The panel home is overwritten from the home file; the scan start is computed
                // once the panel bounds are known.
                int panelhomex = 0, panelhomey = 0, scanstartx = 0, scanstarty = 0;

                JPBusinessLayerM.Plx.PlxFileParser plxfileparser = new JPBusinessLayerM.Plx.PlxFileParser();
                double resolutionx = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.GetXResolution();
                double resolutiony = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.GetYResolution();

                int width = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameWidth;
                int height = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameHeight;
                // An 8-pixel margin is dropped on every side of a frame, so each step covers (size
                // − 16) × resolution in stage units. For example, width 640 at resolution 10 gives
                // 624 × 10 = 6240.
                int extrapixelx = 8; int extrapixely = 8;
                // These read the same settings as width and height and are passed unchanged to
                // BoardViewImage.Initialize.
                int framewidth = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameWidth;
                int frameheight = JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.V510MachineSetting.FrameHeight;
                double usableframex = (width - extrapixelx - extrapixelx) * resolutionx;
                double usableframey = (height - extrapixely - extrapixely) * resolutiony;

                if (UserControl_ProgramBrowser.SelectedProgram != null)
                {
                    if (File.Exists(UserControl_ProgramBrowser.SelectedProgram.HomeFullPath))
                    {
                        // Every line is parsed and later lines overwrite earlier ones, so the last
                        // line's third and fourth tokens become the home. A blank line has zero
                        // tokens and aborts the scan. A non-integer token makes int.Parse throw,
                        // which the outer catch reports. An empty file leaves the home at 0,0.
                        foreach (string eachline in File.ReadLines(UserControl_ProgramBrowser.SelectedProgram.HomeFullPath))
                        {
                            string[] tokens = eachline.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            if (tokens.Length < 4)
                            {
                                System.Windows.MessageBox.Show("Unable to read home file, invalid home file format with token " + tokens.Length);
                                return;
                            }
                            panelhomex = int.Parse(tokens[2]);
                            panelhomey = int.Parse(tokens[3]);
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Unable to scan due to home file not found : " + UserControl_ProgramBrowser.SelectedProgram.HomeFullPath);
                        return;
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Please select a program to scan full board");
                    return;
                }
                
                {
                    int extramoveX = 0;
                    int extramoveY = 0;
                    // TryParse leaves 0 for empty or non-numeric text, so the panel gets no extra
                    // margin.
                    int.TryParse(tbExtraScanX.Text,out extramoveX);
                    int.TryParse(tbExtraScanY.Text,out extramoveY);
                    int newpanelwidth = 0;
                    int newpanelheight = 0;
                    
                    int panelleft = 0;
                    int panelright = 0;
                    int paneltop = 0;
                    int panelbottom = 0;

                    int scanendx = 0;
                    int scanendy = 0;

                   
                    if (plxfileparser.LoadFromFile(UserControl_ProgramBrowser.SelectedProgram.PlxFullPath))
                    {
                        _liveCadVisualizer.Clear();
                        AlgoDatabaseManager algodbmanager = new AlgoDatabaseManager();
                        // A database error is only shown; the scan goes on with whatever mapping
                        // the parser has.
                        try
                        {
                            algodbmanager.LoadDatabase(plxfileparser.ProgramName);
                            algodbmanager.MapAlgorithm(ref plxfileparser);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show("Error while loading database file, error : " + ex.ToString());
                        }
                        

                        // The bounding box is computed here, before PanelBound is read below.
                        plxfileparser.CalculateBoundingBox();
                        

                        // The extra margin enlarges the panel size in full, and half of it moves
                        // the right and top edges. For example, an extra X of 100 adds 100 to the
                        // width and 50 to the right edge.
                        newpanelwidth = plxfileparser.Panel.PanelBound.Width + extramoveX;
                        newpanelheight = plxfileparser.Panel.PanelBound.Height + extramoveY;

                        panelleft = plxfileparser.Panel.PanelBound.Left;
                        panelright = plxfileparser.Panel.PanelBound.Right + (int)(extramoveX * 0.5);
                        paneltop = plxfileparser.Panel.PanelBound.Top + (int)(extramoveY * 0.5);
                        panelbottom = plxfileparser.Panel.PanelBound.Bottom;
                        
                        // At least two fiducials are required; otherwise the scan stops.
                        if (plxfileparser.Panel.Fiducials.Count > 1)
                        {
                            //do image stitching
                            int topendx = panelright, topendy = paneltop;
                            // The first frame is placed half a usable frame in from the panel's
                            // top-right corner, offset by the home. For example, with home (1000,
                            // 2000), corner (50000, 30000) and usable frame 6240 × 4680, the start
                            // is (47880, 29660).
                            int lowerendx = (int)(usableframex*0.5), lowerendy = (int)(usableframey*0.5);
                            scanstartx = panelhomex + topendx -lowerendx;
                            scanstarty = panelhomey + topendy - lowerendy;
                        }
                        else
                        {
                            System.Windows.MessageBox.Show("No fiducial found");
                            return;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show("Unable to load program file : " + UserControl_ProgramBrowser.SelectedProgram.PlxFullPath);
                        return;
                    }

                    scanendx = scanstartx;
                    scanendy = scanstarty;
                    // Frame counts are the truncated quotient plus one. So there is always at
                    // least one frame, and one more than strictly needed when the size is an exact
                    // multiple. For example, a width of 20000 with a usable frame of 6240 gives
                    // 3.2, so 4 frames.
                    int movecountx = (int)((newpanelwidth / usableframex) + 1);
                    int movecounty = (int)((newpanelheight / usableframey) + 1);
                    int totalscanframewidth = (int)(movecountx * usableframex);
                    int totalscanframeheight = (int)(movecounty * usableframey);

                    int extrawidth = (totalscanframewidth - newpanelwidth);
                    int extraheight = (totalscanframeheight - newpanelheight);
                    // Shifting by half the surplus centres the grid on the panel. With 4 × 6240 =
                    // 24960 against 20000, the surplus is 4960 and the start x moves by 2480. Only
                    // x is stored back into scanstartx; y carries on in scanendy.
                    scanendx += (int)(extrawidth * 0.5);
                    scanstartx = scanendx;
                    scanendy += (int)(extraheight * 0.5);

                    BoardViewImage boardviewimage = new BoardViewImage();

                    
                    boardviewimage.Initialize(framewidth, frameheight, extrapixelx, extrapixely, movecounty, movecountx);

                    // X of the leftmost column: with 4 columns of 6240, it lies 18720 below the
                    // start x.
                    int backpositionX = scanendx - ((movecountx - 1) * (int)usableframex);
                    // Rows alternate direction. Even rows start at the right and step x down,
                    // filling columns count−1 down to 0. Odd rows start at backpositionX and step
                    // x up, filling columns 0 upward. Each image is taken after MoveToRealPoint,
                    // and y drops by one usable frame per row.
                    bool goingRight = false;
                    for (int y = 0; y < movecounty; y++)
                    {
                        if (goingRight)
                        {
                            scanendx = backpositionX;
                            goingRight = false;
                            for (int x = 0; x < movecountx; x++)
                            {
                                JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.Stage().MoveToRealPoint(scanendx, scanendy);
                                boardviewimage.StitchViewImage(JPBusinessLayerM.Application.V510Machine.Instance.ImageStore.GetCurrentViewImage(), y, x);
                                scanendx += (int)usableframex;
                            }
                        }
                        else
                        {
                            goingRight = true;
                            for (int x = 0; x < movecountx; x++)
                            {
                                JPBusinessLayerM.Application.V510Machine.Instance.V510ComWrapper.Stage().MoveToRealPoint(scanendx, scanendy);
                                boardviewimage.StitchViewImage(JPBusinessLayerM.Application.V510Machine.Instance.ImageStore.GetCurrentViewImage(), y, movecountx - x - 1);
                                scanendx -= (int)usableframex;
                            }
                        }

                        scanendy -= (int)usableframey;
                        // Resets x so the next leftward row starts at the right edge again;
                        // rightward rows overwrite it with backpositionX.
                        scanendx = scanstartx;// reset to original point
                    }

                    // Images go to a fixed base folder plus boardimage\ and the program name; the
                    // folder is created when missing.
                    string boardimagefolder = @"C:\drarotix\evtarix\";
                    boardimagefolder += @"boardimage\" + UserControl_ProgramBrowser.SelectedProgram.PlxProgramName;
                    string filename = UserControl_ProgramBrowser.SelectedProgram.PlxProgramName + ".jpg";
                    string filenameresize = UserControl_ProgramBrowser.SelectedProgram.PlxProgramName + "-resize.jpg";
                    string fullpath = boardimagefolder + @"\" + filename;
                    string fullpathresize = boardimagefolder + @"\" + filenameresize;
                    if (!Directory.Exists(boardimagefolder)) Directory.CreateDirectory(boardimagefolder);
                    

                    // The size limit defaults to 16000. Empty, non-numeric or zero input keeps
                    // 16000, since a failed TryParse sets 0, which is then replaced.
                    int maximagesize = 16000;
                    if (tbImageSize != null)
                    {
                        if (tbImageSize.Text != "")
                        {
                            int.TryParse(tbImageSize.Text, out maximagesize);
                            if (maximagesize == 0) maximagesize = 16000;
                        }
                    }
                    // The full image is always written; the resized copy is written only when the
                    // red plane's width or height exceeds the limit.
                    boardviewimage.BoardImage.SaveColorImgAsJpeg(fullpath);
                    if (boardviewimage.BoardImage.VramR.Width() > maximagesize || boardviewimage.BoardImage.VramR.Height() > maximagesize)
                    {
                        //resize
                        boardviewimage.BoardImage.SaveColorImgAsJpeg(fullpathresize, maximagesize);
                    }
                    // The parser passed here carries the bounds and any algorithm mapping done
                    // above.
                    _liveCadVisualizer.LoadPlxWithImage(plxfileparser);
                    UserControl_LiveCadVisualizer.Visibility = System.Windows.Visibility.Visible;
                        
                    // dispose everything
                    int generation = GC.GetGeneration(boardviewimage.BoardImage.VramR);
                    boardviewimage.BoardImage.VramR.Dispose();
                    GC.Collect(generation, GCCollectionMode.Forced);
                    generation = GC.GetGeneration(boardviewimage.BoardImage.VramG);
                    boardviewimage.BoardImage.VramG.Dispose();
                    GC.Collect(generation, GCCollectionMode.Forced);
                    generation = GC.GetGeneration(boardviewimage.BoardImage.VramB);
                    boardviewimage.BoardImage.VramB.Dispose();
                    GC.Collect(generation, GCCollectionMode.Forced);
                    GC.Collect(GC.GetGeneration(boardviewimage.BoardImage), GCCollectionMode.Forced);
                    GC.Collect(GC.GetGeneration(boardviewimage), GCCollectionMode.Forced);
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled above, including parse errors from the home file,
                // and shows its message.
                System.Windows.MessageBox.Show("Error snap image : " + ex.Message);
            }
        }

        private void btnUpdateImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.bmp";
            dialog.Multiselect = false;
            dialog.Title = "Load from Image file";

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            // Either Yes or OK counts as acceptance; any other result leaves the visualizer
            // unchanged.
            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
            {
                _liveCadVisualizer.LoadImage(dialog.FileName);
            }
        }
        /// <summary>
        /// Delegate type that lets Dispatcher.BeginInvoke call _LoadBoardLiveImage with a
        /// ProgramViewModel argument.
        /// </summary>
        private delegate void _OpenProgramHandler(ProgramViewModel programvm);
        public void LoadBoardLiveImage(ProgramViewModel programvm)
        {
            // BeginInvoke queues the load on this control's dispatcher and returns without
            // waiting, so callers on other threads do not touch UI elements directly.
            Dispatcher.BeginInvoke(new _OpenProgramHandler(_LoadBoardLiveImage), programvm);
        }
        /// <summary>
        /// Unlike the scan, this maps no algorithms and computes no bounds; a PLX file that fails
        /// to load is ignored without a message.
        /// </summary>
        private void _LoadBoardLiveImage(ProgramViewModel programvm)
        {
            PlxFileParser plxfileparser = new PlxFileParser();
            if (plxfileparser.LoadFromFile(programvm.PlxFullPath))
            {
                _liveCadVisualizer.LoadPlxWithImage(plxfileparser);
                UserControl_LiveCadVisualizer.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void btnImportCad_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "PLX File|*.plx";
            dialog.Multiselect = false;
            dialog.Title = "Load from *.PLX file";

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Yes || result == System.Windows.Forms.DialogResult.OK)
            {
                    PlxFileParser plxfileparser = new PlxFileParser();
                    if (plxfileparser.LoadFromFile(dialog.FileName))
                    {
                        // An imported PLX goes through LoadPlx rather than LoadPlxWithImage.
                        _liveCadVisualizer.LoadPlx(plxfileparser);
                        UserControl_LiveCadVisualizer.Visibility = System.Windows.Visibility.Visible;
                    }
            }
        }

        /// <summary>
        /// Matrix saving and loading are handled entirely by the visualizer.
        /// </summary>
        private void btnSaveMatrix_Click(object sender, RoutedEventArgs e)
        {
            _liveCadVisualizer.SaveMatrix();
        }

        private void btnLoadMatrix_Click(object sender, RoutedEventArgs e)
        {
            _liveCadVisualizer.LoadMatrix();
        }

        //Language Setting

        void Set_Language()
        {
            // With no language set, the texts from the XAML stay. Otherwise the strings come from
            // the resource set named by StrLanguage in MainWindow's assembly, and a missing key
            // yields null text.
            if (LanguageSetting.StrLanguage != null)
            {
                System.Resources.ResourceManager RM = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);
                TextBlock_BoardLiveImage.Text = RM.GetString("BoardLiveImager_Title");
                TextBlock_ScanImageControl.Text = RM.GetString("ScanImageControl_Title");
                Button_ScanBoard.Content = RM.GetString("BoardLiveImager_btnScanBoard");
            }
        }


        /// <summary>
        /// Language texts are applied once the control has loaded, not in the constructor.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

    }
}
