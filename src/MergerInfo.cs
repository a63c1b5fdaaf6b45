/*
 * Holds capture and merge settings as plain integer properties, each reading and writing its own
 * backing field without validation. Nested constant classes give names to the MergerType and
 * FileMergeType codes.
 */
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

        /// <summary>
        /// Any int is accepted here and in the other setters, so callers must keep values within
        /// the codes listed in the comments and nested constants.
        /// </summary>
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

        /// <summary>
        /// Sec, Sensitivity and OpenAF carry no unit or range in this class; it only stores them.
        /// </summary>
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

        /// <summary>
        /// 双面拍摄的拼接方式；CombineImage 的拼接代码与之相同
        /// </summary>
        public static class MergerTypes
        {
            /// <summary>
            /// These are plain integer codes 1 to 3, so MergerType can be compared directly against
            /// these names.
            /// </summary>
            public const int Vertical = 1;
            public const int Horizontal = 2;
            /// <summary>
            /// 正反面
            /// </summary>
            public const int Reverso = 3;
        }

        /// <summary>
        /// FileMergeType 取值（GlobalEnum.FileMergeType）的别名
        /// </summary>
        public static class FileMergeTypes
        {
            /// <summary>
            /// 每次普通拍摄单独存成一页 PDF，即 PDF 的取值
            /// </summary>
            public const int SingleCapture = GlobalEnum.FileMergeType.PDF;
        }
    }
}
