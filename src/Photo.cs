using System.ComponentModel;

namespace CamScan
{
    /// <summary>
    /// 图片列表中的一张拍摄图片
    /// </summary>
    public class Photo : INotifyPropertyChanged
    {
        private string _path;

        public event PropertyChangedEventHandler PropertyChanged;

        public Photo(string path)
        {
            _path = path;
        }

        public string Path
        {
            get { return _path; }
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(_path); }
        }

        /// <summary>
        /// 是否已做畸变校正
        /// </summary>
        public bool IsDistort { get; set; }

        /// <summary>
        /// 是否已编辑
        /// </summary>
        public bool IsEdit { get; set; }

        /// <summary>
        /// 文件内容改变后通知绑定重新读取
        /// </summary>
        public void FreshPath()
        {
            // Path never changes after construction, so raising it again is how bound views learn
            // the file was rewritten; with no handler attached nothing happens.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Path"));
        }
    }
}
