// Stand-in for Unity's value types and platform services (the engine is not here): vectors, colours, rects, maths and
// random numbers, plus Application, Screen, Input and the like as plain settable values that the host fills in. Rotations
// keep Euler angles only; there is no device, no screen and no activity indicator behind these.
using System;
using System.IO;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override bool Equals(object other) => other is Vector2 v && this == v;

        public override int GetHashCode() => HashCode.Combine(x, y);

    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;

        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0f ? target : current + d / m * maxDistanceDelta;
        }
    }

    public struct Quaternion
    {
        Vector3 angles;

        public Vector3 eulerAngles => angles;

        /// <summary>
        /// The angles are stored as given, each wrapped into 0 to 360. Unity stores a real
        /// rotation, so its eulerAngles can come back as a different but equivalent triple.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion { angles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };
        }

        static float Wrap(float degrees)
        {
            float r = Mathf.Repeat(degrees, 360f);
            return r >= 360f ? 0f : r;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);

        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);

        public override bool Equals(object other) => other is Color c && this == c;

        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Random
    {
        static System.Random source = new System.Random(Environment.TickCount);

        public static void InitState(int seed) => source = new System.Random(seed);

        public static int Range(int min, int max) => max > min ? source.Next(min, max) : min;

        public static float Range(float min, float max) => min + (max - min) * value;

        public static float value => (float)(source.Next() / (double)(int.MaxValue - 1));
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        static string dataPath;

        public static string persistentDataPath
        {
            // Unless the host sets a path, this falls back to the current working directory. In
            // Unity the property is read-only and fixed by the platform.
            get { return dataPath ?? Directory.GetCurrentDirectory(); }
            set { dataPath = value; }
        }

        public static NetworkReachability internetReachability { get; set; }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        internal static void Reset()
        {
            dataPath = null;
            internetReachability = NetworkReachability.NotReachable;
            platform = RuntimePlatform.LinuxPlayer;
            targetFrameRate = -1;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed value that the host may overwrite, unlike Unity, which reads an identifier from
        /// the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "device";
    }

    public static class Screen
    {
        /// <summary>
        /// The screen values are fixed defaults (1080 by 1920 at 60) that the host may set. They
        /// are not read from any display.
        /// </summary>
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;

        public static Resolution currentResolution { get; set; } = new Resolution { width = 1080, height = 1920, refreshRate = 60 };

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
            currentResolution = new Resolution { width = 1080, height = 1920, refreshRate = 60 };
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
    }

    public static class Handheld
    {
        /// <summary>
        /// Both activity-indicator methods do nothing here.
        /// </summary>
        public static void StartActivityIndicator()
        {
        }

        public static void StopActivityIndicator()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order = 0)
        {
        }
    }
}
