namespace CamScan
{
    /// <summary>
    /// A file path in a library (p), sent as JSON by CloudHelper.
    /// </summary>
    public class seaFile
    {
        public string p { get; set; }
    }
}
