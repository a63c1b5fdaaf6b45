// Stand-in for the HTTP client library (namespaces Microsoft.Http and Microsoft.Http.Headers)
// that CloudHelper uses: only the members CloudHelper calls, doing real requests over
// System.Net.HttpWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Microsoft.Http.Headers;

namespace Microsoft.Http
{
    public class HttpClient : IDisposable
    {
        private readonly Uri baseAddress;

        public HttpClient()
        {
            DefaultHeaders = new RequestHeaders();
        }

        public HttpClient(string baseAddress) : this()
        {
            this.baseAddress = new Uri(baseAddress);
        }

        public RequestHeaders DefaultHeaders { get; set; }

        public HttpResponseMessage Get(string uri) { return Send("GET", uri, null); }
        public HttpResponseMessage Post(string uri, HttpContent body) { return Send("POST", uri, body); }
        public HttpResponseMessage Put(string uri, HttpContent body) { return Send("PUT", uri, body); }
        public HttpResponseMessage Delete(string uri) { return Send("DELETE", uri, null); }

        public void Dispose() { }

        private HttpResponseMessage Send(string method, string uri, HttpContent body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(baseAddress == null ? new Uri(uri) : new Uri(baseAddress, uri));
            request.Method = method;
            foreach (KeyValuePair<string, string> header in DefaultHeaders)
            {
                // HttpWebRequest takes these through properties only
                switch (header.Key)
                {
                    case "Accept": request.Accept = header.Value; break;
                    case "Content-Type": request.ContentType = header.Value; break;
                    case "Connection": request.KeepAlive = header.Value != "close"; break;
                    default: request.Headers.Add(header.Key, header.Value); break;
                }
            }
            if (body != null)
            {
                if (body.ContentType != null)
                    request.ContentType = body.ContentType;
                request.ContentLength = DefaultHeaders.ContentLength ?? body.Bytes.Length;
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body.Bytes, 0, (int)request.ContentLength);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (MemoryStream ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                return new HttpResponseMessage(response.StatusCode, response.Headers, HttpContent.Create(ms.ToArray(), response.ContentType));
            }
        }
    }

    public class HttpResponseMessage
    {
        private readonly HttpStatusCode statusCode;

        internal HttpResponseMessage(HttpStatusCode statusCode, WebHeaderCollection headers, HttpContent content)
        {
            this.statusCode = statusCode;
            Headers = headers;
            Content = content;
        }

        public WebHeaderCollection Headers { get; private set; }
        public HttpContent Content { get; private set; }

        public void EnsureStatusIsSuccessful()
        {
            if ((int)statusCode < 200 || (int)statusCode > 299)
                throw new InvalidOperationException("HTTP " + (int)statusCode + " " + statusCode);
        }
    }

    public class HttpContent
    {
        internal byte[] Bytes;
        internal string ContentType;

        public static HttpContent Create(byte[] value)
        {
            return Create(value, null);
        }

        public static HttpContent Create(byte[] value, string contentType)
        {
            return new HttpContent() { Bytes = value, ContentType = contentType };
        }

        public static HttpContent Create(string value, Encoding encoding, string contentType)
        {
            return Create(encoding.GetBytes(value), contentType);
        }

        public string ReadAsString()
        {
            return Encoding.UTF8.GetString(Bytes);
        }
    }

    public class HttpMultipartMimeForm
    {
        private readonly List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            values.Add(new KeyValuePair<string, string>(name, value));
        }

        public HttpContent CreateHttpContent()
        {
            string boundary = Guid.NewGuid().ToString("N");
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> v in values)
                sb.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + v.Key + "\"\r\n\r\n" + v.Value + "\r\n");
            sb.Append("--" + boundary + "--\r\n");
            return HttpContent.Create(Encoding.UTF8.GetBytes(sb.ToString()), "multipart/form-data; boundary=" + boundary);
        }
    }
}

namespace Microsoft.Http.Headers
{
    public class RequestHeaders : Dictionary<string, string>
    {
        public long? ContentLength { get; set; }
    }
}
