// A plain stand-in of the game's server: answers the client's API commands over HTTP on 127.0.0.1 from a data file and in-memory users.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// The server. POST /{api} answers a command in the envelope that VELBEVEX.Network.NetworkManager
    /// reads ({"timestamp","message","error_id","data":{session values + the command's data}});
    /// GET /resource/{path} serves Data/resource/ (a folder as a zip, the bundle form that the engine
    /// stand-in reads); GET or POST /_test/state shows or changes the state (see Admin).
    /// </summary>
    public partial class Server
    {
        /// <summary>APIs answered without a known user.</summary>
        private static readonly string[] Open = { "gate/open", "user/entry", "user/login", "user/transfer_confirm", "user/transfer_get_url" };
        private static readonly JsonSerializerOptions Json = new() { IncludeFields = true };

        private readonly Dictionary<string, Func<JsonObject, Player, object>> handlers = new();
        private readonly object gate = new();
        private readonly string dataFile;
        private HttpListener listener;
        private JsonObject data;
        private Random rng;
        private long clockOffset;

        /// <param name="dataFile">The data file (null: Data/GameData.json beside the program).</param>
        /// <param name="port">The port; 0 takes a free one.</param>
        public Server(string dataFile = null, int port = 0)
        {
            this.dataFile = dataFile ?? DefaultDataFile;
            Port = port;
            foreach (var m in typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                var ps = m.GetParameters();
                if (m.ReturnType == typeof(object) && ps.Length == 2 && ps[0].ParameterType == typeof(JsonObject) && ps[1].ParameterType == typeof(Player))
                {
                    handlers[ApiNameOf(m.Name)] = m.CreateDelegate<Func<JsonObject, Player, object>>(this);
                }
            }
            Reset();
        }

        public static string DefaultDataFile => Path.Combine(AppContext.BaseDirectory, "Data", "GameData.json");

        public int Port { get; private set; }

        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        /// <summary>The users by uid.</summary>
        public Dictionary<string, Player> Users { get; } = new();

        /// <summary>The user of the last request that named one (or the last made).</summary>
        public Player Player { get; private set; }

        /// <summary>The server's clock, in unix seconds (Admin's advance_seconds moves it).</summary>
        public long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + clockOffset;

        /// <summary>The API names answered, by the client's rule (NetworkManager.ApiNameOf).</summary>
        public IEnumerable<string> Apis => handlers.Keys;

        public void Start()
        {
            if (Port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        /// <summary>
        /// The test hook (POST /_test/state takes the same JSON): "reset": true reloads the data file
        /// and forgets the users; "data": {key: value} sets those top-level keys of the data, an object
        /// into the object there key by key (e.g. {"server":{"maintenance":true}},
        /// {"server":{"errors":{"user/login":100000}}} and {"server":{"errors":{}}} to clear them,
        /// {"policy_revision":{"title":"New terms","url":"..."}}); "player": {field: value} sets fields of the current user;
        /// "advance_seconds": n moves the clock on. Answers the state: the data's "server" section, the
        /// clock and the users.
        /// </summary>
        public string Admin(string json)
        {
            lock (gate)
            {
                var a = string.IsNullOrWhiteSpace(json) ? new JsonObject() : JsonNode.Parse(json).AsObject();
                if ((bool?)a["reset"] == true) Reset();
                foreach (var kv in a["data"]?.AsObject() ?? new JsonObject())
                {
                    if (kv.Value is JsonObject part && data[kv.Key] is JsonObject had) foreach (var e in part) had[e.Key] = e.Value?.DeepClone();
                    else data[kv.Key] = kv.Value?.DeepClone();
                }
                if (a["player"] is JsonObject set && Player != null)
                {
                    var p = JsonSerializer.SerializeToNode(Player, Json).AsObject();
                    foreach (var kv in set) p[kv.Key] = kv.Value?.DeepClone();
                    var changed = p.Deserialize<Player>(Json);
                    Users[changed.uid ?? ""] = Player = changed;
                }
                clockOffset += (long?)a["advance_seconds"] ?? 0;
                return JsonSerializer.Serialize(new { server = data["server"], now = Now, current = Player?.uid, users = Users }, Json);
            }
        }

        /// <summary>The API name of a command class: UserEntry is "user/entry", CardSkillTreeBulkOpen "card/skill_tree_bulk_open".</summary>
        public static string ApiNameOf(string className)
        {
            var words = Regex.Split(className, "(?<=[a-z0-9])(?=[A-Z])");
            return words[0].ToLowerInvariant() + "/" + string.Join("_", words, 1, words.Length - 1).ToLowerInvariant();
        }

        private void Reset()
        {
            data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            var seed = (int?)ServerSettings["random_seed"];
            rng = seed.HasValue ? new Random(seed.Value) : new Random();
            Users.Clear();
            Player = null;
            clockOffset = 0;
        }

        private JsonObject ServerSettings => data["server"]?.AsObject() ?? new JsonObject();

        private async Task Loop()
        {
            var l = listener;
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            var path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Trim('/');
            var body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var type = "application/json";
            byte[] answer;
            try
            {
                if (path.StartsWith("resource/", StringComparison.OrdinalIgnoreCase))
                {
                    answer = Resource(path.Substring(9));
                    type = "application/octet-stream";
                }
                else if (path == "_test/state")
                {
                    answer = Encoding.UTF8.GetBytes(Admin(ctx.Request.HttpMethod == "POST" ? body : null));
                }
                else
                {
                    var delay = (int?)ServerSettings["delay_ms"] ?? 0;
                    if (delay > 0) Thread.Sleep(delay);
                    answer = Encoding.UTF8.GetBytes(Api(path, ctx.Request.HttpMethod == "POST" ? body : null));
                }
            }
            catch (Exception e)
            {
                answer = Encoding.UTF8.GetBytes(e.Message);
                type = "text/plain";
                ctx.Response.StatusCode = e is FileNotFoundException ? 404 : 500;
            }
            try
            {
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = answer.Length;
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Answers one API in the envelope. A refusal answers its error_id (level * 100000 + code) and
        /// message; an unknown API 200000, a body that is not JSON or a request the handler cannot read
        /// 200004 (Critical, ArgumentInvalidData), an unknown user 900002 (AccountNotFound); maintenance
        /// answers 500000 to every API; data.server.errors {api: error_id} answers that error.
        /// </summary>
        public string Api(string api, string body)
        {
            JsonObject d = null;
            var error = 0;
            var message = "";
            JsonNode extra = null;
            lock (gate)
            {
                try
                {
                    var r = (body == null ? null : JsonNode.Parse(body) as JsonObject) ?? throw Fail(2, 4, "A bad request.");
                    if ((bool?)ServerSettings["maintenance"] == true) throw new Refusal(500000, (string)ServerSettings["maintenance_message"] ?? "Under maintenance.");
                    if (ServerSettings["errors"]?[api] is JsonNode set) throw new Refusal((int)set, "An error set for the test.");
                    var hasHandler = handlers.TryGetValue(api, out var handler);
                    var fixedAnswer = data["static"]?[api];
                    if (!hasHandler && fixedAnswer == null) throw Fail(2, 0, "Unknown API: " + api);
                    Users.TryGetValue((string)r["user"]?["uid"] ?? "", out var p);
                    if (p == null && !Open.Contains(api)) throw Fail(9, 2, "The account was not found.");
                    Player = p ?? Player;
                    var result = hasHandler ? handler(r, p) : fixedAnswer.DeepClone();
                    d = result == null ? null : JsonSerializer.SerializeToNode(result, Json) as JsonObject;
                }
                catch (Refusal e)
                {
                    (error, message, extra) = (e.Id, e.Message, e.Data);
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    (error, message) = (200004, e.Message);
                }
            }
            d = error == 0 ? d ?? new JsonObject() : new JsonObject();
            foreach (var kv in extra?.AsObject() ?? new JsonObject()) d[kv.Key] = kv.Value?.DeepClone();
            foreach (var k in new[] { "sessionid", "shared_key", "uid", "pwd", "url_update" }) d.TryAdd(k, "");
            return new JsonObject { ["timestamp"] = Now, ["message"] = message, ["error_id"] = error, ["data"] = d }.ToJsonString();
        }

        /// <summary>
        /// A file under Data/resource/ (names matched without regard to case); a folder is sent as a
        /// zip of its files. data.server.errors {"resource/" + lower-case path: 1} answers 500.
        /// </summary>
        private byte[] Resource(string path)
        {
            var at = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dataFile)), "resource");
            lock (gate) if (ServerSettings["errors"]?["resource/" + path.ToLowerInvariant()] != null) throw new IOException("An error set for the test.");
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                at = Directory.Exists(at) ? Directory.EnumerateFileSystemEntries(at).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) : null;
                if (at == null || part == "..") throw new FileNotFoundException("Not found: " + path);
            }
            if (File.Exists(at)) return File.ReadAllBytes(at);
            var zip = new MemoryStream();
            ZipFile.CreateFromDirectory(at, zip);
            return zip.ToArray();
        }

        /// <summary>An error answer: level * 100000 + code, with the message shown to the player and data (url_update).</summary>
        private sealed class Refusal : Exception
        {
            public Refusal(int id, string message, JsonNode data = null) : base(message)
            {
                Id = id;
                Data = data;
            }

            public int Id { get; }

            public new JsonNode Data { get; }
        }

        private static Refusal Fail(int level, int code, string message) => new(level * 100000 + code, message);
    }
}
