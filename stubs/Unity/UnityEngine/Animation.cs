// Stand-in for UnityEngine's animation and particle objects (Animator with its controller's clips as states, Animation, AnimationClip, AnimationCurve with linear evaluation, Keyframe, Gradient, ParticleSystem and its modules): declarations that store their values; nothing animates.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        /// <summary>The state last asked for by Play (no state machine runs).</summary>
        internal string currentStateName { get; private set; }
        public void SetBool(string name, bool value) { _params[name] = value; }
        public bool GetBool(string name) { return _params.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { _params[name] = value; }
        public int GetInteger(string name) { return _params.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { _params[name] = value; }
        public float GetFloat(string name) { return _params.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetTrigger(string name) { _params[name] = true; }
        public void ResetTrigger(string name) { _params[name] = false; }
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        /// <summary>
        /// The layer argument is ignored in this stub. The state is found by matching the name's
        /// hash against the controller's clip names. A name with no clip still becomes the current
        /// state, with length 0.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            currentStateName = stateName;
            AnimationClip clip = findClip(StringToHash(stateName));
            _stateLength = clip == null ? 0f : clip.length;
            _stateStartedAt = Time.time - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime * _stateLength);
        }
        public void Rebind() { _params.Clear(); }
        /// <summary>
        /// This does nothing in this stub, unlike Unity, where Update advances the animator by the
        /// given time. Here state timing follows Time.time alone.
        /// </summary>
        public void Update(float deltaTime) { }
        /// <summary>The states are the controller's clips, on one layer.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public int layerCount { get { return runtimeAnimatorController == null ? 0 : 1; } }
        public bool HasState(int layerIndex, int stateID) { return layerIndex < layerCount && findClip(stateID) != null; }
        /// <summary>The state last played, timed on the loop's clock by its clip's length.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float time = _stateLength > 0f ? (Time.time - _stateStartedAt) / _stateLength : 1f;
            return new AnimatorStateInfo(StringToHash(currentStateName), _stateLength, time);
        }
        /// <summary>
        /// This uses a simple polynomial string hash, not Unity's hash function. The ids it gives
        /// will not match hashes computed by Unity, though they agree with each other inside this
        /// stub.
        /// </summary>
        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name ?? string.Empty) hash = hash * 31 + c;
            return hash;
        }
        float _stateStartedAt;
        float _stateLength;
        AnimationClip findClip(int hash)
        {
            AnimationClip[] clips = runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips;
            return clips == null ? null : clips.FirstOrDefault(c => c != null && StringToHash(c.name) == hash);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        readonly int _nameHash;
        internal AnimatorStateInfo(int nameHash, float length, float normalizedTime) { _nameHash = nameHash; this.length = length; this.normalizedTime = normalizedTime; }
        public float length { get; }
        public float normalizedTime { get; }
        public bool IsName(string name) { return Animator.StringToHash(name) == _nameHash; }
    }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public float time { get; set; }
        public float length { get; internal set; }
        public float speed { get; set; } = 1f;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public bool legacy { get; set; }
    }

    public sealed class Animation : Behaviour
    {
        float _endsAt = -1f;
        readonly Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        /// <summary>Playing lasts the clip's length on the loop's clock.</summary>
        public bool isPlaying { get { return _endsAt >= 0f && Time.time < _endsAt; } }
        public bool Play() { return Play(clip == null ? null : clip.name); }
        /// <summary>
        /// An unknown name falls back to the default clip and still returns true when that clip
        /// exists. Unity instead returns false when no animation of that name can be played.
        /// </summary>
        public bool Play(string animation)
        {
            AnimationClip c = animation != null && _clips.TryGetValue(animation, out AnimationClip found) ? found : clip;
            if (c == null) return false;
            _endsAt = Time.time + c.length;
            return true;
        }
        public void Stop() { _endsAt = -1f; }
        public void AddClip(AnimationClip clip, string newName) { _clips[newName] = clip; }
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        /// <summary>The state of a clip added under that name, else null.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!_clips.TryGetValue(name, out AnimationClip c)) return null;
                if (!_states.TryGetValue(name, out AnimationState state))
                    _states[name] = state = new AnimationState { name = name, length = c.length };
                return state;
            }
        }
        public int GetClipCount() { return _clips.Count; }
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    /// <summary>Evaluates with cubic Hermite segments from the keys' tangents, as Unity; outside the keys the end values hold.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { m_Keys = (keys ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }
        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); } }
        public int length { get { return m_Keys.Length; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        /// <summary>
        /// A key at a time that already has a key is added anyway, giving two keys at one time.
        /// Unity instead rejects it and returns -1. The returned index is where the key landed
        /// after sorting by time.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            var list = m_Keys.ToList(); list.Add(key);
            m_Keys = list.OrderBy(k => k.time).ToArray();
            return Array.IndexOf(m_Keys, key);
        }
        /// <summary>
        /// preWrapMode and postWrapMode are stored but never read here. Loop and PingPong do not
        /// repeat the curve as they do in Unity; times before the first key or after the last one
        /// give the end values.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[m_Keys.Length - 1].time) return m_Keys[m_Keys.Length - 1].value;
            for (int i = 0; i < m_Keys.Length - 1; i++)
            {
                Keyframe a = m_Keys[i], b = m_Keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt;
                float t2 = t * t, t3 = t2 * t;
                float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
                if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * m1;
            }
            return m_Keys[m_Keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) { return Linear(timeStart, value, timeEnd, value); }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
        public Color Evaluate(float time)
        {
            Color c = evalColor(time);
            c.a = evalAlpha(time);
            return c;
        }
        Color evalColor(float t)
        {
            var k = colorKeys.OrderBy(x => x.time).ToArray();
            if (k.Length == 0) return Color.white;
            if (t <= k[0].time) return k[0].color;
            for (int i = 0; i < k.Length - 1; i++)
                if (t <= k[i + 1].time) return Color.Lerp(k[i].color, k[i + 1].color, (t - k[i].time) / Math.Max(1e-6f, k[i + 1].time - k[i].time));
            return k[k.Length - 1].color;
        }
        float evalAlpha(float t)
        {
            var k = alphaKeys.OrderBy(x => x.time).ToArray();
            if (k.Length == 0) return 1f;
            if (t <= k[0].time) return k[0].alpha;
            for (int i = 0; i < k.Length - 1; i++)
                if (t <= k[i + 1].time) return Mathf.Lerp(k[i].alpha, k[i + 1].alpha, (t - k[i].time) / Math.Max(1e-6f, k[i + 1].time - k[i].time));
            return k[k.Length - 1].alpha;
        }
    }

    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_CurveMultiplier;
            [SerializeField] AnimationCurve m_CurveMin;
            [SerializeField] AnimationCurve m_CurveMax;
            [SerializeField] float m_ConstantMin;
            [SerializeField] float m_ConstantMax;
            public MinMaxCurve(float constant) { this = default(MinMaxCurve); m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { this = default(MinMaxCurve); m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) { this = default(MinMaxCurve); m_Mode = ParticleSystemCurveMode.TwoCurves; m_CurveMultiplier = multiplier; m_CurveMin = min; m_CurveMax = max; }
            public MinMaxCurve(float min, float max) { this = default(MinMaxCurve); m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; }
            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.TwoCurves:
                        return Mathf.Lerp(m_CurveMin == null ? 0f : m_CurveMin.Evaluate(time), m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time), lerpFactor) * m_CurveMultiplier;
                    default: return (m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time)) * m_CurveMultiplier;
                }
            }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Gradient m_GradientMin;
            [SerializeField] Gradient m_GradientMax;
            [SerializeField] Color m_ColorMin;
            [SerializeField] Color m_ColorMax;
            public MinMaxGradient(Color color) { this = default(MinMaxGradient); m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }
            public MinMaxGradient(Gradient gradient) { this = default(MinMaxGradient); m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }
            public MinMaxGradient(Color min, Color max) { this = default(MinMaxGradient); m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
            public MinMaxGradient(Gradient min, Gradient max) { this = default(MinMaxGradient); m_Mode = ParticleSystemGradientMode.TwoGradients; m_GradientMin = min; m_GradientMax = max; }
            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Gradient gradientMax { get { return m_GradientMax; } set { m_GradientMax = value; } }
            public Gradient gradientMin { get { return m_GradientMin; } set { m_GradientMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Gradient gradient { get { return m_GradientMax; } set { m_GradientMax = value; } }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get { return startSize3D.x; } set { startSize3D = new Vector3(value, value, value); } }
            public Vector3 startSize3D { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float rotation { get; set; }
        }

        // Modules are views onto the system's stored settings, as Unity's.
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxGradient startColor { get { return _ps._startColor; } set { _ps._startColor = value; } }
            public MinMaxCurve startSize { get { return _ps._startSize; } set { _ps._startSize = value; } }
            public MinMaxCurve startLifetime { get { return _ps._startLifetime; } set { _ps._startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return _ps._startSpeed; } set { _ps._startSpeed = value; } }
            public float duration { get { return _ps._duration; } set { _ps._duration = value; } }
            public bool loop { get { return _ps._loop; } set { _ps._loop = value; } }
            public float simulationSpeed { get { return _ps._simulationSpeed; } set { _ps._simulationSpeed = value; } }
            public int maxParticles { get { return _ps._maxParticles; } set { _ps._maxParticles = value; } }
        }
        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem _ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps._colorOverLifetimeEnabled; } set { _ps._colorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return _ps._colorOverLifetime; } set { _ps._colorOverLifetime = value; } }
        }
        public struct ColorBySpeedModule
        {
            readonly ParticleSystem _ps;
            internal ColorBySpeedModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps._colorBySpeedEnabled; } set { _ps._colorBySpeedEnabled = value; } }
            public MinMaxGradient color { get { return _ps._colorBySpeed; } set { _ps._colorBySpeed = value; } }
        }
        public struct TrailModule
        {
            readonly ParticleSystem _ps;
            internal TrailModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps._trailsEnabled; } set { _ps._trailsEnabled = value; } }
            public MinMaxGradient colorOverLifetime { get { return _ps._trailColorOverLifetime; } set { _ps._trailColorOverLifetime = value; } }
            public MinMaxGradient colorOverTrail { get { return _ps._trailColorOverTrail; } set { _ps._trailColorOverTrail = value; } }
        }

        [SerializeField] internal MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        [SerializeField] internal MinMaxCurve _startSize = new MinMaxCurve(1f);
        [SerializeField] internal MinMaxCurve _startLifetime = new MinMaxCurve(5f);
        [SerializeField] internal MinMaxCurve _startSpeed = new MinMaxCurve(5f);
        [SerializeField] internal float _duration = 5f;
        [SerializeField] internal bool _loop = true;
        [SerializeField] internal float _simulationSpeed = 1f;
        [SerializeField] internal int _maxParticles = 1000;
        [SerializeField] internal bool _colorOverLifetimeEnabled;
        [SerializeField] internal MinMaxGradient _colorOverLifetime = new MinMaxGradient(new Gradient());
        [SerializeField] internal bool _colorBySpeedEnabled;
        [SerializeField] internal MinMaxGradient _colorBySpeed = new MinMaxGradient(new Gradient());
        [SerializeField] internal bool _trailsEnabled;
        [SerializeField] internal MinMaxGradient _trailColorOverLifetime = new MinMaxGradient(Color.white);
        [SerializeField] internal MinMaxGradient _trailColorOverTrail = new MinMaxGradient(Color.white);
        [NonSerialized] Particle[] _particles = new Particle[0];
        [NonSerialized] float _playStartedAt = -1f;

        public MainModule main { get { return new MainModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public ColorBySpeedModule colorBySpeed { get { return new ColorBySpeedModule(this); } }
        public TrailModule trails { get { return new TrailModule(this); } }
        /// <summary>Playing from Play until Stop, or for the duration plus the longest lifetime when not looping, on the loop's clock.</summary>
        public bool isPlaying
        {
            get
            {
                if (_playStartedAt < 0f) return false;
                if (_loop) return true;
                return Time.time < _playStartedAt + _duration + _startLifetime.constantMax;
            }
        }
        public bool isStopped { get { return !isPlaying; } }
        public int particleCount { get { return _particles.Length; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            _playStartedAt = Time.time;
            if (withChildren) foreach (ParticleSystem c in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(c, this)) c.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            _playStartedAt = -1f;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) _particles = new Particle[0];
            if (withChildren) foreach (ParticleSystem c in GetComponentsInChildren<ParticleSystem>(true)) if (!ReferenceEquals(c, this)) c.Stop(false, stopBehavior);
        }
        public void Clear() { _particles = new Particle[0]; }
        public void SetParticles(Particle[] particles, int size) { _particles = particles.Take(size).ToArray(); }
        public void SetParticles(Particle[] particles) { SetParticles(particles, particles.Length); }
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, _particles.Length);
            Array.Copy(_particles, particles, n);
            return n;
        }
        /// <summary>
        /// This body is empty, unlike Unity, which emits count particles. particleCount changes
        /// only through SetParticles, Clear, or a Stop that clears.
        /// </summary>
        public void Emit(int count) { }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
