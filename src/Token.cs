namespace CamScan
{
    /// <summary>
    /// The auth token the file server gives on login; CloudHelper sends it as "Token {token}".
    /// </summary>
    public class Token
    {
        public string token { get; set; }
    }
}
