using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Xml;

namespace CamScan
{
    using CmmImageHelper = global::CmmImageHelper.CmmImageHelper;

    /// <summary>
    /// MainWindow 的启动、状态和主头画面
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// 方案文件里没有的项取这个值，拍照时改用主界面的设置
        /// </summary>
        public const int SpecialControl = -1;

        public List<ButtonInfo> ListBTI = new List<ButtonInfo>();   // 全部方案
        public List<ButtonInfo> SelBTI = new List<ButtonInfo>();    // 选中的方案（最多 10 个，即方案按钮）
        private List<Button> _planBt = new List<Button>();          // 方案按钮
        public ObservableCollection<Photo> _photos = new ObservableCollection<Photo>(); // 图片列表
        private List<DevResInfo> _listDevRes = new List<DevResInfo>(); // DevResInfo.xml 记录的各设备分辨率

        public bool _bOpenModel = true;     // true 启动时显示主界面，false 显示托盘
        public bool _bNewCapture = true;    // 开始新的拍摄（双面拍摄时 false 为拍第二面）
        public bool _bReplace = true;       // 重拍结束
        public bool bIsSetImgOver = true;   // SetImage 结束
        public bool bIsProcessImgOver = true; // ProcessImage 结束
        public int _nAutoCaptureResult = 0; // 自动拍摄的纸张检测结果
        public int nCaptureButtonID = -1;   // 正在拍摄的方案按钮 ID，-1 没有
        public int imgIndex = 1;            // 图片序号
        public string str_Capture_ImgPath;  // 本次拍摄第一张图片的保存路径
        private SaveInfo _Capture_SI;

        // 缩放：tempZOOM 是画面的放大倍数，1 为适应窗口
        private double tempZOOM = 1;
        private double _d1_tempZOOM = 1;
        public double Pro_Max = 8;          // 最大倍数（800%）
        public double Pro_Min = 1;          // 最小倍数（适应窗口）
        private double pro_11 = 1;          // 1:1 显示时的倍数

        private DispatcherTimer _timerZoom;

        public MainWindow()
        {
            InitializeComponent();

            // This is set before the configuration is read, because CaptureHelper._imgCapture and
            // _lbi read through g_main.
            GlobalHelper.g_main = this;
            GlobalHelper._canvasSD = this.canvas_shoudong;
            GlobalHelper._canvasVcap = this.canvas_vcap;
            this.listbox_img.ItemsSource = _photos;

            // 裁切线，CaptureHelper.DrawingLine 按 Skew 画
            Line[] lines = new Line[4];
            // The four lines are created once and hidden; DrawingLine only moves them and shows or
            // hides them.
            for (int i = 0; i < 4; i++)
            {
                lines[i] = new Line() { Stroke = Brushes.Red, StrokeThickness = 2, Visibility = Visibility.Hidden };
                canvas_line.Children.Add(lines[i]);
            }
            // The order AB, BC, CD, DA must match the corner order DrawingLine uses.
            _lineAB = lines[0];
            _lineBC = lines[1];
            _lineCD = lines[2];
            _lineDA = lines[3];

            string str = AppDomain.CurrentDomain.BaseDirectory;
            // The configuration and the plans are read in separate try blocks, so a broken
            // configuration still lets plans load. Failures are only logged.
            try
            {
                ReadOpenModelXML();
                // 设置窗口保存过的设置优先，没有时用默认设置
                string strCustom = str + @"\cfg\CamScan_cfg\LastSetting_CustomSave.xml";
                readXML(System.IO.File.Exists(strCustom) ? strCustom : str + @"\cfg\CamScan_cfg\LastSetting_Default.xml");
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("读取配置出错：" + ex.Message);
            }
            try
            {
                readPlanXML();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("读取方案出错：" + ex.Message);
            }

            // 方案按钮
            foreach (ButtonInfo bti in SelBTI)
            {
                AddPlanBT(bti);
            }

            ReadResolution();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 检测授权设备，打开分辨率最大的摄像头
            int count = CmmCaptureHelper.IsStanderDevice();
            CmmImageHelper.OpenStanderDevice(count);
            // GetMaxDPIIndex refreshes the device list, so OpenDev sees the current numbering.
            CaptureHelper._curDevIndex = CaptureHelper.GetMaxDPIIndex();
            if (OpenDev(CaptureHelper._curDevIndex))
            {
                SetRecordedResolution();
                ShowCapture(0);
                GetCus();
            }
            else
            {
                LogHelper.WriteLog("主头开启失败，显示背景，并给出提示");
                ShowBKWithoutCapture();
                // 设备列表照样填写，可以选别的摄像头
                ShowCapture(0);
                win_Tip wtpOpenFail = new win_Tip(Application.Current.Resources["string_main_NoVideoFaile_Plans"] as string);
                wtpOpenFail.Show();
            }

            // 设备插拔
            CmmCaptureHelper.RegisterMsg(new WindowInteropHelper(this).Handle);
            // The delegate is kept in a field so it is not collected while native code holds it.
            _videoEvent = new CmmCaptureHelper.VideoEvent(VideoEventS);
            CmmCaptureHelper.SetCallBack(_videoEvent);

            InstallKeyBoardHook();

            w_floatTray = new win_FloatTray();
            GlobalHelper._Wwin_FloatTray = w_floatTray;
            // The tray replaces the main window at startup only when the tray is enabled and
            // _bOpenModel is false.
            if (_bIsShowTray && !_bOpenModel)
            {
                ShowTray_HideMain();
                win_FloatTray.bTrayState = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // 绘图、按键检测线程不是后台线程，关闭时结束它们
            if (hKeyBoardHook != 0)
            {
                UnhookWindowsHookEx(hKeyBoardHook);
                hKeyBoardHook = 0;
            }
            if (_drawThread != null)
            {
                _drawThread.Abort();
            }
            if (_threadDetectGPIO != null)
            {
                _threadDetectGPIO.Abort();
            }
            if (_bIsVcapOpen)
            {
                CloseVCap();
            }
            CaptureHelper.CloseCap();
        }

        /// <summary>
        /// 视频展台（副头）按钮：打开主头以外的第一个设备，画在 con_vcap 里；已打开时关闭
        /// </summary>
        private void btn_vcap_Click(object sender, RoutedEventArgs e)
        {
            if (_bIsVcapOpen)
            {
                CloseVCap();
                return;
            }
            // The first device other than the main camera that opens is used; if none opens, only
            // a tip is shown.
            for (int i = 0; i < CaptureHelper._devSubList.Count; i++)
            {
                if (i != CaptureHelper._curDevIndex && CaptureHelper.InitVCapture(i))
                {
                    _bIsVcapOpen = true;
                    // 画中画的位置和大小取设置（预览控件坐标）
                    Canvas.SetLeft(con_vcap, VI.X);
                    Canvas.SetTop(con_vcap, VI.Y);
                    con_vcap.Width = VI.Width;
                    con_vcap.Height = VI.Height;
                    canvas_vcap.Visibility = con_vcap.Visibility = Visibility.Visible;
                    _vcapThread = new Thread(new ThreadStart(vCapDraw));
                    _vcapThread.Start();
                    return;
                }
            }
            new win_Tip(Application.Current.Resources["string_main_NoVideoFaile_Plans"] as string).Show();
        }

        /// <summary>
        /// 托盘按钮
        /// </summary>
        private void btn_tray_Click(object sender, RoutedEventArgs e)
        {
            ShowTray_HideMain();
            win_FloatTray.bTrayState = true;
        }

        #region 主头画面

        /// <summary>
        /// 填写摄像头、分辨率、视频格式列表：0 全部，1 只填当前摄像头的分辨率和视频格式
        /// </summary>
        public void ShowCapture(int nType)
        {
            // 填写时不触发切换
            listbox_DeviceItem.SelectionChanged -= DevChanged;
            listbox_Resolution.SelectionChanged -= VideoTypeResolutionChanged;
            listbox_VideoType.SelectionChanged -= VideoTypeResolutionChanged;

            if (nType == 0)
            {
                listbox_DeviceItem.Items.Clear();
                for (int i = 0; i < CaptureHelper._devList.Count; i++)
                {
                    listbox_DeviceItem.Items.Add(new ListBoxItem() { Content = CaptureHelper._devList[i] });
                }
                // The index is -1 when no main camera is open, and the label is then cleared.
                listbox_DeviceItem.SelectedIndex = CaptureHelper._curDevHandle != 0 ? CaptureHelper._curDevIndex : -1;
                string content = listbox_DeviceItem.SelectedIndex >= 0 ? (listbox_DeviceItem.SelectedItem as ListBoxItem).Content as string : "";
                label_DeviceName.ToolTip = content;
                // 最多显示 15 个字符
                if (content.Length > 15)
                {
                    content = content.Substring(0, 15) + "...";
                }
                label_DeviceName.Content = content;
                dvi.CurDev = listbox_DeviceItem.SelectedIndex;
            }

            listbox_Resolution.Items.Clear();
            listbox_VideoType.Items.Clear();
            label_Resolution.Content = label_VideoType.Content = null;
            if (CaptureHelper._curDevHandle != 0)
            {
                foreach (string strRes in CaptureHelper._resList)
                {
                    listbox_Resolution.Items.Add(new ListBoxItem() { Content = strRes });
                }
                int index = CaptureHelper.GetCurResolution();
                // The library's index is range-checked, because it may fall outside the list; in
                // that case nothing is selected.
                if (index >= 0 && index < listbox_Resolution.Items.Count)
                {
                    listbox_Resolution.SelectedIndex = index;
                    label_Resolution.Content = CaptureHelper._resList[index];
                }

                string strCurType = CmmCaptureHelper.GetCurVideoType(CaptureHelper._curDevHandle, 0);
                int nTypeCount = CmmCaptureHelper.GetVideoTypeCount(CaptureHelper._curDevHandle, 0);
                for (int i = 0; i < nTypeCount; i++)
                {
                    string strType = CmmCaptureHelper.GetVideoType(CaptureHelper._curDevHandle, i, 0);
                    listbox_VideoType.Items.Add(new ListBoxItem() { Content = strType });
                    // The current type is matched by its string, so the first entry with the same
                    // name is selected.
                    if (strType == strCurType)
                    {
                        listbox_VideoType.SelectedIndex = i;
                        label_VideoType.Content = strType;
                    }
                }
            }
            // This is -1 when nothing is selected.
            dvi.CurRes = listbox_Resolution.SelectedIndex;

            listbox_DeviceItem.SelectionChanged += DevChanged;
            listbox_Resolution.SelectionChanged += VideoTypeResolutionChanged;
            listbox_VideoType.SelectionChanged += VideoTypeResolutionChanged;
        }

        /// <summary>
        /// 设备定制的区域：有则作为手动区域（AutoArea_*）
        /// </summary>
        public void GetCus()
        {
            // Only the first custom area is used.
            if (CaptureHelper._curDevHandle == 0 || CmmCaptureHelper.GetCusAreaCount(CaptureHelper._curDevHandle) <= 0)
            {
                return;
            }
            int left = 0, right = 0, top = 0, bottom = 0;
            CmmCaptureHelper.GetCusAreaAt(CaptureHelper._curDevHandle, 0, ref left, ref right, ref top, ref bottom);
            AutoArea_Left = left;
            AutoArea_Top = top;
            // Width and height come from the edges: left 100 and right 900 give a width of 800.
            AutoArea_Width = right - left;
            AutoArea_Height = bottom - top;
        }

        /// <summary>
        /// 按窗口大小重新摆放主头画面（绘图线程在画面大小改变时调用）：FitCapture5Win 算比例、
        /// 按新比例摆放副头和手动区域，这里再把画面控件设为算出的大小
        /// </summary>
        public void FitCapture4Win()
        {
            // Invoke is synchronous, so the draw thread waits until the controls have their new
            // size.
            this.Dispatcher.Invoke(new Action(() =>
            {
                FitCapture5Win();
                grid_capture_video.Width = CaptureHelper._dVideoCtrl_W;
                grid_capture_video.Height = CaptureHelper._dVideoCtrl_H;
                img_capture_video.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// 画面按比例放进窗口：控件宽高，缩放比例（控件/视频），1:1 显示时的倍数
        /// </summary>
        public void InitCameraPreviewWithVideoWindow(double dWinW, double dWinH, int nVideoW, int nVideoH,
            ref int nCtrlW, ref int nCtrlH, ref double dAM, ref double dPro11)
        {
            // The smaller ratio keeps the whole video visible. For example, a 960x720 window and
            // 1920x1080 video give min(0.5, 0.667) = 0.5, a 960x540 control, and a 1:1 factor of
            // 2.
            dAM = Math.Min(dWinW / nVideoW, dWinH / nVideoH);
            nCtrlW = (int)(nVideoW * dAM);
            nCtrlH = (int)(nVideoH * dAM);
            dPro11 = 1 / dAM;
        }

        /// <summary>
        /// 画面上短暂显示缩放比例
        /// </summary>
        public void ZoomTooltip(string strZoom)
        {
            tb_zoom.Text = strZoom;
            tb_zoom.Visibility = Visibility.Visible;
            // The timer is created once; restarting it on each call makes the tip stay visible for
            // 1 s after the last change.
            if (_timerZoom == null)
            {
                _timerZoom = new DispatcherTimer();
                _timerZoom.Interval = TimeSpan.FromSeconds(1);
                _timerZoom.Tick += (a, b) =>
                {
                    _timerZoom.Stop();
                    tb_zoom.Visibility = Visibility.Hidden;
                };
            }
            _timerZoom.Stop();
            _timerZoom.Start();
        }

        private void grid_capture_all_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event multiplies or divides by 1.1 whatever the size of Delta.
            TempZOOM = e.Delta > 0 ? TempZOOM * 1.1 : TempZOOM / 1.1;
        }

        /// <summary>
        /// 窗口大小改变后，下一帧重新摆放画面
        /// </summary>
        private void grid_capture_all_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // These flags only mark the change; the draw thread re-lays out on its next frame.
            CaptureHelper._bIsWindowSizeChanged = true;
            CaptureHelper._bIsSetCapWH = true;
        }

        /// <summary>
        /// 没有摄像头时显示背景
        /// </summary>
        public void ShowBKWithoutCapture()
        {
            // The draw thread is stopped before the image is cleared, so it cannot put a frame
            // back.
            if (_drawThread != null)
            {
                _drawThread.Abort();
                _drawThread = null;
            }
            img_capture_video.Source = null;
            img_capture_video.Visibility = Visibility.Hidden;
            label_DeviceName.Content = label_Resolution.Content = label_VideoType.Content = null;
        }

        /// <summary>
        /// 选中的分辨率和视频格式记入 DevResInfo.xml 中本设备（按 VID、PID）的一项，没有则加一项
        /// </summary>
        public void RecordResolution(int nWidth, int nHeight)
        {
            string strFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\cfg\\CamScan_cfg\\DevResInfo.xml";
            try
            {
                // The name is lower-cased so "vid_" and "pid_" match regardless of case; new IDs
                // are stored upper-case.
                string strDevName = CmmCaptureHelper.GetDisplayName(CaptureHelper._curDevIndex, 0).ToLower();
                XmlDocument doc = new XmlDocument();
                doc.Load(strFilePath);
                XmlNode xmlDev = null;
                foreach (XmlNode xNode in doc.SelectSingleNode("DevConfig").ChildNodes)
                {
                    // Child nodes are read by position (0 VID, 1 PID, 2 Width, 3 Height, 4 Type),
                    // so the order created below must stay.
                    if (strDevName.Contains("vid_" + xNode.ChildNodes.Item(0).InnerText.ToLower())
                        && strDevName.Contains("pid_" + xNode.ChildNodes.Item(1).InnerText.ToLower()))
                    {
                        xmlDev = xNode;
                        break;
                    }
                }
                if (xmlDev == null)
                {
                    Match mVid = Regex.Match(strDevName, "vid_([0-9a-f]{4})");
                    Match mPid = Regex.Match(strDevName, "pid_([0-9a-f]{4})");
                    // A device name without both a four-digit vid_ and pid_ is not recorded.
                    if (!mVid.Success || !mPid.Success)
                    {
                        return;
                    }
                    xmlDev = doc.DocumentElement.AppendChild(doc.CreateElement("Dev"));
                    foreach (string strName in new string[] { "VID", "PID", "Width", "Height", "Type" })
                    {
                        xmlDev.AppendChild(doc.CreateElement(strName));
                    }
                    xmlDev.ChildNodes.Item(0).InnerText = mVid.Groups[1].Value.ToUpper();
                    xmlDev.ChildNodes.Item(1).InnerText = mPid.Groups[1].Value.ToUpper();
                }
                xmlDev.ChildNodes.Item(2).InnerText = nWidth.ToString();
                xmlDev.ChildNodes.Item(3).InnerText = nHeight.ToString();
                // The video type is the one ShowCapture displayed in the label; it is null when
                // none was selected.
                xmlDev.ChildNodes.Item(4).InnerText = label_VideoType.Content as string;
                doc.Save(strFilePath);
                ReadResolution();
            }
            catch (Exception ep)
            {
                LogHelper.WriteErrorLog("记录设备分辨率出错，错误信息：" + ep.Message);
            }
        }

        /// <summary>
        /// 打开摄像头后用 DevResInfo.xml 记录的本设备分辨率和视频格式
        /// </summary>
        private void SetRecordedResolution()
        {
            string strDevName = CmmCaptureHelper.GetDisplayName(CaptureHelper._curDevIndex, 0).ToLower();
            foreach (DevResInfo dri in _listDevRes)
            {
                // The first matching record wins, and it is applied only when the device offers
                // the recorded video type by name; otherwise the resolution is left as opened.
                if (strDevName.Contains("vid_" + dri.Dev_VID.ToLower()) && strDevName.Contains("pid_" + dri.Dev_PID.ToLower()))
                {
                    int nTypeCount = CmmCaptureHelper.GetVideoTypeCount(CaptureHelper._curDevHandle, 0);
                    for (int i = 0; i < nTypeCount; i++)
                    {
                        if (CmmCaptureHelper.GetVideoType(CaptureHelper._curDevHandle, i, 0) == dri.Dev_Type)
                        {
                            CaptureHelper.ChangeResolution(dri.Dev_Width, dri.Dev_Height, i);
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        #region 机身按键、声音

        /// <summary>
        /// 机身按键：GetSnapState 有信号时拍照（同拍照按钮；托盘下用第一个方案）
        /// </summary>
        public void DetectGPIO()
        {
            bool bLastSnap = false;
            while (true)
            {
                // The button is polled every 100 ms; no open device counts as not pressed.
                bool bSnap = CaptureHelper._curDevHandle != 0 && CmmCaptureHelper.GetSnapState(CaptureHelper._curDevHandle) == 1;
                // 按下的一刻拍一次
                if (bSnap && !bLastSnap)
                {
                    // Only the transition from released to pressed captures, so holding the button
                    // takes one picture.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // The main window's capture button is used when it is visible and enabled;
                        // otherwise the tray's first plan is used in tray mode. In any other state
                        // the press is ignored.
                        if (this.Visibility == Visibility.Visible && btn_capture.IsEnabled)
                        {
                            btn_capture.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                        }
                        else if (win_FloatTray.bTrayState)
                        {
                            w_floatTray.CaptureButtonMothod(0);
                        }
                    }));
                }
                bLastSnap = bSnap;
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// 设备蜂鸣器响一下（托盘下快捷键打开摄像头时），等摄像头打开，最多 5 秒
        /// </summary>
        public void Buzzer2()
        {
            // This waits at most 50 × 100 ms = 5 s; the buzzer is driven even if the camera is
            // still not open.
            for (int i = 0; i < 50 && CaptureHelper._curDevHandle == 0; i++)
            {
                Thread.Sleep(100);
            }
            CmmCaptureHelper.OpenBuzzer(CaptureHelper._curDevHandle, true);
            // The beep lasts 200 ms.
            Thread.Sleep(200);
            CmmCaptureHelper.OpenBuzzer(CaptureHelper._curDevHandle, false);
        }

        /// <summary>
        /// 拍照声音（设置里打开声音时）
        /// </summary>
        public void CaptureSound()
        {
            if (CSI.bOpenSound)
            {
                System.Media.SystemSounds.Asterisk.Play();
            }
        }

        #endregion

        #region 左边的单选按钮

        /// <summary>
        /// 裁切：0 不裁切，1 单图裁切（与多图裁切互斥），2 多图裁切
        /// </summary>
        private void rb_Skew_Checked(object sender, RoutedEventArgs e)
        {
            // Tag holds the mode number; a missing Tag converts to 0.
            int nSkew = Convert.ToInt32(((FrameworkElement)sender).Tag);
            // When MutexMultiCut refuses single cut, multi cut is checked again and Skew is left
            // unchanged.
            if (nSkew == 1 && !MutexMultiCut())
            {
                rb_duotucaiqie.IsChecked = true;
                return;
            }
            LeftBorderInfo.Skew = nSkew;
            UpdateAutoCut(nSkew);
        }

        /// <summary>
        /// 区域：0 全幅面，1 手动（显示手动区域），2 身份证
        /// </summary>
        private void rb_Exp_Checked(object sender, RoutedEventArgs e)
        {
            int nExp = Convert.ToInt32(((FrameworkElement)sender).Tag);
            LeftBorderInfo.Exp = nExp;
            // The manual-area canvas is shown only in mode 1.
            canvas_shoudong.Visibility = nExp == 1 ? Visibility.Visible : Visibility.Collapsed;
            UpdateCaps(nExp);
        }

        /// <summary>
        /// 图像处理：0 原始照片，1 文档处理，2 自动处理
        /// </summary>
        private void rb_CaptureSize_Checked(object sender, RoutedEventArgs e)
        {
            int nCaptureSize = Convert.ToInt32(((FrameworkElement)sender).Tag);
            LeftBorderInfo.CaptureSize = nCaptureSize;
            UpdateImgprocessBtn(nCaptureSize);
        }

        #endregion
    }
}
