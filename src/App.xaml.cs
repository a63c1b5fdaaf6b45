using System;
using System.Windows;
using CamScan_Language;

namespace CamScan
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Both dictionaries are merged before MainWindow is created, because the window looks up
        /// its strings and styles in these resources.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // 语言字典和样式
            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("CamScan_Language/" + Common.CurrentLanguageFile, UriKind.Relative) });
            this.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("Styles.xaml", UriKind.Relative) });

            // 带保存目录参数启动：不独立运行，图片存到该目录
            if (e.Args.Length > 0)
            {
                // Only the first argument is used, as the save folder; any further arguments are
                // ignored.
                GlobalHelper.g_isIndependent = false;
                GlobalHelper.g_FileSavePath = e.Args[0];
            }

            this.MainWindow = new CamScan.MainWindow();
            this.MainWindow.Show();
        }
    }
}
