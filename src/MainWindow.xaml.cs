/*
 * Runs the main window's live camera preview. Background loops poll frame flags shared with
 * CaptureHelper and hand each new frame to the UI thread through Dispatcher.Invoke. DrawCapture
 * handles the main device and vCapDraw the secondary one. Each loop skips frames while the left
 * mouse button is held and flips the bitmap vertically before showing it. When devices change,
 * VideoEventS either re-finds the main device by name or tears everything down and reopens the
 * highest-resolution device through OpenDev. OpenDev aborts any previous draw thread before
 * starting a new one, so only one loop draws the main preview at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Windows.Resources;
using System.Threading;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using System.Web.Script.Serialization;

namespace CamScan
{
    using CmmImageHelper = global::CmmImageHelper.CmmImageHelper;

    public partial class MainWindow : Window
    {
        #region 挂载键盘钩子方法
        //用来判断键盘的哪个键被按下的参数。我们必须设置为WM_KEYDOWN和WM_SYSKEYDOWN
        public const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x100;

        //因为Alt组合键是被系统截获的，普通的钩子程序截获不了。当按下Alt组合键时
        //系统会产生WM_SYSKEYDOWN消息发送给程序，所以处理WM_SYSKEYDOWN消息是截获
        //Alt组合键的关键。这个值可以用Spy++得到。
        private const int WM_SYSKEYDOWN = 0x104;

        //设置钩子。启动钩子
        //idHook: 钩子类别
        //lpfn: 指向钩子函数的指针。如果dwThreadID参数为0或是一个由别的进程创
        //建的线程的标识，lpfn必须指向DLL中的钩子函数。相反的情况下，可以指向当前
        //进程的一段钩子函数代码。
        //hInstance: 应用程序实例的句柄。标识包含lpfnHook_proc指向的钩子函数的DLL。
        //如果dwThreadId参数指定由当前进程创建的线程，而且钩子函数是在当前进程中，
        //hInstance必须被设置为NULL。
        //threadId: 与钩子子程相关联的线程的标识符。对于桌面应用程序，如果我们
        //希望安装的钩子能够截获系统范围内的所有事件的，我们必须将该参数设为0。
        //这样，钩子子程就成为系统嵌入线程。为什么要设置成全局的呢？ 因为我们
        //要截获整个系统的键盘消息。
        //如果成功，返回钩子句柄；否则，返回NULL。
        [DllImport("user32.dll", CharSet = CharSet.Auto,
             CallingConvention = CallingConvention.StdCall)]
        public static extern int SetWindowsHookEx(int idHook, HookProc lpfn,
           IntPtr hInstance, int threadId);
        //unHook系统的键盘勾子
        [DllImport("user32.dll", CharSet = CharSet.Auto,
        CallingConvention = CallingConvention.StdCall)]
        public static extern bool UnhookWindowsHookEx(int idHook);
        //接着调用其它键盘勾子(截获到键盘输入时系统会自动调用勾子，可以理解为递归)
        [DllImport("user32.dll", CharSet = CharSet.Auto,
             CallingConvention = CallingConvention.StdCall)]
        public static extern int CallNextHookEx(int idHook, int nCode,
           int wParam, IntPtr lParam);

        //将自己的勾子添加到系统的钩子链中是通过SetWindowsHookEx Api函数完成的:
        //idHook: 将要安装的钩子类别
        //lpfn: 当钩子链中有特定的事件时系统调用的钩子函数(钩子过程的地址指针)，
        //对于线程特定的钩子，该值为 NULL
        //hInstance: 钩子函数所有的应用程序实例的句柄(hInstance)
        //threadId: 钩子函数相关的进程号。如果是0的话，则表示这是一个系统级的钩子。


        //取得线程的插入点
        [DllImport("kernel32.dll", CharSet = CharSet.Auto,
            CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);//返回值是模块句柄

        //得到进程句柄
        public static int hKeyBoardHook = 0;  //安装到系统钩子链中的钩子  的句柄  
        /// <summary>
        /// A delegate passed to SetWindowsHookEx must stay reachable from managed code while the
        /// hook is installed, because native code holding the pointer does not keep the delegate
        /// alive; a field such as this one provides that reference.
        /// </summary>
        HookProc KeyboardHookProcedure;    //键盘钩子函数

        private Thread _threadSound;
        private DispatcherTimer timerHotKey;

        #endregion

        /// <summary>
        /// These OCR imports use Cdecl, unlike the StdCall user32 imports above; the declared
        /// convention must match the native export or the stack is left unbalanced after each call.
        /// </summary>
        [DllImport("OCRTRTitleSDK.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern bool fnInit();

        /// <summary>
        /// src is a raw pixel buffer described by width, height and bits per pixel. strPath is an
        /// IntPtr, so CharSet.Unicode does not marshal it: the caller must supply and later free
        /// the native string memory itself.
        /// </summary>
        [DllImport("OCRTRTitleSDK.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool fnLA_TR_Title(byte[] src, int nSrcW, int nSrcH, int nBpp, IntPtr strPath);

        /// <summary>
        /// Four line shapes named after consecutive corners A→B→C→D→A, which together close a
        /// quadrilateral.
        /// </summary>
        public System.Windows.Shapes.Line _lineAB;
        public System.Windows.Shapes.Line _lineBC;
        public System.Windows.Shapes.Line _lineCD;
        public System.Windows.Shapes.Line _lineDA;

        internal bool isOpenRight;
        private bool isOpenLeft;
        private Point _pointDown;
        private Point _pointDownInImg;
        private double _captureAngle;
        private wSet ws;
        private ListBoxItem _listLBI;
        public bool _bIsAutoCapture;
        public wAC _winWAC;
        public int _nAutoCaptureCount;
        private double dSaveVideoCtrl_H;
        private double dSaveVideoCtrl_W;
        public win_FloatTray w_floatTray;
        private bool bLeftIsFix;
        public bool _bIsVcapOpen;
        private List<string> _listFilePath;
        /// <summary>
        /// The three ints that follow must describe the bytes held in _byteDoubleCapture; update
        /// the buffer and its size fields together.
        /// </summary>
        private byte[] _byteDoubleCapture;
        private int _nDoubleCaptureWidth;
        private int _nDoubleCaptureHeight;
        private int _nDoubleCaptureBpp;
        /// <summary>
        /// Same pairing for the sub capture, but it has no bits-per-pixel field, so its pixel
        /// format has to be known from context.
        /// </summary>
        private byte[] _byteSubCapture;
        private int _nSubCaptureWidth;
        private int _nSubCaptureHeight;
        private CmmCaptureHelper.VideoEvent _videoEvent;
        private DispatcherTimer _timerMP;
        private bool _isMouseDown;
        private double ZoomCoefficient;
        public bool _bIsShowTray;
        private bool bIsDoubleCapOver;

        /// <summary>
        /// These settings objects are created eagerly, so their getters return a usable object
        /// before any setter runs; a setter can still replace one with null.
        /// </summary>
        private WMInfo wminfo = new WMInfo();
        private ImgProInfo ipi = new ImgProInfo();
        private RcoInfo ri = new RcoInfo();
        private MergerInfo mi = new MergerInfo();
        private DevInfo dvi = new DevInfo();
        private SaveInfo si = new SaveInfo();
        private LeftBordInfo _leftBorderInfo = new LeftBordInfo();
        private VMInfo _vi = new VMInfo();
        private CSystemSetInfo _csi = new CSystemSetInfo();
        private LoginInfo _li = new LoginInfo();

        //当前选中标记
        private int _curSelect = 0;

        public int CurSelectTab
        {
            get { return _curSelect; }
            set { _curSelect = value; }
        }

        public WMInfo WMINFO
        {
            get { return wminfo; }
            set
            {
                wminfo = value;
            }
        }

        public ImgProInfo IPI
        {
            get { return ipi; }
            set
            {
                ipi = value;
            }
        }

        public RcoInfo RI
        {
            get { return ri; }
            set
            {
                ri = value;
            }
        }

        public MergerInfo MI
        {
            get { return mi; }
            set
            {
                mi = value;
            }
        }

        public DevInfo DVI
        {
            get { return dvi; }
            set
            {
                dvi = value;
                // Indexes are written only when they differ, because assigning SelectedIndex
                // raises SelectionChanged and handlers would otherwise fire for unchanged values.
                // WPF controls must be touched on the UI thread, so callers set DVI from the
                // dispatcher thread.
                if (listbox_DeviceItem.SelectedIndex != dvi.CurDev)
                {
                    listbox_DeviceItem.SelectedIndex = dvi.CurDev;
                }
                if (listbox_Resolution.SelectedIndex != dvi.CurRes)
                {
                    listbox_Resolution.SelectedIndex = dvi.CurRes;
                }
            }
        }

        public SaveInfo SI
        {
            get { return si; }
            set
            {
                si = value;
            }
        }

        public LeftBordInfo LeftBorderInfo
        {
            get { return this._leftBorderInfo; }
            set { this._leftBorderInfo = value; }
        }

        internal VMInfo VI
        {
            get { return _vi; }
            set { _vi = value; }
        }

        public CSystemSetInfo CSI
        {
            get { return this._csi; }
            set { this._csi = value; }
        }

        public LoginInfo LI
        {
            get { return this._li; }
            set { this._li = value; }
        }

        /// <summary>
        /// 主头画在主界面上面的时候的缩放比例
        /// </summary>
        public double TempZOOM
        {
            get
            {
                return tempZOOM;
            }
            set
            {
                // The value is clamped into Pro_Min..Pro_Max before use; for example, if Pro_Max
                // were 4, setting 5 would store 4. The getter therefore always returns the clamped
                // value.
                tempZOOM = value;
                // 缩放上下限检测
                if (tempZOOM > Pro_Max)
                {
                    tempZOOM = Pro_Max;
                }
                else if (tempZOOM < Pro_Min)
                {
                    tempZOOM = Pro_Min;
                }
                //开始画缩放
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // With the origin at the centre, the scale transform grows and shrinks the
                    // preview around its middle rather than its top-left corner.
                    this.grid_capture_video.RenderTransformOrigin = new Point(0.5, 0.5);

                    translate.X = translate.Y = 1f;
                    // Both axes get the same factor, so zooming never distorts the aspect ratio.
                    sfr.ScaleX = sfr.ScaleY = tempZOOM;

                    ZoomTooltip(this.CurrentVideoRadio + "%");

                    // The reciprocal is kept alongside the zoom: a zoom of 0.5 stores 2, and a
                    // zoom of 1.25 stores 0.8.
                    _d1_tempZOOM = 1 / tempZOOM;
                }));
            }
        }

        public string CurrentVideoRadio
        {
            get
            {
                string vr = "";
                try
                {
                    // Percentage = zoom × CaptureHelper.tempAM × 100. With zoom 0.5 and tempAM 1.2
                    // that is 60, giving "60". Convert.ToInt32 rounds halves to even, so 62.5
                    // becomes "62".
                    double pre = tempZOOM * CaptureHelper.tempAM * 100;
                    vr = Convert.ToInt32(pre).ToString();
                    return vr;
                }
                catch (Exception)
                {
                    // Reached when the product cannot become an int, for example NaN, infinity or
                    // a value beyond Int32 range, which make Convert.ToInt32 throw
                    // OverflowException.
                    return "10";
                }
            }
        }

        #region 自动检测区域之矩形区域
        public double AutoArea_Top { get; set; } // 手动截取到的四个点中上边点的纵坐标

        public double AutoArea_Left { get; set; } // 手动截取到的四个点中左边点的横坐标

        public double AutoArea_Width { get; set; } // 手动截取到的四个点中长度

        public double AutoArea_Height { get; set; }// 手动截取到的四个点中高度

        #endregion

        public LeftBordInfo Capture_LBI { get; set; }
        public ImgProInfo Capture_IPI { get; set; }
        public SaveInfo Capture_SI
        {
            get { return _Capture_SI; }
            set { _Capture_SI = value; }
        }
        public MergerInfo Capture_MI { get; set; }
        public VMInfo Capture_VI { get; set; }
        public int Capture_FunType { get; set; }

        public bool IsOpenMultiCut //是否是打开分割模式，手动/单图/多图会导致分割模式
        {
            get
            {
                // Only Skew value 2 counts as multi-cut; 0, 1 and any other value return false.
                if (this.LeftBorderInfo.Skew == 2)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsOpenMultiCapture
        {
            get
            {
                // False only when CaptureStyle is 0 and the secondary device is closed. Any other
                // CaptureStyle, or an open secondary device, returns true.
                if (LeftBorderInfo.CaptureStyle == 0 && !_bIsVcapOpen)
                {
                    return false;
                }
                return true;
            }
        }


        public bool IsPlanCaperture { get; set; }
        #region 绘图
        /// <summary>
        /// Runs forever on _drawThread and stops only when OpenDev or VideoEventS aborts that
        /// thread. It redraws only when CaptureHelper has flagged a new frame.
        /// </summary>
        public void DrawCapture()
        {
            bool bMosueDown = false;
            while (true)
            {
                // Mouse state belongs to the UI thread, so it is sampled through a synchronous
                // Invoke on each pass.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        bMosueDown = true;
                    }
                    else if (Mouse.LeftButton == MouseButtonState.Released)
                    {
                        bMosueDown = false;
                    }
                }));
                // While the left button is held, drawing is skipped but _newCap stays true, so the
                // newest frame is drawn on the first pass after release. _bIsDrawingCaptrue keeps
                // a second draw from starting over an unfinished one.
                if (CaptureHelper._newCap && !CaptureHelper._bIsDrawingCaptrue && !bMosueDown)
                {
                    CaptureHelper._bIsDrawingCaptrue = true;

                    //判断是否哟啊重新设置宽高
                    if (CaptureHelper._bIsSetCapWH
                      || old_cap_Hight != CaptureHelper._mainDevVideoHeigthEffect
                      || old_cap_Width != CaptureHelper._mainDevVideoWidthEffect)
                    {
                        old_cap_Hight = CaptureHelper._mainDevVideoHeigthEffect;
                        old_cap_Width = CaptureHelper._mainDevVideoWidthEffect;
                        this.FitCapture4Win();
                    }



                    // This Invoke is synchronous, so the flags below are cleared only after the UI
                    // thread has finished drawing this frame.
                    this.grid_capture_video.Dispatcher.Invoke(new Action(() =>
                    {
                        if (_bIsAutoCapture)
                        {
                            AutoCapture();
                        }
                        // A Y scale of -1 mirrors the frame vertically before display.
                        Transform flipYTransform = new ScaleTransform(1, -1);
                        TransformedBitmap myRotatedBitmapSource = new TransformedBitmap();
                        myRotatedBitmapSource.BeginInit();
                        myRotatedBitmapSource.Source = CaptureHelper.GetCaptureImage();
                        myRotatedBitmapSource.Transform = flipYTransform;
                        // EndInit runs only when a source exists; with no frame, the previously
                        // shown image stays in place.
                        if (myRotatedBitmapSource.Source != null)
                        {
                            myRotatedBitmapSource.EndInit();
                            this.img_capture_video.Source = myRotatedBitmapSource;
                        }

                        if (CaptureHelper._lbi != null)
                        {
                            CaptureHelper.DrawingLine((int)CaptureHelper._lbi.Skew);
                        }

                        // With Skew 0, cropCount is reset to -1 on every drawn frame.
                        if (CaptureHelper._lbi != null && CaptureHelper._lbi.Skew == 0)
                        {
                            CaptureHelper.cropCount = -1;
                        }
                        // A full garbage collection is forced after every drawn frame.
                        GC.Collect();


                    }), null);
                    CaptureHelper._newCap = false;
                    CaptureHelper._bIsDrawingCaptrue = false;
                }
                // The pause follows the device's current frame rate through integer division: 30
                // fps gives 1000/30 = 33 ms, and 25 fps gives 40 ms.
                int fps = CmmCaptureHelper.GetCurResolutionFrame(CaptureHelper._curDevHandle); // 帧数
                int waittime = (1000 / fps);
                Thread.Sleep((1000 / fps));
            }
        }
        /// <summary>
        /// Last effective frame size that was fitted, compared on every drawn frame to detect
        /// resolution changes.
        /// </summary>
        int old_cap_Hight, old_cap_Width;
        #endregion

        #region 副头绘图
        public Thread _drawThread = null; // 绘图线程

        public Thread _vcapThread = null;//副头绘图.线程
        /// <summary>
        /// Secondary-device counterpart of DrawCapture, using the _newVCap/_bIsDrawingVCaptrue flag
        /// pair. It paints through an ImageBrush on grid_vcap and sleeps a fixed
        /// CaptureHelper._nSleepTime instead of pacing by frame rate.
        /// </summary>
        public void vCapDraw()
        {
            while (true)
            {
                // The flag is reset at the top of every pass and only ever set to true, so a
                // release is noticed on the next pass.
                bool bMosueDown = false;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        bMosueDown = true;
                    }
                }));
                if (CaptureHelper._newVCap && !CaptureHelper._bIsDrawingVCaptrue && !bMosueDown)
                {
                    CaptureHelper._bIsDrawingVCaptrue = true;
                    this.grid_vcap.Dispatcher.Invoke(new Action(() =>
                    {
                        Transform flipYTransform = new ScaleTransform(1, -1);
                        TransformedBitmap myRotatedBitmapSource = new TransformedBitmap();
                        myRotatedBitmapSource.BeginInit();
                        myRotatedBitmapSource.Source = CaptureHelper.GetVcapImage();
                        myRotatedBitmapSource.Transform = flipYTransform;
                        if (myRotatedBitmapSource.Source != null)
                        {
                            myRotatedBitmapSource.EndInit();
                            this.grid_vcap.Background = new ImageBrush(myRotatedBitmapSource);
                        }
                        GC.Collect();
                    }));
                    CaptureHelper._newVCap = false;
                    CaptureHelper._bIsDrawingVCaptrue = false;
                }
                Thread.Sleep(CaptureHelper._nSleepTime);
            }
        }
        #endregion

        private int nCapWaitIndex = 0;//当hid加载到最后一张时拍照等待状态.计数
        private bool _bIsACing = false;

        /// <summary>
        /// Handles a device-change event in three stages: main device, then secondary device, then
        /// an asynchronous list refresh. It returns true on every path.
        /// </summary>
        public bool VideoEventS(int par) //当events发出改变时
        {
            LogHelper.WriteLog("进入热插拔");
            int index = 0;
            // Device indexes can shift after a device is plugged in or removed, so the main device
            // is looked up by its saved name. If found, only its index is updated and the preview
            // keeps running.
            bool flag = CaptureHelper.DeviceIsExist(CaptureHelper._curDevName, ref index);
            if (flag)
            {
                LogHelper.WriteLog("主头还存在，获取主头新编号");
                CaptureHelper._curDevIndex = index;
            }
            else
            {
                LogHelper.WriteLog("检测授权设备");
                int count = CmmCaptureHelper.IsStanderDevice();
                CmmImageHelper.OpenStanderDevice(count);
                LogHelper.WriteLog("关闭主窗口绘图线程");
                // Both draw loops are aborted before CloseCap, so neither loop keeps reading
                // frames from a device that is being closed.
                if (this._drawThread != null)
                {
                    _drawThread.Abort();
                    this._drawThread = null;
                }

                if (this.w_floatTray != null && this.w_floatTray._drawThread != null)
                {
                    this.w_floatTray._drawThread.Abort();
                    this.w_floatTray._drawThread = null;
                }

                LogHelper.WriteLog("关闭设备，并且设备句柄、设备名称 置空");
                CaptureHelper.CloseCap();
                // Handle 0 and a null name mark that no main device is open until OpenDev succeeds
                // below.
                CaptureHelper._curDevHandle = 0;
                CaptureHelper._curDevName = null;

                if (CaptureHelper._devList.Count == 1 && this._bIsVcapOpen)
                {

                    LogHelper.WriteLog("如果只有一个设备，且被副头占用，则关闭副头");
                    this.CloseVCap();
                }

                // Continuous capture is stopped only when no devices remain. CaptureType 0 is
                // closed through CloseACCapture; any other type goes through CloseSCCapture.
                if (CaptureHelper._devList.Count <= 0 && this._bIsMulCap)
                {
                    LogHelper.WriteLog("如果只有一个设备，并且正在连拍，则关闭连拍");
                    if (this.Capture_MI.CaptureType == 0)
                    {
                        this.CloseACCapture();
                    }
                    else
                    {
                        this.CloseSCCapture();
                    }


                }

                LogHelper.WriteLog("副头名称置空，获取最大分辨率的主头编号");
                CaptureHelper._curVDevName = null;
                // The replacement main device is the one GetMaxDPIIndex picks, which may differ
                // from the one that was lost.
                CaptureHelper._curDevIndex = CaptureHelper.GetMaxDPIIndex();
                if (OpenDev(CaptureHelper._curDevIndex))
                {
                    LogHelper.WriteLog("主头开启成功");
                    // In tray mode, the draw thread OpenDev just started is aborted. _bOpenModel
                    // then decides whether the main window or the tray ends up visible.
                    if (_bIsShowTray == true)
                    {
                        LogHelper.WriteLog("托盘模式下，关闭主头绘图线程，显示托盘，并开启托盘开启视频函数");
                        if (this._drawThread != null)
                        {
                            _drawThread.Abort();
                        }
                        if (this._bOpenModel == true)
                        {
                            this.w_floatTray.HideTray_ShowMain();
                        }
                        else
                        {
                            this.ShowTray_HideMain();
                        }
                    }
                    else
                    {
                        LogHelper.WriteLog("主窗口显示");
                        this.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    LogHelper.WriteLog("主头开启失败，显示背景，并给出提示");
                    ShowBKWithoutCapture();
                    win_Tip wtpOpenFail = new win_Tip(Application.Current.Resources["string_main_NoVideoFaile_Plans"] as string);
                    wtpOpenFail.Show();
                    // The tray is hidden and shows the failure text only when the main window is
                    // hidden, the open mode is off and a tray window exists.
                    if (this.Visibility == Visibility.Hidden && !GlobalHelper.g_main._bOpenModel && this.w_floatTray != null)
                    {
                        this.w_floatTray.Hide();
                        this.w_floatTray.image_cap.Source = null;
                        this.w_floatTray.lbl_cap_tip.Content = Application.Current.Resources["string_main_NoVideoFaile_Plans"] as string;
                    }
                }

            }
            // The secondary device is re-checked whether or not the main device survived, again by
            // name, because its index may also have changed.
            if (this._bIsVcapOpen)
            {
                LogHelper.WriteLog("副头设备还在");
                //如果之前存在副头
                int count_2 = 0;
                bool flag_2 = CaptureHelper.DeviceIsExist(CaptureHelper._curVDevName, ref count_2);
                if (flag_2 == true)
                {
                    LogHelper.WriteLog("获取副头新的编号");
                    CaptureHelper._curVDevIndex = count_2;
                }
                else
                {
                    LogHelper.WriteLog("副头设备不在了，关闭副头");
                    CaptureHelper._curVDevName = null;
                    this.CloseVCap();
                    wtpNocamer = new win_Tip(Application.Current.Resources["string_main_NoVideoFaile_Plans"] as string);
                    wtpNocamer.Show();
                }
            }
            // BeginInvoke only queues the list refresh on the UI thread, so this method returns
            // before the device, resolution and format lists are rebuilt.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                LogHelper.WriteLog("刷新设备、分辨率、视频格式列表");
                this.ShowCapture(0);
                this.GetCus();
            }));

            return true;
        }

        private win_Tip wtpNocamer = null;

        
      

        /// <summary>
        /// Opens the device at devindex and starts a fresh DrawCapture thread. Order matters: stop
        /// the old loop, reset the shared flags, then run InitCapture and RunCamera.
        /// </summary>
        public bool OpenDev(int devindex)//开启设备 _curDevHandle     
        {
            // Any previous draw loop is aborted first, so two loops never draw the main preview at
            // once.
            if (_drawThread != null)
            {
                _drawThread.Abort();
                _drawThread = null;
            }

            // An aborted loop may have died mid-frame with this flag still set. Left set, it would
            // keep the new loop's draw condition false forever, so it is cleared here.
            if (CaptureHelper._bIsDrawingCaptrue)
            {
                CaptureHelper._bIsDrawingCaptrue = false;
            }

            // Any pending frame from the old device is discarded, and the next drawn frame is
            // forced to refit the layout to the new resolution.
            CaptureHelper._newCap = false;
            CaptureHelper._bIsSetCapWH = true;
            if (CaptureHelper.InitCapture(devindex) == false)
            {
                LogHelper.WriteLog("初始化设备失败");
                return false;
            }
            // Returns false when InitCapture or RunCamera fails; only a running camera gets the
            // draw thread.
            if (CaptureHelper.RunCamera() == true)
            {
                LogHelper.WriteLog("开启设备成功，准备开启绘图和机身按键检测2个线程");
                if (ReadDetectGPIOXML() == true)
                {
                    // The GPIO polling thread is created once and reused across reopens; it is
                    // started only when ReadDetectGPIOXML says detection is on.
                    if (_threadDetectGPIO == null)
                    {
                        _threadDetectGPIO = new System.Threading.Thread(new System.Threading.ThreadStart(DetectGPIO));
                        _threadDetectGPIO.Start();
                    }
                }

                // A new thread is created on every successful open, because an aborted thread
                // cannot be restarted.
                _drawThread = new System.Threading.Thread(new System.Threading.ThreadStart(DrawCapture));
                _drawThread.Start();
            }
            else
            {
                LogHelper.WriteLog("开启设备失败");
                return false;
            }

            return true;
        }

        public System.Threading.Thread _threadDetectGPIO = null;     // 定时探测GPIO是否有信号，有则会自动获取图像  
        public System.Threading.Thread _threadWordExcel = null;      // 识别文字和Excel线程
        /// <summary>
        /// Continuous-capture state, read by VideoEventS to decide whether continuous capture must
        /// be stopped once no devices remain.
        /// </summary>
        public bool _bIsMulCap = false;

    }
}
