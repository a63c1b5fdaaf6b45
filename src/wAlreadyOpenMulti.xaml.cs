using System.Windows;

namespace CamScan
{
    /// <summary>
    /// wAlreadyOpenMulti.xaml 的交互逻辑：多图裁切已开启，询问是否改为单图裁切
    /// </summary>
    public partial class wAlreadyOpenMulti : Window
    {
        /// <summary>
        /// 用户同意改为单图裁切
        /// </summary>
        public bool _bIsOK = false;

        public wAlreadyOpenMulti()
        {
            InitializeComponent();
            btn_ok.Click += (a, b) =>
            {
                _bIsOK = true;
                Close();
            };
            // Cancel, like closing the window any other way, leaves _bIsOK false.
            btn_cancel.Click += (a, b) => Close();
        }
    }
}
