/*
 * Lets the user pick one library and an upload folder, then report OK or cancel. The constructor
 * fills the library list, shows the given path and wires the buttons. The caller reads the static
 * strLibID and strUploadFilePath and the bIsOK property after the dialog closes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CamScan
{
    /// <summary>
    /// wCloud.xaml 的交互逻辑
    /// </summary>
    public partial class wCloud : Window
    {
        /// <summary>
        /// Static, so the caller reads it after the dialog closes. Each dialog starts it empty, so
        /// it holds only a library that was checked in this dialog.
        /// </summary>
        public static string strLibID = "";
        public static string strUploadFilePath = "";
        public wCloud(List<ListLibsInfo> myLibs, string strPath)
        {
            InitializeComponent();
            strLibID = "";
            ShowLibList(myLibs);
            // If the user never browses, the path passed in stays the upload path.
            strUploadFilePath = txt_folder.Text = strPath;
            btn_folder.Click += (a, b) =>
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.ShowNewFolderButton = true;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    strUploadFilePath = txt_folder.Text = dialog.SelectedPath;
                }
            };
            border_main.MouseDown += (a, b) =>
            {
                this.DragMove();
            };
            btn_ok.Click += (a, b) =>
            {
                // bIsOK defaults to false, so closing the dialog any other way reads as cancel.
                bIsOK = true;
                Close();
            };
            btn_no.Click += (a, b) =>
            {
                bIsOK = false;
                Close();
            };
        }

        public bool bIsOK { get; set; }

        public void ShowLibList(List<ListLibsInfo> myLibs)
        {
            // Clearing first keeps repeated calls from adding duplicate buttons.
            sp_libs.Children.Clear();                      
            for (int i = 0; i < myLibs.Count; i++)
            {
                RadioButton rb = new RadioButton();
                rb.Content = myLibs[i].name;
                // Tag carries the id, which the Checked handler reads back.
                rb.Tag = myLibs[i].id;
                rb.Height = 30;
                rb.Foreground = Brushes.White;
                // Buttons in the same panel form one group, so strLibID holds the last checked id,
                // or stays empty if none is checked.
                rb.Checked += (a, b) =>
                  {
                      strLibID = rb.Tag.ToString();
                  };
                sp_libs.Children.Add(rb);
            }
        }
    }
}
