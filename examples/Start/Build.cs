// Small helpers with which the host builds scene objects, as a scene file would hold them.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class Build
    {
        public static GameObject Obj(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        public static T Add<T>(string name, Transform parent) where T : Component
        {
            return Obj(name, parent, typeof(T)).GetComponent<T>();
        }

        public static RectTransform Ui(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type t in components) go.AddComponent(t);
            return (RectTransform)go.transform;
        }

        /// <summary>A UI element with a LocalizationUIElement text on it.</summary>
        public static LocalizationUIElement Text(string name, Transform parent)
        {
            return Ui(name, parent, typeof(Text), typeof(LocalizationUIElement)).GetComponent<LocalizationUIElement>();
        }

        /// <summary>A chain of empty children, for code that reaches them by index.</summary>
        public static void Children(Transform parent, int count, params Type[] components)
        {
            for (int i = 0; i < count; i++) Ui(parent.name + "_" + i, parent, components);
        }

        /// <summary>A button: its click sends the event to the fox guide.</summary>
        public static MouseDownMethodCall Clickable(string name, Transform parent, Loc.ID ev, string arg = "")
        {
            return Clickable(Ui(name, parent, typeof(Image)).gameObject, ev, arg);
        }

        public static MouseDownMethodCall Clickable(GameObject go, Loc.ID ev, string arg = "")
        {
            MouseDownMethodCall b = go.AddComponent<MouseDownMethodCall>();
            b.arg2 = ev;
            b.arg1 = arg;
            return b;
        }

        public static T Asset<T>(string path) where T : UnityEngine.Object
        {
            T asset = Resources.Load<T>(path);
            if (asset == null) throw new InvalidOperationException("missing asset " + path + " (" + typeof(T).Name + ")");
            return asset;
        }
    }
}
