namespace CamScan
{
    /// <summary>
    /// 保存与命名设置：文件名由前缀 Proix 加各项组成，Barcode、SN、Data、SaveByPlan 为 1 时开启
    /// </summary>
    public class SaveInfo
    {
        /// <summary>
        /// 文件名前缀；方案中为 null 表示用主界面的设置
        /// </summary>
        public string Proix { get; set; }
        /// <summary>
        /// 条码命名
        /// </summary>
        public int Barcode { get; set; }
        /// <summary>
        /// 序号命名
        /// </summary>
        public int SN { get; set; }
        /// <summary>
        /// 日期命名
        /// </summary>
        public int Data { get; set; }
        /// <summary>
        /// 保存目录
        /// </summary>
        public string Folder { get; set; }
        /// <summary>
        /// 按方案名分文件夹
        /// </summary>
        public int SaveByPlan { get; set; }
    }
}
