// Stand-in for the Unity engine: vectors, rotations, colours, rectangles, Mathf and Random.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

        /// <summary>Clamped to [0, 1], as in Unity.</summary>
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
        }
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        /// <summary>Clamped to [0, 1], as in Unity.</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    /// <summary>
    /// A rotation kept as Euler angles in degrees (Unity keeps a quaternion). The default value is
    /// the identity, as Quaternion.identity.
    /// </summary>
    [Serializable]
    public struct Quaternion
    {
        private Vector3 euler;

        /// <summary>
        /// Here new Quaternion() is the identity; in Unity a default-constructed Quaternion has all
        /// four components zero and is not a valid rotation.
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }

        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { euler = new Vector3(x, y, z) }; }
        public static Quaternion Euler(Vector3 euler) { return new Quaternion { euler = euler }; }

        /// <summary>Each angle in [0, 360), as Unity reports them.</summary>
        public Vector3 eulerAngles
        {
            get { return new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)); }
            // The triple is stored as given, so it reads back as set, only wrapped; Unity stores a
            // quaternion, so a triple may read back as a different but equivalent one.
            set { euler = value; }
        }

        /// <summary>Clamped to [0, 1]; each angle turns the short way round.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            // Unity interpolates the quaternions as a whole, so when more than one angle changes,
            // the path and the result can differ from this per-angle blend.
            t = Mathf.Clamp01(t);
            return Euler(LerpAngle(a.euler.x, b.euler.x, t), LerpAngle(a.euler.y, b.euler.y, t),
                LerpAngle(a.euler.z, b.euler.z, t));
        }

        /// <summary>Rotates a vector: Z first, then X, then Y, as Unity applies Euler angles.</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double rx = q.euler.x * Math.PI / 180, ry = q.euler.y * Math.PI / 180, rz = q.euler.z * Math.PI / 180;
            double x1 = v.x * Math.Cos(rz) - v.y * Math.Sin(rz), y1 = v.x * Math.Sin(rz) + v.y * Math.Cos(rz), z1 = v.z;
            double y2 = y1 * Math.Cos(rx) - z1 * Math.Sin(rx), z2 = y1 * Math.Sin(rx) + z1 * Math.Cos(rx);
            double x3 = x1 * Math.Cos(ry) + z2 * Math.Sin(ry), z3 = -x1 * Math.Sin(ry) + z2 * Math.Cos(ry);
            return new Vector3((float)x3, (float)y2, (float)z3);
        }

        /// <summary>Combines two rotations by adding their angles: exact for turns about one axis.</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) { return Euler(a.euler + b.euler); }

        private static float Wrap(float angle)
        {
            float r = angle % 360f;
            if (r < 0f) r += 360f;
            return r >= 360f ? 0f : r;
        }

        private static float LerpAngle(float a, float b, float t)
        {
            float delta = Wrap(b - a);
            if (delta > 180f) delta -= 360f;
            return a + delta * t;
        }

        /// <summary>
        /// Unity prints the four quaternion components; this prints the stored angles, unwrapped.
        /// </summary>
        public override string ToString() { return "Euler" + euler; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x; this.y = y; this.width = width; this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public Vector2 position { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
        public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180.0 / Math.PI);
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Abs(float f) { return Math.Abs(f); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }

        /// <summary>Clamped to [0, 1], as in Unity.</summary>
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    /// <summary>Unity's Random, drawn from one System.Random.</summary>
    public static class Random
    {
        private static readonly object gate = new object();
        private static System.Random rng = new System.Random();

        /// <summary>Restarts the sequence from a seed (tests use it for repeatable runs).</summary>
        public static void InitState(int seed)
        {
            // System.Random's sequence differs from Unity's generator, so a seed repeats runs here
            // but gives different values from the same seed in Unity.
            lock (gate) rng = new System.Random(seed);
        }

        /// <summary>min inclusive, max exclusive; min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            lock (gate) return max > min ? rng.Next(min, max) : rng.Next(max + 1, min + 1);
        }

        /// <summary>Between min and max, both inclusive.</summary>
        public static float Range(float min, float max)
        {
            double d;
            lock (gate) d = rng.Next(0x1000001) / (double)0x1000000;
            return min + (float)d * (max - min);
        }
    }
}
