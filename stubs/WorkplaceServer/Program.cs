// Stand-in for the Workplace cloud service's client API server, the server that CalrofenClientApi talks to.
// POST <prefix>/clientapi/<command> with form or multipart fields (header X-Native-Protocol-Version required, else 400)
// answers {"result":...} or {"error":{"errorCode":..,"parameters":[..]}} (HTTP 200), file:data answers the stored bytes
// as an attachment; GET <prefix>/download/<fileId>/<name> answers the stored bytes. Commands other than user:login,
// device:getlogintoken and device:login need the JSESSIONID cookie set at login (else error "userUnknown").
// Users, folders, files, links and sessions are kept in memory, starting from this built-in seed:
//   1 anna@example.com / anna-pass (user name "anna")
//   2 ben@example.com / ben-pass, second factor: two-factor code 123456
//   3 team-a and 4 team-b (a guest) share the login team@example.com / team-pass: the answer is chooseUser with both
//     as teams; the second login sends userid = "team-a", "team-b" or the numeric id
//   5 eve@example.com / eve-pass lives under /eu/clientapi: a login at /clientapi answers redirect "/eu/clientapi"
//   Desktop agent devices: Client Id "rc-100" for anna@example.com with authorization key "agent-key-1", "rc-200" for
//     eve@example.com with "agent-key-2"; passhash = lowercase hex HMAC-SHA256 of the token keyed with the key (UTF-8)
//   Projects: 1 "Marketing" > 2 "Campaigns" > 3 "plan.txt"; 4 "Archive" (read-only) > 5 "old.txt".
// A file's fileLink is its team link, http://127.0.0.1:<port>/file/<id>, or its public link while one is enabled.
// Start: mono WorkplaceServer.exe <port> [host name]   (127.0.0.1 only; runs until standard input closes or Ctrl+C)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WorkplaceServer
{
    public static class Program
    {
        private const string AttachmentsProject = "Outlook Attachments";
        private static readonly object Gate = new object();
        private static readonly List<User> Users = new List<User>();
        private static readonly Dictionary<long, Node> Nodes = new Dictionary<long, Node>();
        private static readonly Dictionary<string, User> Sessions = new Dictionary<string, User>();
        private static readonly HashSet<string> Tokens = new HashSet<string>();
        private static readonly (string ClientId, string Login, string Key)[] Devices =
            { ("rc-100", "anna@example.com", "agent-key-1"), ("rc-200", "eve@example.com", "agent-key-2") };
        private static readonly byte[] CrLfCrLf = { 13, 10, 13, 10 };
        private static long nextId = 1, requestId;
        private static string address;

        private class User { public int Id; public string Login, UserName, Password, FullName, Team, TwoFaCode, Home = "/clientapi"; public bool Guest; }

        private class Node { public long Id, Parent; public string Name; public bool Folder, ReadOnly; public byte[] Data; public DateTime Time = DateTime.UtcNow; public User ChangedBy; public Link Link; }

        private class Link
        {
            public string Url, Password, DownloadMode = "original", ShareOption = "VIEW_DOWNLOAD";
            public DateTime Created = DateTime.UtcNow;
            public DateTime? Expires;
            public bool Direct, Upload, EmailValidation;
            public long AccessCountExpire = -1;
            public long? UploadLimit;
        }

        private class ApiError : Exception
        {
            public ApiError(string code, params string[] parameters) : base(code) { Code = code; Parameters = parameters; }
            public string Code { get; }
            public string[] Parameters { get; }
        }

        public static void Main(string[] args)
        {
            Seed();
            var listener = new HttpListener();
            address = $"http://127.0.0.1:{int.Parse(args[0])}";
            listener.Prefixes.Add(address + "/");
            // A host name given as well (one that /etc/hosts points at this machine) is answered too, for a TLS front on 443.
            foreach (var host in args.Skip(1)) listener.Prefixes.Add($"http://{host}:{args[0]}/");
            listener.Start();
            Console.WriteLine($"Workplace client API stand-in listening on http://127.0.0.1:{args[0]}/clientapi/");
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Serve(context));
                    }
                }
                catch (Exception) when (!listener.IsListening) { }
            }) { IsBackground = true }.Start();
            while (Console.In.ReadLine() != null) { }
            listener.Stop();
        }

        private static void Seed()
        {
            Users.Add(new User { Id = 1, Login = "anna@example.com", UserName = "anna", Password = "anna-pass", FullName = "Anna Berg", Team = "Calrofen Demo" });
            Users.Add(new User { Id = 2, Login = "ben@example.com", UserName = "ben", Password = "ben-pass", FullName = "Ben Carter", Team = "Calrofen Demo", TwoFaCode = "123456" });
            Users.Add(new User { Id = 3, Login = "team@example.com", UserName = "team-a", Password = "team-pass", FullName = "Tess Nolan", Team = "Team A" });
            Users.Add(new User { Id = 4, Login = "team@example.com", UserName = "team-b", Password = "team-pass", FullName = "Tess Nolan (guest)", Team = "Team B", Guest = true });
            Users.Add(new User { Id = 5, Login = "eve@example.com", UserName = "eve", Password = "eve-pass", FullName = "Eve Marsh", Team = "Calrofen EU", Home = "/eu/clientapi" });
            var campaigns = Add(Add(0, "Marketing", true, null, Users[0]).Id, "Campaigns", true, null, Users[0]);
            Add(campaigns.Id, "plan.txt", false, Encoding.UTF8.GetBytes("Campaign plan\n"), Users[0]);
            var archive = Add(0, "Archive", true, null, Users[0]);
            archive.ReadOnly = true;
            Add(archive.Id, "old.txt", false, Encoding.UTF8.GetBytes("Old notes\n"), Users[0]);
        }

        private static Node Add(long parent, string name, bool folder, byte[] data, User by)
        {
            var node = new Node { Id = nextId++, Parent = parent, Name = name, Folder = folder, Data = data, ChangedBy = by, ReadOnly = parent != 0 && Nodes[parent].ReadOnly };
            Nodes[node.Id] = node;
            return node;
        }

        private static void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                response.AddHeader("X-ReqId", Interlocked.Increment(ref requestId).ToString());
                var path = request.Url.AbsolutePath;
                var download = Regex.Match(path, @"/download/(\d{1,18})(/|$)");
                var command = Regex.Match(path, @"^(.*/clientapi)/([^/]+)$");
                if (download.Success && request.HttpMethod == "GET")
                {
                    Node file = null;
                    int status;
                    lock (Gate)
                    {
                        status = SessionUser(request) == null ? 403 : Nodes.TryGetValue(long.Parse(download.Groups[1].Value), out file) && !file.Folder ? 200 : 404;
                    }

                    Send(response, status, status == 200 ? file.Data : Encoding.UTF8.GetBytes(status == 403 ? "Not logged in" : "Not found"), "application/octet-stream");
                    return;
                }

                if (!command.Success || request.HttpMethod != "POST" || request.Headers["X-Native-Protocol-Version"] == null)
                {
                    Send(response, command.Success ? 400 : 404, Encoding.UTF8.GetBytes("Bad request"), "text/plain");
                    return;
                }

                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var data = ParseBody(body.ToArray(), request.ContentType ?? "", fields);
                JObject json;
                try
                {
                    object result;
                    lock (Gate)
                    {
                        result = Run(command.Groups[2].Value, command.Groups[1].Value, fields, data, request, response);
                    }

                    if (result is Node file)
                    {
                        response.AddHeader("Content-Disposition", $"attachment; filename=\"{Regex.Replace(file.Name, "[^ -~]|\"", "_")}\"");
                        Send(response, 200, file.Data, "application/octet-stream");
                        return;
                    }

                    json = new JObject { ["result"] = (JToken)result };
                }
                catch (Exception e)
                {
                    var error = e as ApiError ?? new ApiError("internalServerError");
                    json = new JObject { ["error"] = new JObject { ["errorCode"] = error.Code, ["parameters"] = new JArray(error.Parameters) } };
                }

                Send(response, 200, Encoding.UTF8.GetBytes(json.ToString(Formatting.None)), "application/json; charset=utf-8");
            }
            catch (Exception e)
            {
                // ObjectDisposedException: the listener already answered (Mono answers 411 itself to a POST without length).
                if (e is ObjectDisposedException) return;
                Console.Error.WriteLine(e);
                try { Send(response, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain"); } catch (Exception) { }
            }
        }

        private static void Send(HttpListenerResponse response, int status, byte[] body, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static object Run(string command, string prefix, Dictionary<string, string> fields, byte[] data, HttpListenerRequest request, HttpListenerResponse response)
        {
            string Field(string key) => fields.TryGetValue(key, out var value) && !string.IsNullOrWhiteSpace(value) ? value : throw new ApiError("missingParameter", key);
            switch (command)
            {
                case "user:login":
                {
                    var login = Field("username");
                    var password = Field("password");
                    Field("clientType");
                    Field("clientVersion");
                    var matches = Users.Where(u => (Same(u.Login, login) || Same(u.UserName, login) || u.Id.ToString() == login) && u.Password == password).ToList();
                    if (matches.Count == 0) return LoginAnswer(false, "incorrectCredentials");
                    if (matches.Count == 1) return LogIn(matches[0], prefix, true, fields, request, response);
                    var answer = LoginAnswer(false, "chooseUser");
                    answer["teams"] = new JArray(matches.Select(u => new JObject
                    {
                        ["id"] = u.Id, ["name"] = u.Team, ["email"] = u.Login, ["username"] = u.UserName, ["isValidated"] = true, ["fullname"] = u.FullName
                    }));
                    return answer;
                }
                case "device:getlogintoken":
                {
                    var token = Guid.NewGuid().ToString("N");
                    Tokens.Add(token);
                    return new JObject { ["token"] = token };
                }
                case "device:login":
                {
                    var clientId = Field("rcid");
                    var login = Field("userid");
                    var hash = Field("passhash");
                    Field("clientType");
                    Field("clientVersion");
                    var device = Devices.FirstOrDefault(d => d.ClientId == clientId && Same(d.Login, login));
                    if (device.ClientId == null) return LoginAnswer(false, "deviceIsDeleted");
                    var token = Tokens.FirstOrDefault(t => Same(KeyHash(t, device.Key), hash));
                    if (token == null) return LoginAnswer(false, "incorrectCredentials");
                    Tokens.Remove(token);
                    return LogIn(Users.First(u => Same(u.Login, device.Login)), prefix, false, fields, request, response);
                }
            }

            var user = SessionUser(request) ?? throw new ApiError("userUnknown");
            switch (command)
            {
                case "user:list":
                    return new JArray(Users.Select(u => new JObject
                    {
                        ["id"] = u.Id, ["username"] = u.UserName, ["fullname"] = u.FullName, ["email"] = u.Login, ["teamGuest"] = u.Guest
                    }));
                case "project:list":
                    return new JArray(Nodes.Values.Where(n => n.Parent == 0).Select(FileJson));
                case "file:list":
                    return new JArray(Children(Folder(Field("folderId"))).Select(FileJson));
                case "file:info":
                    return FileJson(Get(Field("fileId")));
                case "file:newFolder":
                {
                    var parent = Folder(Field("folderId"));
                    var name = Field("name");
                    if (parent.ReadOnly) throw new ApiError("permissionDenied");
                    if (Child(parent, name) != null) throw new ApiError("operationFailed", name);
                    return FileJson(Add(parent.Id, name, true, null, user));
                }
                case "file:upload":
                case "outlook:addattachment":
                {
                    var name = Field("fileName");
                    if (data == null) throw new ApiError("missingParameter", "partData");
                    Node folder;
                    if (command == "file:upload")
                    {
                        folder = Folder(Field("folderId"));
                        if (folder.ReadOnly) throw new ApiError("cannotUploadToFolder");
                    }
                    else
                    {
                        // Attachments go to a folder named after the mail: a new numbered one when createIndexedFolder is true
                        // (the mail's first attachment), else the latest folder of that name or its numbered ones.
                        var root = Nodes.Values.FirstOrDefault(n => n.Parent == 0 && n.Name == AttachmentsProject) ?? Add(0, AttachmentsProject, true, null, user);
                        var folderName = Field("folderName");
                        var indexed = fields.TryGetValue("createIndexedFolder", out var value) && value == "true";
                        var mailFolder = new Regex("^" + Regex.Escape(folderName) + @"( \(\d+\))?$", RegexOptions.IgnoreCase);
                        folder = (indexed ? null : Children(root).Where(n => n.Folder && mailFolder.IsMatch(n.Name)).OrderBy(n => n.Id).LastOrDefault())
                            ?? Add(root.Id, Unique(root, folderName, false), true, null, user);
                    }

                    var existing = Child(folder, name);
                    if (existing != null)
                    {
                        fields.TryGetValue("makeUnique", out var makeUnique);
                        if (makeUnique == "true" || command != "file:upload")
                        {
                            name = Unique(folder, name, true);
                            existing = null;
                        }
                        else if (makeUnique != "false") throw new ApiError("fileUploadConflict", name);
                        else if (existing.Folder) throw new ApiError("notFile", name);
                    }

                    var file = existing ?? Add(folder.Id, name, false, null, user);
                    file.Data = data;
                    file.Time = DateTime.UtcNow;
                    file.ChangedBy = user;
                    return new JObject { ["file"] = FileJson(file) };
                }
                case "file:data":
                {
                    var file = Get(Field("fileID"));
                    return file.Folder ? throw new ApiError("notFile") : file;
                }
                case "link:list":
                {
                    var file = Get(Field("fileID"));
                    return file.Link == null ? new JArray() : new JArray(LinkJson(file));
                }
                case "outlook:linkenable":
                {
                    var file = Get(Field("fileID"));
                    if (user.Guest) throw new ApiError("publicShareNotEnabledForUser");
                    if (file.Link != null) throw new ApiError("publicShareAlreadyEnabled");
                    file.Link = new Link { Url = $"http://{request.Url.Authority}/link/{Guid.NewGuid():N}" };
                    SetLink(file.Link, fields, "password", "downloadMode", "uploadEnabled", "directLink", "durationTime");
                    return LinkJson(file);
                }
                case "outlook:linkmodify":
                {
                    var file = Get(Field("fileID"));
                    if (file.Link == null) throw new ApiError("publicShareNotEnabled");
                    if (fields.TryGetValue("clearPassword", out var clear) && clear == "true") file.Link.Password = null;
                    SetLink(file.Link, fields, "setPassword", "setDownloadMode", "setUploadEnabled", "setDirectLink", "setDurationTime");
                    return LinkJson(file);
                }
                case "link:disable":
                {
                    var file = Get(Field("fileID"));
                    if (file.Link == null) throw new ApiError("publicShareNotEnabled");
                    file.Link = null;
                    return new JValue(true);
                }
                case "outlook:supportinfo":
                {
                    var userId = Field("userid");
                    var owner = Users.FirstOrDefault(u => u.Id.ToString() == userId) ?? throw new ApiError("userUnknown", userId);
                    return new JObject
                    {
                        ["supportOwnerWebsite"] = "https://workplace.example",
                        ["supportPartnerName"] = owner.Team + " Support",
                        ["supportPartnerEmail"] = "support@" + owner.Team.ToLowerInvariant().Replace(' ', '-') + ".example",
                        ["supportPartnerPhone"] = "+1 555 01" + owner.Id.ToString("00"),
                        ["supportPartnerWebsite"] = "https://" + owner.Team.ToLowerInvariant().Replace(' ', '-') + ".example"
                    };
                }
            }

            throw new ApiError("operationFailed", command);
        }

        private static JObject LoginAnswer(bool success, string code) => new JObject { ["loginResult"] = success, ["loginResultCode"] = code };

        /// <summary>Redirects a user whose home is another prefix, asks for the second factor, else opens a session.</summary>
        private static JObject LogIn(User user, string prefix, bool checkSecondFactor, Dictionary<string, string> fields, HttpListenerRequest request, HttpListenerResponse response)
        {
            if (user.Home != prefix)
            {
                var redirect = LoginAnswer(false, "redirect");
                redirect["redirect"] = user.Home;
                return redirect;
            }

            if (checkSecondFactor && user.TwoFaCode != null)
            {
                if (!fields.TryGetValue("twofacode", out var code)) return LoginAnswer(false, "twoFaCodeRequired");
                if (code != user.TwoFaCode) return LoginAnswer(false, "twoFaCodeInvalid");
            }

            var sessionId = Guid.NewGuid().ToString("N");
            Sessions[sessionId] = user;
            response.AppendHeader("Set-Cookie", $"JSESSIONID={sessionId}; Path=/");
            var answer = LoginAnswer(true, "successfullyLoggedIn");
            answer["jsessionid"] = sessionId;
            answer["userID"] = user.Id;
            answer["capabilities"] = new JObject { ["outlook_webshares"] = "y" };
            answer["publicLinkViewUrl"] = $"http://{request.Url.Authority}/publiclink/[fileID]?s=[sessionId]&u=[userID]";
            return answer;
        }

        private static User SessionUser(HttpListenerRequest request)
        {
            var cookie = request.Cookies["JSESSIONID"];
            return cookie != null && Sessions.TryGetValue(cookie.Value, out var user) ? user : null;
        }

        private static string KeyHash(string token, string key)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(token))).Replace("-", "").ToLowerInvariant();
            }
        }

        private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        private static Node Get(string id) =>
            long.TryParse(id, out var key) && Nodes.TryGetValue(key, out var node) ? node : throw new ApiError("fileNotFound", id);

        private static Node Folder(string id) =>
            long.TryParse(id, out var key) && Nodes.TryGetValue(key, out var node)
                ? node.Folder ? node : throw new ApiError("notFolder", id)
                : throw new ApiError("folderNotFound", id);

        private static IEnumerable<Node> Children(Node parent) => Nodes.Values.Where(n => n.Parent == parent.Id);

        private static Node Child(Node parent, string name) => Children(parent).FirstOrDefault(n => Same(n.Name, name));

        /// <summary>"a.txt" becomes "a (1).txt", "a (2).txt"... until no entry of the folder has that name.</summary>
        private static string Unique(Node parent, string name, bool keepExtension)
        {
            var dot = keepExtension ? name.LastIndexOf('.') : -1;
            var stem = dot > 0 ? name.Substring(0, dot) : name;
            var extension = dot > 0 ? name.Substring(dot) : "";
            for (var i = 1; Child(parent, name) != null; i++)
            {
                name = $"{stem} ({i}){extension}";
            }

            return name;
        }

        private static void SetLink(Link link, Dictionary<string, string> fields, string password, string downloadMode, string upload, string direct, string duration)
        {
            void Set(string key, Action<string> set)
            {
                if (fields.TryGetValue(key, out var value) && value != "") set(value);
            }

            Set(password, v => link.Password = v);
            Set(downloadMode, v => link.DownloadMode = v);
            Set("shareOption", v => link.ShareOption = v);
            Set(upload, v => link.Upload = v == "true");
            Set(direct, v => link.Direct = v == "true");
            Set(duration, v => link.Expires = long.Parse(v) == long.MaxValue ? (DateTime?)null : DateTime.UtcNow.AddMilliseconds(long.Parse(v)));
            Set("accessCountExpire", v => link.AccessCountExpire = long.Parse(v));
            Set("fileUploadLimit", v => link.UploadLimit = long.Parse(v));
            Set("isEmailValidationEnabled", v => link.EmailValidation = v == "true");
        }

        private static long Unix(DateTime time) => new DateTimeOffset(time).ToUnixTimeSeconds();

        private static JObject FileJson(Node n) => new JObject
        {
            ["id"] = n.Id, ["name"] = n.Name, ["folder"] = n.Folder, ["time"] = Unix(n.Time), ["online"] = true, ["rcID"] = 0,
            ["size"] = n.Data?.Length ?? 0, ["filecount"] = Children(n).Count(), ["fileLink"] = n.Link?.Url ?? $"{address}/file/{n.Id}", ["isPublicLink"] = n.Link != null,
            ["isLinkable"] = true, ["isShareable"] = true, ["parentFolderID"] = n.Parent, ["changedByUserName"] = n.ChangedBy.FullName,
            ["changedByUserId"] = n.ChangedBy.Id, ["publicLinkDetails"] = n.Link == null ? null : LinkJson(n), ["isArchived"] = false,
            ["thumbnailUrl"] = n.Folder ? null : $"download/{n.Id}/{Uri.EscapeDataString(n.Name)}", ["publicDownloadableAsPdf"] = false,
            ["canUpload"] = n.Folder && !n.ReadOnly, ["permissions"] = n.ReadOnly ? "viewOnly" : "owner"
        };

        private static JObject LinkJson(Node n) => new JObject
        {
            ["fileID"] = n.Id, ["fileLink"] = n.Link.Url, ["createTime"] = Unix(n.Link.Created), ["isDirectLink"] = n.Link.Direct,
            ["isPasswordProtected"] = n.Link.Password != null, ["password"] = n.Link.Password, ["accessCount"] = 0,
            ["accessCountExpire"] = n.Link.AccessCountExpire, ["downloadMode"] = n.Link.DownloadMode, ["uploadEnabled"] = n.Link.Upload,
            ["fileUploadLimit"] = n.Link.UploadLimit, ["expirationTime"] = n.Link.Expires == null ? (long?)null : Unix(n.Link.Expires.Value),
            ["isDisabled"] = false, ["shareOption"] = n.Link.ShareOption, ["emailValidation"] = n.Link.EmailValidation
        };

        /// <summary>Reads a form-urlencoded body into fields, or a multipart one: fields, and the "partData" bytes returned.</summary>
        private static byte[] ParseBody(byte[] body, string contentType, Dictionary<string, string> fields)
        {
            var boundary = Regex.Match(contentType, "boundary=\"?([^\";]+)\"?");
            if (!contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) || !boundary.Success)
            {
                foreach (var pair in Encoding.UTF8.GetString(body).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var keyValue = pair.Split(new[] { '=' }, 2);
                    fields[Decode(keyValue[0])] = keyValue.Length > 1 ? Decode(keyValue[1]) : "";
                }

                return null;
            }

            byte[] data = null;
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
            var position = IndexOf(body, delimiter, 0);
            while (position >= 0 && position + delimiter.Length + 2 <= body.Length && body[position + delimiter.Length] != '-')
            {
                var start = position + delimiter.Length + 2;
                var headerEnd = IndexOf(body, CrLfCrLf, start);
                var next = headerEnd < 0 ? -1 : IndexOf(body, delimiter, headerEnd);
                if (next < 0) break;
                var headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                var name = Regex.Match(headers, "; *name=\"?([^\";\r\n]*)", RegexOptions.IgnoreCase).Groups[1].Value;
                var value = new byte[next - 2 - (headerEnd + 4)];
                Array.Copy(body, headerEnd + 4, value, 0, value.Length);
                if (name == "partData") data = value;
                else fields[name] = Encoding.UTF8.GetString(value);
                position = next;
            }

            return data;
        }

        private static string Decode(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        private static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (var i = from; i <= haystack.Length - needle.Length; i++)
            {
                var j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                {
                    j++;
                }

                if (j == needle.Length) return i;
            }

            return -1;
        }
    }
}
