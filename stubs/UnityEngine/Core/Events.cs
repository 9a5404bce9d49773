// Stand-in for Unity's UnityEngine.Events delegates: written from Unity's documented API.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
