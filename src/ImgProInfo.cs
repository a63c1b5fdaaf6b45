namespace CamScan
{
    /// <summary>
    /// 图像处理与存图设置
    /// </summary>
    public class ImgProInfo
    {
        /// <summary>
        /// 颜色模式
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 存图格式，4 为 PDF
        /// </summary>
        public int Format { get; set; }
        /// <summary>
        /// JPG 质量
        /// </summary>
        public int JpgP { get; set; }
        public int Word { get; set; }
        public int Font { get; set; }
        public int Bk { get; set; }
        /// <summary>
        /// 去噪
        /// </summary>
        public int Noisy { get; set; }
        /// <summary>
        /// 纠偏，1 开启
        /// </summary>
        public int Distort { get; set; }
        /// <summary>
        /// 文字方向
        /// </summary>
        public int FontHV { get; set; }
        public int AdjustSkew { get; set; }
        public int WM { get; set; }
        /// <summary>
        /// PDF 质量。SetPlanCaptureParameter 不复制此项，方案拍摄时用这里的默认值 80。
        /// </summary>
        public int PDFP { get; set; } = 80;
    }
}
