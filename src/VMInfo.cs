namespace CamScan
{
    /// <summary>
    /// 副摄像头画面合并设置
    /// </summary>
    public class VMInfo
    {
        /// <summary>
        /// 是否把副头画面合并到主头图像
        /// </summary>
        public bool IsMeger { get; set; }
        /// <summary>
        /// 合并位置 0..8，见 string_uSub_N
        /// </summary>
        public int PosType { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// 副头分辨率
        /// </summary>
        public int nSolutionWidth { get; set; }
        public int nSolutionHeight { get; set; }
    }
}
