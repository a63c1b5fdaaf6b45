using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CamScan
{
    /// <summary>
    /// 托盘窗口：主界面隐藏时的小预览窗口，用选中的方案拍照
    /// </summary>
    public partial class win_FloatTray : Window
    {
        /// <summary>
        /// 托盘拍照状态：托盘显示且正在预览
        /// </summary>
        public static bool bTrayState = false;

        public Thread _drawThread = null; // 托盘绘图线程

        // 进入托盘时主界面的设置
        public SaveInfo SI;
        public LeftBordInfo LBI;
        public ImgProInfo IPI;
        public MergerInfo MI;

        /// <summary>
        /// 无操作的秒数，达到 CSI.nTrayHideTime 时隐藏托盘并关闭摄像头
        /// </summary>
        public int nTime = 0;
        private DispatcherTimer _timerHide;

        public win_FloatTray()
        {
            InitializeComponent();

            _timerHide = new DispatcherTimer();
            _timerHide.Interval = TimeSpan.FromSeconds(1);
            _timerHide.Tick += (a, b) =>
            {
                // Counts seconds since the last RunCapture or plan press; an nTrayHideTime of 0 or
                // less turns auto-hide off.
                nTime++;
                int nHideTime = GlobalHelper.g_main.CSI.nTrayHideTime;
                if (nHideTime > 0 && nTime >= nHideTime)
                {
                    // 隐藏托盘并关闭摄像头；下次快捷键经 ShowTray_HideMain 重新打开
                    _timerHide.Stop();
                    StopDraw();
                    CaptureHelper.CloseCap();
                    // Zero marks no open device, so the next RunCapture or HideTray_ShowMain
                    // reopens it.
                    CaptureHelper._curDevHandle = 0;
                    bTrayState = false;
                    Hide();
                }
            };
        }

        /// <summary>
        /// 打开摄像头（未打开时）并开始托盘预览
        /// </summary>
        public void RunCapture()
        {
            MainWindow main = GlobalHelper.g_main;
            nTime = 0;

            // 方案按钮：前三个选中的方案，对应 Ctrl+1..3
            Button[] planBt = { btn_plan1, btn_plan2, btn_plan3 };
            for (int i = 0; i < planBt.Length; i++)
            {
                // Buttons beyond the number of selected plans collapse; with one plan only
                // btn_plan1 shows.
                planBt[i].Visibility = i < main.SelBTI.Count ? Visibility.Visible : Visibility.Collapsed;
                if (i < main.SelBTI.Count)
                {
                    planBt[i].Content = main.SelBTI[i].EffecName;
                    planBt[i].ToolTip = main.SelBTI[i].EffectTips;
                }
            }

            // Opens only when no device is open; on failure the tip shows, and neither the draw
            // thread nor the hide timer starts.
            if (CaptureHelper._curDevHandle == 0 && !main.OpenDev(CaptureHelper._curDevIndex))
            {
                lbl_cap_tip.Content = Application.Current.Resources["string_main_NoVideoFaile_Plans"] as string;
                return;
            }

            // An earlier draw thread is stopped first, so two never draw at once.
            StopDraw();
            _drawThread = new Thread(new ThreadStart(DrawCapture));
            // A background thread cannot keep the process alive on exit.
            _drawThread.IsBackground = true;
            _drawThread.Start();

            bTrayState = true;
            _timerHide.Start();
        }

        /// <summary>
        /// 托盘绘图，同主界面 DrawCapture
        /// </summary>
        private void DrawCapture()
        {
            while (true)
            {
                if (CaptureHelper._newCap && !CaptureHelper._bIsDrawingCaptrue)
                {
                    CaptureHelper._bIsDrawingCaptrue = true;
                    // Invoke blocks until the UI thread has drawn, so _newCap is cleared only
                    // after the frame is shown.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // 自动连拍的纸张检测：托盘下主界面的绘图线程已停，在这里做
                        if (GlobalHelper.g_main._bIsAutoCapture)
                        {
                            GlobalHelper.g_main.AutoCapture();
                        }
                        BitmapSource bs = CaptureHelper.GetCaptureImage();
                        if (bs != null)
                        {
                            // 上下翻转后显示
                            this.image_cap.Source = new TransformedBitmap(bs, new ScaleTransform(1, -1));
                            this.lbl_cap_tip.Content = null;
                        }
                        GC.Collect();
                    }));
                    // A frame flagged while the UI call ran is cleared here too, so each loop
                    // draws at most one frame.
                    CaptureHelper._newCap = false;
                    CaptureHelper._bIsDrawingCaptrue = false;
                }
                // Sleeps one frame period, e.g. 25 fps gives 40 ms; a frame rate of 0 throws
                // DivideByZeroException.
                Thread.Sleep(1000 / CmmCaptureHelper.GetCurResolutionFrame(CaptureHelper._curDevHandle));
            }
        }

        private void StopDraw()
        {
            if (_drawThread != null)
            {
                _drawThread.Abort();
                _drawThread = null;
            }
            // 中途终止的绘图线程会留下此标记
            CaptureHelper._bIsDrawingCaptrue = false;
        }

        /// <summary>
        /// 用第 n 个选中的方案拍照；选中的方案不足时不拍（同主界面快捷键）
        /// </summary>
        public void CaptureButtonMothod(int n)
        {
            // Queued on the UI thread; the method returns before the capture runs.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow main = GlobalHelper.g_main;
                nTime = 0;
                // n counts from 0; when fewer plans are selected, the press is ignored.
                if (n >= main.SelBTI.Count)
                {
                    return;
                }

                main.IsPlanCaperture = false;
                GlobalHelper._strCapBtnName = "";
                if (main.SetPlanCaptureParameter(main.SelBTI[n]))
                {
                    main.CallCapture();
                }
            }));
        }

        /// <summary>
        /// 隐藏托盘，显示主界面并重新开始主界面绘图
        /// </summary>
        public void HideTray_ShowMain()
        {
            MainWindow main = GlobalHelper.g_main;
            // Tray drawing stops before main drawing starts, so only one thread draws.
            _timerHide.Stop();
            StopDraw();
            bTrayState = false;
            Hide();

            main.Show();
            // A zero handle means the device is closed (the hide timer does this), so it is
            // reopened.
            if (CaptureHelper._curDevHandle == 0)
            {
                main.OpenDev(CaptureHelper._curDevIndex);
            }
            else
            {
                if (main._drawThread != null)
                {
                    main._drawThread.Abort();
                }
                // Reset because an aborted draw thread may leave it set.
                CaptureHelper._bIsDrawingCaptrue = false;
                main._drawThread = new Thread(new ThreadStart(main.DrawCapture));
                main._drawThread.Start();
            }
        }

        /// <summary>
        /// 打印刚拍的文件：主界面图像列表中选中的文件，用主界面的打印程序
        /// </summary>
        public void Print()
        {
            GlobalHelper.g_main.Print();
        }

        private void btn_plan1_Click(object sender, RoutedEventArgs e)
        {
            CaptureButtonMothod(0);
        }

        private void btn_plan2_Click(object sender, RoutedEventArgs e)
        {
            CaptureButtonMothod(1);
        }

        private void btn_plan3_Click(object sender, RoutedEventArgs e)
        {
            CaptureButtonMothod(2);
        }

        private void btn_main_Click(object sender, RoutedEventArgs e)
        {
            HideTray_ShowMain();
            // Activate after Show brings the main window to the front.
            GlobalHelper.g_main.Activate();
        }
    }
}
