using System.Windows;

namespace CamScan
{
    /// <summary>
    /// 自动拍摄窗口（只有 MainWindow 的一个字段用到此类型）
    /// </summary>
    public class wAC : Window
    {
    }
}
