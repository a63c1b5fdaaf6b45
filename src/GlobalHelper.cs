using System.Windows.Controls;

namespace CamScan
{
    /// <summary>
    /// 全局共享状态
    /// </summary>
    public static class GlobalHelper
    {
        /// <summary>
        /// 主窗口
        /// </summary>
        public static MainWindow g_main;
        /// <summary>
        /// 独立运行；带保存目录参数启动时为 false
        /// </summary>
        public static bool g_isIndependent = true;
        /// <summary>
        /// 启动参数给出的保存目录
        /// </summary>
        public static string g_FileSavePath;
        /// <summary>
        /// 图片保存目录名
        /// </summary>
        public static string strSaveImgFolder;
        /// <summary>
        /// 是否保存拍摄的图片
        /// </summary>
        public static bool _SaveImg = true;
        /// <summary>
        /// 当前拍摄的方案名
        /// </summary>
        public static string _strCapBtnName = "";
        /// <summary>
        /// 副摄像头是否打开
        /// </summary>
        public static bool _vDevOpen;
        /// <summary>
        /// 手动裁切区域的画布
        /// </summary>
        public static Canvas _canvasSD;
        /// <summary>
        /// 副摄像头画面的画布
        /// </summary>
        public static Canvas _canvasVcap;
        /// <summary>
        /// 托盘窗口
        /// </summary>
        public static win_FloatTray _Wwin_FloatTray;
    }
}
