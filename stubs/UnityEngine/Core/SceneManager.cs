// Stand-in for Unity's SceneManagement (Scene, SceneManager, LoadSceneMode): written from Unity's
// documented behaviour. Scenes themselves are not written: loading one destroys what is not kept
// (DontDestroyOnLoad), makes the new scene active and raises sceneLoaded, where the host builds what
// the scene holds; then OnLevelWasLoaded is sent. LoadSceneAsync takes a few frames and stops at 0.9
// while allowSceneActivation is false. The host lists the build settings' scenes in BuildSettingsScenes.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal const int DontDestroyHandle = -1;
        internal int handle;
        internal Scene(int handle, string name, int buildIndex) { this.handle = handle; this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        /// <summary>Stand-in only: the scenes of the build settings, in build index order (the host fills it).</summary>
        public static readonly List<string> BuildSettingsScenes = new List<string>();
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static readonly List<Scene> scenes = new List<Scene>();
        static Scene active;
        static int nextHandle = 1;
        static readonly List<KeyValuePair<AsyncOperation, int>> pending = new List<KeyValuePair<AsyncOperation, int>>();

        public static Scene GetActiveScene()
        {
            if (active.handle == 0) active = NewScene(0);
            return active;
        }

        internal static Scene ByHandle(int handle)
        {
            if (handle == Scene.DontDestroyHandle) return new Scene(handle, "DontDestroyOnLoad", -1);
            foreach (Scene s in scenes) if (s.handle == handle) return s;
            return GetActiveScene();
        }

        static Scene NewScene(int buildIndex)
        {
            string name = buildIndex >= 0 && buildIndex < BuildSettingsScenes.Count ? BuildSettingsScenes[buildIndex] : "Scene" + buildIndex;
            Scene s = new Scene(nextHandle++, name, buildIndex);
            scenes.Add(s);
            return s;
        }

        public static void LoadScene(int sceneBuildIndex) { Queue(sceneBuildIndex, true); }
        public static void LoadScene(string sceneName) { Queue(BuildSettingsScenes.IndexOf(sceneName), true); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(sceneBuildIndex, false); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(BuildSettingsScenes.IndexOf(sceneName), false); }

        static AsyncOperation Queue(int index, bool immediate)
        {
            if (index < 0 || index >= BuildSettingsScenes.Count)
            {
                Debug.LogError("Scene couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            if (immediate) op.progressValue = 0.9f;
            pending.Add(new KeyValuePair<AsyncOperation, int>(op, index));
            return op;
        }

        // Called at the end of each frame: an async load moves on; an activated one is loaded.
        internal static void ProcessPending()
        {
            foreach (var pair in pending.ToArray())
            {
                AsyncOperation op = pair.Key;
                if (op.progressValue < 0.9f) { op.progressValue = Mathf.Min(0.9f, op.progressValue + 0.3f); continue; }
                if (!op.allowSceneActivation) continue;
                pending.Remove(pair);
                Load(pair.Value);
                op.Complete();
            }
        }

        static void Load(int index)
        {
            foreach (GameObject go in PlayerLoop.SceneObjects())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) PlayerLoop.DestroyNow(go);
            active = NewScene(index);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            PlayerLoop.SendToAll("OnLevelWasLoaded", index);
        }

        internal static void Reset()
        {
            scenes.Clear(); pending.Clear(); active = default(Scene); sceneLoaded = null;
        }
    }
}
