namespace CamScan
{
    /// <summary>
    /// 一个拍照方案（PlanInfo 下的一个 XML 文件）。方案中取值为 SpecialControl（Proix 为 null）的项用主界面的设置。
    /// </summary>
    public class ButtonInfo
    {
        public int ID { get; set; }
        public int nIsSelectedID { get; set; }
        /// <summary>
        /// 方案文件的完整路径
        /// </summary>
        public string strXMLPath { get; set; }
        public string Name_CN { get; set; }
        public string Name_EN { get; set; }
        /// <summary>
        /// 按当前语言选出的方案名
        /// </summary>
        public string EffecName { get; set; }
        public string Tips_CN { get; set; }
        public string Tips_EN { get; set; }
        /// <summary>
        /// 按当前语言选出的提示
        /// </summary>
        public string EffectTips { get; set; }
        /// <summary>
        /// 读入时的语言文件名
        /// </summary>
        public string strLanguage { get; set; }
        /// <summary>
        /// 图标的完整路径
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// 拍照后的功能
        /// </summary>
        public int FunType { get; set; }
        /// <summary>
        /// 是否放在主界面
        /// </summary>
        public bool IsSelected { get; set; }
        /// <summary>
        /// 按钮可用；读方案时不设置，默认可用，双面拍摄等第二面时暂时禁用其他方案
        /// </summary>
        public bool IsEnabled { get; set; } = true;
        public DevInfo DI { get; set; }
        public LeftBordInfo LBI { get; set; }
        public MergerInfo MI { get; set; }
        public SaveInfo SI { get; set; }
        public RcoInfo RI { get; set; }
        public ImgProInfo IPI { get; set; }
        public LoginInfo LI { get; set; }
    }
}
