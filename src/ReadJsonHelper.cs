using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace CamScan
{
    /// <summary>
    /// Reads the file server's repos answer (a JSON array of libraries).
    /// </summary>
    public static class ReadJsonHelper
    {
        public static List<ListLibsInfo> ReadJson(string json)
        {
            List<ListLibsInfo> libs = new List<ListLibsInfo>();
            foreach (JObject lib in JArray.Parse(json))
            {
                // "virtual" is a C# keyword, so ListLibsInfo names it virtuals
                lib["virtuals"] = lib["virtual"];
                libs.Add(lib.ToObject<ListLibsInfo>());
            }
            return libs;
        }
    }
}
