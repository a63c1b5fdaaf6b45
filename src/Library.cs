namespace CamScan
{
    /// <summary>
    /// The file server's answer to creating a library.
    /// </summary>
    public class Library
    {
        public string repo_id { get; set; }
    }
}
