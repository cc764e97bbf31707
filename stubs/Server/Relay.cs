// Stand-in for Photon's cloud: a relay over TCP, one JSON message a line. Rooms with their
// properties, visibility and player time-to-live, the master client and its switch, instantiated
// views kept for players who join later, RPCs and events to All or Others. It also does the
// game's server plugin part around a match: it keeps event 1's start data, answers event 2
// [winner server id] with event 2 [bet, room, winner server id] to everyone in the room, and sends
// event 3 (ShutDown) to every room when it stops. With a state file, the rooms outlast a restart:
// their players come back as inactive, and may rejoin within the room's time-to-live; when it
// ends, those still in the room are told that the player has left.
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server;

public class Relay
{
    class Conn
    {
        public TcpClient tcp;
        public StreamWriter writer;
        public string nick = "", user = "";
        public RoomState room;
        public Member member;
        public void Send(JObject message)
        {
            try { lock (this) writer.WriteLine(message.ToString(Formatting.None)); } catch { }
        }
    }

    class Member
    {
        public int actor;
        public string nick, user;
        [JsonIgnore] public Conn conn;
        public DateTime inactiveSince;
        public int views;
        [JsonIgnore] public JObject Json => new() { ["actor"] = actor, ["nick"] = nick, ["user"] = user };
    }

    class RoomState
    {
        public string name;
        public int max, ttl, master, nextActor = 1;
        public bool visible = true;
        public List<Member> members = new();
        public JObject props = new();
        public List<JObject> spawns = new();
        public JToken startData;
        [JsonIgnore] public IEnumerable<Member> Active => members.Where(m => m.conn != null);
    }

    readonly TcpListener listener;
    readonly List<Conn> conns = new();
    readonly Dictionary<string, RoomState> rooms = new();
    readonly object gate = new();
    readonly string stateFile;
    Timer ttlTimer;

    public Relay(int port, string stateFile = null)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        this.stateFile = stateFile;
    }
    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public void Start()
    {
        if (stateFile != null && File.Exists(stateFile))
            foreach (var room in JsonConvert.DeserializeObject<List<RoomState>>(File.ReadAllText(stateFile)))
            {
                room.members.ForEach(m => m.inactiveSince = DateTime.UtcNow);
                rooms[room.name] = room;
            }
        listener.Start();
        ttlTimer = new Timer(_ => { lock (gate) ExpireInactive(); }, null, 500, 500);
        new Thread(() =>
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = listener.AcceptTcpClient(); } catch { return; }
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>Tells every room that the server shuts down (event 3), then closes every connection.</summary>
    public void Stop()
    {
        lock (gate)
        {
            foreach (var room in rooms.Values)
                foreach (var m in room.Active)
                    m.conn.Send(new JObject { ["op"] = "event", ["code"] = 3, ["data"] = Encode(room.name) });
            ttlTimer?.Dispose();
            listener.Stop();
            if (stateFile != null) File.WriteAllText(stateFile, JsonConvert.SerializeObject(rooms.Values));
            foreach (var c in conns.ToList()) c.tcp.Close();
            conns.Clear();
            rooms.Clear();
        }
    }

    static JToken Encode(params string[] values) => new JObject { ["a"] = new JArray(values.Select(v => new JObject { ["s"] = v })) };

    void Serve(TcpClient tcp)
    {
        var conn = new Conn { tcp = tcp, writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
        try
        {
            var reader = new StreamReader(tcp.GetStream());
            string line;
            while ((line = reader.ReadLine()) != null)
                lock (gate) Handle(conn, JObject.Parse(line));
        }
        catch (Exception) { }
        lock (gate)
        {
            if (conn.room != null) Leave(conn, true);
            if (conns.Remove(conn)) Stats();
        }
        tcp.Close();
    }

    void Stats()
    {
        foreach (var c in conns) c.Send(new JObject { ["op"] = "stats", ["count"] = conns.Count });
    }

    void Handle(Conn conn, JObject m)
    {
        var room = conn.room;
        switch (m.Value<string>("op"))
        {
            case "hello":
                conn.nick = m.Value<string>("nick");
                conn.user = m.Value<string>("user");
                conns.Add(conn);
                conn.Send(new JObject { ["op"] = "welcome", ["player"] = new JObject { ["actor"] = -1, ["nick"] = conn.nick, ["user"] = conn.user } });
                Stats();
                break;
            case "ping":
                conn.Send(new JObject { ["op"] = "pong", ["t"] = m["t"] });
                break;
            case "joinRandom":
                var open = rooms.Values.FirstOrDefault(r => r.visible && r.members.Count < r.max);
                if (open == null) conn.Send(new JObject { ["op"] = "randomFailed" });
                else Join(conn, open, false);
                break;
            case "create":
                string name = m.Value<string>("name");
                if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString("N").Substring(0, 8);
                if (rooms.ContainsKey(name)) { conn.Send(new JObject { ["op"] = "joinFailed", ["message"] = "A game with this name exists already" }); break; }
                var created = rooms[name] = new RoomState { name = name, max = m.Value<int>("max") == 0 ? 255 : m.Value<int>("max"), ttl = m.Value<int>("ttl") };
                Join(conn, created, true);
                break;
            case "join":
                if (rooms.TryGetValue(m.Value<string>("name") ?? "", out var named) && (named.members.Count < named.max || named.members.Any(x => x.user == conn.user && x.conn == null)))
                    Join(conn, named, false);
                else conn.Send(new JObject { ["op"] = "joinFailed", ["message"] = "Game does not exist or is full" });
                break;
            case "leave":
                if (room == null) break;
                Leave(conn, m.Value<bool>("inactive"));
                conn.Send(new JObject { ["op"] = "left" });
                break;
            case "visible":
                if (room != null) room.visible = m["value"].Value<bool>();
                break;
            case "props":
                if (room == null) break;
                foreach (var p in ((JObject)m["value"]).Properties()) room.props[p.Name] = p.Value;
                Send(room, conn, false, new JObject { ["op"] = "props", ["changes"] = m["value"] });
                break;
            case "instantiate":
                if (room == null) break;
                var spawn = new JObject { ["op"] = "spawn", ["prefab"] = m["prefab"], ["view"] = m["view"], ["owner"] = conn.member.actor, ["x"] = m["x"], ["y"] = m["y"], ["z"] = m["z"] };
                room.spawns.Add(spawn);
                conn.member.views = Math.Max(conn.member.views, m.Value<int>("view") % 1000);
                Send(room, conn, false, spawn);
                break;
            case "rpc":
                if (room == null) break;
                var rpc = new JObject { ["op"] = "rpc", ["view"] = m["view"], ["method"] = m["method"], ["args"] = m["args"] };
                Send(room, conn, false, rpc);
                break;
            case "event":
                if (room == null) break;
                int code = m.Value<int>("code");
                if (code == 1) room.startData = m["data"];
                if (code == 2)
                {
                    var start = room.startData?["a"] as JArray;
                    string bet = start?[0]?["s"]?.ToString() ?? "0";
                    var winner = ((JArray)m["data"]["a"])[0]["s"].ToString();
                    Send(room, conn, true, new JObject { ["op"] = "event", ["code"] = 2, ["data"] = Encode(bet, room.name, winner) });
                    break;
                }
                Send(room, conn, m.Value<int>("to") == 1, new JObject { ["op"] = "event", ["code"] = code, ["data"] = m["data"] });
                break;
        }
    }

    void Send(RoomState room, Conn from, bool includeSender, JObject message)
    {
        foreach (var member in room.Active.ToList())
            if (includeSender || member.conn != from) member.conn.Send(message);
    }

    void Join(Conn conn, RoomState room, bool created)
    {
        var member = room.members.FirstOrDefault(x => x.user == conn.user && x.conn == null);
        bool rejoin = member != null;
        if (rejoin)
        {
            room.spawns.RemoveAll(s => s.Value<int>("owner") == member.actor);
            Send(room, conn, false, new JObject { ["op"] = "despawn", ["actor"] = member.actor });
        }
        else room.members.Add(member = new Member { actor = room.nextActor++, nick = conn.nick, user = conn.user });
        member.conn = conn;
        member.nick = conn.nick;
        conn.room = room;
        conn.member = member;
        if (!room.Active.Any(x => x.actor == room.master)) room.master = member.actor;
        conn.Send(new JObject
        {
            ["op"] = "joined", ["created"] = created, ["player"] = member.Json, ["views"] = member.views,
            ["room"] = new JObject { ["name"] = room.name, ["master"] = room.master, ["max"] = room.max, ["players"] = new JArray(room.Active.Select(x => x.Json)), ["props"] = room.props,
                ["inactive"] = new JArray(room.members.Where(x => x.conn == null).Select(x => x.Json)) },
            ["spawns"] = new JArray(room.spawns)
        });
        Send(room, conn, false, new JObject { ["op"] = "entered", ["player"] = member.Json });
    }

    /// <summary>A player leaves: it stays inactive for the room's time-to-live when it may come back.</summary>
    void Leave(Conn conn, bool becomeInactive)
    {
        var room = conn.room;
        var member = conn.member;
        conn.room = null;
        conn.member = null;
        if (becomeInactive && room.ttl > 0) { member.conn = null; member.inactiveSince = DateTime.UtcNow; }
        else Remove(room, member);
        if (!room.Active.Any()) { rooms.Remove(room.name); return; }
        if (room.master == member.actor)
        {
            room.master = room.Active.First().actor;
            foreach (var other in room.Active) other.conn.Send(new JObject { ["op"] = "master", ["actor"] = room.master });
        }
        foreach (var other in room.Active) other.conn.Send(new JObject { ["op"] = "leftPlayer", ["actor"] = member.actor });
    }

    void Remove(RoomState room, Member member)
    {
        room.members.Remove(member);
        room.spawns.RemoveAll(s => s.Value<int>("owner") == member.actor);
        foreach (var other in room.Active) other.conn.Send(new JObject { ["op"] = "despawn", ["actor"] = member.actor });
    }

    void ExpireInactive()
    {
        foreach (var room in rooms.Values.ToList())
        {
            foreach (var member in room.members.Where(x => x.conn == null && (DateTime.UtcNow - x.inactiveSince).TotalMilliseconds > room.ttl).ToList())
            {
                Remove(room, member);
                foreach (var other in room.Active) other.conn.Send(new JObject { ["op"] = "leftPlayer", ["actor"] = member.actor });
            }
            if (room.members.Count == 0) rooms.Remove(room.name);
        }
    }
}
