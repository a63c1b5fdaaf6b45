namespace CamScan
{
    /// <summary>
    /// 水印设置，由 readXML 从配置文件的 wm 元素读入
    /// </summary>
    public class WMInfo
    {
        public bool bIsWaterMark { get; set; }
        /// <summary>
        /// 水印文字
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// 字体名
        /// </summary>
        public string Font { get; set; }
        /// <summary>
        /// 字号；配置文件不含此项，用默认值
        /// </summary>
        public int nFontSize { get; set; } = 20;
        /// <summary>
        /// 旋转角度
        /// </summary>
        public int Rotate { get; set; }
        /// <summary>
        /// 位置，8 为右下角
        /// </summary>
        public int Pos { get; set; }
        public byte Color_R { get; set; }
        public byte Color_G { get; set; }
        public byte Color_B { get; set; }
        /// <summary>
        /// 颜色串，如 "#FFFF0000"，取最后六位使用
        /// </summary>
        public string Color { get; set; }
        /// <summary>
        /// 透明度；配置文件不含此项，默认值同日期水印
        /// </summary>
        public int nOpacity { get; set; } = 10;
        /// <summary>
        /// 右下角加日期时间水印
        /// </summary>
        public bool bRightDownWater { get; set; }
    }
}
