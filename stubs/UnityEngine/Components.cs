// Stand-in for the Unity engine: assets and plain-state components (camera, audio, particles, physics 2D, canvas, renderer).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Sprite : Object { }
    public class Font : Object { }

    /// <summary>length is settable here (a placeholder clip of length 0 stops playing the next frame).</summary>
    public sealed class AudioClip : Object
    {
        public float length;
    }

    public sealed class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public class Renderer : Component
    {
        Material m_material;
        public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
    }

    /// <summary>Screen space is world space: WorldToScreenPoint is the identity.</summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged or named "MainCamera", else the first enabled camera, else null.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in PlayerLoop.cameras)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.tag == "MainCamera" || c.name == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Play state only: isPlaying from Play until Stop, or until clip.length of game time has passed (unless loop).</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;

        public bool isPlaying { get { return playing && (loop || (clip != null && Time.time <= startTime + clip.length)); } }
        public void Play() { playing = true; startTime = Time.time; }
        public void Stop() { playing = false; }
    }

    /// <summary>
    /// Play state only. Plays when enabled if playOnAwake; IsAlive while playing and (loop or less
    /// than duration seconds of game time since Play).
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool loop;
        public float duration = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime;
        [NonSerialized] internal readonly Dictionary<int, Transform> planes = new Dictionary<int, Transform>();

        public struct CollisionModule
        {
            readonly ParticleSystem system;
            internal CollisionModule(ParticleSystem system) { this.system = system; }
            public void SetPlane(int index, Transform transform) { system.planes[index] = transform; }
        }
        public CollisionModule collision { get { return new CollisionModule(this); } }

        public void Play() { playing = true; startTime = Time.time; }
        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) ps.playing = false;
        }
        public bool IsAlive(bool withChildren)
        {
            if (playing && (loop || Time.time - startTime < duration)) return true;
            if (withChildren)
                foreach (var ps in GetComponentsInChildren<ParticleSystem>()) if (ps != this && ps.IsAlive(false)) return true;
            return false;
        }
        internal override void EngineEnable() { if (playOnAwake) Play(); }
    }

    /// <summary>State only: there is no physics simulation.</summary>
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public sealed class SpringJoint2D : Joint2D
    {
        public bool autoConfigureDistance = true;
        public float distance = 1f;
        public float dampingRatio;
        public float frequency = 1f;
    }

    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public sealed class CanvasRenderer : Component { }
}
