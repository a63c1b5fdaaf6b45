namespace CamScan
{
    /// <summary>
    /// merger file info
    /// </summary>
    public class MergerInfo
    {
        private int _mergertype;
        /// <summary>
        /// 2:JPEG ,4:PNG
        /// </summary>
        private int _CaptureType;

        private int _sensitivity;

        private int _sec;

        private int _openAF;

        private int _fileMergeType;

        public int MergerType
        {
            get { return _mergertype; }
            set { _mergertype = value; }
        }
        /// <summary>
        /// 2:JPEG ,4:PNG
        /// </summary>
        public int CaptureType
        {
            get { return _CaptureType; }
            set { _CaptureType = value; }
        }

        public int Sensitivity
        {
            get { return _sensitivity; }
            set { _sensitivity = value; }
        }

        public int Sec
        {
            get { return _sec; }
            set { _sec = value; }
        }

        public int OpenAF
        {
            get { return _openAF; }
            set { _openAF = value; }
        }
        /// <summary>
        /// 0:PDF ,1:JPG,2:DOC
        /// </summary>
        public int FileMergeType
        {
            get { return _fileMergeType; }
            set { _fileMergeType = value; }
        }
    }
}
