/*
 * Holds a WebRequest, two streams and a byte buffer in public fields.
 */
using System.IO;
using System.Net;

namespace CamScan
{
    class WebReadState
    {
        public WebRequest webRequest;
        public MemoryStream memoryStream;
        public Stream readStream;
        public byte[] buffer;
    }
}
