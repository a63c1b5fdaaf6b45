/*
 * Declares the managed entry points of the native CmmCapture.dll, through which the program finds
 * camera devices, opens one by name, reads and sets its formats, resolutions, exposure area and
 * video parameters, and starts, stops and captures from it. Every member is a static P/Invoke or a
 * callback delegate type. The int that CreateVideoDevice returns is the devHandle that the
 * per-device calls take and that CloseVideoDevice takes back. Frames and events come back through
 * pPutImage, pEventListener and VideoEvent delegates once they are registered. Strings cross as
 * ANSI text, and bool values as 4-byte Win32 BOOLs.
 */
using System;
using System.Runtime.InteropServices;
namespace CamScan
{
    /// <summary>
    /// Holds no state of its own, so it is used only through its static members and is never
    /// instantiated for them.
    /// </summary>
    public class CmmCaptureHelper
    {
        //检测设备
        [DllImport("CmmCapture.dll", EntryPoint = "DetectDevice")]
        public static extern int DetectDevice();
        //获取设备名
        [DllImport("CmmCapture.dll", EntryPoint = "GetDeviceFriendName", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern string GetDeviceFriendName(int index, int model);
        //根据设备名创建设备句柄
        [DllImport("CmmCapture.dll", EntryPoint = "CreateVideoDevice")]
        public static extern int CreateVideoDevice(string displayname);
        //关闭视频设备
        [DllImport("CmmCapture.dll", EntryPoint = "CloseVideoDevice")]
        public static extern int CloseVideoDevice(int devHandle);
        //获取指定句柄设备的设备名
        [DllImport("CmmCapture.dll", EntryPoint = "GetDeviceName")]
        public static extern string GetDeviceName(int devHandle);
        //设置指定句柄的设备曝光渲染区域
        [DllImport("CmmCapture.dll", EntryPoint = "SetDevExpRect")]
        public static extern int SetDevExpRect(int devHandle, int _left, int _top, int _right, int _bottom);
        //冻结视频渲染效果
        [DllImport("CmmCapture.dll", EntryPoint = "FreezeVideoEffect")]
        public static extern int FreezeVideoEffect(int devHandle);
        //打开视频渲染效果
        [DllImport("CmmCapture.dll", EntryPoint = "OpenVideoEffect")]
        public static extern int OpenVideoEffect(int devHandle);
        //获取设备SN码
        [DllImport("CmmCapture.dll", EntryPoint = "ReadSN")]
        public static extern string ReadSN(int devHandle);
        //设备是否支持拍照（STILL引脚）
        [DllImport("CmmCapture.dll", EntryPoint = "SupportStillPin")]
        public static extern int SupportStillPin(int devHandle);
        //打开设备设置窗口
        [DllImport("CmmCapture.dll", EntryPoint = "OpenDevControlWindow")]
        public static extern int OpenDevControlWindow(int devHandle);
        //打开视频设置窗口
        [DllImport("CmmCapture.dll", EntryPoint = "OpenVideoImageSettingWindow")]
        public static extern int OpenVideoImageSettingWindow(int devHandle);

        //获取视频配置信息
        [DllImport("CmmCapture.dll", EntryPoint = "GetVideoParameter")]
        public static extern bool GetVideoParameter(int devHandle, int para1, int para2, IntPtr min, IntPtr max, IntPtr lvalue, IntPtr ldefault, IntPtr flag);

        /// <summary>
        /// Uses the same para1 and para2 pair as GetVideoParameter, but the value and flag go in by
        /// value rather than through caller-owned pointers.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "SetVideoParameter")]
        public static extern int SetVideoParameter(int devHandle, int para1, int para2, int lvalue, int flag);
        //获取视频格式总数[主引脚]
        [DllImport("CmmCapture.dll", EntryPoint = "GetVideoTypeCount")]
        public static extern int GetVideoTypeCount(int devHandle, int pinIndex);
        //获取指定视频格式名[主引脚] （总数之内）
        [DllImport("CmmCapture.dll", EntryPoint = "GetVideoType")]
        public static extern string GetVideoType(int devHandle, int videoTypeIndex, int pinIndex);
        //获取当前视频格式名[主引脚]
        [DllImport("CmmCapture.dll", EntryPoint = "GetCurVideoType")]
        public static extern string GetCurVideoType(int devHandle, int pinIndex);
        //获取视频分辨率总数[主引脚]
        [DllImport("CmmCapture.dll", EntryPoint = "GetResolutionCount")]
        public static extern int GetResolutionCount(int devHandle, int pinIndex);
        //获取指定分辨率大小[主引脚]（总数之内）
        [DllImport("CmmCapture.dll", EntryPoint = "GetResolution")]
        public static extern int GetResolution(int devHandle, int index, ref int width, ref int height, int pinIndex);
        //设置指定分辨率和视频格式[主引脚]
        [DllImport("CmmCapture.dll", EntryPoint = "SetResolution")]
        public static extern int SetResolution(int devHandle, int width, int height, int videoType, int pinIndex);
        //获取当前视频分辨率[主引脚]
        [DllImport("CmmCapture.dll", EntryPoint = "GetCurResolution")]
        public static extern int GetCurResolution(int devHandle, ref int width, ref int height, int pinIndex);
        //注册视频数据流回调接口
        [DllImport("CmmCapture.dll", EntryPoint = "RegOutPut")]
        public static extern int RegOutPut(int devHandle, pPutImage output);
        //反注册视频数据流回调接口
        [DllImport("CmmCapture.dll", EntryPoint = "UnRegOutPut")]
        public static extern int UnRegOutPut(int devHandle, pPutImage output);

        /// <summary>
        /// Run and Stop take only the handle and return an int status whose meaning is defined by
        /// the native library.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "Run")]
        public static extern int Run(int devHandle);

        [DllImport("CmmCapture.dll", EntryPoint = "Stop")]
        public static extern int Stop(int devHandle);

        /// <summary>
        /// The listener is marshalled to a native function pointer, so managed code must keep this
        /// delegate instance referenced for as long as the native side may call it, or the garbage
        /// collector can reclaim it.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "RegEventListener")]
        public static extern int RegEventListener(int devHandle, pEventListener listener);

        /// <summary>
        /// Pass the instance given to RegEventListener, not a new delegate over the same method,
        /// because each delegate instance is marshalled to its own pointer.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "UnRegEventListener")]
        public static extern int UnRegEventListener(int devHandle, pEventListener listener);

        [DllImport("CmmCapture.dll", EntryPoint = "CaptureImage")]
        public static extern int CaptureImage(int devHandle);

        /// <summary>
        /// src arrives as a raw IntPtr, so pixel data has to be copied out explicitly, for example
        /// with Marshal.Copy. The bool result goes back to native code.
        /// </summary>
        public delegate bool pEventListener(int eventIndex, int lparam, int wparam, IntPtr src, int width, int height, int bpp);
        /// <summary>
        /// Frame callback shape for RegOutPut and UnRegOutPut; size comes with the pointer, so a
        /// copy can be bounded by it. The same keep-alive rule as the listener applies.
        /// </summary>
        public delegate bool pPutImage(IntPtr src, int width, int height, int size);


        /// <summary>
        /// Takes a Win32 window handle; a WPF window's handle comes from WindowInteropHelper.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "RegisterMsg")]
        public static extern bool RegisterMsg(IntPtr hWnd);
        [DllImport("CmmCapture.dll", EntryPoint = "SetVideoMode")]
        public static extern bool SetVideoMode(int devHandle, int brightness);

        /// <summary>
        /// SetCallBack takes no devHandle, so this callback is registered once for the library
        /// rather than per device, and it must also stay referenced.
        /// </summary>
        public delegate bool VideoEvent(int para);
        [DllImport("CmmCapture.dll", EntryPoint = "SetCallBack")]
        public static extern void SetCallBack(VideoEvent _event);

        /// <summary>
        /// Takes the same (index, model) pair as GetDeviceFriendName, but has no explicit CharSet
        /// or calling convention, so the DllImport defaults (ANSI, Winapi) apply.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "GetDisplayName")]
        public static extern string GetDisplayName(int index, int model);

        [DllImport("CmmCapture.dll", EntryPoint = "GetCurResolutionIndex")]
        public static extern int GetCurResolutionIndex(int devHandle, int pinIndex);

        [DllImport("CmmCapture.dll", EntryPoint = "IsStanderDevice")]
        public static extern int IsStanderDevice();


        /// <summary>
        /// All four outputs come back by ref; the floats are 4-byte singles on both sides.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "GetDPI")]
        public static extern bool GetDPI(int devHandle, ref float XDPIDev, ref float YDPIDev, ref int width, ref int height);

        /// <summary>
        /// Takes the same model value that GetDeviceFriendName and GetDisplayName receive.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "GetDeviceCount")]
        public static extern int GetDeviceCount(int model);

        /// <summary>
        /// savePath is converted to the system ANSI code page on the way in.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "SubCapture", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern int SubCapture(int devHandle, String savePath, int JpgQuality);

        //获取当前分辨率的帧值
        [DllImport("CmmCapture.dll", EntryPoint = "GetCurResolutionFrame")]
        public static extern int GetCurResolutionFrame(int devHandle);

        /// <summary>
        /// Returns a raw pointer that the marshaller neither copies nor frees; widht, height and
        /// size come back by ref.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "GetCurImage")]
        public static extern IntPtr GetCurImage(int devHandle, ref int widht, ref int height, ref int size);

        [DllImport("CmmCapture.dll", EntryPoint = "OpenBuzzer")]
        public static extern bool OpenBuzzer(int devHandle, bool buzzer);

        [DllImport("CmmCapture.dll", EntryPoint = "GetSnapState")]
        public static extern int GetSnapState(int devHandle);

        /// <summary>
        /// Takes no devHandle, unlike most calls here.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "SetRealSizePrevew")]
        public static extern int SetRealSizePrevew(bool bRealSizePreview);

        //区域定制
        [DllImport("CmmCapture.dll", EntryPoint = "GetCusAreaCount")]
        public static extern int GetCusAreaCount(int devHandle);

        /// <summary>
        /// The out order is left, right, top, bottom, which differs from SetDevExpRect's left, top,
        /// right, bottom.
        /// </summary>
        [DllImport("CmmCapture.dll", EntryPoint = "GetCusAreaAt")]
        public static extern string GetCusAreaAt(int devHandle, int index, ref int left, ref int right, ref int top, ref int bottom);
        //触发自动对焦
        [DllImport("CmmCapture.dll", EntryPoint = "AutoFocus")]
        public static extern bool AutoFocus(int devHandle);

        //设备是否支持自动对焦功能
        [DllImport("CmmCapture.dll", EntryPoint = "SupportAutoFocus")]
        public static extern int SupportAutoFocus(int devHandle);
        //检查授权
        [DllImport("CmmCapture.dll", EntryPoint = "CheckLicense")]
        public static extern int CheckLicense(int devHandle);
    }
}
