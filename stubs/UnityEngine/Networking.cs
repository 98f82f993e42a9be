// Stand-in for the engine's networking (UNet): the types the scripts derive from and call. Not
// the engine; see README.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    [System.AttributeUsage(System.AttributeTargets.Field)] public class SyncVarAttribute : System.Attribute { }

    public struct NetworkInstanceId
    {
        public uint Value;
        public override string ToString() { return Value.ToString(); }
    }

    public class NetworkWriter
    {
        internal readonly List<object> values = new List<object>();
    }

    public class NetworkReader
    {
        internal readonly Queue<object> values = new Queue<object>();
    }

    public class NetworkConnection
    {
        public int connectionId;
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId { get; internal set; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal uint dirtyBits;
        protected void SetDirtyBit(uint bits) { dirtyBits |= bits; }
        protected void SetSyncVar<T>(T value, ref T field, uint dirtyBit) { if (!Equals(value, field)) { field = value; SetDirtyBit(dirtyBit); } }
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return dirtyBits != 0; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
    }

    public class NetworkManager : MonoBehaviour
    {
        public bool dontDestroyOnLoad = true;
        void Awake() { if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject); }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
    }
}

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}
