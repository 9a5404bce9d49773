// Stand-in for Unity's Ping: written from Unity's documented behaviour. There is no network here, so every
// address answers as an unreachable host does: the ping never completes and its time stays -1.
namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address) { ip = address; }

        public string ip { get; }
        public bool isDone { get { return false; } }
        public int time { get { return -1; } }
    }
}
