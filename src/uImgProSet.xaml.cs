using System.Windows.Controls;

namespace CamScan
{
    /// <summary>
    /// uImgProSet.xaml 的交互逻辑：图像处理设置
    /// </summary>
    public partial class uImgProSet : UserControl
    {
        private ImgProInfo ipi;
        /// <summary>
        /// 赋值时把设置显示到控件上；之后控件的改动直接写入该对象。
        /// Type 0 彩色，1 灰度，2 黑白；Format 0 JPG，1 BMP，2 PNG，3 TIF，4 PDF；
        /// Noisy、AdjustSkew、FontHV、Distort 为 1 时开启。
        /// </summary>
        public ImgProInfo IPI
        {
            get { return ipi; }
            set
            {
                // 显示期间 ipi 为空，下拉框和滑块的事件不会改写设置
                ipi = null;
                // Type and Format are used as item indices, so their values must follow the item
                // order in the XAML.
                cb_type.SelectedIndex = value.Type;
                cb_format.SelectedIndex = value.Format;
                // A slider coerces values outside its range; ipi is null here, so the stored value
                // is not rewritten.
                sl_jpgp.Value = value.JpgP;
                sl_pdfp.Value = value.PDFP;
                cb_noisy.IsChecked = value.Noisy == 1;
                cb_adjustSkew.IsChecked = value.AdjustSkew == 1;
                cb_fontHV.IsChecked = value.FontHV == 1;
                cb_distort.IsChecked = value.Distort == 1;
                ipi = value;
            }
        }

        public uImgProSet()
        {
            InitializeComponent();

            cb_type.SelectionChanged += delegate { if (ipi != null) ipi.Type = cb_type.SelectedIndex; };
            cb_format.SelectionChanged += delegate { if (ipi != null) ipi.Format = cb_format.SelectedIndex; };
            // The cast truncates: a slider at 85.7 stores 85.
            sl_jpgp.ValueChanged += delegate { if (ipi != null) ipi.JpgP = (int)sl_jpgp.Value; };
            sl_pdfp.ValueChanged += delegate { if (ipi != null) ipi.PDFP = (int)sl_pdfp.Value; };
            // Click handlers have no null check; they rely on IPI being set before any click.
            cb_noisy.Click += delegate { ipi.Noisy = cb_noisy.IsChecked == true ? 1 : 0; };
            cb_adjustSkew.Click += delegate { ipi.AdjustSkew = cb_adjustSkew.IsChecked == true ? 1 : 0; };
            cb_fontHV.Click += delegate { ipi.FontHV = cb_fontHV.IsChecked == true ? 1 : 0; };
            cb_distort.Click += delegate { ipi.Distort = cb_distort.IsChecked == true ? 1 : 0; };
        }
    }
}
