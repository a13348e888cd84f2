// Stand-in for the web sign-in API (no game rules): accounts, SMS codes and announcements from data.json.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>
    /// HTTP on 127.0.0.1 under /api/: POST loginV2, sms/send, sms/verify (form fields), GET userwechat (bearer
    /// token), GET config/read?id=N. data.json "accounts": [{id, username, password, mobile, code, token, china_ok,
    /// avatarUrl, game_manager, game_tester}], "announcements": {"N": {title, content}}.
    /// </summary>
    public sealed class WebApi : IDisposable
    {
        private readonly JObject data;
        private readonly string gameServerHost;
        private readonly int gameServerPort;
        private HttpListener http;

        /// <summary>Port 0 takes a free port at Start.</summary>
        public WebApi(JObject data, int port, string gameServerHost, int gameServerPort)
        {
            this.data = data ?? new JObject();
            Port = port;
            this.gameServerHost = gameServerHost;
            this.gameServerPort = gameServerPort;
        }

        public int Port { get; private set; }

        public void Start()
        {
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            http.Start();
            new Thread(Listen) { IsBackground = true, Name = "WebApi" }.Start();
        }

        public void Dispose() => http?.Close();

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var form = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody && (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            string path = request.Url.AbsolutePath.StartsWith("/api/") ? request.Url.AbsolutePath.Substring(5) : "";
            string auth = request.Headers["Authorization"] ?? "";
            Console.WriteLine("web " + request.HttpMethod + " " + request.Url.AbsolutePath + " " + string.Join("&", form.AllKeys.Select(k => k + "=" + form[k])));

            (int status, string body) = Route(request.HttpMethod + " " + path, form, auth.StartsWith("Bearer ") ? auth.Substring(7) : null);
            var bytes = Encoding.UTF8.GetBytes(body);
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e) { Console.WriteLine("web: " + e.Message); }
        }

        private (int, string) Route(string route, NameValueCollection form, string token)
        {
            JObject account;
            switch (route)
            {
                case "POST loginV2":
                    account = Account(a => Text(a, "username") == form["username"] && Text(a, "password") == form["password"]);
                    return account != null ? (200, LoginBody(account)) : (401, Error("用户名或密码错误"));
                case "POST sms/send":
                    account = Account(a => Text(a, "mobile") == form["mobile"]);
                    return account != null ? (200, "{\"message\":\"ok\"}") : (404, Error("手机号未注册"));
                case "POST sms/verify":
                    account = Account(a => Text(a, "mobile") == form["mobile"] && Text(a, "code") == form["code"]);
                    return account != null ? (200, LoginBody(account)) : (401, Error("验证码错误"));
                case "GET userwechat":
                    account = token == null ? null : Account(a => Token(a) == token);
                    return account != null ? (200, UserBody(account)) : (401, Error("未登录"));
                case "GET config/read":
                    var announcement = (data["announcements"] as JObject)?[form["id"] ?? ""];
                    return (200, announcement?.ToString(Formatting.None) ?? "null");
                default:
                    return (404, Error("not found"));
            }
        }

        private JObject Account(Func<JObject, bool> match)
            => (data["accounts"] as JArray)?.OfType<JObject>().FirstOrDefault(match);

        private static string Text(JObject account, string field) => (string)account[field];

        private static string Token(JObject account) => Text(account, "token");

        private static string LoginBody(JObject account) => new JObject
        {
            ["data"] = new JObject { ["id"] = account["id"], ["attributes"] = new JObject { ["access_token"] = Token(account) } },
        }.ToString(Formatting.None);

        private string UserBody(JObject account) => new JObject
        {
            ["data"] = new JObject
            {
                ["attributes"] = new JObject
                {
                    ["server_url"] = gameServerHost,
                    ["server_id"] = gameServerPort.ToString(),
                    ["china_ok"] = account["china_ok"] ?? (JToken)1,
                    ["username"] = account["username"],
                    ["avatarUrl"] = account["avatarUrl"] ?? (JToken)"",
                    ["game_manager"] = account["game_manager"] ?? (JToken)false,
                    ["game_tester"] = account["game_tester"] ?? (JToken)false,
                },
            },
        }.ToString(Formatting.None);

        private static string Error(string message) => new JObject { ["error"] = message }.ToString(Formatting.None);
    }
}
