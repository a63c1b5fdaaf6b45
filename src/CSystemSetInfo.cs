namespace CamScan
{
    /// <summary>
    /// 系统设置，由 readXML 从配置文件的 VCSI 元素读入
    /// </summary>
    public class CSystemSetInfo
    {
        /// <summary>
        /// 高配置效果：拍照预览以 3D 翻转显示
        /// </summary>
        public bool bHighProfile { get; set; }
        /// <summary>
        /// 托盘无操作多少秒后隐藏，0 不隐藏
        /// </summary>
        public int nTrayHideTime { get; set; }
        /// <summary>
        /// 拍照声音
        /// </summary>
        public bool bOpenSound { get; set; }
        /// <summary>
        /// 拍照提示
        /// </summary>
        public bool bCaptureTip { get; set; }
        public bool bShowModel { get; set; }
        public bool bExitWay { get; set; }
    }
}
