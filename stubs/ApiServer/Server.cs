// Stand-in for the launcher's web server: login with tokens, events with the user's subscription,
// avatars, the game catalogue, and files (each game folder served as a zip). HttpListener on
// 127.0.0.1, the port from settings.json, everything read from the data folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    public class Server
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, JObject> _tokens = new ConcurrentDictionary<string, JObject>();
        private readonly string _data;
        private readonly string _baseUrl;

        public Server(string dataFolder, int port)
        {
            _data = Path.GetFullPath(dataFolder);
            _baseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(_baseUrl);
        }

        public static int ConfiguredPort() =>
            (int)JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")))["port"];

        public static void Main(string[] args)
        {
            var server = new Server(args.Length > 0 ? args[0] : "data", ConfiguredPort());
            server.Start();
            Console.WriteLine("Server stand-in on " + server._baseUrl + " with " + server._data);
            Task.Delay(-1).Wait();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Answer(context));
                }
            });
        }

        public void Stop() => _listener.Close();

        private JArray Read(string name) => JArray.Parse(File.ReadAllText(Path.Combine(_data, name)));

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath.TrimStart('/');
            try
            {
                if (path == "api/login" && request.HttpMethod == "POST")
                {
                    var login = JObject.Parse(new StreamReader(request.InputStream).ReadToEnd());
                    var user = Read("users.json").OfType<JObject>().FirstOrDefault(u =>
                        (string)u["username"] == (string)login["username"] && (string)u["password"] == (string)login["password"]);
                    if (user == null) { Send(context, 403, "{\"message\":\"Wrong username or password\"}"); return; }
                    string token = Guid.NewGuid().ToString("N");
                    _tokens[token] = user;
                    Send(context, 200, new JObject
                    {
                        ["token"] = token, ["user_nicename"] = user["username"],
                        ["user_display_name"] = user["display_name"], ["user_email"] = user["email"]
                    }.ToString());
                }
                else if (path == "api/events")
                {
                    string auth = request.Headers["Authorization"] ?? "";
                    if (!auth.StartsWith("Bearer ") || !_tokens.TryGetValue(auth.Substring(7), out var user)) { Send(context, 401, "{}"); return; }
                    string id = (string)user["user_id"];
                    Send(context, 200, new JObject
                    {
                        ["subscription"] = new JArray(Read("subscriptions.json").Where(s => (string)s["user_id"] == id)),
                        ["events"] = new JArray(Read("events.json").Where(e => e["event_participant"].Any(p => (string)p == (string)user["username"])))
                    }.ToString());
                }
                else if (path.StartsWith("api/avatar/"))
                {
                    var user = Read("users.json").FirstOrDefault(u => (string)u["user_id"] == path.Substring("api/avatar/".Length));
                    if (user == null) { Send(context, 404, "{}"); return; }
                    Send(context, 200, new JObject { ["thumb"] = _baseUrl + "files/" + user["avatar"] }.ToString());
                }
                else if (path == "api/downloadGameData")
                {
                    Send(context, 200, File.ReadAllText(Path.Combine(_data, "catalogue.json")).Replace("{server}", _baseUrl));
                }
                else if (path.StartsWith("files/"))
                {
                    string file = Path.Combine(_data, path.Substring("files/".Length));
                    string folder = file.EndsWith(".zip") ? file.Substring(0, file.Length - 4) : null;
                    if (File.Exists(file)) Send(context, 200, File.ReadAllBytes(file));
                    else if (folder != null && Directory.Exists(folder)) Send(context, 200, Zip(folder));
                    else Send(context, 404, "not found");
                }
                else Send(context, 404, "not found");
            }
            catch (Exception e)
            {
                Send(context, 500, e.Message);
            }
        }

        private static byte[] Zip(string folder)
        {
            using var stream = new MemoryStream();
            ZipFile.CreateFromDirectory(folder, stream);
            return stream.ToArray();
        }

        private static void Send(HttpListenerContext context, int status, string text) => Send(context, status, Encoding.UTF8.GetBytes(text));

        private static void Send(HttpListenerContext context, int status, byte[] body)
        {
            var response = context.Response;
            response.StatusCode = status;
            response.ContentLength64 = body.Length;
            if (context.Request.HttpMethod != "HEAD") response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
