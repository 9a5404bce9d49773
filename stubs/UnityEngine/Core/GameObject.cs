// Stand-in for Unity's GameObject: written from Unity's documented behaviour.
// Components, tag, layer, active state, Find*, GetComponent*, SendMessage. Awake/OnEnable/OnDisable run
// through PlayerLoop as Unity runs them when a component is added or its object (de)activated.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        Transform transformValue;
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool registered;
        internal bool isAsset;
        internal int sceneHandle;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            transformValue = new Transform();
            transformValue.Attach(this);
            ComponentList.Add(transformValue);
            if (register && !PlayerLoop.CreatingAssets) Register();
            else if (PlayerLoop.CreatingAssets) isAsset = true;
        }

        // Puts this hierarchy into the active scene and runs the messages of its active components.
        internal void Register()
        {
            foreach (GameObject go in Hierarchy())
            {
                if (go.registered) continue;
                go.registered = true;
                go.isAsset = false;
                go.sceneHandle = SceneManager.GetActiveScene().handle;
                PlayerLoop.Add(go);
            }
            PlayerLoop.RefreshActivation(this);
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (Transform child in transform.Children)
                foreach (GameObject go in child.gameObject.Hierarchy()) yield return go;
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is kept here; in Unity, setting a tag that is not defined throws a
        /// UnityException.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept here; Unity refuses a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public Scene scene { get { return SceneManager.ByHandle(keepRoot ? Scene.DontDestroyHandle : sceneHandle); } }
        bool keepRoot { get { return transform.root.gameObject.keepOnLoad; } }

        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                Transform p = transform.parent;
                return activeSelfValue && (p == null || p.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            if (registered) PlayerLoop.RefreshActivation(this);
        }

        /// <summary>
        /// A plain comparison, so an undefined tag gives false here; Unity reports an undefined tag
        /// as an error.
        /// </summary>
        public bool CompareTag(string tag) { return this.tag == tag; }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentRaw(componentType);
            if (registered) PlayerLoop.RefreshActivation(this);
            return c;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == transformValue.GetType()) return transformValue;
                Transform t = (Transform)Activator.CreateInstance(type, true);
                t.Attach(this);
                t.CopyFrom(transformValue);
                ComponentList[ComponentList.IndexOf(transformValue)] = t;
                transformValue.destroyed = true;
                transformValue = t;
                return t;
            }
            foreach (RequireComponent req in (RequireComponent[])type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponentRaw(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) FillSerializedDefaults(c, 0);
            c.Attach(this);
            ComponentList.Add(c);
            return c;
        }

        internal void RemoveComponent(Component c) { ComponentList.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in ComponentList)
                if (!c.destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return ToArray<T>(Collect(typeof(T), false, 0)); }
        public Component[] GetComponents(Type type) { return Collect(type, false, 0).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<Component> list = Collect(typeof(T), includeInactive, 1);
            return list.Count > 0 ? (T)(object)list[0] : default(T);
        }
        public Component GetComponentInChildren(Type type) { List<Component> l = Collect(type, false, 1); return l.Count > 0 ? l[0] : null; }
        public Component GetComponentInChildren(Type type, bool includeInactive) { List<Component> l = Collect(type, includeInactive, 1); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(Collect(typeof(T), includeInactive, 1)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, includeInactive, 1).ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            List<Component> list = Collect(typeof(T), includeInactive, -1);
            return list.Count > 0 ? (T)(object)list[0] : default(T);
        }
        public Component GetComponentInParent(Type type) { List<Component> l = Collect(type, false, -1); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return ToArray<T>(Collect(typeof(T), includeInactive, -1)); }

        // direction 0: this object; 1: this and its children, depth first; -1: this and its parents
        List<Component> Collect(Type type, bool includeInactive, int direction)
        {
            List<Component> list = new List<Component>();
            CollectInto(type, includeInactive, direction, list);
            return list;
        }
        void CollectInto(Type type, bool includeInactive, int direction, List<Component> list)
        {
            if (direction == 0 || includeInactive || activeInHierarchy)
                foreach (Component c in ComponentList)
                    if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
            if (direction > 0)
                foreach (Transform child in transform.Children) child.gameObject.CollectInto(type, includeInactive, direction, list);
            else if (direction < 0 && transform.parent != null)
                transform.parent.gameObject.CollectInto(type, includeInactive, direction, list);
        }
        static T[] ToArray<T>(List<Component> list)
        {
            T[] a = new T[list.Count];
            for (int i = 0; i < a.Length; i++) a[i] = (T)(object)list[i];
            return a;
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (Component c in ComponentList.ToArray())
                    if (c is MonoBehaviour && !c.destroyed) received |= PlayerLoop.Send(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy)
                    foreach (Component c in t.gameObject.ComponentList.ToArray())
                        if (c is MonoBehaviour && !c.destroyed) received |= PlayerLoop.Send(c, methodName, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.StartsWith("/") && go.transform.parent != null) continue;
                if (slash < 0) { if (go.name == name.TrimStart('/')) return go; continue; }
                if (go.name != first) continue;
                Transform t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws a UnityException.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in PlayerLoop.SceneObjects())
                if (go.activeInHierarchy && go.tag == tag) return go;
            return null;
        }
        /// <summary>
        /// An undefined tag gives an empty array here; Unity throws a UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
                if (go.activeInHierarchy && go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }
}
