// Stand-in for the Photon client's connection: one JSON message a line over TCP to the relay in
// stubs/Server. A reader thread queues what arrives; it is handled on the main thread at the start
// of a frame, where the callbacks run. A frame waits for the answer to a connect, join, create or
// leave that is under way, so it arrives in the next frame, as a web request's does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using ExitGames.Client.Photon;
using Newtonsoft.Json.Linq;
using Photon.Realtime;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Photon.Pun
{
    public static partial class PhotonNetwork
    {
        static PhotonNetwork() { EngineHost.BeforeFrame += () => client?.Pump(); }
    }

    /// <summary>Values keep their .NET type on the wire: int, long, float, double, string, bool, byte, object[].</summary>
    public static class Wire
    {
        /// <summary>
        /// Photon also sends types such as short, Hashtable, Vector3 and typed arrays; here
        /// anything outside this list throws.
        /// </summary>
        public static JToken Encode(object value) => value switch
        {
            null => JValue.CreateNull(),
            int i => new JObject { ["i"] = i },
            long l => new JObject { ["l"] = l },
            byte y => new JObject { ["y"] = y },
            float f => new JObject { ["f"] = f },
            double d => new JObject { ["d"] = d },
            bool b => new JObject { ["b"] = b },
            string s => new JObject { ["s"] = s },
            object[] a => new JObject { ["a"] = new JArray(a.Select(Encode)) },
            _ => throw new ArgumentException("Photon cannot send " + value.GetType())
        };

        public static object Decode(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null) return null;
            var p = ((JObject)token).Properties().First();
            return p.Name switch
            {
                "i" => p.Value.Value<int>(),
                "l" => p.Value.Value<long>(),
                "y" => p.Value.Value<byte>(),
                "f" => p.Value.Value<float>(),
                "d" => p.Value.Value<double>(),
                "b" => p.Value.Value<bool>(),
                "s" => p.Value.Value<string>(),
                _ => ((JArray)p.Value).Select(Decode).ToArray()
            };
        }
    }

    internal class RelayClient
    {
        readonly ConcurrentQueue<JObject> inbox = new ConcurrentQueue<JObject>();
        readonly Dictionary<int, Photon.Realtime.Player> known = new Dictionary<int, Photon.Realtime.Player>();
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly string nick, userId;
        TcpClient tcp;
        StreamWriter writer;
        volatile bool closed;
        long lastPing = -1000;
        int viewCounter;
        int awaiting = 1;
        internal bool connected;
        internal bool busy => awaiting > 0;
        internal Room room;
        internal Photon.Realtime.Player local;
        internal int countOfPlayers, ping;

        internal RelayClient(string host, int port, string nick, string userId)
        {
            this.nick = nick;
            this.userId = userId;
            new Thread(() => Run(host, port)) { IsBackground = true }.Start();
        }

        void Run(string host, int port)
        {
            try
            {
                tcp = new TcpClient();
                tcp.Connect(host, port);
                var stream = tcp.GetStream();
                writer = new StreamWriter(stream) { AutoFlush = true };
                Send("hello", new Dictionary<string, object> { ["nick"] = nick, ["user"] = userId });
                var reader = new StreamReader(stream);
                string line;
                while (!closed && (line = reader.ReadLine()) != null) inbox.Enqueue(JObject.Parse(line));
            }
            catch (Exception e) { Debug.Log("relay connection: " + e.Message); }
            inbox.Enqueue(new JObject { ["op"] = "_closed" });
        }

        internal void Send(string op, Dictionary<string, object> data)
        {
            if (op == "join" || op == "joinRandom" || op == "create" || op == "leave") awaiting++;
            var message = new JObject { ["op"] = op };
            if (data != null)
                foreach (var kv in data)
                    message[kv.Key] = kv.Value is JToken t ? t : kv.Value is Dictionary<string, object> d ? new JObject(d.Select(e => new JProperty(e.Key, Wire.Encode(e.Value)))) : JToken.FromObject(kv.Value ?? "");
            try { lock (this) writer?.WriteLine(message.ToString(Newtonsoft.Json.Formatting.None)); }
            catch (Exception e) { Debug.Log("relay send: " + e.Message); }
        }

        internal void Send(string op, object value) => Send(op, new Dictionary<string, object> { ["value"] = value });

        internal void Close()
        {
            // Pump stops once closed is set, so a local Disconnect never raises OnDisconnected,
            // where PUN reports DisconnectByClientLogic.
            closed = true;
            connected = false;
            room = null;
            try { tcp?.Close(); } catch { }
        }

        internal int NextViewId() => local.ActorNumber * 1000 + ++viewCounter;

        internal Photon.Realtime.Player PlayerOf(int actor) => known.TryGetValue(actor, out var p) ? p : null;

        Photon.Realtime.Player Learn(JToken p)
        {
            int actor = p.Value<int>("actor");
            if (!known.TryGetValue(actor, out var player)) known[actor] = player = new Photon.Realtime.Player { ActorNumber = actor };
            player.NickName = p.Value<string>("nick");
            player.UserId = p.Value<string>("user");
            return player;
        }

        static Hashtable Props(JObject changes)
        {
            var table = new Hashtable();
            foreach (var p in changes.Properties()) table[p.Name] = Wire.Decode(p.Value);
            return table;
        }

        internal void Pump()
        {
            if (connected && clock.ElapsedMilliseconds - lastPing >= 1000)
            {
                lastPing = clock.ElapsedMilliseconds;
                Send("ping", new Dictionary<string, object> { ["t"] = lastPing });
            }
            var waited = Stopwatch.StartNew();
            // The wait is capped at 3 seconds a frame; an answer slower than that is handled in
            // whichever later frame it arrives.
            while (!closed && awaiting > 0 && waited.ElapsedMilliseconds < 3000)
            {
                if (inbox.TryDequeue(out var m)) Handle(m);
                else Thread.Sleep(1);
            }
            while (!closed && inbox.TryDequeue(out var m)) Handle(m);
        }

        void Handle(JObject m)
        {
            switch (m.Value<string>("op"))
            {
                case "welcome":
                    awaiting--;
                    connected = true;
                    local = Learn(m["player"]);
                    PhotonNetwork.Callback<IConnectionCallbacks>(c => c.OnConnectedToMaster());
                    break;
                case "stats": countOfPlayers = m.Value<int>("count"); break;
                case "pong": ping = (int)(clock.ElapsedMilliseconds - m.Value<long>("t")); break;
                case "joined":
                    awaiting--;
                    var r = m["room"];
                    room = new Room { Name = r.Value<string>("name"), MasterClientId = r.Value<int>("master"), MaxPlayers = r.Value<int>("max") };
                    foreach (var p in r["players"]) { var player = Learn(p); room.players[player.ActorNumber] = player; }
                    foreach (var p in r["inactive"]) Learn(p);
                    foreach (var kv in Props((JObject)r["props"])) room.CustomProperties[kv.Key] = kv.Value;
                    local = Learn(m["player"]);
                    viewCounter = m.Value<int>("views");
                    if (m.Value<bool>("created")) PhotonNetwork.Callback<IMatchmakingCallbacks>(c => c.OnCreatedRoom());
                    PhotonNetwork.Callback<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
                    foreach (var s in m["spawns"]) Handle((JObject)s);
                    break;
                case "joinFailed":
                    awaiting--;
                    // Every join failure gets this one code whatever the relay's message says,
                    // where Photon passes the server's code.
                    PhotonNetwork.Callback<IMatchmakingCallbacks>(c => c.OnJoinRoomFailed(32758, m.Value<string>("message")));
                    break;
                case "randomFailed":
                    awaiting--;
                    PhotonNetwork.Callback<IMatchmakingCallbacks>(c => c.OnJoinRandomFailed(32760, "No match found"));
                    break;
                case "entered":
                    var entered = Learn(m["player"]);
                    if (room == null) break;
                    room.players[entered.ActorNumber] = entered;
                    PhotonNetwork.Callback<IInRoomCallbacks>(c => c.OnPlayerEnteredRoom(entered));
                    break;
                case "leftPlayer":
                    var gone = PlayerOf(m.Value<int>("actor"));
                    if (room == null || gone == null) break;
                    room.players.Remove(gone.ActorNumber);
                    PhotonNetwork.Callback<IInRoomCallbacks>(c => c.OnPlayerLeftRoom(gone));
                    break;
                case "master":
                    if (room == null) break;
                    room.MasterClientId = m.Value<int>("actor");
                    var master = PlayerOf(room.MasterClientId);
                    PhotonNetwork.Callback<IInRoomCallbacks>(c => c.OnMasterClientSwitched(master));
                    break;
                case "props":
                    if (room == null) break;
                    var changed = Props((JObject)m["changes"]);
                    foreach (var kv in changed) room.CustomProperties[kv.Key] = kv.Value;
                    PhotonNetwork.Callback<IInRoomCallbacks>(c => c.OnRoomPropertiesUpdate(changed));
                    break;
                case "spawn":
                    if (room != null && FindView(m.Value<int>("view")) == null)
                        Spawn(m.Value<string>("prefab"), m.Value<int>("view"), m.Value<int>("owner"), new Vector3(m.Value<float>("x"), m.Value<float>("y"), m.Value<float>("z")));
                    break;
                case "despawn":
                    foreach (var v in Views().Where(v => v.ownerActor == m.Value<int>("actor")).ToList()) UnityEngine.Object.DestroyImmediate(v.gameObject);
                    break;
                case "rpc":
                    var view = FindView(m.Value<int>("view"));
                    if (view != null) Invoke(view, m.Value<string>("method"), (object[])Wire.Decode(m["args"]));
                    break;
                case "event":
                    // Sender is not filled in, where Photon sets it to the raising actor.
                    var data = new EventData { Code = (byte)m.Value<int>("code"), CustomData = Wire.Decode(m["data"]) };
                    PhotonNetwork.Callback<IOnEventCallback>(c => c.OnEvent(data));
                    break;
                case "left":
                    awaiting--;
                    room = null;
                    foreach (var v in Views().Where(v => v.ownerActor != 0).ToList()) UnityEngine.Object.DestroyImmediate(v.gameObject);
                    PhotonNetwork.Callback<IMatchmakingCallbacks>(c => c.OnLeftRoom());
                    PhotonNetwork.Callback<IConnectionCallbacks>(c => c.OnConnectedToMaster());
                    break;
                case "_closed":
                    awaiting = 0;
                    bool wasConnected = connected;
                    Close();
                    // Any drop is reported as ServerTimeout once connected and ExceptionOnConnect
                    // before, where PUN reports the actual cause.
                    PhotonNetwork.Callback<IConnectionCallbacks>(c => c.OnDisconnected(wasConnected ? DisconnectCause.ServerTimeout : DisconnectCause.ExceptionOnConnect));
                    break;
            }
        }

        static IEnumerable<PhotonView> Views() =>
            EngineHost.Objects.Where(o => !o.destroyed && !EngineHost.IsPrefab(o)).SelectMany(o => o.GetComponents<PhotonView>());

        static PhotonView FindView(int id) => Views().FirstOrDefault(v => v.ViewID == id);

        internal GameObject Spawn(string prefab, int viewId, int owner, Vector3 position)
        {
            if (!PhotonNetwork.Prefabs.TryGetValue(prefab, out var original)) { Debug.LogError("no Photon prefab " + prefab); return null; }
            var go = UnityEngine.Object.Instantiate(original, position, Quaternion.identity);
            var view = go.GetComponent<PhotonView>();
            view.ViewID = viewId;
            view.ownerActor = owner;
            return go;
        }

        internal void Invoke(PhotonView view, string method, object[] args)
        {
            foreach (var mb in view.gameObject.GetComponents<MonoBehaviour>())
            {
                var m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.IsDefined(typeof(PunRPC)) && x.GetParameters().Length == (args?.Length ?? 0));
                // A view with no matching method is skipped silently, and overloads are told apart
                // only by argument count, unlike PUN, which checks parameter types and logs an
                // error when none fits.
                if (m == null) continue;
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { Debug.LogError("RPC " + method + ": " + e.InnerException); }
            }
        }
    }
}
