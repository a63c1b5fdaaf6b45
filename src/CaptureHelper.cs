using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace CamScan
{
    using CmmImageHelper = global::CmmImageHelper.CmmImageHelper;

    /// <summary>
    /// 摄像头会话：设备列表、主头/副头的打开与关闭、分辨率、回调填充的帧缓存、预览图像、
    /// 裁切线，以及拍摄后的合并与纠偏。帧缓存为自下而上的 24 位 BGR 行（预览时再上下翻转）。
    /// </summary>
    public static class CaptureHelper
    {
        public class SubDevice
        {
            public string DeviceDisplayName;
        }

        //设备列表：友好名，以及按同一编号排列的设备显示名（打开设备、匹配热插拔用）
        public static List<string> _devList = new List<string>();
        /// <summary>
        /// This list is parallel to _devList, so index i names the same device in both. ListDevices
        /// always clears and refills them together.
        /// </summary>
        public static List<SubDevice> _devSubList = new List<SubDevice>();
        //主头分辨率 "宽X高"；副头分辨率（InitVCapture 填写）与选中的副头分辨率
        public static List<string> _resList = new List<string>();
        public static List<string> _vresList = new List<string>();
        public static string strSubResolution;

        //主头
        public static int _curDevHandle;
        public static int _curDevIndex;
        public static string _curDevName;
        //副头
        public static int _curVDevHandle;
        public static int _curVDevIndex;
        public static string _curVDevName;

        //当前视频分辨率（裁切比例、JPG 大小估算用）；Effect 为界面上生效的分辨率
        public static int _mainDevVideoWidth;
        public static int _mainDevVideoHeigth;
        public static int _mainDevVideoWidthEffect;
        public static int _mainDevVideoHeigthEffect;
        //预览帧（RegOutPut 回调填写）
        public static byte[] _mainDevVideo;
        public static int _mainDevVideoWidthPreview;
        public static int _mainDevVideoHeigthPreview;
        public static bool _newCap;
        public static bool _bIsDrawingCaptrue;
        //副头预览帧（副头 RegOutPut 回调填写）
        public static byte[] _vDevVideo;
        public static int _vDevVideoWidth;
        public static int _vDevVideoHeigth;
        public static bool _newVCap;
        public static bool _bIsDrawingVCaptrue;
        public static int _nSleepTime = 40;

        //拍照帧（RegEventListener 回调填写）
        public static byte[] _byteRDev;
        public static int _nRWidth;
        public static int _nRHeight;
        public static bool isCapPicSucess;

        //预览控件尺寸与缩放
        public static int _dVideoCtrl_W;
        public static int _dVideoCtrl_H;
        public static double tempAM;
        public static bool _bIsSetCapWH;
        public static bool _bIsWindowSizeChanged;

        //裁切线：一块区域的四角 A B C D（预览控件坐标）与角度；cropCount 为区域数，-1 为无
        public static double[] xList = new double[4];
        public static double[] yList = new double[4];
        public static double[] anglist = new double[1];
        public static int cropCount = -1;

        public static System.Windows.Controls.Image _imgCapture
        {
            get { return GlobalHelper.g_main == null ? null : GlobalHelper.g_main.img_capture_video; }
        }

        public static LeftBordInfo _lbi
        {
            get { return GlobalHelper.g_main == null ? null : GlobalHelper.g_main.LeftBorderInfo; }
        }

        //回调委托放在静态字段里，注册期间不会被 GC 回收
        private static readonly CmmCaptureHelper.pPutImage _outPut = OnOutPut;
        private static readonly CmmCaptureHelper.pEventListener _eventListener = OnEvent;

        //正在画上一帧时不改写缓存
        private static bool CopyFrame(bool bDrawing, IntPtr src, int size, ref byte[] buf)
        {
            // While the draw thread is reading the buffer the new frame is dropped rather than
            // overwritten. The buffer is reallocated only when the size changes, for example after
            // a resolution switch.
            if (bDrawing)
                return false;
            if (buf == null || buf.Length != size)
                buf = new byte[size];
            Marshal.Copy(src, buf, 0, size);
            return true;
        }

        /// <summary>
        /// The buffer length comes from size, not width*height*3, so any row padding the library
        /// sends is kept. ToBitmap later derives the stride from that length. This always returns
        /// true.
        /// </summary>
        private static bool OnOutPut(IntPtr src, int width, int height, int size)
        {
            if (CopyFrame(_bIsDrawingCaptrue, src, size, ref _mainDevVideo))
            {
                _mainDevVideoWidthPreview = width;
                _mainDevVideoHeigthPreview = height;
                _newCap = true;
            }
            return true;
        }

        private static readonly CmmCaptureHelper.pPutImage _vOutPut = OnVOutPut;

        private static bool OnVOutPut(IntPtr src, int width, int height, int size)
        {
            if (CopyFrame(_bIsDrawingVCaptrue, src, size, ref _vDevVideo))
            {
                _vDevVideoWidth = width;
                _vDevVideoHeigth = height;
                _newVCap = true;
            }
            return true;
        }

        //CaptureImage 拍到的图像从这里回传
        private static bool OnEvent(int eventIndex, int lparam, int wparam, IntPtr src, int width, int height, int bpp)
        {
            // A null image pointer is ignored, so isCapPicSucess keeps its earlier value.
            if (src == IntPtr.Zero)
                return true;
            // The length assumes unpadded rows: for example 2592x1944 at 24 bpp gives 15,116,544
            // bytes.
            byte[] buf = new byte[width * height * bpp / 8];
            Marshal.Copy(src, buf, 0, buf.Length);
            _nRWidth = width;
            _nRHeight = height;
            // The flag is set last, so code waiting on isCapPicSucess sees the frame only after
            // the buffer and size are in place.
            _byteRDev = buf;
            isCapPicSucess = true;
            return true;
        }

        private static void ListDevices()
        {
            _devList.Clear();
            _devSubList.Clear();
            // DetectDevice runs before counting so the list reflects plugged-in devices; both
            // lists were cleared above to keep their indexes aligned.
            CmmCaptureHelper.DetectDevice();
            int count = CmmCaptureHelper.GetDeviceCount(0);
            for (int i = 0; i < count; i++)
            {
                _devList.Add(CmmCaptureHelper.GetDeviceFriendName(i, 0));
                _devSubList.Add(new SubDevice() { DeviceDisplayName = CmmCaptureHelper.GetDisplayName(i, 0) });
            }
        }

        /// <summary>
        /// 刷新设备列表，按显示名找设备，找到时 index 为它的新编号
        /// </summary>
        public static bool DeviceIsExist(string name, ref int index)
        {
            ListDevices();
            for (int i = 0; i < _devSubList.Count; i++)
            {
                // A null name never matches. When the device is not found, index is left
                // unchanged.
                if (name != null && _devSubList[i].DeviceDisplayName == name)
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 最大分辨率最高的设备编号（没有设备时为 0）
        /// </summary>
        public static int GetMaxDPIIndex()
        {
            ListDevices();
            int best = 0;
            long max = 0;
            for (int i = 0; i < _devSubList.Count; i++)
            {
                // Each device is opened only to read its resolutions and is then closed; a device
                // that fails to open is skipped.
                int handle = CmmCaptureHelper.CreateVideoDevice(_devSubList[i].DeviceDisplayName);
                if (handle <= 0)
                    continue;
                for (int r = CmmCaptureHelper.GetResolutionCount(handle, 0) - 1; r >= 0; r--)
                {
                    int w = 0, h = 0;
                    CmmCaptureHelper.GetResolution(handle, r, ref w, ref h, 0);
                    // The product is taken as long so large sizes cannot overflow int. Because the
                    // comparison is strict, a tie keeps the earlier device. If no device reports a
                    // size, the result is 0.
                    if ((long)w * h > max)
                    {
                        max = (long)w * h;
                        best = i;
                    }
                }
                CmmCaptureHelper.CloseVideoDevice(handle);
            }
            return best;
        }

        /// <summary>
        /// 关闭当前主头，打开编号为 devindex 的设备并读出它的分辨率列表
        /// </summary>
        public static bool InitCapture(int devindex)
        {
            // The old device is released first, so when the new open fails _curDevHandle stays 0
            // and no device is open.
            CloseCap();
            ListDevices();
            // The index is checked after ListDevices, since the refreshed list may be shorter than
            // before.
            if (devindex < 0 || devindex >= _devSubList.Count)
                return false;
            string name = _devSubList[devindex].DeviceDisplayName;
            int handle = CmmCaptureHelper.CreateVideoDevice(name);
            if (handle <= 0)
                return false;
            _curDevHandle = handle;
            _curDevIndex = devindex;
            _curDevName = name;

            _resList.Clear();
            int count = CmmCaptureHelper.GetResolutionCount(handle, 0);
            for (int i = 0; i < count; i++)
            {
                int w = 0, h = 0;
                CmmCaptureHelper.GetResolution(handle, i, ref w, ref h, 0);
                // Main-camera entries use an uppercase "X"; sub-camera entries use a lowercase
                // "x", and InitVCapture splits on that.
                _resList.Add(w + "X" + h);
            }
            ReadCurResolution();
            return true;
        }

        private static void ReadCurResolution()
        {
            // The effective size is reset to the device's actual size after every open and every
            // resolution change.
            CmmCaptureHelper.GetCurResolution(_curDevHandle, ref _mainDevVideoWidth, ref _mainDevVideoHeigth, 0);
            _mainDevVideoWidthEffect = _mainDevVideoWidth;
            _mainDevVideoHeigthEffect = _mainDevVideoHeigth;
        }

        /// <summary>
        /// 注册回调并开始出图；返回值为负时视为失败
        /// </summary>
        public static bool RunCamera()
        {
            // Callbacks are registered before Run so the first frames already reach the buffers. A
            // negative Run result counts as failure.
            CmmCaptureHelper.RegOutPut(_curDevHandle, _outPut);
            CmmCaptureHelper.RegEventListener(_curDevHandle, _eventListener);
            return CmmCaptureHelper.Run(_curDevHandle) >= 0;
        }

        public static void CloseCap()
        {
            // A handle of 0 means no device is open, so a second call does nothing.
            if (_curDevHandle == 0)
                return;
            // Output is stopped before the callbacks are unregistered and the device is closed.
            CmmCaptureHelper.Stop(_curDevHandle);
            CmmCaptureHelper.UnRegOutPut(_curDevHandle, _outPut);
            CmmCaptureHelper.UnRegEventListener(_curDevHandle, _eventListener);
            CmmCaptureHelper.CloseVideoDevice(_curDevHandle);
            _curDevHandle = 0;
            _newCap = false;
        }

        /// <summary>
        /// 打开编号为 devindex 的设备作副头，填写副头分辨率列表（"宽x高"），有选中的 strSubResolution 时用它，
        /// 没有时用设置里的副头分辨率（VI.nSolutionWidth x nSolutionHeight），设备没有该分辨率时不改
        /// </summary>
        public static bool InitVCapture(int devindex)
        {
            CloseVCap();
            // The device list is not refreshed here, so devindex uses the same numbering as the
            // main camera's last ListDevices.
            if (devindex < 0 || devindex >= _devSubList.Count)
                return false;
            string name = _devSubList[devindex].DeviceDisplayName;
            int handle = CmmCaptureHelper.CreateVideoDevice(name);
            if (handle <= 0)
                return false;

            _vresList.Clear();
            int count = CmmCaptureHelper.GetResolutionCount(handle, 0);
            for (int i = 0; i < count; i++)
            {
                int w = 0, h = 0;
                CmmCaptureHelper.GetResolution(handle, i, ref w, ref h, 0);
                _vresList.Add(w + "x" + h);
            }
            // A selected strSubResolution wins; otherwise the value is built from the settings,
            // for example 1280 and 720 give "1280x720". It uses a lowercase x to match _vresList.
            string strRes = strSubResolution ?? GlobalHelper.g_main.VI.nSolutionWidth + "x" + GlobalHelper.g_main.VI.nSolutionHeight;
            if (_vresList.Contains(strRes))
            {
                string[] wh = strRes.Split('x');
                CmmCaptureHelper.SetResolution(handle, Convert.ToInt32(wh[0]), Convert.ToInt32(wh[1]), 0, 0);
            }

            CmmCaptureHelper.RegOutPut(handle, _vOutPut);
            // On failure the handle is released and the sub-camera fields stay cleared from
            // CloseVCap.
            if (CmmCaptureHelper.Run(handle) < 0)
            {
                CmmCaptureHelper.UnRegOutPut(handle, _vOutPut);
                CmmCaptureHelper.CloseVideoDevice(handle);
                return false;
            }
            _curVDevHandle = handle;
            _curVDevIndex = devindex;
            _curVDevName = name;
            // The sub-camera state is recorded only after Run succeeds.
            GlobalHelper._vDevOpen = true;
            return true;
        }

        public static void CloseVCap()
        {
            if (_curVDevHandle != 0)
            {
                CmmCaptureHelper.Stop(_curVDevHandle);
                CmmCaptureHelper.UnRegOutPut(_curVDevHandle, _vOutPut);
                CmmCaptureHelper.CloseVideoDevice(_curVDevHandle);
                _curVDevHandle = 0;
            }
            // _vDevOpen is cleared even when no sub camera was open.
            GlobalHelper._vDevOpen = false;
            _newVCap = false;
        }

        public static void ChangeResolution(int width, int height, int videoType)
        {
            CmmCaptureHelper.SetResolution(_curDevHandle, width, height, videoType, 0);
            // The size is read back from the device, so the stored values are the ones the device
            // actually applied.
            ReadCurResolution();
        }

        /// <summary>
        /// 当前分辨率在 _resList 中的编号
        /// </summary>
        public static int GetCurResolution()
        {
            return CmmCaptureHelper.GetCurResolutionIndex(_curDevHandle, 0);
        }

        /// <summary>
        /// Note the parameter order: height comes first here, while the library call takes width
        /// first.
        /// </summary>
        public static void GetCurResolution(ref int height, ref int width)
        {
            CmmCaptureHelper.GetCurResolution(_curDevHandle, ref width, ref height, 0);
        }

        public static void GetDPI(ref float xDpi, ref float yDpi, ref int maxWidth, ref int maxHeight)
        {
            CmmCaptureHelper.GetDPI(_curDevHandle, ref xDpi, ref yDpi, ref maxWidth, ref maxHeight);
        }

        private static BitmapSource ToBitmap(byte[] buf, int width, int height)
        {
            if (buf == null || width <= 0 || height <= 0)
                return null;
            // The stride is buf.Length / height, so padded rows are honoured: a 1366-pixel row is
            // 4098 bytes, padded to 4100.
            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgr24, null, buf, buf.Length / height);
        }

        public static BitmapSource GetCaptureImage()
        {
            return ToBitmap(_mainDevVideo, _mainDevVideoWidthPreview, _mainDevVideoHeigthPreview);
        }

        public static BitmapSource GetVcapImage()
        {
            return ToBitmap(_vDevVideo, _vDevVideoWidth, _vDevVideoHeigth);
        }

        /// <summary>
        /// 按裁切模式画裁切线：Skew 不为 0 时由图像库找当前预览帧的纸张外框，折成预览控件坐标
        /// 写入 cropCount、xList、yList；Skew 为 0 或没有检测到区域时隐藏。
        /// </summary>
        public static void DrawingLine(int skew)
        {
            if (skew != 0)
            {
                int[] x = new int[4], y = new int[4];
                // The frame is passed as 24 bpp; the return value is the number of regions found,
                // and the corners come back in frame pixels.
                cropCount = CmmImageHelper.DetectPaperRect(_mainDevVideo, _mainDevVideoWidthPreview, _mainDevVideoHeigthPreview, 24, x, y);
                // When no region is found the previous corners stay in xList and yList, but the
                // lines are hidden below.
                for (int i = 0; i < 4 && cropCount > 0; i++)
                {
                    //帧的行自下而上，预览是翻转后显示的
                    xList[i] = x[i] * tempAM;
                    // Frame row 0 is the bottom row, so y is mirrored: with a height of 1080, y =
                    // 0 maps to 1079 * tempAM.
                    yList[i] = (_mainDevVideoHeigthPreview - 1 - y[i]) * tempAM;
                }
            }
            MainWindow main = GlobalHelper.g_main;
            // Line i runs from corner i to corner (i + 1) % 4, so DA closes the shape from D back
            // to A.
            Line[] lines = { main._lineAB, main._lineBC, main._lineCD, main._lineDA };
            bool show = skew != 0 && cropCount > 0;
            for (int i = 0; i < 4; i++)
            {
                if (lines[i] == null)
                    continue;
                lines[i].Visibility = show ? Visibility.Visible : Visibility.Hidden;
                if (show)
                {
                    lines[i].X1 = xList[i];
                    lines[i].Y1 = yList[i];
                    lines[i].X2 = xList[(i + 1) % 4];
                    lines[i].Y2 = yList[(i + 1) % 4];
                }
            }
        }

        /// <summary>
        /// 把拍到的帧交给图像库
        /// </summary>
        public static void SetImg(byte[] data, int width, int height)
        {
            CmmImageHelper.SetImage(data, width, height, 24);
        }

        //转为 24 位 BGR，保持原来的行序
        private static byte[] ToBgr24(byte[] buf, int w, int h, int bpp, int stride)
        {
            // 8 bpp is read as gray and 1 bpp as black and white; any other depth is taken as
            // 24-bit BGR.
            PixelFormat pf = bpp == 8 ? PixelFormats.Gray8 : (bpp == 1 ? PixelFormats.BlackWhite : PixelFormats.Bgr24);
            BitmapSource bs = new FormatConvertedBitmap(BitmapSource.Create(w, h, 96, 96, pf, null, buf, buf.Length / h), PixelFormats.Bgr24, null, 0);
            // The caller passes a 4-byte-aligned stride, so the returned rows match the layout
            // used in CombineImage.
            byte[] px = new byte[stride * h];
            bs.CopyPixels(px, stride, 0);
            return px;
        }

        /// <summary>
        /// 双面拍摄的两面合成一张图存到 path：1 上下，2 左右，3 正反面（正面在上，反面在下）。
        /// 合成后留白处为白色，图像行自下而上，故“上面”的图放在缓存后部。
        /// </summary>
        public static bool CombineImage(byte[] buf1, int w1, int h1, int bpp1, byte[] buf2, int w2, int h2, int bpp2,
            int style, string path, int quality)
        {
            try
            {
                bool leftRight = style == 2;
                // Side by side, the widths add; otherwise the heights add. For example, 2000x1500
                // and 1800x1400 side by side give 3800x1500.
                int w = leftRight ? w1 + w2 : Math.Max(w1, w2);
                int h = leftRight ? Math.Max(h1, h2) : h1 + h2;
                // Rows are rounded up to a multiple of 4 bytes: a width of 1001 needs 3003 bytes,
                // padded to 3004.
                int stride = (w * 3 + 3) / 4 * 4;
                byte[] dst = new byte[stride * h];
                // The buffer is prefilled with 255, so the area neither side covers stays white.
                for (int i = 0; i < dst.Length; i++)
                    dst[i] = 255;

                int s1 = (w1 * 3 + 3) / 4 * 4, s2 = (w2 * 3 + 3) / 4 * 4;
                byte[] p1 = ToBgr24(buf1, w1, h1, bpp1, s1);
                byte[] p2 = ToBgr24(buf2, w2, h2, bpp2, s2);
                //第一面：左右时靠左靠上，上下时在上；第二面：左右时在右靠上，上下时在下
                for (int y = 0; y < h1; y++)
                    Buffer.BlockCopy(p1, y * s1, dst, (h - h1 + y) * stride, w1 * 3);
                // Rows are stored bottom-up, so row 0 is the bottom of the picture. Stacked, the
                // second side starts at row 0 and lies below; side by side it starts w1*3 bytes
                // in, aligned to the top. Only w*3 bytes are copied per row, so padding stays
                // white.
                for (int y = 0; y < h2; y++)
                    Buffer.BlockCopy(p2, y * s2, dst, (leftRight ? h - h2 + y : y) * stride + (leftRight ? w1 * 3 : 0), w2 * 3);

                // The save result is returned as it is; any exception is logged and gives false.
                return CmmImageHelper.SaveImage(path, quality, dst, w, h, 24);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("合成双面图像出错：" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 纠偏：已存的图像经图像库纠偏后按原路径、当前 JPG 质量重存；读不出的文件（如 PDF）不变
        /// </summary>
        public static void KeyToImg(string path)
        {
            try
            {
                BitmapSource bs;
                using (FileStream fs = File.OpenRead(path))
                {
                    // OnLoad reads the whole file, and the stream is closed before SaveImage
                    // overwrites the same path.
                    bs = BitmapFrame.Create(fs, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                //转为自下而上的 24 位行
                bs = new TransformedBitmap(new FormatConvertedBitmap(bs, PixelFormats.Bgr24, null, 0), new ScaleTransform(1, -1));
                int w = bs.PixelWidth, h = bs.PixelHeight, stride = (w * 3 + 3) / 4 * 4;
                byte[] data = new byte[stride * h];
                bs.CopyPixels(data, stride, 0);

                CmmImageHelper.SetImage(data, w, h, 24);
                CmmImageHelper.ImageProcess ip = new CmmImageHelper.ImageProcess();
                ip.isAdjustSkew = 1;
                // If processing fails or yields no image, the file on disk is left as it was.
                if (!CmmImageHelper.ProcessImage(ip) || CmmImageHelper.GetImageCount() < 1)
                    return;
                int bpp = 0, size = 0;
                // Size and bit depth are read back, because the deskewed image can differ from the
                // input; the buffer length comes from the reported size.
                CmmImageHelper.GetImageSizeAt(0, ref w, ref h, ref bpp, ref size);
                byte[] buf = new byte[size];
                CmmImageHelper.GetImageAt(buf, 0, size);
                // The file is re-saved with the main window's JPG quality, whichever plan captured
                // it.
                CmmImageHelper.SaveImage(path, GlobalHelper.g_main.IPI.JpgP, buf, w, h, bpp);
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("纠偏出错：" + ex.Message);
            }
        }
    }
}
