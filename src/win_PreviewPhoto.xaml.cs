/*
 * A WPF window that shows a preview of a newly captured photo, set up by the constructor's
 * capType: 0 for a single shot, 1 for the double-capture panel, and 2 or 3 for the multi-preview
 * area. In single mode a timer polls for the photo file and hands it to SinglePreview_Animation,
 * which loads it through FilePathToBitmapImage and shows it either flat or on a flipping 3D mesh.
 * Double capture receives raw pixel buffers from outside through DoubleCapturePreview and
 * DoubleCapturePreview2, and HideDoubleCapturePreview ends it. The fields myTimer, timerWait and
 * filePath are shared by the constructor, these methods and the Closed handler, which stops any
 * timer still stored in them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using WinShell;
using System.Drawing.Text;
using System.Drawing.Imaging;
using Microsoft.Win32;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

using Microsoft.Http;
using Microsoft.Http.Headers;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using Newtonsoft.Json.Linq;
using System.Web;

using System.IO.Compression;
using System.Web.Script.Serialization;


namespace CamScan
{
    /// <summary>
    /// XXX.xaml 的交互逻辑
    /// </summary>
    public partial class win_PreviewPhoto : Window
    {
        /// <summary>
        /// Polling timer for the photo file; it is assigned by the constructor (capType 0) and by
        /// MultPreview, and set back to null once it stops, so the Closed handler only stops a
        /// timer that is still live.
        /// </summary>
        public DispatcherTimer myTimer;

        /// <summary>
        /// The path that clicking img_singlePreview2 opens; SinglePreview_Animation overwrites it,
        /// so a click opens the photo most recently previewed.
        /// </summary>
        string filePath;
        public DispatcherTimer timerWait;
        /// <summary>
        /// Step counter for the waiting dots, cycling 0, 1, 2, 3 and then back to 0.
        /// </summary>
        int nWait = 0;

        /// <summary>
        /// capType picks one of the three layouts; any other value leaves every grid as the XAML
        /// set it, but the waiting dots still run.
        /// </summary>
        public win_PreviewPhoto(int capType, string path)
        {
            InitializeComponent();

            // Clears every image source and stops both timers on close, so no tick fires against a
            // closed window.
            Closed += new EventHandler(delegate(Object a, EventArgs b)
            {
                this.img_singlePreview.Source = null;
                this.img_singlePreview2.Source = null;
                this.img_preview.Source = null;
                this.img_preview2.Source = null;

                if (timerWait != null)
                {
                    timerWait.Stop();
                    timerWait = null;
                }
                if (myTimer != null)
                {
                    myTimer.Stop();
                    myTimer = null;
                }
            });
            this.filePath = path;
            // The click is queued through BeginInvoke, and filePath is read when the queued action
            // runs, not when the handler was attached.
            this.img_singlePreview2.MouseLeftButtonDown += new MouseButtonEventHandler(delegate(object a, MouseButtonEventArgs b)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    API.ShellExecute(IntPtr.Zero, "open", filePath, "", "", ShowCommands.SW_SHOWNORMAL);
                }));
            });
            
            //*** ps:preview_effect in capture form 的情况
            this.Topmost = true;

            // Single capture collapses the other two panels to 0 x 0, then sizes
            // grid_singlePreview from the screen and the video aspect ratio.
            if (capType == 0) //single capture
            {
                grid_singlePreview.Visibility = Visibility.Visible;
                grid_singlePreview.Width = 0;
                grid_singlePreview.Height = 0;

                sp_combine.Visibility = Visibility.Hidden;
                sp_combine.Width = 0;
                sp_combine.Height = 0;

                grid_morePreview.Visibility = Visibility.Hidden;
                grid_morePreview.Width = 0;
                grid_morePreview.Height = 0;

                //*** caculate proportion ***
                int previewWidth = 640, previewHeigth = 480, defPreviewWidth = 320, defPreviewheigth = 240;
                //get screen size and caculate proportion can use
                int scW = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth);
                int scH = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight);

                // The preview takes the aspect ratio of the effective video size, so the default
                // values above are always replaced.
                defPreviewWidth = CaptureHelper._mainDevVideoWidthEffect;
                defPreviewheigth = CaptureHelper._mainDevVideoHeigthEffect;

                //get preview width/heigth proportion by screen
                previewWidth = scW / 2;
                // Half the screen width, with the height taken from the video ratio; for example,
                // a 1920-wide screen with 1280x720 video gives 960 x 540.
                previewHeigth = (int)(previewWidth * ((float)defPreviewheigth / (float)defPreviewWidth));

                int maxScreenHeigth = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight) /2;
                // Caps the height at half the screen height and rebuilds the width from the same
                // ratio; for example, on a 1366x768 screen with 640x480 video, 683 x 512 becomes
                // 512 x 384.
                if (previewHeigth > maxScreenHeigth)
                {
                    previewHeigth = maxScreenHeigth;
                    previewWidth = (int)(previewHeigth * ((float)defPreviewWidth / (float)defPreviewheigth));
                }
                grid_singlePreview.Width = previewWidth;
                grid_singlePreview.Height = previewHeigth;
                // Shows the floating tray's current capture image as a placeholder until the saved
                // file appears.
                img_singlePreview.Source = GlobalHelper.g_main.w_floatTray.image_cap.Source; // AC:圖片
                
                //20151120 add
                myTimer = new DispatcherTimer();
                // Polls every 200 ms for the photo file at path.
                myTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
                int firstTime = 0;
                myTimer.Tick += new EventHandler(delegate(object sender, EventArgs e)
                {
                    firstTime = firstTime + 1;
                    // After 30 ticks without the file (30 x 200 ms = 6 s), the window hides, a
                    // capture-error tip is shown, and polling stops.
                    if (firstTime >= 30)
                    {
                        myTimer.Stop();
                        myTimer = null;

                        this.Visibility = Visibility.Hidden;
                        win_Tip wTip = new win_Tip(Application.Current.Resources["string_wMerge_tooltip_Capture_Error"] as string);//"拍攝異常");
                        wTip.Show();
                        // Closes two seconds later without blocking the UI thread, so the tip can
                        // show.
                        DispatcherTimer timerClose = new DispatcherTimer();
                        timerClose.Interval = new TimeSpan(0, 0, 2);
                        timerClose.Tick += new EventHandler(delegate(Object senderClose, EventArgs eClose)
                        {
                            timerClose.Stop();
                            this.Close();
                        });
                        timerClose.Start();
                        return;

                    }

                    // Once the file exists it is previewed, and the window closes 2 seconds later,
                    // which leaves time for the flip animation.
                    if (System.IO.File.Exists(path))
                    {
                        this.SinglePreview_Animation(path);

                        DispatcherTimer myTimerShowImgFix = new DispatcherTimer();
                        myTimerShowImgFix.Interval = new TimeSpan(0, 0, 2);
                        myTimerShowImgFix.Tick += new EventHandler(delegate(Object senderFix, EventArgs eee)
                        {
                            myTimerShowImgFix.Stop();
                            this.img_singlePreview.Source = null;
                            this.img_singlePreview2.Source = null;
                            this.Close();
                        });
                        myTimerShowImgFix.Start();

                        // Stops the dots and the polling timer so neither runs again after the
                        // file is found; myTimer here is the field, so setting it to null also
                        // keeps the Closed handler from stopping it twice.
                        if (timerWait != null)
                        {
                            timerWait.Stop();
                            timerWait = null;
                        }
                        if (myTimer != null)
                        {
                            myTimer.Stop();
                            myTimer = null;
                        }
                    }
                });
                myTimer.Start();
            }
            else if(capType == 1) // double capture
            {
                //*** caculate proportion ***

                grid_singlePreview.Visibility = Visibility.Hidden;
                grid_singlePreview.Width = 0;
                grid_singlePreview.Height = 0;

                sp_combine.Visibility = Visibility.Visible;
                // Double-capture layout with fixed sizes: a 640x480 panel holding a 320x240
                // border.
                sp_combine.Width = 640; //176
                sp_combine.Height = 480; //144
                border_combine.Width = 320; //88
                border_combine.Height = 240; //72

                grid_morePreview.Visibility = Visibility.Hidden;
                grid_morePreview.Width = 0;
                grid_morePreview.Height = 0;

                // The cancel text grows from 20 to 22 points on hover and shrinks back when the
                // mouse leaves.
                txtb_Cancel_DoubleCapture.MouseEnter += new MouseEventHandler(delegate(Object a, MouseEventArgs b)
                {
                    this.txtb_Cancel_DoubleCapture.FontSize = 22;
                });
                txtb_Cancel_DoubleCapture.MouseLeave += new MouseEventHandler(delegate(Object a, MouseEventArgs b)
                {
                    this.txtb_Cancel_DoubleCapture.FontSize = 20;
                });
                // Clicking cancel closes the window, and the Closed handler then stops the timers.
                txtb_Cancel_DoubleCapture.MouseLeftButtonDown += new MouseButtonEventHandler(delegate(object a, MouseButtonEventArgs b)
                 {
                     this.Close();
                 });
            }
            else if (capType == 2 || capType == 3) // doinge double capturing,//20150611 後台照 
            {
                // Modes 2 and 3 let the user drag the window by pressing anywhere on grid_main.
                grid_main.MouseLeftButtonDown += new MouseButtonEventHandler(delegate(object a, MouseButtonEventArgs b)
                {
                    this.DragMove();
                });

                grid_singlePreview.Visibility = Visibility.Hidden;
                sp_combine.Visibility = Visibility.Hidden;
                grid_morePreview.Visibility = Visibility.Visible;
                //20170105 SC    
                if (GlobalHelper.g_main.MI.CaptureType == 0)
                {
                    uAC.Visibility = Visibility.Visible;
                    uSC.Visibility = Visibility.Hidden;
                    grid_morePreview.Width = 500;
                    grid_morePreview.Height = 170;
                    uAC.Width = 400;
                    uAC.Height = 160;
                }
                else if (GlobalHelper.g_main.MI.CaptureType == 1)
                {
                    uAC.Visibility = Visibility.Hidden;
                    uSC.Visibility = Visibility.Visible;
                }
            }

            // Queued rather than run inline, so the wait panel appears once the constructor has
            // finished and the dispatcher runs queued work.
            sp_wait.Dispatcher.BeginInvoke(new Action(() =>
            {
                sp_wait.Visibility = Visibility.Visible;
            }));

            timerWait = new DispatcherTimer();
            timerWait.Interval = new TimeSpan(0, 0, 0, 0, 150);
            // Every 150 ms the dots advance: ticks 0, 1 and 2 reveal dots 1, 2 and 3, and tick 3
            // hides all three and sets nWait to -1, so the increment brings it back to 0. A full
            // cycle takes 600 ms.
            timerWait.Tick += new EventHandler(delegate(object sender, EventArgs e)
            {
                sp_wait.Dispatcher.Invoke(new Action(() =>
                {
                    if (nWait == 3)
                    {
                        img_wait_1.Visibility = Visibility.Hidden;
                        img_wait_2.Visibility = Visibility.Hidden;
                        img_wait_3.Visibility = Visibility.Hidden;
                        nWait = -1;
                    }
                    else if (nWait == 0) { img_wait_1.Visibility = Visibility.Visible; }
                    else if (nWait == 1) { img_wait_2.Visibility = Visibility.Visible; }
                    else if (nWait == 2) { img_wait_3.Visibility = Visibility.Visible; }

                    nWait++;
                }));
            });
            timerWait.Start();
        }

        /// <summary>
        /// Builds the first double-capture preview from a raw pixel buffer; nothing happens if the
        /// buffer is null or either dimension is zero or negative.
        /// </summary>
        public void DoubleCapturePreview(byte[] byteArray, int nDoubleCaptureWidth, int nDoubleCaptureHeight, int nDoubleCaptureBpp, int effectWidth)
        {
            if (byteArray != null && nDoubleCaptureWidth > 0 && nDoubleCaptureHeight > 0)
            {
                // Bits per pixel choose the format: 8 gives Gray8, 1 gives BlackWhite, and any
                // other value is treated as 24-bit BGR.
                System.Windows.Media.PixelFormat streamPixelFormat = System.Windows.Media.PixelFormats.Bgr24;
                if (nDoubleCaptureBpp == 8) { streamPixelFormat = System.Windows.Media.PixelFormats.Gray8; }
                else if (nDoubleCaptureBpp == 1) { streamPixelFormat = System.Windows.Media.PixelFormats.BlackWhite; }

                // effectWidth is passed as the stride, meaning the bytes per row.
                // BitmapSource.Create throws if byteArray holds fewer than stride x height bytes;
                // for example, 100 pixels of Bgr24 need a stride of at least 300.
                BitmapSource Bmpsource = BitmapSource.Create(
                   nDoubleCaptureWidth, //width
                   nDoubleCaptureHeight, //height
                   96, //dpiX
                   96, //dpiY
                   streamPixelFormat, //pixelformat
                   null, //palette
                   byteArray, //pixels
                   effectWidth);

                // Scaling Y by -1 flips the image vertically, so the first row in byteArray is
                // drawn at the bottom.
                Transform transform = new ScaleTransform(1, -1);
                TransformedBitmap tmpTransformedBitmap = new TransformedBitmap();
                tmpTransformedBitmap.BeginInit();
                tmpTransformedBitmap.Source = Bmpsource;
                tmpTransformedBitmap.Transform = transform;
                tmpTransformedBitmap.EndInit();

                this.img_preview.Source = tmpTransformedBitmap;
            }
        }
        /// <summary>
        /// Same conversion as DoubleCapturePreview, for the second image, but without the null and
        /// size guard, so a null buffer or zero size goes straight into BitmapSource.Create.
        /// </summary>
        public void DoubleCapturePreview2(byte[] byteArray, int nDoubleCaptureWidth, int nDoubleCaptureHeight, int nDoubleCaptureBpp, int effectWidth)
        {
            // Queued: shows the second preview and hides the next-page and cancel texts.
            this.img_preview2.Dispatcher.BeginInvoke(new Action(() => {
                img_preview2.Visibility = Visibility.Visible;
                txtb_NextPage.Visibility = Visibility.Hidden;
                txtb_Cancel_DoubleCapture.Visibility = Visibility.Hidden;
            }));
            
            System.Windows.Media.PixelFormat streamPixelFormat = System.Windows.Media.PixelFormats.Bgr24;
            if (nDoubleCaptureBpp == 8) { streamPixelFormat = System.Windows.Media.PixelFormats.Gray8; }
            else if (nDoubleCaptureBpp == 1) { streamPixelFormat = System.Windows.Media.PixelFormats.BlackWhite; }

            BitmapSource Bmpsource = BitmapSource.Create(
               nDoubleCaptureWidth, //width
               nDoubleCaptureHeight, //height
               96, //dpiX
               96, //dpiY
               streamPixelFormat, //pixelformat
               null, //palette
               byteArray, //pixels
               effectWidth);

            Transform transform = new ScaleTransform(1, -1);
            TransformedBitmap tmpTransformedBitmap = new TransformedBitmap();
            tmpTransformedBitmap.BeginInit();
            tmpTransformedBitmap.Source = Bmpsource;
            tmpTransformedBitmap.Transform = transform;
            tmpTransformedBitmap.EndInit();

            // Setting Source directly needs the caller to be on the window's own thread, because
            // WPF objects can only be used from the thread that created them.
            this.img_preview2.Source = tmpTransformedBitmap;
        }
        /// <summary>
        /// Ends double capture one second later: clears both previews, restores the next-page text
        /// and closes the window.
        /// </summary>
        public void HideDoubleCapturePreview()
        {
            // This local timer hides the myTimer field, so the field and any polling timer stored
            // in it are left as they are.
            DispatcherTimer myTimer = new DispatcherTimer();
            myTimer.Interval = new TimeSpan(0, 0, 1);
            myTimer.Tick += new EventHandler(delegate(object sender, EventArgs e)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    img_preview.Source = null;

                    img_preview2.Visibility = Visibility.Hidden;
                    img_preview2.Source = null;

                    txtb_NextPage.Visibility = Visibility.Visible;

                }));
                // Close runs inside the tick, before the queued clean-up above it has run; the
                // timer is then stopped, so the tick fires only once.
                this.Close();

                if (myTimer != null)
                {
                    myTimer.Stop();
                    myTimer = null;
                }
            });
            myTimer.Start();
        }
        /// <summary>
        /// Reads the whole file into memory and decodes the image from a MemoryStream, so the file
        /// is not left open by the image. Returns null if the file is missing or cannot be opened,
        /// which SinglePreview_Animation relies on to retry.
        /// </summary>
        public BitmapImage FilePathToBitmapImage(String tmpPath)
        {
            if (System.IO.File.Exists(tmpPath))
            {
                BinaryReader br = null;
                try
                {
                    // Opening can throw while another process still holds the file; that case
                    // becomes null instead of an exception.
                    br = new BinaryReader(new FileStream(tmpPath, FileMode.Open, FileAccess.Read));
                }
                catch (System.Exception)
                {
                    return null;
                }
                System.IO.FileInfo fi = new FileInfo(tmpPath);
                // The file length is cast to Int32, so the whole file is read in one call.
                Byte[] bytes = br.ReadBytes((Int32)fi.Length);
                br.Close();

                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = new MemoryStream(bytes);
                bi.EndInit();
                // A full garbage collection is forced after every load.
                GC.Collect();

                return bi;
            }
            else { return null; }
        }
        /// <summary>
        /// Hides the waiting dots, records path for the click handler, loads the photo and shows it
        /// either on the 3D mesh or in the flat image.
        /// </summary>
        public void SinglePreview_Animation(String path)
        {
            // The hiding is queued, while the loading below runs synchronously through Invoke.
            sp_wait.Dispatcher.BeginInvoke(new Action(() =>
            {
                sp_wait.Visibility = Visibility.Hidden;
                img_wait_1.Visibility = Visibility.Hidden;
                img_wait_2.Visibility = Visibility.Hidden;
                img_wait_3.Visibility = Visibility.Hidden;
            }));

            this.filePath = path;
            // Invoke blocks the caller until the load and the display finish on the UI thread.
            this.Dispatcher.Invoke(new Action(() =>
            {
                BitmapImage ImageBi = FilePathToBitmapImage(path);
                // Retries while FilePathToBitmapImage returns null, which it does while the file
                // cannot be opened. This blocks the UI thread, so after about 2 seconds
                // (100 tries 20 ms apart) the preview is given up and the photo is not shown.
                int nTry = 0;
                while (ImageBi == null)
                {
                    if (ImageBi != null) break;
                    if (++nTry > 100) return;
                    Thread.Sleep(20);
                    ImageBi = FilePathToBitmapImage(path);
                }
                // In high-profile mode the photo becomes the texture of a four-corner 3D mesh, and
                // the mesh is rotated.
                if (GlobalHelper.g_main.CSI.bHighProfile)
                {
                    this.img_singlePreview2.Source = ImageBi;

                    double width = ImageBi.Width, height = ImageBi.Height;
                    // The longer side is fitted inside a 400 x 300 box that is also capped at half
                    // the screen width. For example, a 4000x3000 photo gives 400 x 300, and a
                    // 3000x4000 photo gives 400 x 533, which is capped to 225 x 300.
                    int setWidth = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth) / 2;
                    setWidth = (setWidth > 400) ? 400 : setWidth;
                    int setHeight = (int)(setWidth * (height / width));
                    if (setHeight > 300)
                    {
                        setHeight = 300;
                        setWidth = (int)(setHeight * (width / height));
                    }

                    // The corners sit at plus or minus half of each size around the origin;
                    // integer division rounds odd sizes down, so 225 gives 112.
                    Point3D leftUpper = new Point3D();
                    leftUpper.X = setWidth / 2;
                    leftUpper.Y = setHeight / 2;
                    Point3D rightUpper = new Point3D();
                    rightUpper.X = setWidth / 2;
                    rightUpper.Y = -setHeight / 2;
                    Point3D rightBelow = new Point3D();
                    rightBelow.X = -setWidth / 2;
                    rightBelow.Y = -setHeight / 2;
                    Point3D leftBelow = new Point3D();
                    leftBelow.X = -setWidth / 2;
                    leftBelow.Y = setHeight / 2;

                    // All corners lie in the plane z = 0, and Clear stops positions from an
                    // earlier preview from building up.
                    leftUpper.Z = rightUpper.Z = rightBelow.Z = leftBelow.Z = 0;
                    mg3d_singlePreview2.Positions.Clear();
                    mg3d_singlePreview2.Positions.Add(leftUpper);
                    mg3d_singlePreview2.Positions.Add(rightUpper);
                    mg3d_singlePreview2.Positions.Add(rightBelow);
                    mg3d_singlePreview2.Positions.Add(leftBelow);

                    DoubleAnimation doubleAniX = new DoubleAnimation();
                    doubleAniX.Duration = new Duration(TimeSpan.FromSeconds(0.5));
                    doubleAniX.To = 180;
                    // Turns axr to 180 degrees over half a second; MultPreview later sets it back
                    // to 0 so the next flip starts from the same angle.
                    axr.BeginAnimation(AxisAngleRotation3D.AngleProperty, doubleAniX);
                }
                else
                {
                    this.img_singlePreview.Source = ImageBi;
                }
            }));
        }

        /// <summary>
        /// Reuses this window for one more shot: shows the single grid sized the same way as in
        /// capType 0, waits for the file, flips it in, and 2 seconds later returns to the
        /// multi-preview grid without closing the window.
        /// </summary>
        public void MultPreview(String path)
        {
            this.grid_singlePreview.Visibility = Visibility.Visible;
            this.grid_morePreview.Visibility = Visibility.Hidden;
            //*** caculate proportion ***
            int previewWidth = 640, previewHeigth = 480, defPreviewWidth = 320, defPreviewheigth = 240;
            //get screen size and caculate proportion can use
            int scW = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenWidth);
            int scH = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight);

            defPreviewWidth = CaptureHelper._mainDevVideoWidthEffect;
            defPreviewheigth = CaptureHelper._mainDevVideoHeigthEffect;

            //get preview width/heigth proportion by screen
            previewWidth = scW / 2;
            previewHeigth = (int)(previewWidth * ((float)defPreviewheigth / (float)defPreviewWidth));

            int maxScreenHeigth = Convert.ToInt32(System.Windows.SystemParameters.PrimaryScreenHeight) / 2;
            if (previewHeigth > maxScreenHeigth)
            {
                previewHeigth = maxScreenHeigth;
                previewWidth = (int)(previewHeigth * ((float)defPreviewWidth / (float)defPreviewheigth));
            }
            grid_singlePreview.Width = previewWidth;
            grid_singlePreview.Height = previewHeigth;
            img_singlePreview.Source = GlobalHelper.g_main.w_floatTray.image_cap.Source;

            //Timer
            myTimer = new DispatcherTimer();
            myTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            // Unlike capType 0 there is no tick limit, so polling goes on until the file exists or
            // the window is closed.
            myTimer.Tick += new EventHandler(delegate(object sender, EventArgs e)
            {
                if (System.IO.File.Exists(path))
                {
                    this.SinglePreview_Animation(path);

                    //*Reset
                    DispatcherTimer myTimerShowImgFix = new DispatcherTimer();
                    myTimerShowImgFix.Interval = new TimeSpan(0, 0, 2);
                    // Switches back to the multi-preview grid and stops this one-shot timer.
                    myTimerShowImgFix.Tick += new EventHandler(delegate(Object senderFix, EventArgs eee)
                    {
                        grid_singlePreview.Visibility = Visibility.Hidden;
                        grid_morePreview.Visibility = Visibility.Visible;

                        //Reset
                        myTimerShowImgFix.Stop();

                        // A 0.01 s animation back to 0 degrees, which in effect resets the mesh at
                        // once for the next SinglePreview_Animation.
                        DoubleAnimation doubleAniX = new DoubleAnimation();
                        doubleAniX.Duration = new Duration(TimeSpan.FromSeconds(0.01));
                        doubleAniX.To = 0;
                        axr.BeginAnimation(AxisAngleRotation3D.AngleProperty, doubleAniX);
                    });
                    myTimerShowImgFix.Start();

                    myTimer.Stop();
                    myTimer = null;
                }
            });
            myTimer.Start();
        }
    }
}
