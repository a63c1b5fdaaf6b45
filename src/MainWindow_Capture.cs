using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Scan.UserControls;

namespace CamScan
{
    using CmmImageHelper = global::CmmImageHelper.CmmImageHelper;

    public partial class MainWindow : Window
    {
        private bool _bCapture_Busy;                // 拍照线程运行中
        private win_PreviewPhoto _wCapture_SC;      // 定时连拍窗口
        private win_PreviewPhoto _wCapture_Double;  // 双面拍摄预览窗口
        private DispatcherTimer _timerCapture_Tip;

        // 一键WORD所用识别程序在注册表 App Paths 中的名字
        private const string _strCapture_WordSoft = "OCRToWord";

        //拍照：按 Capture_* 设置拍照、存图、执行方案功能并加入图片列表
        public void CallCapture()
        {
            // Paper detection and the timer call in again while a shot is running. The flag is
            // cleared only in the UI-thread finally below, after the post-processing.
            if (_bCapture_Busy)
                return;

            // 连拍：第一次进入时开启自动连拍(0)或定时连拍(1)，之后由纸张检测/定时器再调用本函数拍照
            if (Capture_LBI.CaptureStyle == LeftBordInfo.CaptureStyleTypes.PdfCapture && !_bIsMulCap)
            {
                // 本次连拍的各页，停止时合并
                _listFilePath = new List<string>();
                if (Capture_MI.CaptureType == 0)
                {
                    _bIsMulCap = true;
                    _bIsACing = false;
                    _nAutoCaptureCount = 0;
                    // Remove before add, so restarting auto capture never attaches the stop
                    // handler twice.
                    uAC.btn_stop.Click -= uAC_Stop_Click;
                    uAC.btn_stop.Click += uAC_Stop_Click;
                    uAC.Visibility = Visibility.Visible;
                    _bIsAutoCapture = true;
                    // Auto capture only arms here. Later calls find _bIsMulCap set and fall
                    // through to take the pages.
                    return;
                }
                if (Capture_MI.CaptureType == 1)
                {
                    _bIsMulCap = true;
                    GlobalHelper._SaveImg = false;
                    _wCapture_SC = new win_PreviewPhoto(2, "");
                    // 窗口按主界面的 CaptureType 选控件，方案的定时连拍也要显示 uSC
                    _wCapture_SC.uAC.Visibility = Visibility.Hidden;
                    _wCapture_SC.uSC.Visibility = Visibility.Visible;
                    _wCapture_SC.uSC.Sec = Capture_MI.Sec;
                    _wCapture_SC.uSC.EventCapture_ByTime += (a, b) => CallCapture();
                    _wCapture_SC.uSC.btn_stop.Click += (a, b) => CloseSCCapture();
                    _wCapture_SC.uSC.CapTimer();
                    _wCapture_SC.Show();
                    return;
                }
            }

            // 双面拍摄的上一对已完成，这次重新存第一面
            if (_byteDoubleCapture == null)
            {
                bIsDoubleCapOver = false;
            }

            // Settings are copied before the thread starts, so a button click that replaces
            // Capture_* mid-shot does not change this capture.
            _bCapture_Busy = true;
            GlobalHelper._SaveImg = true;
            LeftBordInfo lbi = Capture_LBI;
            ImgProInfo ipi = Capture_IPI;
            MergerInfo mi = Capture_MI;
            VMInfo vi = Capture_VI;
            int nFunType = Capture_FunType;

            Thread threadCapture = new Thread(() =>
            {
                List<string> listFile = null;
                try
                {
                    // 条码命名时从当前预览帧识别条码
                    int nIndex = imgIndex;
                    str_Capture_ImgPath = GetFilePath(Capture_SI, ipi, CaptureHelper._mainDevVideo, CaptureHelper._mainDevVideoWidthPreview, CaptureHelper._mainDevVideoHeigthPreview, 24);
                    // 双面拍摄的序号在两面合成时才取
                    if (lbi.CaptureStyle == LeftBordInfo.CaptureStyleTypes.DoubleCapture)
                    {
                        // GetFilePath advanced imgIndex. For the first side of a double capture it
                        // is put back, so only the merged pair uses up a number.
                        imgIndex = nIndex;
                    }
                    listFile = CaptureImage(ref _byteDoubleCapture, ref _nDoubleCaptureWidth, ref _nDoubleCaptureHeight, ref _nDoubleCaptureBpp, lbi, ipi, mi, vi);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog("拍照出错：" + ex.Message);
                }

                // 方案功能在界面线程执行：它会改动图片列表并弹出窗口
                this.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        if (listFile != null && listFile.Count > 0)
                        {
                            // Fun may replace the first entry. Keeping it lets the change be
                            // detected and the new file added.
                            string strFirst = listFile[0];
                            foreach (string s in listFile)
                            {
                                AddToList(s);
                            }
                            // _listFilePath is non-null only during a continuous-capture run.
                            if (_listFilePath != null && lbi.CaptureStyle == LeftBordInfo.CaptureStyleTypes.PdfCapture)
                            {
                                _listFilePath.AddRange(listFile);
                            }
                            // 选中这次的全部文件，打印等功能作用于它们
                            foreach (Photo p in _photos)
                            {
                                if (listFile.Contains(p.Path))
                                    listbox_img.SelectedItems.Add(p);
                            }

                            // Fun may change listFile in place. The checks below read it after
                            // this call.
                            Fun(listFile, nFunType);

                            // OCR重命名PDF 把第一项换成了重命名后的副本
                            if (listFile[0] != strFirst)
                            {
                                AddToList(listFile[0]);
                            }

                            // 预览图片（PDF 不能预览；OCR重命名后原文件已不在）
                            if (File.Exists(listFile[0]) && Path.GetExtension(listFile[0]).ToUpper() != ".PDF")
                            {
                                if (_wCapture_SC != null)
                                {
                                    _wCapture_SC.MultPreview(listFile[0]);
                                }
                                else if (CSI.bCaptureTip)
                                {
                                    new win_PreviewPhoto(0, listFile[0]).Show();
                                }
                            }
                        }

                        // 双面拍摄：拍完第一面时预览窗口显示它，两面合成后关闭
                        if (lbi.CaptureStyle == LeftBordInfo.CaptureStyleTypes.DoubleCapture && CSI.bCaptureTip)
                        {
                            if (_byteDoubleCapture != null && _wCapture_Double == null)
                            {
                                win_PreviewPhoto w = new win_PreviewPhoto(1, "");
                                // Clear the field only if it still holds this window, so a late
                                // Closed does not drop a newer preview.
                                w.Closed += (a, b) => { if (_wCapture_Double == w) _wCapture_Double = null; };
                                // The row stride comes from the buffer length, so padded rows are
                                // handled as they are.
                                w.DoubleCapturePreview(_byteDoubleCapture, _nDoubleCaptureWidth, _nDoubleCaptureHeight, _nDoubleCaptureBpp, _byteDoubleCapture.Length / _nDoubleCaptureHeight);
                                w.Show();
                                _wCapture_Double = w;
                            }
                            else if (_byteDoubleCapture == null && _wCapture_Double != null)
                            {
                                _wCapture_Double.HideDoubleCapturePreview();
                            }
                        }

                        if (_bIsAutoCapture)
                        {
                            _nAutoCaptureCount++;
                            uAC.lbl_curcount.Content = _nAutoCaptureCount;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog("拍照后处理出错：" + ex.Message);
                    }
                    finally
                    {
                        // Reset even when processing threw, otherwise every later capture would be
                        // refused.
                        _bIsACing = false;
                        _bCapture_Busy = false;
                        GlobalHelper._SaveImg = false;
                    }
                }));
            });
            threadCapture.Start();
        }

        private void uAC_Stop_Click(object sender, RoutedEventArgs e)
        {
            CloseACCapture();
        }

        //关闭自动连拍
        public void CloseACCapture()
        {
            _bIsAutoCapture = false;
            _bIsACing = false;
            // Flags are cleared at once so further paper-detection calls stop. The merge runs
            // later on the UI thread.
            _bIsMulCap = false;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                uAC.Visibility = Visibility.Collapsed;
                MergeMulCapture();
            }));
        }

        //关闭定时连拍
        public void CloseSCCapture()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_wCapture_SC != null)
                {
                    if (_wCapture_SC.uSC.timer != null)
                    {
                        _wCapture_SC.uSC.timer.Stop();
                    }
                    _wCapture_SC.Close();
                    _wCapture_SC = null;
                }
                _bIsMulCap = false;
                MergeMulCapture();
            }));
        }

        //连拍结束：各页按 Capture_MI 合并，图片列表中合并后的文件替换各页（同 wMerge）
        private void MergeMulCapture()
        {
            // Take the page list and null it before merging, so a capture finishing later cannot
            // add to a run already merged. An empty run merges nothing.
            List<string> listPage = _listFilePath;
            _listFilePath = null;
            if (listPage == null || listPage.Count == 0)
                return;
            // Passed a copy, so the merge cannot change listPage, which the two loops below
            // compare against.
            List<string> listFile = MutiCaptureImgPro(listPage[0], Capture_MI, new List<string>(listPage));
            // ToList fixes the set before removing, since _photos cannot change while it is being
            // enumerated. Pages that are also in the result stay in the list.
            foreach (Photo p in _photos.Where(p => listPage.Contains(p.Path) && !listFile.Contains(p.Path)).ToList())
            {
                _photos.Remove(p);
            }
            foreach (string s in listFile.Where(s => !listPage.Contains(s)))
            {
                AddToList(s);
            }
        }

        //生成存图路径：目录\[方案名\]前缀+日期+条码+序号+扩展名
        public string GetFilePath(SaveInfo si, ImgProInfo ipi, byte[] buf, int w, int h, int bpp)
        {
            string strFolder = GlobalHelper.g_isIndependent ? si.Folder : GlobalHelper.g_FileSavePath;
            // A missing or unset folder falls back to the user's Documents folder.
            if (strFolder == null || !Directory.Exists(strFolder))
            {
                strFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // 按方案名分文件夹；不是方案按钮拍的放进 strSaveImgFolder
            if (si.SaveByPlan == 1)
            {
                // An empty button name means a main-button shot, which goes into strSaveImgFolder.
                strFolder = Path.Combine(strFolder, GlobalHelper._strCapBtnName != "" ? GlobalHelper._strCapBtnName : GlobalHelper.strSaveImgFolder);
                Directory.CreateDirectory(strFolder);
            }

            string strName = si.Proix;
            if (si.Data == 1)
            {
                strName += DateTime.Now.ToString("yyyyMMdd");
            }
            if (si.Barcode == 1 && buf != null)
            {
                string strTmp = Path.Combine(Path.GetTempPath(), "CamScan_BarCode");
                // The same temp file is overwritten on each shot.
                CmmImageHelper.SaveImage(strTmp + ".jpg", 90, buf, w, h, bpp);
                string strCode = CmRecongizeHelper.ReadBarCode(new string[] { strTmp + ".jpg" }, strTmp);
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    strCode = strCode.Replace(c.ToString(), "");
                }
                strName += strCode;
            }

            // Format 0 JPG，1 BMP，2 PNG，3 TIF；4 PDF 先存 JPG 再转
            string[] strExts = { ".jpg", ".bmp", ".png", ".tif" };
            // Format 4 (PDF) and any out-of-range value are saved as JPG first.
            string strExt = (ipi.Format >= 0 && ipi.Format < strExts.Length) ? strExts[ipi.Format] : ".jpg";

            // 不加序号时同名文件（任何扩展名）已存在才加序号
            if (si.SN != 1 && strName != "" && Directory.GetFiles(strFolder, strName + ".*").Length == 0)
            {
                return Path.Combine(strFolder, strName + strExt);
            }
            // Skip numbers already taken under any extension, then step past the chosen one, so
            // the next shot starts after it. With imgIndex 3 and "_0003.*" and "_0004.*" present,
            // this returns "_0005" and leaves imgIndex at 6. D4 pads to four digits and grows past
            // 9999.
            while (Directory.GetFiles(strFolder, strName + "_" + imgIndex.ToString("D4") + ".*").Length > 0)
            {
                imgIndex++;
            }
            string strPath = Path.Combine(strFolder, strName + "_" + imgIndex.ToString("D4") + strExt);
            imgIndex++;
            return strPath;
        }

        //副头：打开时取副头当前画面。vi.IsMeger 时画进主头图像 data（行自下而上）：大小为 con_vcap 在预览上的大小，
        //同 CaculateCropRect 折算到拍照帧；位置按 PosType，1..8 为上左、上中、上右、中左、中右、下左、下中、下右，
        //0 为 con_vcap 在预览上的位置。不合并时由 SaveSubCapture 在拍照成功后存在主图旁
        public void SubCapture(byte[] data, int nWidth, int nHeight, VMInfo vi)
        {
            // Cleared first so a frame left from an earlier shot is never saved by SaveSubCapture.
            _byteSubCapture = null;
            if (!_bIsVcapOpen)
                return;

            double l = 0, t = 0, w = 0, h = 0;
            this.Dispatcher.Invoke(new Action(() =>
            {
                l = Canvas.GetLeft(con_vcap);
                t = Canvas.GetTop(con_vcap);
                w = con_vcap.ActualWidth;
                h = con_vcap.ActualHeight;
                BitmapSource bs = CaptureHelper.GetVcapImage();
                if (bs == null)
                    return;
                FormatConvertedBitmap fcb = new FormatConvertedBitmap(bs, PixelFormats.Bgr24, null, 0);
                _nSubCaptureWidth = fcb.PixelWidth;
                _nSubCaptureHeight = fcb.PixelHeight;
                // 行宽按 4 字节对齐，与拍摄缓冲相同
                int stride = (_nSubCaptureWidth * 3 + 3) / 4 * 4;
                _byteSubCapture = new byte[stride * _nSubCaptureHeight];
                fcb.CopyPixels(_byteSubCapture, stride, 0);
            }));
            // A merged frame is drawn into data and cleared, so SaveSubCapture does not also save
            // it as a separate file.
            if (_byteSubCapture == null || !vi.IsMeger)
                return;
            byte[] sub = _byteSubCapture;
            _byteSubCapture = null;
            if (data == null || CaptureHelper.tempAM <= 0)
                return;

            // 控件坐标除以 tempAM 为视频坐标，再按 帧宽 / 视频宽 折到拍照帧
            double sx = nWidth / (CaptureHelper.tempAM * CaptureHelper._mainDevVideoWidth);
            double sy = nHeight / (CaptureHelper.tempAM * CaptureHelper._mainDevVideoHeigth);
            int dw = Math.Min((int)(w * sx), nWidth), dh = Math.Min((int)(h * sy), nHeight);
            // Index 0 is not read through these tables. The values 0, 1, 2 times half the free
            // space give start, centre and end. With width 2000 and dw 400, centre is x 800 and
            // right is x 1600.
            int[] col = { 0, 0, 1, 2, 0, 2, 0, 1, 2 }, row = { 0, 0, 0, 0, 1, 1, 2, 2, 2 };
            bool bPos = vi.PosType >= 1 && vi.PosType <= 8;
            // The control position is clamped so the drawn frame stays inside the image.
            int x = bPos ? col[vi.PosType] * (nWidth - dw) / 2 : Math.Max(0, Math.Min((int)(l * sx), nWidth - dw));
            int y = bPos ? row[vi.PosType] * (nHeight - dh) / 2 : Math.Max(0, Math.Min((int)(t * sy), nHeight - dh));

            // 最近邻缩放；x、y 从左上数，两边的缓存行都自下而上
            int subStride = (_nSubCaptureWidth * 3 + 3) / 4 * 4, dataStride = data.Length / nHeight;
            for (int r = 0; r < dh; r++)
            {
                // Nearest row: output row r reads source row r·H/dh counted from the top.
                // Bottom-up storage puts top row k at H-1-k.
                int src = (_nSubCaptureHeight - 1 - r * _nSubCaptureHeight / dh) * subStride;
                int dst = (nHeight - 1 - y - r) * dataStride + x * 3;
                for (int c = 0; c < dw; c++)
                {
                    Buffer.BlockCopy(sub, src + c * _nSubCaptureWidth / dw * 3, data, dst + c * 3, 3);
                }
            }
        }

        //不合并的副头画面：拍照成功后存在主图旁并加入列表
        public void SaveSubCapture()
        {
            if (_byteSubCapture == null)
                return;

            // Cut at the last dot so a dot in the folder name is kept, and the extension becomes
            // "_sub.jpg".
            string strSubPath = str_Capture_ImgPath.Substring(0, str_Capture_ImgPath.LastIndexOf(".")) + "_sub.jpg";
            if (CmmImageHelper.SaveImage(strSubPath, Capture_IPI.JpgP, _byteSubCapture, _nSubCaptureWidth, _nSubCaptureHeight, 24))
            {
                AddToList(strSubPath);
            }
        }

        //裁切区域（预览视频坐标）：手动（Exp 1）取 con_shoudong 的位置，单图裁切（Skew 1）取检测到的四角外框；
        //控件坐标除以 tempAM 折回视频坐标
        public CmmImageHelper.ImageProcess CaculateCropRect(CmmImageHelper.ImageProcess ip, LeftBordInfo lbi)
        {
            // Without a scale the crop fields are left as given. Dividing by zero would give
            // meaningless values.
            if (CaptureHelper.tempAM <= 0)
                return ip;
            double l = 0, t = 0, r = 0, b = 0;
            if (lbi.Exp == 1)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    l = Canvas.GetLeft(con_shoudong);
                    t = Canvas.GetTop(con_shoudong);
                    r = l + con_shoudong.ActualWidth;
                    b = t + con_shoudong.ActualHeight;
                }));
            }
            else if (lbi.Skew == 1 && CaptureHelper.cropCount > 0)
            {
                l = CaptureHelper.xList.Min();
                t = CaptureHelper.yList.Min();
                r = CaptureHelper.xList.Max();
                b = CaptureHelper.yList.Max();
            }
            // If neither mode applies, l, t, r and b stay 0, so the crop becomes an empty
            // rectangle at the origin.
            ip.CropLeft = (int)(l / CaptureHelper.tempAM);
            ip.CropTop = (int)(t / CaptureHelper.tempAM);
            ip.CropWidth = (int)((r - l) / CaptureHelper.tempAM);
            ip.CropHeight = (int)((b - t) / CaptureHelper.tempAM);
            return ip;
        }

        //拍照提示，nSec 秒后隐藏
        public void CaptureTooltip(string strText, int nSec)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                MergeProcess(strText);
                grid_capture_tooltip.Visibility = Visibility.Visible;
                // Stop the previous timer so its tick does not hide this newer tip early. Each
                // call gets its own one-shot timer.
                if (_timerCapture_Tip != null)
                {
                    _timerCapture_Tip.Stop();
                }
                _timerCapture_Tip = new DispatcherTimer();
                _timerCapture_Tip.Interval = TimeSpan.FromSeconds(nSec);
                _timerCapture_Tip.Tick += (a, b) =>
                {
                    _timerCapture_Tip.Stop();
                    grid_capture_tooltip.Visibility = Visibility.Hidden;
                };
                _timerCapture_Tip.Start();
            }));
        }

        //处理中提示的文字（由调用者显示/隐藏 grid_capture_tooltip）
        public void MergeProcess(string strText)
        {
            tb_capture_tooltip.Text = strText;
        }

        //加入图片列表并选中
        public void AddToList(string path)
        {
            // Invoke is synchronous, so the capture thread can call this and the item exists when
            // it returns.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Photo p = new Photo(path);
                _photos.Add(p);
                listbox_img.ScrollIntoView(p);
                listbox_img.SelectedItem = p;
            }));
        }

        //一键WORD：交给外部识别程序，返回它将写出的文件；找不到程序返回 null
        public string ToWord(List<string> listFilePath)
        {
            string strExe;
            try
            {
                strExe = TryGetSoftwarePath(_strCapture_WordSoft);
            }
            catch (Exception)
            {
                return null;
            }
            // An empty path means the program is not registered.
            if (strExe == "")
                return null;

            // The output shares the first file's name with ".doc". Each argument is quoted so
            // paths with spaces stay whole, and the output path is last.
            string strWordPath = listFilePath[0].Substring(0, listFilePath[0].LastIndexOf(".")) + ".doc";
            string strParam = "";
            foreach (string s in listFilePath)
            {
                strParam += "\"" + s + "\" ";
            }
            strParam += "\"" + strWordPath + "\"";
            ProcessorCallApplicationHelper.ProcessorCallApplication(strExe, strParam, false);
            return strWordPath;
        }

        //OCR识别标题，失败返回 ""
        public string OCRTitle(string path)
        {
            try
            {
                byte[] buf;
                int w = 0, h = 0, bpp = 24, size = 0;
                try
                {
                    using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(path))
                    {
                        w = bmp.Width;
                        h = bmp.Height;
                        System.Drawing.Imaging.BitmapData bd = bmp.LockBits(new System.Drawing.Rectangle(0, 0, w, h),
                            System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                        buf = new byte[bd.Stride * h];
                        // 倒序拷贝成自下而上的行，与拍摄缓冲相同
                        for (int y = 0; y < h; y++)
                        {
                            // The buffer uses bd.Stride, padding included, with rows copied in
                            // reverse so the last bitmap row comes first.
                            Marshal.Copy(bd.Scan0 + (h - 1 - y) * bd.Stride, buf, y * bd.Stride, bd.Stride);
                        }
                        bmp.UnlockBits(bd);
                    }
                }
                catch (Exception)
                {
                    // PDF 等不能直接读的文件：用刚处理完的第一张图像
                    CmmImageHelper.GetImageSizeAt(0, ref w, ref h, ref bpp, ref size);
                    buf = new byte[size];
                    CmmImageHelper.GetImageAt(buf, 0, size);
                }

                string strTitle = "";
                // 1024 bytes hold 512 UTF-16 characters. The leading zero makes the read give ""
                // if a successful call writes nothing.
                IntPtr pTitle = Marshal.AllocHGlobal(1024);
                Marshal.WriteInt16(pTitle, 0);
                if (fnInit() && fnLA_TR_Title(buf, w, h, bpp, pTitle))
                {
                    strTitle = Marshal.PtrToStringUni(pTitle);
                }
                Marshal.FreeHGlobal(pTitle);

                // 标题用作文件名
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    strTitle = strTitle.Replace(c.ToString(), "");
                }
                return strTitle.Trim();
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("OCR识别标题出错：" + ex.Message);
                return "";
            }
        }

        //云上传：连接、登录、选择资料库后上传，任一步失败返回 false
        public bool CloudCapture(string path)
        {
            if (!CloudHelper.PingApi(LI.Url))
                return false;
            if (!CloudHelper.GetToken(LI.User, LI.Pwd))
                return false;
            List<ListLibsInfo> listLibs = CloudHelper.ListLibs();
            if (listLibs == null)
                return false;

            bool bOK = false;
            // The dialog must run on the UI thread. Invoke blocks this caller until it closes.
            this.Dispatcher.Invoke(new Action(() =>
            {
                wCloud wc = new wCloud(listLibs, path);
                wc.ShowDialog();
                bOK = wc.bIsOK;
            }));
            if (!bOK)
                return false;

            try
            {
                // The library and file come from static fields that the dialog sets.
                CloudHelper.UploadFile(wCloud.strLibID, wCloud.strUploadFilePath);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("上传出错：" + ex.Message);
                return false;
            }
        }

        private void btn_capture_Click(object sender, RoutedEventArgs e)
        {
            // 主拍照按钮用主界面的设置，不执行方案功能
            Capture_IPI = IPI;
            Capture_LBI = LeftBorderInfo;
            Capture_MI = MI;
            Capture_SI = SI;
            Capture_VI = VI;
            Capture_FunType = 0;
            IsPlanCaperture = false;
            // Clearing the plan name sends main-button shots to the default folder when saving by
            // plan.
            GlobalHelper._strCapBtnName = "";
            CallCapture();
        }

        private void btn_plan_Click(object sender, RoutedEventArgs e)
        {
            wPlan wp = new wPlan(ListBTI, SelBTI);
            wp.ShowDialog();
            // 勾选直接改动 SelBTI，取消时也已改动；方案按钮按位置对应 SelBTI，无论怎样关闭都重建
            sp_plan.Children.Clear();
            _planBt.Clear();
            foreach (ButtonInfo bti in SelBTI)
            {
                AddPlanBT(bti);
            }
        }

        private void btn_set_Click(object sender, RoutedEventArgs e)
        {
            uProgremSet ups = new uProgremSet();
            ups.DVI = DVI;
            ups.SI = SI;
            ups.IPI = IPI;
            ups.MI = MI;
            ups.CurSelect = CurSelectTab;
            ups.ShowDialog();
        }

        private void btn_merge_Click(object sender, RoutedEventArgs e)
        {
            new wMerge().ShowDialog();
        }

        private void listbox_img_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetPicSize();
        }

        private void menu_email_Click(object sender, RoutedEventArgs e)
        {
            Emial();
        }

        private void menu_print_Click(object sender, RoutedEventArgs e)
        {
            Print();
        }
    }
}
