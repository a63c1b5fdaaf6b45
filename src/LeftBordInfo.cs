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
    }
}
