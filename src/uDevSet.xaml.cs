using System.Windows.Controls;

namespace CamScan
{
    /// <summary>
    /// uDevSet.xaml 的交互逻辑：设备设置
    /// </summary>
    public partial class uDevSet : UserControl
    {
        private DevInfo dvi;
        /// <summary>
        /// 赋值时把拍照模式 PhotoModel（0 或 1）显示到控件上；之后控件的改动直接写入该对象。
        /// </summary>
        public DevInfo DVI
        {
            get { return dvi; }
            set
            {
                dvi = value;
                // A PhotoModel other than 0 or 1 leaves both buttons unchecked.
                rb_photoModel_0.IsChecked = dvi.PhotoModel == 0;
                rb_photoModel_1.IsChecked = dvi.PhotoModel == 1;
            }
        }

        public uDevSet()
        {
            InitializeComponent();
            // Handlers write through dvi with no null check, so DVI must be set before a click.
            rb_photoModel_0.Click += delegate { dvi.PhotoModel = 0; };
            rb_photoModel_1.Click += delegate { dvi.PhotoModel = 1; };
        }
    }
}
