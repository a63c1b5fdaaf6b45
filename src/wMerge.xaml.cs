using System.Collections.Generic;
using System.Windows;

namespace CamScan
{
    /// <summary>
    /// wMerge.xaml 的交互逻辑：逐页拍摄，确定后按主窗口的 MI 合并并加入图片列表
    /// </summary>
    public partial class wMerge : Window
    {
        public wMerge()
        {
            InitializeComponent();
            u_merge.wmerge = this;

            btn_capture.Click += (a, b) => u_merge.Add();
            btn_cancel.Click += (a, b) => Close();
            btn_ok.Click += (a, b) =>
            {
                // 按列表中的顺序合并；FileMergeType 为 None 时各页原样加入列表
                List<string> listFilePath = new List<string>();
                foreach (Photo p in u_merge._photos)
                {
                    listFilePath.Add(p.Path);
                }
                // With no pages captured nothing is merged or added, and OK just closes.
                if (listFilePath.Count > 0)
                {
                    // The returned paths replace the captured ones, and only they go into the main
                    // list.
                    listFilePath = GlobalHelper.g_main.MutiCaptureImgPro(listFilePath[0], GlobalHelper.g_main.MI, listFilePath);
                    foreach (string path in listFilePath)
                    {
                        GlobalHelper.g_main.AddToList(path);
                    }
                }
                Close();
            };
        }
    }
}
