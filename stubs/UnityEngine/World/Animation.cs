// Stand-in for Unity's animation types: Animator, AnimatorStateInfo, AnimatorControllerParameter,
// RuntimeAnimatorController, StateMachineBehaviour, Animation (legacy), AnimationClip, WrapMode. Written from
// Unity's documented behaviour. Nothing is animated: the Animator keeps its parameters, layer weights and the
// state that Play/CrossFade recorded; the legacy Animation plays its clips by the clock (a clip plays for its
// length). A clip of the Animator's controller plays (by the clock) when a trigger of its name is set or Play
// names it, and its animation events are sent to the object's scripts at their times, as Unity sends them.
// State machine messages (OnStateEnter…) are sent by the host or a test, as Unity would.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimationClip : Object
    {
        public AnimationClip() { }
        /// <summary>Settable here (stand-in only): the clip's length in seconds (a placeholder clip is 0 long).</summary>
        [field: SerializeField] public float length { get; set; }
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public int intParameter;
        public float floatParameter;
        public string stringParameter = "";
    }

    public class RuntimeAnimatorController : Object
    {
        protected RuntimeAnimatorController() { }
        /// <summary>Stand-in only: a controller with these clips, layers and parameters (what the asset would hold).</summary>
        public RuntimeAnimatorController(AnimationClip[] clips, string[] layers, AnimatorControllerParameter[] parameters)
        {
            animationClips = clips ?? new AnimationClip[0];
            if (layers != null && layers.Length > 0) this.layers = layers;
            this.parameters = parameters ?? new AnimatorControllerParameter[0];
        }

        [field: SerializeField] public AnimationClip[] animationClips { get; private set; } = new AnimationClip[0];
        [field: SerializeField] internal string[] layers { get; private set; } = { "Base Layer" };
        [field: SerializeField] internal AnimatorControllerParameter[] parameters { get; private set; } = new AnimatorControllerParameter[0];
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public AnimatorControllerParameterType type { get; set; } = AnimatorControllerParameterType.Float;
    }

    public struct AnimatorStateInfo
    {
        readonly string layerName;
        readonly string stateName;

        internal AnimatorStateInfo(string layerName, string stateName)
        {
            this.layerName = layerName ?? ""; this.stateName = stateName ?? "";
        }

        // The state's name, or its full path "Layer.State".
        public bool IsName(string name)
        {
            if (string.IsNullOrEmpty(stateName)) return false;
            return name == stateName || name == layerName + "." + stateName;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        sealed class Parameter { public AnimatorControllerParameterType type; public float value; }
        sealed class LayerState { public string state; public float weight; }

        readonly Dictionary<string, Parameter> values = new Dictionary<string, Parameter>();
        readonly List<string> order = new List<string>();
        readonly Dictionary<int, LayerState> layerStates = new Dictionary<int, LayerState>();
        [SerializeField] RuntimeAnimatorController controller;

        [field: SerializeField] public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; Rebind(); }
        }

        public bool isInitialized { get { return controller != null && gameObject.activeInHierarchy; } }
        public int layerCount { get { return controller != null ? controller.layers.Length : 0; } }

        // The controller's parameters, then those set since that it does not declare.
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (string n in order)
                    list.Add(new AnimatorControllerParameter { name = n, type = values[n].type });
                return list.ToArray();
            }
        }

        // A 32-bit FNV-1a hash of the UTF-8 name; the names are remembered so that calls by id find them.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) { h ^= b; h *= 16777619; }
            int id = unchecked((int)h);
            lock (hashNames) hashNames[id] = name ?? "";
            return id;
        }
        static string NameOf(int id) { lock (hashNames) return hashNames.TryGetValue(id, out string n) ? n : id.ToString(); }

        // A copy made by Instantiate binds its controller when it wakes, as Unity's does: it has the controller's parameters.
        void Awake() { if (order.Count == 0) Rebind(); }

        // Back to the start: the controller's parameters at 0, no recorded states, default layer weights.
        public void Rebind()
        {
            values.Clear(); order.Clear(); layerStates.Clear();
            if (controller == null) return;
            foreach (AnimatorControllerParameter p in controller.parameters) Set(p.name, p.type, 0f);
        }

        /// <summary>Evaluates no curves (there are none here); the playing clip's events come due.</summary>
        public void Update(float deltaTime) { Tick(deltaTime); }

        AnimationClip playing;
        float playingTime;
        int nextEvent;

        void StartClip(string name)
        {
            if (controller == null) return;
            foreach (AnimationClip clip in controller.animationClips)
                if (clip != null && clip.name == name) { playing = clip; playingTime = 0f; nextEvent = 0; return; }
        }

        // Called each frame by the frame loop: sends the events of the playing clip whose time has come.
        internal void Tick(float deltaTime)
        {
            if (playing == null) return;
            AnimationClip clip = playing;
            playingTime += deltaTime * speed;
            while (playing == clip && nextEvent < clip.events.Length && clip.events[nextEvent].time <= playingTime)
                Fire(clip.events[nextEvent++]);
            if (playing == clip && playingTime >= clip.length && nextEvent >= clip.events.Length) playing = null;
        }

        void Fire(AnimationEvent e)
        {
            foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo method = m.GetType().GetMethod(e.functionName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (method == null) continue;
                System.Reflection.ParameterInfo[] ps = method.GetParameters();
                object arg = null;
                if (ps.Length == 1)
                {
                    System.Type t = ps[0].ParameterType;
                    arg = t == typeof(int) ? e.intParameter : t == typeof(float) ? e.floatParameter : t == typeof(string) ? (object)e.stringParameter : e;
                }
                PlayerLoop.Send(m, e.functionName, arg, ps.Length == 1);
            }
        }

        void Set(string name, AnimatorControllerParameterType type, float value)
        {
            if (!values.TryGetValue(name, out Parameter p)) { values[name] = p = new Parameter { type = type }; order.Add(name); }
            p.value = value;
        }
        float Get(string name) { return values.TryGetValue(name, out Parameter p) ? p.value : 0f; }

        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public float GetFloat(string name) { return Get(name); }
        public float GetFloat(int id) { return GetFloat(NameOf(id)); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
        public bool GetBool(string name) { return Get(name) != 0f; }
        public bool GetBool(int id) { return GetBool(NameOf(id)); }
        // A trigger stays set until a transition uses it (there are none here); it starts the clip of its name
        // unless that clip is playing already (a state has no transition to itself).
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 1f); if (playing == null || playing.name != name) StartClip(name); }
        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }

        LayerState Layer(int index)
        {
            if (!layerStates.TryGetValue(index, out LayerState s)) layerStates[index] = s = new LayerState { weight = index == 0 ? 1f : 0f };
            return s;
        }
        public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }

        // Play and CrossFade record the state the layer is in (layer -1 means the first layer).
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Layer(layer < 0 ? 0 : layer).state = stateName; StartClip(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer, 0f); }

        // The state Play or CrossFade recorded for the layer.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            string layerName = controller != null && layerIndex < controller.layers.Length ? controller.layers[layerIndex] : "Base Layer";
            return new AnimatorStateInfo(layerName, Layer(layerIndex).state);
        }
    }

    // The legacy Animation component: its clips play by the clock, each for its length, unless it loops.
    public sealed class Animation : Behaviour
    {
        [SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
        [SerializeField] List<string> clipNames = new List<string>();
        readonly Queue<string> queued = new Queue<string>();
        string playing;
        float playStart;

        [field: SerializeField] public AnimationClip clip { get; set; }
        [field: SerializeField] public bool playAutomatically { get; set; } = true;

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = clipNames.IndexOf(newName);
            if (i >= 0) clips[i] = clip; else { clips.Add(clip); clipNames.Add(newName); }
        }
        public AnimationClip GetClip(string name)
        {
            int i = clipNames.IndexOf(name);
            return i >= 0 ? clips[i] : null;
        }

        void OnEnable() { if (playAutomatically && clip != null) Play(); }

        public bool isPlaying { get { Advance(); return playing != null; } }

        // Moves on to queued clips once the playing one has run its length.
        void Advance()
        {
            while (playing != null)
            {
                AnimationClip c = playing == "" ? clip : GetClip(playing);
                WrapMode mode = c != null ? c.wrapMode : WrapMode.Default;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return;
                float end = playStart + (c != null ? c.length : 0f);
                if (Time.time < end) return;
                playing = null;
                if (queued.Count > 0) { playing = queued.Dequeue(); playStart = end; }
            }
        }

        public bool Play()
        {
            if (clip == null) return false;
            int i = clips.IndexOf(clip);
            return Start(i >= 0 ? clipNames[i] : "");
        }
        public bool Play(string animation)
        {
            if (GetClip(animation) == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            return Start(animation);
        }
        bool Start(string name)
        {
            queued.Clear();
            playing = name;
            playStart = Time.time;
            return true;
        }
        public void PlayQueued(string animation)
        {
            if (GetClip(animation) == null) return;
            if (isPlaying) queued.Enqueue(animation); else Start(animation);
        }
        public void Stop() { playing = null; queued.Clear(); }
    }
}
