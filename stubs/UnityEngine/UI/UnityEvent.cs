// Stand-in for Unity's UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction, UnityAction<T0>):
// written from Unity's documented API. Invoke calls the persistent calls (those a scene or prefab file
// holds, added with UnityEditor.Events.UnityEventTools), then the listeners added from code, in order.
// The persistent calls are serialized: Instantiate copies them onto the copies of their targets.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<Delegate> persistentCalls = new List<Delegate>();
        public void RemoveAllListeners() { Clear(); }
        internal abstract void Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> listeners;
        List<UnityAction> Listeners { get { return listeners ??= new List<UnityAction>(); } }
        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        internal override void Clear() { Listeners.Clear(); }
        public void Invoke()
        {
            foreach (Delegate d in persistentCalls.ToArray()) ((UnityAction)d)();
            foreach (UnityAction a in Listeners.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> listeners;
        List<UnityAction<T0>> Listeners { get { return listeners ??= new List<UnityAction<T0>>(); } }
        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }
        internal override void Clear() { Listeners.Clear(); }
        public void Invoke(T0 arg0)
        {
            // a persistent call may take the argument or nothing (a "void" call)
            foreach (Delegate d in persistentCalls.ToArray())
                if (d is UnityAction<T0> call) call(arg0); else ((UnityAction)d)();
            foreach (UnityAction<T0> a in Listeners.ToArray()) a(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>What the editor does when a persistent call is set on an event in a scene or prefab.</summary>
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) { unityEvent.persistentCalls.Add(call); }
        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call) { unityEvent.persistentCalls.Add(call); }
    }
}
