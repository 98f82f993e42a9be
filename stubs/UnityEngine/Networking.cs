// Stand-in for the engine's networking (UNet) and its matchmaker: a host listens on a loopback
// port and one client connects to it. The server spawns objects on every peer, sends SyncVars to
// the clients, runs commands (client to server) and RPCs (server to every client). No code is
// woven: a script calls CallCommand and CallRpc with the name of a [Command] or [ClientRpc]
// method. The matchmaker is the stand-in web server's, reached like every other web request; the
// hosting process stays connected to it, so a match goes with its host. Not the engine; see README.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public uint Value;
        public override string ToString() { return Value.ToString(); }
    }

    public class NetworkWriter
    {
        internal readonly List<string> values = new List<string>();
    }

    public class NetworkReader
    {
        internal readonly Queue<string> values;
        internal NetworkReader(IEnumerable<string> values) { this.values = new Queue<string>(values); }
    }

    /// <summary>One end of the loopback connection: lines of tab-separated, escaped words.</summary>
    public class NetworkConnection
    {
        public int connectionId;
        readonly TcpClient tcp;
        readonly StreamWriter writer;
        internal NetworkConnection(int id, TcpClient tcp, ConcurrentQueue<(NetworkConnection, string[])> inbox)
        {
            connectionId = id;
            this.tcp = tcp;
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
            StreamReader reader = new StreamReader(tcp.GetStream());
            new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null) inbox.Enqueue((this, line.Split('\t').Select(Uri.UnescapeDataString).ToArray()));
                }
                catch (Exception) { }
                inbox.Enqueue((this, new[] { "disconnect" }));
            }) { IsBackground = true }.Start();
        }
        internal void Send(params object[] words)
        {
            try { writer.WriteLine(string.Join("\t", words.Select(w => Uri.EscapeDataString(Convert.ToString(w, CultureInfo.InvariantCulture))))); }
            catch (Exception) { }
        }
        internal void Close() { tcp.Close(); }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
        internal int assetId = -1;
        internal bool localPlayer, server;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal uint dirtyBits;
        NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }
        public bool isServer { get { return Identity && Identity.server; } }
        public bool isLocalPlayer { get { return Identity && Identity.localPlayer; } }
        public NetworkInstanceId netId { get { return Identity ? Identity.netId : new NetworkInstanceId(); } }
        protected void SetDirtyBit(uint bits) { dirtyBits |= bits; }
        protected void SetSyncVar<T>(T value, ref T field, uint dirtyBit) { if (!Equals(value, field)) { field = value; SetDirtyBit(dirtyBit); } }

        IEnumerable<FieldInfo> SyncVars
        {
            get
            {
                for (Type t = GetType(); t != typeof(NetworkBehaviour); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.IsDefined(typeof(SyncVarAttribute))) yield return f;
            }
        }

        /// <summary>Writes the SyncVars when they changed (or all of them at spawn).</summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            if (dirtyBits == 0 && !initialState) return false;
            // Every SyncVar is written whenever any dirty bit is set, and no dirty mask goes with
            // them. The engine's woven serializer writes the mask and then only the changed
            // fields.
            foreach (FieldInfo f in SyncVars) writer.values.Add(Convert.ToString(f.GetValue(this), CultureInfo.InvariantCulture));
            dirtyBits = 0;
            return true;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
            foreach (FieldInfo f in SyncVars) f.SetValue(this, Net.Parse(reader.values.Dequeue(), f.FieldType));
        }

        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }

        /// <summary>Runs a [Command] method on the server's copy of this object.</summary>
        protected void CallCommand(string command, params object[] args)
        {
            if (isServer) Net.Invoke(this, command, args);
            else Net.client?.Send(new object[] { "cmd", netId.Value, Index, command }.Concat(args).ToArray());
        }

        /// <summary>Runs a [ClientRpc] method on every peer's copy of this object.</summary>
        protected void CallRpc(string rpc, params object[] args)
        {
            if (!isServer) return;
            foreach (NetworkConnection c in Net.remotes) c.Send(new object[] { "rpc", netId.Value, Index, rpc }.Concat(args).ToArray());
            Net.Invoke(this, rpc, args);
        }

        internal int Index { get { return gameObject.GetComponents<NetworkBehaviour>().ToList().IndexOf(this); } }
    }

    /// <summary>The server and client state of this process.</summary>
    static class Net
    {
        internal static TcpListener listener;
        internal static NetworkConnection client;
        internal static readonly List<NetworkConnection> remotes = new List<NetworkConnection>();
        internal static readonly ConcurrentQueue<(NetworkConnection, string[])> inbox = new ConcurrentQueue<(NetworkConnection, string[])>();
        internal static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
        internal static NetworkManager manager;
        static uint nextId;
        static CancellationTokenSource hosting;
        static readonly System.Net.Http.HttpClient relay = new System.Net.Http.HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        internal static bool Server { get { return listener != null; } }

        internal static object Parse(string text, Type type)
        {
            if (type == typeof(NetworkInstanceId)) return new NetworkInstanceId { Value = uint.Parse(text) };
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        internal static void Invoke(NetworkBehaviour target, string name, object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            object[] values = method.GetParameters().Select((p, i) => args[i] is string s && p.ParameterType != typeof(string) ? Parse(s, p.ParameterType) : args[i]).ToArray();
            try { method.Invoke(target, values); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Spawn(GameObject go, NetworkConnection owner)
        {
            NetworkIdentity id = go.GetComponent<NetworkIdentity>();
            id.netId = new NetworkInstanceId { Value = ++nextId };
            id.server = true;
            id.localPlayer = owner == null && go == manager.localPlayer;
            objects[id.netId.Value] = id;
            foreach (NetworkConnection c in remotes) SendSpawn(c, id, owner == c);
            Started(id);
        }

        internal static void SendSpawn(NetworkConnection c, NetworkIdentity id, bool yours)
        {
            NetworkWriter writer = new NetworkWriter();
            foreach (NetworkBehaviour b in id.GetComponents<NetworkBehaviour>()) b.OnSerialize(writer, true);
            Vector3 p = id.transform.position;
            c.Send(new object[] { "spawn", id.netId.Value, id.assetId, p.x, p.y, yours }.Concat(writer.values).ToArray());
        }

        static void Started(NetworkIdentity id)
        {
            foreach (NetworkBehaviour b in id.GetComponents<NetworkBehaviour>()) b.OnStartClient();
            if (id.localPlayer) foreach (NetworkBehaviour b in id.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
        }

        /// <summary>Each frame: what arrived, then the SyncVars that changed.</summary>
        internal static void Tick()
        {
            if (listener != null)
                while (listener.Pending())
                {
                    NetworkConnection c = new NetworkConnection(remotes.Count + 1, listener.AcceptTcpClient(), inbox);
                    remotes.Add(c);
                    foreach (NetworkIdentity id in objects.Values.ToList()) SendSpawn(c, id, false);
                    manager.OnServerConnect(c);
                    // The player is made as soon as the peer connects, without the peer asking for
                    // it. In the engine, the server makes it only when the client sends its
                    // add-player request through ClientScene.AddPlayer.
                    manager.OnServerAddPlayer(c, 0);
                }
            while (inbox.TryDequeue(out (NetworkConnection from, string[] words) m)) Receive(m.from, m.words);
            if (!Server) return;
            foreach (NetworkIdentity id in objects.Values.ToList())
            {
                if (!id) { objects.Remove(id.netId.Value); continue; }
                foreach (NetworkBehaviour b in id.GetComponents<NetworkBehaviour>())
                {
                    NetworkWriter writer = new NetworkWriter();
                    if (b.OnSerialize(writer, false))
                        foreach (NetworkConnection c in remotes) c.Send(new object[] { "sync", id.netId.Value, b.Index }.Concat(writer.values).ToArray());
                }
            }
        }

        static void Receive(NetworkConnection from, string[] w)
        {
            if (w[0] == "disconnect")
            {
                if (Server) { remotes.Remove(from); manager.OnServerDisconnect(from); }
                else if (client == from) { client = null; Clear(); manager.OnClientDisconnect(from); }
                return;
            }
            if (w[0] == "spawn")
            {
                GameObject prefab = int.Parse(w[2]) < 0 ? manager.playerPrefab : manager.spawnPrefabs[int.Parse(w[2])];
                GameObject go = Object.Instantiate(prefab, new Vector3(float.Parse(w[3], CultureInfo.InvariantCulture), float.Parse(w[4], CultureInfo.InvariantCulture)), Quaternion.identity);
                NetworkIdentity id = go.GetComponent<NetworkIdentity>();
                id.netId = new NetworkInstanceId { Value = uint.Parse(w[1]) };
                id.localPlayer = w[5] == "True";
                if (id.localPlayer) manager.localPlayer = go;
                objects[id.netId.Value] = id;
                NetworkReader reader = new NetworkReader(w.Skip(6));
                foreach (NetworkBehaviour b in go.GetComponents<NetworkBehaviour>()) b.OnDeserialize(reader, true);
                Started(id);
                return;
            }
            if (!objects.TryGetValue(uint.Parse(w[1]), out NetworkIdentity target) || !target) return;
            NetworkBehaviour behaviour = target.GetComponents<NetworkBehaviour>()[int.Parse(w[2])];
            if (w[0] == "sync") behaviour.OnDeserialize(new NetworkReader(w.Skip(3)), false);
            else if (w[0] == "cmd" && Server || w[0] == "rpc" && !Server) Invoke(behaviour, w[3], w.Skip(4).ToArray());
        }

        internal static void Clear()
        {
            foreach (NetworkIdentity id in objects.Values.ToList()) if (id) Player.DestroyNow(id.gameObject);
            objects.Clear();
        }

        /// <summary>While this process hosts the match it stays connected to the matchmaker, as the
        /// engine's host stays on its relay: the matchmaker drops the match once that connection ends.</summary>
        internal static void Host(string url)
        {
            if (!Server) return;
            hosting = new CancellationTokenSource();
            relay.GetAsync(url, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, hosting.Token).ContinueWith(t => t.Exception);
        }

        internal static void Stop()
        {
            hosting?.Cancel();
            hosting = null;
            listener?.Stop();
            listener = null;
            foreach (NetworkConnection c in remotes) c.Close();
            remotes.Clear();
            client?.Close();
            client = null;
            Clear();
            while (inbox.TryDequeue(out _)) { }
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;
        /// <summary>The object made for each player that connects.</summary>
        public GameObject playerPrefab;
        /// <summary>The prefabs the server may spawn, known to every peer by their place here.</summary>
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public NetworkMatch matchMaker;
        internal GameObject localPlayer;

        void Awake()
        {
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
            Net.manager = this;
            for (int i = 0; i < spawnPrefabs.Count; i++) spawnPrefabs[i].GetComponent<NetworkIdentity>().assetId = i;
        }
        void Update() { Net.Tick(); }

        public int numPlayers { get { return Net.Server ? Net.remotes.Count + 1 : 0; } }

        public void StartMatchMaker() { if (!matchMaker) matchMaker = gameObject.AddComponent<NetworkMatch>(); }
        public void StopMatchMaker() { if (matchMaker) Destroy(matchMaker); matchMaker = null; }

        /// <summary>Listens on a loopback port and adds this process's own player; returns the port.</summary>
        public int StartHost()
        {
            Net.Stop();
            Net.listener = new TcpListener(IPAddress.Loopback, 0);
            Net.listener.Start();
            OnServerAddPlayer(null, 0);
            // This returns the listening port. The engine's StartHost returns a NetworkClient.
            return ((IPEndPoint)Net.listener.LocalEndpoint).Port;
        }

        public void StartClient(MatchInfo info)
        {
            Net.Stop();
            TcpClient tcp = new TcpClient();
            try { tcp.Connect(info.address, info.port); }
            catch (SocketException) { OnClientDisconnect(null); return; }
            Net.client = new NetworkConnection(0, tcp, Net.inbox);
            OnClientConnect(Net.client);
        }

        public void StopHost() { Net.Stop(); }
        public void StopClient() { Net.Stop(); }

        /// <summary>Makes a player's object and spawns it on every peer (conn null: the host's own).</summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            GameObject player = Instantiate(playerPrefab);
            if (conn == null) localPlayer = player;
            Net.Spawn(player, conn);
        }

        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }
    }

    public static class NetworkServer
    {
        public static bool active { get { return Net.Server; } }

        /// <summary>Makes the object on every peer; it must be a copy of one of the manager's spawnPrefabs.</summary>
        public static void Spawn(GameObject obj) { Net.Spawn(obj, null); }
    }

    public static class ClientScene
    {
        /// <summary>This peer's copy of a spawned object.</summary>
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return Net.objects.TryGetValue(netId.Value, out NetworkIdentity id) && id ? id.gameObject : null;
        }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public string address;
        public int port;
        public NetworkID networkId;
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId;
        public string name;
        public int currentSize;
        public int maxSize;
    }

    /// <summary>The engine's matchmaker, as the stand-in web server keeps it.</summary>
    public class NetworkMatch : MonoBehaviour
    {
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        const string Url = "http://matchmaker.example/";

        IEnumerator Request(string page, WWWForm form, Action<bool, string> done)
        {
            WWW www = new WWW(Url + page, form);
            yield return www;
            done(string.IsNullOrEmpty(www.error), string.IsNullOrEmpty(www.error) ? www.text : www.error);
        }

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            // Only the name, size and public address are sent. The advertise flag, password,
            // private address, Elo score and request domain are ignored, whereas the engine's
            // matchmaker request carries them.
            WWWForm form = new WWWForm();
            form.AddField("name", matchName);
            form.AddField("size", (int)matchSize);
            form.AddField("address", publicClientAddress);
            return StartCoroutine(Request("create", form, (ok, text) =>
            {
                if (ok) Net.Host(Url + "host?id=" + text);
                callback(ok, ok ? "" : text, ok ? Info(publicClientAddress, text) : null);
            }));
        }

        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            // Only the name filter is sent. The page number, private-match filter, Elo target and
            // domain are ignored, and resultPageSize only trims the returned list with Take.
            WWWForm form = new WWWForm();
            form.AddField("name", matchNameFilter);
            return StartCoroutine(Request("list", form, (ok, text) => callback(ok, ok ? "" : text, ok ? text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t'))
                .Select(f => new MatchInfoSnapshot { networkId = (NetworkID)ulong.Parse(f[0]), name = f[1], currentSize = int.Parse(f[2]), maxSize = int.Parse(f[3]) }).Take(resultPageSize).ToList() : null)));
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            // Only the match id is sent. The password, addresses, Elo score and domain are
            // ignored, unlike the engine's join request.
            WWWForm form = new WWWForm();
            form.AddField("id", ((ulong)netId).ToString());
            return StartCoroutine(Request("join", form, (ok, text) => callback(ok, ok ? "" : text, ok ? Info(text, ((ulong)netId).ToString()) : null)));
        }

        public Coroutine DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("id", ((ulong)netId).ToString());
            return StartCoroutine(Request("destroy", form, (ok, text) => callback(ok, text)));
        }

        static MatchInfo Info(string address, string id)
        {
            string[] a = address.Split(':');
            return new MatchInfo { address = a[0], port = int.Parse(a[1]), networkId = (NetworkID)ulong.Parse(id) };
        }
    }
}

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}
