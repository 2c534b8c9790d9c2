// Stand-in for the Unity engine: Animator (clips with timed events), AnimationClip, AnimationEvent and AnimationCurve.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
    }

    /// <summary>A named clip of a length in seconds; the game may replace events before playing it.</summary>
    public sealed class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events = new AnimationEvent[0];
        public bool loop;
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips;
        /// <summary>Stand-in only: the state a bool state leads to when its parameter is set false (Unity: the
        /// controller's transition out of it on that condition); a state not listed leads to no clip.</summary>
        public Dictionary<string, string> exits = new Dictionary<string, string>();
        public RuntimeAnimatorController(params AnimationClip[] animationClips) { this.animationClips = animationClips; }
    }

    /// <summary>
    /// A state machine reduced to its clips: Play(state) and SetBool(name, true) (ignored while inactive, as in Unity) start the clip of that
    /// name (states without a clip are only recorded); SetBool(name, false) in that state enters the
    /// controller's exit for it (RuntimeAnimatorController.exits) or none. While the Animator is active and enabled the clip
    /// advances by deltaTime * speed, and every event crossed calls the method named functionName on
    /// the object's MonoBehaviours (with stringParameter when the method takes one string). A clip that
    /// does not loop stops at its end, firing any events left (also those set past its length); a
    /// looping clip wraps and fires its events again. Disabling the Animator resets it, as in Unity.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] float m_speed = 1f;
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] string state;
        [NonSerialized] AnimationClip clip;
        [NonSerialized] float clipTime;
        [NonSerialized] bool playing, fresh;
        [NonSerialized] int version;
        static readonly HashSet<string> reportedMissing = new HashSet<string>();

        public float speed { get { return m_speed; } set { m_speed = value; } }

        public void Play(string stateName)
        {
            if (!isActiveAndEnabled || (state == stateName && clip != null)) return;   // Unity keeps the current state's time
            Enter(stateName);
        }

        public void SetBool(string name, bool value)
        {
            if (!isActiveAndEnabled) return;   // Unity ignores parameters of an inactive Animator
            bool old = GetBool(name);
            bools[name] = value;
            if (value && (!old || state != name)) Enter(name);
            else if (!value && state == name) Enter(Exit(name));
        }
        string Exit(string name)
        {
            string next;
            return runtimeAnimatorController != null && runtimeAnimatorController.exits.TryGetValue(name, out next) ? next : null;
        }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void SetFloat(string name, float value) { if (isActiveAndEnabled) floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }

        public bool HasState(int layerIndex, int stateID) { return FindClip(c => StringToHash(c.name) == stateID) != null; }
        public int GetLayerIndex(string layerName) { return 0; }

        /// <summary>32-bit FNV-1a of the name: stable, not Unity's hash.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char ch in name) { h ^= ch; h *= 16777619; }
            return (int)h;
        }

        AnimationClip FindClip(Func<AnimationClip, bool> match)
        {
            var clips = runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips;
            return clips == null ? null : clips.FirstOrDefault(c => c != null && match(c));
        }

        void Enter(string stateName)
        {
            state = stateName;
            clip = stateName == null ? null : FindClip(c => c.name == stateName);
            clipTime = 0f;
            playing = fresh = clip != null;
            version++;
        }

        internal override void EngineDisable()
        {
            Enter(null);
            bools.Clear();
            floats.Clear();
        }

        internal void Advance(float deltaTime)
        {
            float step = deltaTime * m_speed;
            if (!playing || step <= 0f) return;
            float from = clipTime, to = from + step, length = clip.length;
            bool fromStart = fresh;
            fresh = false;
            while (true)
            {
                bool atEnd = to >= length;
                if (!Fire(from, atEnd ? (clip.loop ? length : float.PositiveInfinity) : to, fromStart)) return;
                if (!atEnd) { clipTime = to; return; }
                if (!clip.loop || length <= 0f) { clipTime = length; playing = false; return; }
                from = 0f;
                to -= length;
                fromStart = true;
            }
        }

        /// <summary>Fires the events in (from, upTo] ([from, upTo] at a clip start); false if an event changed the state.</summary>
        bool Fire(float from, float upTo, bool fromStart)
        {
            if (clip.events == null) return true;
            int v = version;
            foreach (var e in clip.events.Where(e => e != null).OrderBy(e => e.time).ToArray())
            {
                if (e.time < from || (!fromStart && e.time == from) || e.time > upTo) continue;
                SendEvent(e);
                if (version != v || !isActiveAndEnabled) return false;
            }
            return true;
        }

        void SendEvent(AnimationEvent e)
        {
            bool received = false;
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed) continue;
                MethodInfo m = Messages.Find(mb.GetType(), e.functionName, true);
                if (m != null) { received = true; Messages.Invoke(mb, m, new object[] { e.stringParameter }); continue; }
                m = Messages.Find(mb.GetType(), e.functionName);
                if (m != null) { received = true; Messages.Invoke(mb, m, null); }
            }
            if (!received && reportedMissing.Add(e.functionName))
                Debug.LogError("AnimationEvent '" + e.functionName + "' on '" + name + "' has no receiver");
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>Linear between keys (Unity uses tangents), clamped outside them; 0 with no keys.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }
}
