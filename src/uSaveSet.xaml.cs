using System.Windows.Controls;

namespace CamScan
{
    /// <summary>
    /// uSaveSet.xaml 的交互逻辑：保存与命名规则设置
    /// </summary>
    public partial class uSaveSet : UserControl
    {
        private SaveInfo si;
        /// <summary>
        /// 赋值时把设置显示到控件上；之后控件的改动直接写入该对象。
        /// 文件名由前缀 Proix 加上各项组成，Data（日期）、SN（序号）、Barcode（条码）、
        /// SaveByPlan（按方案名分文件夹）为 1 时开启。
        /// </summary>
        public SaveInfo SI
        {
            get { return si; }
            set
            {
                // 显示期间 si 为空，文本框的 TextChanged 不会改写设置
                si = null;
                // A null Proix shows as an empty box; TextChanged is ignored meanwhile, so null
                // stays in the object until the user edits the box.
                tb_proix.Text = value.Proix;
                cb_data.IsChecked = value.Data == 1;
                cb_sn.IsChecked = value.SN == 1;
                cb_barcode.IsChecked = value.Barcode == 1;
                cb_saveByPlan.IsChecked = value.SaveByPlan == 1;
                tb_folder.Text = value.Folder;
                si = value;
            }
        }

        public uSaveSet()
        {
            InitializeComponent();

            tb_proix.TextChanged += delegate { if (si != null) si.Proix = tb_proix.Text; };
            cb_data.Click += delegate { si.Data = cb_data.IsChecked == true ? 1 : 0; };
            cb_sn.Click += delegate { si.SN = cb_sn.IsChecked == true ? 1 : 0; };
            cb_barcode.Click += delegate { si.Barcode = cb_barcode.IsChecked == true ? 1 : 0; };
            cb_saveByPlan.Click += delegate { si.SaveByPlan = cb_saveByPlan.IsChecked == true ? 1 : 0; };

            btn_folder.Click += delegate
            {
                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                dlg.SelectedPath = si.Folder;
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Folder is written only on OK; Cancel leaves both it and the box unchanged.
                    si.Folder = dlg.SelectedPath;
                    // Only this button writes Folder, so the box is updated by hand to match.
                    tb_folder.Text = si.Folder;
                }
            };
        }
    }
}
