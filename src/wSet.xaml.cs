using System.Windows;

namespace CamScan
{
    /// <summary>
    /// wSet.xaml 的交互逻辑：设置窗口。各页直接编辑主窗口的设置对象，改动立即生效。
    /// 页序：0 设备，1 图像处理，2 连拍合并，3 识别，4 命名规则，5 画中画。
    /// </summary>
    public partial class wSet : Window
    {
        /// <summary>
        /// 命名规则页显示并编辑的对象
        /// </summary>
        public SaveInfo SI
        {
            get { return u_SaveSet.SI; }
            set { u_SaveSet.SI = value; }
        }

        public wSet(int tab)
        {
            InitializeComponent();

            // Each page gets the main window's own objects, not copies, so edits apply at once
            // with no undo.
            u_DevSet.DVI = GlobalHelper.g_main.DVI;
            u_ImgProSet.IPI = GlobalHelper.g_main.IPI;
            u_MergeSet.MI = GlobalHelper.g_main.MI;
            u_RcoSet.RI = GlobalHelper.g_main.RI;
            u_SaveSet.SI = GlobalHelper.g_main.SI;
            u_ViaMeger.VI = GlobalHelper.g_main.VI;

            // tab follows the page order listed above, 0 to 5.
            tabControl_set.SelectedIndex = tab;
            btn_ok.Click += (a, b) => Close();
        }
    }
}
