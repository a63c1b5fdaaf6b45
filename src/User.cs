namespace CamScan
{
    /// <summary>
    /// An account of the file server, sent as JSON by CloudHelper.
    /// </summary>
    public class User
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
