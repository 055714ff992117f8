// Stand-in for the game's backend server: HTTP on 127.0.0.1 only, keeping users, inventories, races and PVP entries in memory and answering in the shape the Operation* response classes parse.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server
    {
        // OperationStatus flags of the game: OK = operation data present, UserDataOnly = only the user data came back.
        const int OK = 1, UserDataOnly = 2;
        // BackendPVPStatus.Playing and BackendRaceStatus.Finished.
        const int PvpPlaying = 2, RaceFinished = 0;

        class User { public string GUID, InstallID, PlayerName, GameCenterId, Inventory; public int Segment; }
        class Race { public string Owner; public JsonObject Data; }
        class Pvp { public int Id, Retries, Result, Status; public string UserGUID; public long OpponentRaceId; public long? RaceId; }

        readonly object sync = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly List<Race> races = new List<Race>();
        readonly List<Pvp> pvps = new List<Pvp>();
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly string[] Operations = { "getinventory", "saveinventory", "updateinventory", "updateinstallguid", "saverace", "getrace", "getfastestrace", "getpvp", "getpvpchallenge", "updatepvp" };
        HttpListener listener;

        /// <summary>Base URL the server listens on, e.g. "http://127.0.0.1:5080"; null when stopped.</summary>
        public string Url { get; private set; }

        /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port. Returns the base URL.</summary>
        public string Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { l.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { continue; }
                listener = l;
                Url = "http://127.0.0.1:" + p;
                Task.Run(Loop);
                return Url;
            }
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Close();
            listener = null;
            Url = null;
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Loop()
        {
            var l = listener;
            while (l.IsListening)
            {
                HttpListenerContext context;
                try { context = await l.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            int httpStatus = 200;
            JsonObject reply;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                string name = context.Request.Url.AbsolutePath.TrimEnd('/');
                name = name.Substring(name.LastIndexOf('/') + 1).ToLowerInvariant();
                var request = (JsonNode.Parse(body) as JsonObject) ?? throw new FormatException("body is not a JSON object");
                lock (sync)
                    reply = Handle(name, request);
                if (reply == null) { httpStatus = 404; reply = Error(404, "Unknown operation '" + name + "'"); }
            }
            catch (Exception e) when (e is FormatException || e is System.Text.Json.JsonException || e is InvalidOperationException)
            {
                httpStatus = 400;
                reply = Error(400, "Bad request: " + e.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(JsonOptions));
            try
            {
                context.Response.StatusCode = httpStatus;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        static JsonObject Error(int status, string message)
        {
            return new JsonObject { ["Status"] = status, ["Message"] = message, ["OperationStatus"] = 0 };
        }

        /// <summary>One operation; null for an unknown path.</summary>
        JsonObject Handle(string name, JsonObject request)
        {
            if (!Operations.Contains(name)) return null;
            User user = Login(request["UserData"] as JsonObject ?? new JsonObject());
            JsonObject data = request["OperationData"] as JsonObject ?? new JsonObject();
            JsonObject result = null;
            switch (name)
            {
                case "getinventory":
                    if (user.Inventory != null) result = new JsonObject { ["inventory"] = user.Inventory };
                    break;
                case "saveinventory":           // this install takes the account over with its inventory
                    user.Inventory = Str(data, "InventoryJson");
                    user.InstallID = Str(Req(request), "InstallID");
                    return Reply(user, OK, null);
                case "updateinventory":         // only the install that owns the account may update it
                    if (user.InstallID != Str(Req(request), "InstallID"))
                        return Reply(user, UserDataOnly, null, "Install ID conflict, inventory not updated");
                    user.Inventory = Str(data, "InventoryJson");
                    return Reply(user, OK, null);
                case "updateinstallguid":
                    user.InstallID = Str(Req(request), "InstallID");
                    return Reply(user, OK, null);
                case "saverace":
                    AddRace(user, data["Race"] as JsonObject);
                    return Reply(user, OK, null);
                case "getrace":
                    long id = Num(data, "RaceId");
                    var race = races.FirstOrDefault(r => Num(r.Data, "Id") == id);
                    if (race != null) result = new JsonObject { ["Race"] = race.Data.DeepClone() };
                    break;
                case "getfastestrace":
                    var fastest = Finished(data).Where(r => Num(r.Data, "Time") > 0).OrderBy(r => Num(r.Data, "Time")).FirstOrDefault();
                    if (fastest != null) result = new JsonObject { ["Race"] = fastest.Data.DeepClone() };
                    break;
                case "getpvp":
                case "getpvpchallenge":
                    var opponent = Opponent(user, data);
                    if (opponent == null) break;
                    result = new JsonObject { ["Race"] = opponent.Data.DeepClone() };
                    if (name == "getpvp")
                    {
                        var pvp = new Pvp { Id = pvps.Count + 1, UserGUID = user.GUID, OpponentRaceId = Num(opponent.Data, "Id") };
                        pvps.Add(pvp);
                        result["PVPId"] = pvp.Id;
                    }
                    break;
                case "updatepvp":
                    var entry = pvps.FirstOrDefault(p => p.Id == Num(data, "PVPId") && p.UserGUID == user.GUID);
                    if (entry == null)
                        return Reply(user, UserDataOnly, null, "Unknown PVP id");
                    entry.Retries = (int)Num(data, "Retries");
                    entry.Result = (int)Num(data, "Result");
                    entry.Status = (int)Num(data, "Status");
                    if (entry.Status == PvpPlaying && data["Race"] is JsonObject pvpRace && !string.IsNullOrEmpty(Str(pvpRace, "RaceData")))
                        entry.RaceId = Num(AddRace(user, pvpRace).Data, "Id");
                    return Reply(user, OK, null);
                default:
                    return null;
            }
            return result != null ? Reply(user, OK, result) : Reply(user, UserDataOnly, null, "No data");
        }

        static JsonObject Req(JsonObject request) { return request["UserData"] as JsonObject ?? new JsonObject(); }

        /// <summary>Finds the user by GUID, else by GameCenterId, else registers a new one; then takes over name, segment and Game Center id.</summary>
        User Login(JsonObject login)
        {
            string guid = Str(login, "GUID"), gameCenterId = Str(login, "GameCenterId");
            User user;
            if (string.IsNullOrEmpty(guid) || !users.TryGetValue(guid, out user))
            {
                user = string.IsNullOrEmpty(gameCenterId) ? null : users.Values.FirstOrDefault(u => u.GameCenterId == gameCenterId);
                if (user == null)
                {
                    user = new User { GUID = Guid.NewGuid().ToString(), InstallID = Str(login, "InstallID") };
                    users[user.GUID] = user;
                }
            }
            if (!string.IsNullOrEmpty(Str(login, "PlayerName"))) user.PlayerName = Str(login, "PlayerName");
            if (!string.IsNullOrEmpty(gameCenterId)) user.GameCenterId = gameCenterId;
            user.Segment = (int)Num(login, "Segment");
            return user;
        }

        Race AddRace(User user, JsonObject data)
        {
            var race = new Race { Owner = user.GUID, Data = (JsonObject)(data ?? new JsonObject()).DeepClone() };
            race.Data["Id"] = races.Count + 1L;
            if (string.IsNullOrEmpty(Str(race.Data, "UserName"))) race.Data["UserName"] = user.PlayerName ?? "";
            races.Add(race);
            return race;
        }

        IEnumerable<Race> Finished(JsonObject data)
        {
            return races.Where(r => Num(r.Data, "Track") == Num(data, "Track") && Num(r.Data, "TrackVersion") == Num(data, "TrackVersion")
                && Num(r.Data, "RaceStatus") == RaceFinished && !string.IsNullOrEmpty(Str(r.Data, "RaceData")));
        }

        /// <summary>Another player's finished race on the same track version, same sphere tier first, with the time closest to the one sent.</summary>
        Race Opponent(User user, JsonObject data)
        {
            long time = Num(data, "Time"), tier = Num(data, "SphereTier");
            return Finished(data).Where(r => r.Owner != user.GUID)
                .OrderBy(r => Num(r.Data, "SphereTier") == tier ? 0 : 1).ThenBy(r => Math.Abs(Num(r.Data, "Time") - time)).FirstOrDefault();
        }

        static JsonObject Reply(User user, int operationStatus, JsonObject operationData, string message = "OK")
        {
            var content = new JsonObject
            {
                ["UserData"] = new JsonObject
                {
                    ["GUID"] = user.GUID, ["InstallID"] = user.InstallID, ["PlayerName"] = user.PlayerName ?? "",
                    ["GameCenterId"] = user.GameCenterId ?? "", ["Segment"] = user.Segment
                }
            };
            if (operationData != null) content["OperationData"] = operationData;
            return new JsonObject { ["Status"] = 200, ["Message"] = message, ["OperationStatus"] = operationStatus, ["Content"] = content };
        }

        static string Str(JsonObject o, string key) { return o[key] is JsonValue v && v.TryGetValue(out string s) ? s : null; }

        static long Num(JsonObject o, string key)
        {
            if (!(o[key] is JsonValue v)) return 0;
            if (v.TryGetValue(out long l)) return l;
            if (v.TryGetValue(out double d)) return (long)d;
            return 0;
        }
    }

    public static class Program
    {
        /// <summary>Runs the server on the port given as first argument, else env var GAMESERVER_PORT, else 5080, until Ctrl+C.</summary>
        public static void Main(string[] args)
        {
            string portText = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAMESERVER_PORT");
            int port = string.IsNullOrEmpty(portText) ? 5080 : int.Parse(portText);
            var server = new Server();
            Console.WriteLine("Game server stand-in listening on " + server.Start(port) + " (set FENLANO_SERVER_URL to this)");
            var quit = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
            quit.Wait();
            server.Stop();
        }
    }
}
