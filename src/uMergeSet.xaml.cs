using System.Windows.Controls;

namespace CamScan
{
    /// <summary>
    /// uMergeSet.xaml 的交互逻辑：连拍与合并设置
    /// </summary>
    public partial class uMergeSet : UserControl
    {
        private MergerInfo mi;
        /// <summary>
        /// 赋值时把设置显示到控件上；之后控件的改动直接写入该对象。
        /// CaptureType 0 自动连拍，1 定时连拍；OpenAF 1 开启。
        /// </summary>
        public MergerInfo MI
        {
            get { return mi; }
            set
            {
                // 显示期间 mi 为空，滑块的 ValueChanged 不会改写设置
                mi = null;
                // A CaptureType other than 0 or 1 leaves both buttons unchecked; the same holds
                // for the merge types below.
                rb_ac.IsChecked = value.CaptureType == 0;
                rb_sc.IsChecked = value.CaptureType == 1;
                sl_sec.Value = value.Sec;
                sl_sensitivity.Value = value.Sensitivity;
                cb_af.IsChecked = value.OpenAF == 1;
                rb_vertical.IsChecked = value.MergerType == MergerInfo.MergerTypes.Vertical;
                rb_horizontal.IsChecked = value.MergerType == MergerInfo.MergerTypes.Horizontal;
                rb_reverso.IsChecked = value.MergerType == MergerInfo.MergerTypes.Reverso;
                rb_none.IsChecked = value.FileMergeType == GlobalEnum.FileMergeType.None;
                rb_pdf.IsChecked = value.FileMergeType == GlobalEnum.FileMergeType.PDF;
                rb_tif.IsChecked = value.FileMergeType == GlobalEnum.FileMergeType.TIF;
                mi = value;
            }
        }

        public uMergeSet()
        {
            InitializeComponent();

            // Clicks write straight into the shared MergerInfo, so the main window sees changes at
            // once; these handlers need MI set first.
            rb_ac.Click += delegate { mi.CaptureType = 0; };
            rb_sc.Click += delegate { mi.CaptureType = 1; };
            // The cast truncates: a slider at 3.9 stores Sec 3.
            sl_sec.ValueChanged += delegate { if (mi != null) mi.Sec = (int)sl_sec.Value; };
            sl_sensitivity.ValueChanged += delegate { if (mi != null) mi.Sensitivity = (int)sl_sensitivity.Value; };
            cb_af.Click += delegate { mi.OpenAF = cb_af.IsChecked == true ? 1 : 0; };

            rb_vertical.Click += delegate { mi.MergerType = MergerInfo.MergerTypes.Vertical; };
            rb_horizontal.Click += delegate { mi.MergerType = MergerInfo.MergerTypes.Horizontal; };
            rb_reverso.Click += delegate { mi.MergerType = MergerInfo.MergerTypes.Reverso; };

            rb_none.Click += delegate { mi.FileMergeType = GlobalEnum.FileMergeType.None; };
            rb_pdf.Click += delegate { mi.FileMergeType = GlobalEnum.FileMergeType.PDF; };
            rb_tif.Click += delegate { mi.FileMergeType = GlobalEnum.FileMergeType.TIF; };
        }
    }
}
