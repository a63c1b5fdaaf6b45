using System;
using System.Windows;
using System.Windows.Threading;

namespace CamScan
{
    /// <summary>
    /// win_Tip.xaml 的交互逻辑：显示提示，过一会儿自行关闭
    /// </summary>
    public partial class win_Tip : Window
    {
        private DispatcherTimer timer;

        public win_Tip(string strTip)
        {
            InitializeComponent();
            lbl_tip.Content = strTip;

            timer = new DispatcherTimer();
            // Closes itself 2 seconds after construction, whether or not it was shown.
            timer.Interval = TimeSpan.FromSeconds(2);
            timer.Tick += delegate
            {
                // Stopped first so the tick cannot fire again on a closed window.
                timer.Stop();
                Close();
            };
            timer.Start();
        }
    }
}
