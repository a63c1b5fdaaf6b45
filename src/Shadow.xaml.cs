using System;
using System.Windows;
using System.Windows.Threading;

namespace CamScan
{
    /// <summary>
    /// Shadow.xaml 的交互逻辑：拖动合并页面时跟随鼠标的小窗口
    /// </summary>
    public partial class Shadow : Window
    {
        /// <summary>
        /// 让窗口跟随鼠标；调用者在关闭前停止它
        /// </summary>
        public DispatcherTimer timer;

        public Shadow(string strName)
        {
            InitializeComponent();
            lbl_name.Content = strName;

            timer = new DispatcherTimer();
            // 20 ms gives about 50 moves a second.
            timer.Interval = TimeSpan.FromMilliseconds(20);
            timer.Tick += delegate { FollowMouse(); };
            // Placed once before the timer starts, so the window never shows at its XAML position
            // for the first 20 ms.
            FollowMouse();
            timer.Start();
        }

        // 放在鼠标右下方，不挡住鼠标下的列表
        private void FollowMouse()
        {
            System.Drawing.Point pt = System.Windows.Forms.Cursor.Position;
            this.Left = pt.X + 10;
            this.Top = pt.Y + 10;
        }
    }
}
