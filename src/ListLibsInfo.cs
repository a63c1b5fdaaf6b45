/*
 * Flat record of thirteen auto-implemented string properties; every value, including size, mtime
 * and encrypted, is held as text, so any numeric, time or flag meaning must be parsed by callers.
 */
namespace CamScan
{
    public class ListLibsInfo
    {
        public string permission { get; set; }
        public string encrypted { get; set; }
        public string mtime_relative { get; set; }
        public string mtime { get; set; }
        public string owner { get; set; }
        public string root { get; set; }
        public string id { get; set; }
        public string size { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string virtuals { get; set; }
        public string desc { get; set; }
        public string size_formatted { get; set; }
    }
}
