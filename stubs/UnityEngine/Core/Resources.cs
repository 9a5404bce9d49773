// Stand-in for Unity's Resources: written from Unity's documented behaviour. Assets are read from the
// Resources folder beside the program (src/Resources, copied by the build): a text file gives a TextAsset;
// a ScriptableObject asset is JSON read through JsonUtility (its "m_Script" names the class, as in Unity's
// asset files; a field that refers to another asset holds that asset's Resources path); art and sound
// files (Sprite, Texture, AudioClip, Material, Font, …) are blank placeholders of the type asked for.
// Prefabs are built by the host in code and registered with RegisterPrefab. The same asset is returned
// each time it is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Load tries three places in turn: the prefab builders the host registered, then a cache keyed
    /// by path and asked type, then files in Folder matched by name without extension. Files are
    /// read from disk when first loaded, unlike Unity, which reads assets packed into the build.
    /// Reset drops cached assets and built prefabs but keeps the registered builders, so a prefab
    /// is built again on its next load.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabFactories = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".fnt" };

        /// <summary>Stand-in only: the folder the assets are read from (default: Resources beside the program).</summary>
        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Stand-in only: a prefab at a Resources path, built by the host the first time it is loaded.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabFactories[path] = build; prefabs.Remove(path); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            path = path.Replace('\\', '/').Trim('/');
            GameObject prefab = Prefab(path);
            if (prefab != null) return FromPrefab(prefab, systemTypeInstance);
            string key = path + "|" + systemTypeInstance.FullName;
            if (cache.TryGetValue(key, out Object cached) && cached) return cached;
            string file = FindFile(path);
            if (file == null) return null;
            Object asset = LoadFile(file, systemTypeInstance);
            if (asset != null) cache[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            List<Object> list = new List<Object>();
            foreach (string p in new List<string>(prefabFactories.Keys))
                if (p.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
                {
                    Object o = FromPrefab(Prefab(p), systemTypeInstance);
                    if (o != null) list.Add(o);
                }
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(Folder, file).Replace('\\', '/');
                    rel = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                    if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && ScriptType(file) == null) continue;
                    Object o = Load(rel, systemTypeInstance);
                    if (o != null) list.Add(o);
                }
            return list.ToArray();
        }

        /// <summary>
        /// The load happens here, before the request is returned, and the request is already
        /// complete, unlike Unity, where the asset arrives over later frames and isDone starts out
        /// false.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.result = Load(path, type);
            request.Complete();
            return request;
        }

        /// <summary>
        /// Nothing is unloaded and the operation is complete at once, unlike Unity, which frees
        /// assets that nothing refers to.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Complete(); return op; }

        internal static void Reset() { cache.Clear(); prefabs.Clear(); }

        static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject go) && go) return go;
            if (!prefabFactories.TryGetValue(path, out Func<GameObject> build)) return null;
            using (PlayerLoop.Assets()) go = build();
            prefabs[path] = go;
            return go;
        }

        static Object FromPrefab(GameObject prefab, Type type)
        {
            if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
            return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Folder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        static string ScriptType(string file)
        {
            if (!file.EndsWith(".asset", StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".json", StringComparison.OrdinalIgnoreCase)) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), JsonUtility.Options))
                    return doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("m_Script", out JsonElement s) ? s.GetString() : null;
            }
            catch (JsonException) { return null; }
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            string script = ScriptType(file);
            if (script != null && !type.IsAssignableFrom(typeof(TextAsset)))
            {
                Type soType = type;
                if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.Name != script)
                {
                    soType = FindType(script);
                    if (soType == null || !type.IsAssignableFrom(soType)) return null;
                }
                ScriptableObject so = ScriptableObject.CreateInstance(soType);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                asset = so;
            }
            else if (type == typeof(TextAsset) || (type == typeof(Object) && Array.IndexOf(TextExtensions, ext) >= 0))
                asset = new TextAsset(File.ReadAllBytes(file));
            else if (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                return null;
            else
            {
                Type placeholder = type;
                if (type == typeof(Object)) placeholder = PlaceholderType(ext);
                if (placeholder == null || placeholder.IsAbstract) return null;
                asset = (Object)Activator.CreateInstance(placeholder, true);
            }
            asset.name = name;
            return asset;
        }

        static Type PlaceholderType(string ext)
        {
            switch (ext)
            {
                case ".wav": case ".ogg": case ".mp3": case ".aif": return FindType("UnityEngine.AudioClip");
                case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": return FindType("UnityEngine.Texture2D");
                case ".mat": return FindType("UnityEngine.Material");
                case ".ttf": case ".otf": return FindType("UnityEngine.Font");
                default: return null;
            }
        }

        internal static Type FindType(string name)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name);
                if (t != null) return t;
            }
            return null;
        }
    }
}
