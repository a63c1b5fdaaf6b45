/*
 * Wraps a REST file server's API in static methods that each build a new HttpClient, send one
 * request under the shared baseUrl and mostly print or parse the reply. PingApi replaces baseUrl
 * with the given server address, and GetToken stores the issued token in the shared objToken.
 * Every later request sends that token in an "Authorization: Token <value>" header, so those two
 * calls must come first. Methods returning bool or a list catch every exception and report failure
 * as false or null, while the void methods let failures from EnsureStatusIsSuccessful or parsing
 * reach the caller. UploadFile first asks GetUploadLink for an address and then posts a hand-built
 * multipart body to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Http;
using Microsoft.Http.Headers;
using Newtonsoft.Json;
using System.Web.Script.Serialization;

namespace CamScan
{
    /// <summary>
    /// 提供与云端文件服务器交互的接口
    /// </summary>
    public class CloudHelper
    {
        /// <summary>
        /// Every endpoint is formed by appending a relative path such as "repos/" to this value, so
        /// it must end with a slash; PingApi overwrites it for the whole process.
        /// </summary>
        private static string baseUrl = "https://203.0.113.10:8000/api2/";
        private static readonly User objUser = new User() { username = "demo.user@company.example", password = "<password>" };
        /// <summary>
        /// Shared by all methods. The token stays empty until GetToken succeeds, and requests made
        /// before that still send the Authorization header, with an empty value.
        /// </summary>
        private static readonly Token objToken = new Token() { token = "" };
        /// <summary>
        /// These three pieces build the multipart body in UploadFile. Each part starts with
        /// TWO_HYPENS + BOUNDARY + CRLF and the body ends with TWO_HYPENS + BOUNDARY + TWO_HYPENS +
        /// CRLF, while the Content-Type header carries BOUNDARY alone.
        /// </summary>
        private static readonly string TWO_HYPENS = "--";
        private static readonly string BOUNDARY = "----formboundary";
        private static readonly string CRLF = "\r\n";

        /// <summary>
        /// Serializes any object with Json.NET, encodes the text as UTF-8 and wraps the bytes as
        /// application/json content; CreateAccount and GetSharedLink send their bodies this way.
        /// </summary>
        private static HttpContent GetContent<T>(T task)
        {
            string jsonStr = JsonConvert.SerializeObject(task);
            byte[] jsonBytes = Encoding.UTF8.GetBytes(jsonStr);
            return HttpContent.Create(jsonBytes, "application/json");
        }
        #region 20140804  Login

        /// <summary>
        /// 20140707  服务器连接测试
        /// </summary>
        public static bool PingApi(string serverUrl)
        {
            try
            {
                HttpClient httpclient = new HttpClient();
                // The assignment happens before the request, so baseUrl keeps the new address even
                // when the ping fails and false is returned. A server address ending in "api2/"
                // yields a request to "api2/ping/" under it.
                baseUrl = serverUrl;
                string url = baseUrl + "ping/";
                HttpResponseMessage response = httpclient.Get(url);

                // A non-success status throws here and the catch turns it into false; the body
                // read below is not used.
                response.EnsureStatusIsSuccessful();
                string output = response.Content.ReadAsString();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取令牌
        /// </summary>
        public static bool GetToken(string username, string password)
        {
            try
            {
                // Posts the credentials as a multipart form to auth-token/ and expects a JSON
                // object with a "token" member. If the request fails or the reply has no such key,
                // false is returned and any earlier token in objToken stays in place.
                HttpClient httpclient = new HttpClient();
                string url = baseUrl + "auth-token/";

                #region Request Body

                Token tok = new Token();
                HttpMultipartMimeForm form = new HttpMultipartMimeForm();
                form.Add("username", username);
                form.Add("password", password);
                HttpContent content = form.CreateHttpContent();
                #endregion

                HttpResponseMessage response = httpclient.Post(url, content);

                response.EnsureStatusIsSuccessful();
                string output = response.Content.ReadAsString();
                Dictionary<string, string> dicrs = JsonConvert.DeserializeObject<Dictionary<string, string>>(output);
                // Overwrites the shared token that every other method reads.
                objToken.token = dicrs["token"];

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks an auth token.
        /// </summary>
        public static bool AuthPingApi()
        {
            try
            {
                // Confirms the stored token with a GET to auth/ping/. A rejected or empty token
                // makes EnsureStatusIsSuccessful throw, which becomes false.
                HttpClient httpclient = new HttpClient();
                string url = baseUrl + "auth/ping/";
                RequestHeaders header = new RequestHeaders();
                header.Add("Authorization", "Token " + objToken.token);
                // Replacing DefaultHeaders attaches these headers to every request this client
                // sends.
                httpclient.DefaultHeaders = header;

                HttpResponseMessage response = httpclient.Get(url);

                response.EnsureStatusIsSuccessful();
                string output = response.Content.ReadAsString();
                Console.WriteLine(output);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// List pseudo account created with auth token.
        /// </summary>
        public static void ListAccounts()
        {
            // There is no try block here, so a transport error or a failed status propagates to
            // the caller.
            HttpClient httpclient = new HttpClient();
            string url = baseUrl + "accounts/";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            // The indent=4 parameter asks the server for indented JSON, which only affects the
            // console printout.
            header.Add("Accept", "application/json;indent=4");
            httpclient.DefaultHeaders = header;

            HttpResponseMessage response = httpclient.Get(url);

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);

        }

        #endregion

        #region 20140807	Account
        /// <summary>
        /// 20140708 查询用户账户信息
        /// </summary>
        public static bool AccountInfo()
        {
            try
            {
                HttpClient httpclient = new HttpClient();
                string url = baseUrl + "account/info/";
                RequestHeaders header = new RequestHeaders();
                header.Add("Authorization", "Token " + objToken.token);
                header.Add("Accept", "application/json;indent=4");
                httpclient.DefaultHeaders = header;

                HttpResponseMessage response = httpclient.Get(url);
                response.EnsureStatusIsSuccessful();
                string output = response.Content.ReadAsString();
                Console.WriteLine(output);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 创建一个用户
        /// </summary>
        public static bool CreateAccount()
        {
            try
            {
                HttpClient httpclient = new HttpClient();
                string url = baseUrl + "accounts/";
                RequestHeaders header = new RequestHeaders();
                header.Add("Authorization", "Token " + objToken.token);
                header.Add("Accept", "application/json;indent=4");
                httpclient.DefaultHeaders = header;

                // The account to create is fixed in code rather than taken from a parameter.
                User objUs = new User();
                objUs.password = "<password>";
                objUs.username = "second.user@company.example";
                HttpContent content = GetContent<User>(objUs);
                // The username forms the last path segment, so a username u yields baseUrl +
                // "accounts/u/". The same User object goes in the JSON body.
                HttpResponseMessage response = httpclient.Put(url + objUs.username + "/", content);


                response.EnsureStatusIsSuccessful();
                string output = response.Content.ReadAsString();
                Console.WriteLine(output);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除一个用户
        /// </summary>
        public static void DeleteAccount(string userId)
        {
            HttpClient httpclient = new HttpClient();
            // userId is concatenated into the path as given, without escaping.
            string url = baseUrl + "accounts/" + userId + "/";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;indent=4");
            httpclient.DefaultHeaders = header;

            HttpResponseMessage response = httpclient.Delete(url);

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);
        }
        #endregion

        #region 20140808	Library Management

        /// <summary>
        /// 显示库列表
        /// </summary>
        public static List<ListLibsInfo> ListLibs()
        {
            try
            {
                HttpClient httpclient = new HttpClient();
                string url = baseUrl + "repos/";
                RequestHeaders header = new RequestHeaders();
                header.Add("Authorization", "Token " + objToken.token);
                header.Add("Accept", "application/json;indent=4");
                httpclient.DefaultHeaders = header;

                HttpResponseMessage response = httpclient.Get(url);

                response.EnsureStatusIsSuccessful();
                string output = response.Content.ReadAsString();
                Console.WriteLine(output);
                // ReadJsonHelper.ReadJson turns the reply into the list. Any failure, including a
                // parse error there, returns null, so callers must check for null.
                return ReadJsonHelper.ReadJson(output);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 创建一个用于上传的资料库
        /// </summary>
        public static void CreateLibrary()
        {
            HttpClient httpclient = new HttpClient();
            string url = baseUrl + "repos/";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;indent=4");
            httpclient.DefaultHeaders = header;

            // The form-urlencoded body carries a fixed name and description; the UTF-8 encoding
            // argument decides how the non-ASCII text becomes bytes.
            HttpResponseMessage response = httpclient.Post(url, HttpContent.Create("name=收文库&desc=收文库", Encoding.UTF8, "application/x-www-form-urlencoded"));

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();

            // The reply is parsed as a Library and only its repo_id is printed.
            var library = JsonConvert.DeserializeObject<Library>(output);

            Console.WriteLine(library.repo_id);

        }

        /// <summary>
        /// 删除已上传的资料库
        /// </summary>
        public static void DeleteLibrary()
        {
            HttpClient httpclient = new HttpClient();
            // The repository to delete is fixed in the URL.
            string url = baseUrl + "repos/2d9ab26b-0f1d-4109-88b3-fec741590fe3/";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;indent=4");
            httpclient.DefaultHeaders = header;

            HttpResponseMessage response = httpclient.Delete(url);

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);
        }

        #endregion

        #region 文件操作
        /// <summary>
        /// 获取可分享的一个链接
        /// </summary>
        public static void GetSharedLink()
        {
            HttpClient httpclient = new HttpClient();
            string url = baseUrl + "repos/b3002561-c8cd-4cf8-a556-ec057953a997/file/shared-link/";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;indent=4");
            httpclient.DefaultHeaders = header;

            #region Request Body

            // The request body is a seaFile whose p member holds the file path within the
            // repository, sent as JSON with PUT.
            seaFile obj = new seaFile();
            obj.p = "/share/sample.doc";
            HttpContent content = GetContent<seaFile>(obj);

            #endregion

            HttpResponseMessage response = httpclient.Put(url, content);

            response.EnsureStatusIsSuccessful();
            // This prints the response headers, not the body.
            string output = response.Headers.ToString();
            Console.WriteLine(output);
        }

        /// <summary>
        /// 显示上传的链接
        /// </summary>
        /// <param name="repoId">指定的Id</param>
        public static string GetUploadLink(string repoId)
        {
            string url1 = baseUrl + "repos/" + repoId + "/upload-link/";
            // Unlike the other methods, this client gets its address in the constructor, and its
            // existing DefaultHeaders are extended rather than replaced.
            HttpClient httpclient = new HttpClient(url1);

            httpclient.DefaultHeaders.Add("Authorization", "Token " + objToken.token);
            httpclient.DefaultHeaders.Add("Accept", "application/json;indent=4");

            HttpResponseMessage response = httpclient.Get(url1);

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);

            // The client is disposed before returning. Failures above throw first and skip this.
            httpclient.Dispose();
            // The reply is a JSON string, so it arrives wrapped in double quotes. The quotes are
            // stripped, so a quoted abc comes back as abc.
            return output.Replace("\"", "");

        }

        /// <summary>
        /// 上传文件 
        /// </summary>
        /// <param name="repoId">已上传资料库的Id</param>
        /// <param name="filePath">文件路径</param>
        public static void UploadFile(string repoId, string filePath)
        {
            // The upload address comes from GetUploadLink; if that throws, nothing is read or
            // sent.
            string url1 = GetUploadLink(repoId);
            string parentDir = "";
            // The check only writes a message and does not return, so for a missing file
            // File.ReadAllBytes below throws.
            if (!File.Exists(filePath))
            {
                Console.WriteLine("file not exist");
            }
            int fileSize = 0;
            byte[] transferContent = new byte[0];
            // The first part is the parent_dir form field with an empty value, laid out as a
            // delimiter line, a header line, a blank line and a value line.
            StringBuilder sb = new StringBuilder();
            sb.Append(TWO_HYPENS + BOUNDARY + CRLF);
            sb.Append("Content-Disposition: form-data; name=\"parent_dir\"" + CRLF);
            sb.Append(CRLF);
            sb.Append(parentDir + CRLF);
            transferContent = Encoding.UTF8.GetBytes(sb.ToString());
            // fileSize accumulates the byte count of the whole body, which later becomes
            // Content-Length and the stream capacity.
            fileSize += transferContent.Length;
            byte[] bytesFileContent = File.ReadAllBytes(filePath);
            int fileLength = bytesFileContent.Length;
            string fileInfoStr = TWO_HYPENS + BOUNDARY + CRLF;
            // The disposition header is encoded to bytes up front because the file name may hold
            // non-ASCII characters, whose UTF-8 size differs from the string length.
            byte[] tempCd = Encoding.UTF8.GetBytes("Content-Disposition: form-data; name=\"file\";filename=\"" + Path.GetFileName(filePath) + "\"" + CRLF);
            string tempCt = "Content-Type:text/plain" + CRLF;
            string tempCf = CRLF;
            fileSize = fileSize + fileInfoStr.Length + tempCd.Length + tempCt.Length + tempCf.Length + fileLength + 2;
            string boundary = TWO_HYPENS + BOUNDARY + TWO_HYPENS + CRLF;
            fileSize += boundary.Length;

            RequestHeaders hHeader = new RequestHeaders();
            // ContentLength must equal the number of bytes written below, or the header and body
            // disagree.
            hHeader.ContentLength = fileSize;
            hHeader.Add("Authorization", "Token " + objToken.token);
            hHeader.Add("Connection", "close");
            hHeader.Add("Cache-Control", "cache");
            // The header names the boundary without the leading hyphens that the delimiter lines
            // in the body add.
            hHeader.Add("Content-Type", "multipart/form-data;boundary=" + BOUNDARY);

            HttpClient httpclient = new HttpClient();
            httpclient.DefaultHeaders = hHeader;

            // Capacity is set to fileSize because GetBuffer returns the stream's backing array
            // rather than a trimmed copy. It yields exactly the body only when the writes fill
            // that capacity.
            MemoryStream ms = new MemoryStream(fileSize);
            ms.Write(transferContent, 0, transferContent.Length);
            // The counts for these ASCII-only strings use string length, which equals their UTF-8
            // byte count.
            ms.Write(Encoding.UTF8.GetBytes(fileInfoStr), 0, fileInfoStr.Length);
            ms.Write(tempCd, 0, tempCd.Length);
            ms.Write(Encoding.UTF8.GetBytes(tempCt + tempCf), 0, tempCt.Length + tempCf.Length);

            ms.Write(bytesFileContent, 0, fileLength);
            // The CRLF ends the file data and matches the extra 2 in fileSize, then the closing
            // boundary ends the body.
            ms.Write(Encoding.UTF8.GetBytes(CRLF + boundary), 0, CRLF.Length + boundary.Length);
            HttpContent hContent = HttpContent.Create(ms.GetBuffer());

            // The body is posted to the upload link, not to baseUrl.
            HttpResponseMessage response = httpclient.Post(url1, hContent);
            response.EnsureStatusIsSuccessful();
            Console.WriteLine(response.Content.ReadAsString());
        }



        /// <summary>
        /// 获取文件
        /// </summary>
        public static void GetFile()
        {
            HttpClient httpclient = new HttpClient();
            // The file path is passed in the p query parameter for a fixed repository, and the
            // reply is printed.
            string url = baseUrl + "repos/b3002561-c8cd-4cf8-a556-ec057953a997/file/?p=/share/请假审批表.doc";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;charset=utf-8;indent=4");
            httpclient.DefaultHeaders = header;

            HttpResponseMessage response = httpclient.Get(url);

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public static void DeleteFile()
        {
            HttpClient httpclient = new HttpClient();
            // Uses the same fixed URL as GetFile, sent with DELETE.
            string url = baseUrl + "repos/b3002561-c8cd-4cf8-a556-ec057953a997/file/?p=/share/请假审批表.doc";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;charset=utf-8;indent=4");
            httpclient.DefaultHeaders = header;

            HttpResponseMessage response = httpclient.Delete(url);

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);
        }
        #endregion

        #region 文件夹操作

        /// <summary>
        /// 创建文件夹
        /// </summary>
        public static void CreateDirectory()
        {
            HttpClient httpclient = new HttpClient();
            string url = baseUrl + "repos/b3002561-c8cd-4cf8-a556-ec057953a997/dir/?p=/newdir";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;charset=utf-8;indent=4");
            httpclient.DefaultHeaders = header;

            // The form body operation=mkdir tells the dir/ endpoint to create the directory named
            // by p.
            HttpResponseMessage response = httpclient.Post(url, HttpContent.Create("operation=mkdir", Encoding.UTF8, "application/x-www-form-urlencoded"));

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        public static void DeleteDirectory()
        {
            HttpClient httpclient = new HttpClient();
            // Uses the same URL as CreateDirectory; DELETE removes that directory.
            string url = baseUrl + "repos/b3002561-c8cd-4cf8-a556-ec057953a997/dir/?p=/newdir";
            RequestHeaders header = new RequestHeaders();
            header.Add("Authorization", "Token " + objToken.token);
            header.Add("Accept", "application/json;charset=utf-8;indent=4");
            httpclient.DefaultHeaders = header;

            HttpResponseMessage response = httpclient.Delete(url);

            response.EnsureStatusIsSuccessful();
            string output = response.Content.ReadAsString();
            Console.WriteLine(output);
        }
        #endregion

        #region 20140809	 Library
        /// <summary>
        /// 查找文件
        /// </summary>
        public static bool SearchLibraries()
        {
            try
            {
                HttpClient httpclient = new HttpClient();
                // Searches for the fixed term "t". The reply is read, but only success or failure
                // is returned.
                string url = baseUrl + "search/?q=t";
                RequestHeaders header = new RequestHeaders();
                header.Add("Authorization", "Token " + objToken.token);
                header.Add("Accept", "application/json;indent=4");
                httpclient.DefaultHeaders = header;

                HttpResponseMessage response = httpclient.Get(url);

                response.EnsureStatusIsSuccessful();
                string output = response.Content.ReadAsString();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
