// Stand-in for Unity's ParticleSystem (with its EmissionModule and MinMaxCurve): written from Unity's documented
// behaviour. No particles are simulated or drawn: the system keeps its settings and its playback state by the
// clock (Play, Pause, Stop, Simulate); a system that does not loop stops once its duration and the particles'
// lifetime have passed.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // As in Unity, a module is a handle on its system: changing it changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
            public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
        }

        enum State { Stopped, Playing, Paused }
        State state = State.Stopped;
        float elapsed, lastSync;
        int emitted;

        [SerializeField] bool emissionEnabled = true;
        [SerializeField] MinMaxCurve emissionRate = new MinMaxCurve(10f);

        [field: SerializeField] public float duration { get; set; } = 5f;
        [field: SerializeField] public bool loop { get; set; } = true;
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float startLifetime { get; set; } = 5f;
        [field: SerializeField] public float startSpeed { get; set; } = 5f;
        [field: SerializeField] public float startSize { get; set; } = 1f;
        [field: SerializeField] public float startRotation { get; set; }
        [field: SerializeField] public Color startColor { get; set; } = Color.white;
        [field: SerializeField] public int maxParticles { get; set; } = 1000;

        public EmissionModule emission { get { return new EmissionModule(this); } }

        void OnEnable() { if (playOnAwake && state == State.Stopped) Play(); }

        // Brings the playback time up to the clock and stops a finished system.
        void Sync()
        {
            if (state == State.Playing) elapsed += Time.time - lastSync;
            lastSync = Time.time;
            if (!loop && state != State.Stopped && elapsed >= duration + startLifetime) state = State.Stopped;
        }

        /// <summary>The system's playback time in seconds.</summary>
        public float time { get { Sync(); return loop && duration > 0f ? elapsed % duration : Mathf.Min(elapsed, duration); } }
        public bool isPlaying { get { Sync(); return state == State.Playing; } }
        public bool isPaused { get { Sync(); return state == State.Paused; } }
        public bool isStopped { get { Sync(); return state == State.Stopped; } }
        /// <summary>The particles given out by Emit (up to maxParticles) since the last Clear.</summary>
        public int particleCount { get { return Mathf.Min(emitted, maxParticles); } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            Sync();
            if (state == State.Stopped) elapsed = 0f;
            state = State.Playing;
            lastSync = Time.time;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            Sync();
            if (state == State.Playing) state = State.Paused;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Pause(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            Sync();
            state = State.Stopped;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            emitted = 0;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Clear(false);
        }
        public void Emit(int count) { emitted += count; }

        // Moves the playback time on by t seconds (from the start when restart) and leaves the system paused.
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            Sync();
            if (restart) elapsed = 0f;
            elapsed += t;
            state = State.Paused;
            Sync();
            if (withChildren) foreach (ParticleSystem p in Children()) p.Simulate(t, false, restart);
        }

        ParticleSystem[] Children()
        {
            ParticleSystem[] all = GetComponentsInChildren<ParticleSystem>(true);
            ParticleSystem[] children = new ParticleSystem[all.Length > 0 ? all.Length - 1 : 0];
            int n = 0;
            foreach (ParticleSystem p in all) if (p != this && n < children.Length) children[n++] = p;
            return children;
        }
    }
}
