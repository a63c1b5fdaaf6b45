using System.Windows;

namespace CamScan
{
    /// <summary>
    /// wMSG.xaml 的交互逻辑：带确定按钮的消息框
    /// </summary>
    public partial class wMSG : Window
    {
        public wMSG(string strMsg)
        {
            InitializeComponent();
            tb_msg.Text = strMsg;
            // Only closes; the caller gets no result from this window.
            btn_ok.Click += (a, b) => Close();
        }
    }
}
