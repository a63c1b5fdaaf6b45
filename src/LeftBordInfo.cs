namespace CamScan
{
    /// <summary>
    /// Plain holder of four integer settings; no range is enforced here.
    /// </summary>
    public class LeftBordInfo
    {
        public int Skew { get; set; }

        public int CaptureStyle { get; set; }

        public int Exp { get; set; }

        public int CaptureSize { get; set; }

        /// <summary>
        /// CaptureStyle 的取值
        /// </summary>
        public static class CaptureStyleTypes
        {
            public const int NormalCapture = 0;
            /// <summary>
            /// 双面拍摄
            /// </summary>
            public const int DoubleCapture = 1;
            public const int PdfCapture = 2;
        }
    }
}
