// Stand-in of the file server that CloudHelper talks to: the api2/ routes CloudHelper calls and
// the upload link, on http://127.0.0.1:PORT/, with all state in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace CloudServer
{
    public class Repo
    {
        public string Id, Name, Desc, Owner;
        public long Mtime;
        public Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public HashSet<string> Dirs = new HashSet<string>() { "/" };
    }

    public class FileServer
    {
        private static readonly Encoding Raw = Encoding.GetEncoding("ISO-8859-1");
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> uploadLinks = new Dictionary<string, string>();
        public readonly Dictionary<string, Repo> Repos = new Dictionary<string, Repo>();

        /// <summary>The server starts with one account, which owns one library.</summary>
        public FileServer(int port, string user, string password)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            accounts[user] = password;
            NewRepo(user, "My Library", "");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Run()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception) { try { Reply(ctx, 400, new { error_msg = "Bad request." }); } catch (Exception) { } }
            }
        }

        private Repo NewRepo(string owner, string name, string desc)
        {
            Repo repo = new Repo() { Id = Guid.NewGuid().ToString(), Name = name, Desc = desc, Owner = owner, Mtime = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
            Repos[repo.Id] = repo;
            return repo;
        }

        private void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            MemoryStream body = new MemoryStream();
            req.InputStream.CopyTo(body);
            Dictionary<string, string> form = Form(req.ContentType ?? "", body.ToArray());
            string p = HttpUtility.ParseQueryString(req.Url.Query)["p"];
            string host = req.Url.GetLeftPart(UriPartial.Authority);
            // "METHOD path", with the library, account or link id in the path replaced by *
            Match m = Regex.Match(req.Url.AbsolutePath, "^(/api2/repos/|/api2/accounts/|/upload-api/|/files/)([^/]+)(.*)$");
            string id = m.Success ? Uri.UnescapeDataString(m.Groups[2].Value) : null;
            string route = req.HttpMethod + " " + (m.Success ? m.Groups[1].Value + "*" + m.Groups[3].Value : req.Url.AbsolutePath);

            if (route == "GET /api2/ping/") { Reply(ctx, 200, "pong"); return; }
            if (route == "POST /api2/auth-token/")
            {
                string password;
                if (!accounts.TryGetValue(form["username"], out password) || password != form["password"])
                {
                    Reply(ctx, 400, new { non_field_errors = new[] { "Unable to login with provided credentials." } });
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                tokens[token] = form["username"];
                Reply(ctx, 200, new { token = token });
                return;
            }
            if (route == "POST /upload-api/*")
            {
                // the link itself is the right to upload
                string repoId;
                Repo target;
                if (!uploadLinks.TryGetValue(id, out repoId) || !Repos.TryGetValue(repoId, out target))
                {
                    Reply(ctx, 403, new { error_msg = "Access denied." });
                    return;
                }
                string dir = form["parent_dir"] == "" ? "/" : form["parent_dir"];
                target.Files[dir.TrimEnd('/') + "/" + form["filename"]] = Raw.GetBytes(form["file"]);
                Reply(ctx, 200, Guid.NewGuid().ToString("N"));
                return;
            }
            if (route == "GET /files/*/")
            {
                // the download link that the file route gives
                Repo target;
                byte[] data = null;
                if (Repos.TryGetValue(id, out target))
                    target.Files.TryGetValue(p, out data);
                Reply(ctx, data == null ? 404 : 200, data ?? (object)"File not found");
                return;
            }

            string auth = req.Headers["Authorization"] ?? "", user;
            if (!auth.StartsWith("Token ") || !tokens.TryGetValue(auth.Substring(6), out user))
            {
                Reply(ctx, 401, new { detail = auth == "" ? "Authentication credentials were not provided." : "Invalid token" });
                return;
            }
            Repo repo = null;
            if (route.Contains(" /api2/repos/*") && (!Repos.TryGetValue(id, out repo) || repo.Owner != user))
            {
                Reply(ctx, 404, new { error_msg = "Library not found." });
                return;
            }
            List<Repo> mine = Repos.Values.Where(r => r.Owner == user).ToList();
            switch (route)
            {
                case "GET /api2/auth/ping/":
                    Reply(ctx, 200, "pong");
                    break;
                case "GET /api2/accounts/":
                    Reply(ctx, 200, accounts.Keys.Select(a => new { email = a }));
                    break;
                case "GET /api2/account/info/":
                    Reply(ctx, 200, new { email = user, usage = mine.Sum(r => r.Files.Values.Sum(f => (long)f.Length)), total = -2 });
                    break;
                case "PUT /api2/accounts/*/":
                    bool created = !accounts.ContainsKey(id);
                    accounts[id] = form["password"];
                    Reply(ctx, created ? 201 : 200, "success");
                    break;
                case "DELETE /api2/accounts/*/":
                    Reply(ctx, accounts.Remove(id) ? 200 : 404, "success");
                    break;
                case "GET /api2/repos/":
                    // Every library is listed as rw and unencrypted here; the real server reports
                    // permission and encryption for each library.
                    Reply(ctx, 200, mine.Select(r => new
                    {
                        permission = "rw",
                        encrypted = false,
                        mtime = r.Mtime,
                        owner = r.Owner,
                        root = "0000000000000000000000000000000000000000",
                        id = r.Id,
                        size = r.Files.Values.Sum(f => (long)f.Length),
                        name = r.Name,
                        type = "repo",
                        @virtual = false,
                        desc = r.Desc
                    }));
                    break;
                case "POST /api2/repos/":
                    Repo added = NewRepo(user, form["name"], form["desc"]);
                    Reply(ctx, 200, new { repo_id = added.Id, repo_name = added.Name, email = user });
                    break;
                case "DELETE /api2/repos/*/":
                    Repos.Remove(id);
                    Reply(ctx, 200, "success");
                    break;
                case "GET /api2/repos/*/upload-link/":
                    string linkId = Guid.NewGuid().ToString();
                    uploadLinks[linkId] = repo.Id;
                    Reply(ctx, 200, host + "/upload-api/" + linkId);
                    break;
                case "GET /api2/repos/*/file/":
                    Reply(ctx, repo.Files.ContainsKey(p) ? 200 : 404, repo.Files.ContainsKey(p) ? Link(host, repo, p) : "File not found");
                    break;
                case "DELETE /api2/repos/*/file/":
                    repo.Files.Remove(p);
                    Reply(ctx, 200, "success");
                    break;
                case "PUT /api2/repos/*/file/shared-link/":
                    p = form["p"];
                    if (!repo.Files.ContainsKey(p))
                    {
                        Reply(ctx, 404, "File not found");
                        break;
                    }
                    ctx.Response.AddHeader("Location", Link(host, repo, p));
                    Reply(ctx, 201, "success");
                    break;
                case "POST /api2/repos/*/dir/":
                    // This stub ignores the body and creates the directory on any POST; the real
                    // server expects operation=mkdir in the form.
                    repo.Dirs.Add(p);
                    Reply(ctx, 201, "success");
                    break;
                case "DELETE /api2/repos/*/dir/":
                    repo.Dirs.RemoveWhere(d => d == p || d.StartsWith(p + "/"));
                    foreach (string f in repo.Files.Keys.Where(f => f.StartsWith(p + "/")).ToList())
                        repo.Files.Remove(f);
                    Reply(ctx, 200, "success");
                    break;
                case "GET /api2/search/":
                    string q = HttpUtility.ParseQueryString(req.Url.Query)["q"];
                    var results = mine.SelectMany(r => r.Files.Where(f => Path.GetFileName(f.Key).Contains(q))
                        .Select(f => new { repo_id = r.Id, name = Path.GetFileName(f.Key), fullpath = f.Key, size = f.Value.Length })).ToList();
                    Reply(ctx, 200, new { results = results, total = results.Count, has_more = false });
                    break;
                default:
                    Reply(ctx, 404, new { detail = "Not found." });
                    break;
            }
        }

        private static string Link(string host, Repo repo, string path)
        {
            return host + "/files/" + repo.Id + "/?p=" + Uri.EscapeDataString(path);
        }

        /// <summary>The fields of a multipart, JSON or url-encoded body; a file part's bytes are kept one char per byte.</summary>
        private static Dictionary<string, string> Form(string type, byte[] body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            if (type.StartsWith("application/json"))
            {
                foreach (KeyValuePair<string, object> kv in new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(body)))
                    form[kv.Key] = Convert.ToString(kv.Value);
            }
            else if (type.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9);
                foreach (string part in Raw.GetString(body).Split(new[] { boundary }, StringSplitOptions.None))
                {
                    int end = part.IndexOf("\r\n\r\n");
                    if (end < 0)
                        continue;
                    Match m = Regex.Match(Encoding.UTF8.GetString(Raw.GetBytes(part.Substring(0, end))), "name=\"([^\"]*)\"(;\\s*filename=\"([^\"]*)\")?");
                    string value = part.Substring(end + 4, part.Length - end - 6);
                    if (m.Groups[3].Success)
                        form["filename"] = m.Groups[3].Value;
                    form[m.Groups[1].Value] = m.Groups[3].Success ? value : Encoding.UTF8.GetString(Raw.GetBytes(value));
                }
            }
            else
            {
                NameValueCollection fields = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                foreach (string key in fields.AllKeys.Where(k => k != null))
                    form[key] = fields[key];
            }
            return form;
        }

        private static void Reply(HttpListenerContext ctx, int status, object answer)
        {
            byte[] bytes = answer as byte[] ?? Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(answer));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = answer is byte[] ? "application/octet-stream" : "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
