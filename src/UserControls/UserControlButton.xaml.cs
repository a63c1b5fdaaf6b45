/*
 * WPF control that callers fill after construction with an image, a name and a summary, each
 * setter replacing what its element showed before.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CamScan.UserControls {
    public partial class UserControlButton : UserControl {
        public UserControlButton() {
            // Must run first, because it creates the image and label elements that the setters
            // write to.
            InitializeComponent();
        }

        public void AddImage(string path) {
            // RelativeOrAbsolute accepts both relative and absolute paths.
            img_capture.Source = new BitmapImage(new Uri(path, System.UriKind.RelativeOrAbsolute));
        }

        public void SetName(string name){
            lbl_name.Content = name;
        }

        public void SetSummary(string sum) {
            lbl_jj.Content = sum;
        }
    }
}
