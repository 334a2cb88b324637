// Stand-in for the Unity engine's plain types and services: vectors, colours, bounds, Mathf, Random, Time,
// Input, Screen, Application, Debug, PlayerPrefs, Resources (blank placeholder sprites), cameras, sprites,
// audio, canvas renderers, 2D bodies and colliders, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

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

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x + b.x, a.y + b.y);
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }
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

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a);
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents
        {
            get { return size * 0.5f; }
        }

        public Vector3 min
        {
            get { return center - extents; }
        }

        public Vector3 max
        {
            get { return center + extents; }
        }

        // Touching edges do not count, so boxes part as soon as they only touch.
        public bool Intersects(Bounds other)
        {
            return min.x < other.max.x && max.x > other.min.x && min.y < other.max.y && max.y > other.min.y;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static float Clamp01(float value)
        {
            return value < 0f ? 0f : value > 1f ? 1f : value;
        }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // The int overload leaves out max, the float one may return it, as in Unity.
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            realtimeSinceStartup += seconds;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    public static class Input
    {
        internal static bool buttonHeld;
        private static bool heldLastFrame;
        private static bool down;
        private static bool up;

        /// <summary>
        /// Must run once per frame. For example, buttonHeld false last frame and true now gives
        /// down true for this frame only, and up stays false.
        /// </summary>
        internal static void NextFrame()
        {
            down = buttonHeld && !heldLastFrame;
            up = !buttonHeld && heldLastFrame;
            heldLastFrame = buttonHeld;
        }

        internal static void Reset()
        {
            buttonHeld = heldLastFrame = down = up = false;
        }

        /// <summary>
        /// Only the left button, 0, is followed: any other button gives false, unlike Unity, which
        /// reports each mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size of 1080 by 1920, unlike Unity, which reports the real screen or
        /// window.
        /// </summary>
        public static int width { get; } = 1080;
        public static int height { get; } = 1920;
    }

    public static class Application
    {
        /// <summary>
        /// Settable here and a relative folder by default, unlike Unity, where it is read-only and
        /// set by the platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = ".";

        public static bool isEditor
        {
            get { return false; }
        }

        /// <summary>
        /// Only prints the address and calls World.LeaveApp, unlike Unity, which opens the address
        /// in the browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
            World.LeaveApp();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    // Kept in a file in the persistent data folder, written on every change.
    public static class PlayerPrefs
    {
        private const string FILE_NAME = "PlayerPrefs.txt";

        private static Dictionary<string, int> values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, int>();
                    if (File.Exists(FilePath))
                    {
                        // Lines that do not split into exactly one key and one value are skipped.
                        // A value that is not an integer makes int.Parse throw.
                        foreach (string[] entry in File.ReadAllLines(FilePath).Select(line => line.Split('=')).Where(entry => entry.Length == 2))
                        {
                            values[entry[0]] = int.Parse(entry[1], CultureInfo.InvariantCulture);
                        }
                    }
                }
                return values;
            }
        }

        internal static void Reset()
        {
            values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(entry => entry.Key + "=" + entry.Value.ToString(CultureInfo.InvariantCulture)));
        }
    }

    // The art is not part of the scripts: every sprite asked for is a blank placeholder named after its path.
    public static class Resources
    {
        private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static T Load<T>(string path) where T : Object
        {
            // Any type but Sprite gives null, unlike Unity, which loads assets of every type.
            if (typeof(T) != typeof(Sprite))
            {
                return null;
            }
            if (!sprites.TryGetValue(path, out Sprite sprite))
            {
                sprite = new Sprite(path);
                sprites[path] = sprite;
            }
            return sprite as T;
        }
    }

    public class Sprite : Object
    {
        internal Sprite(string name)
        {
            this.name = name;
        }

        // A placeholder sprite is one unit square.
        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); }
        }
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;

        public Bounds bounds
        {
            get
            {
                // Rotation is ignored and depth is zero, unlike Unity, whose renderer bounds
                // enclose the rotated sprite in world space.
                Vector3 size = sprite == null ? Vector3.zero : Vector3.Scale(sprite.bounds.size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0f));
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                return World.Roots.SelectMany(root => root.GetComponentsInChildren<Camera>())
                    .FirstOrDefault(camera => camera.enabled && camera.tag == "MainCamera");
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    // Prints what it plays and stops.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Music: {0} plays (volume {1:0.##}{2})", clip == null ? "nothing" : clip.name, volume, loop ? ", looping" : string.Empty));
        }

        public void Stop()
        {
            isPlaying = false;
            Console.WriteLine("Music: " + (clip == null ? "nothing" : clip.name) + " stops");
        }
    }

    public class CanvasRenderer : Component
    {
        // Nothing is drawn, so the fade has nothing to change.
        public void SetAlpha(float alpha)
        {
        }
    }

    // Moves with its velocity in scaled time, each frame; the game's drops fall at a set speed, without gravity.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform current = transform; current != null; current = current.parent)
                {
                    Rigidbody2D body = current.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        public Bounds bounds
        {
            get
            {
                // Rotation is ignored and there is no offset, unlike Unity, whose collider bounds
                // enclose the rotated, offset shape in world space.
                Vector3 scale = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; private set; }

        public GameObject gameObject
        {
            get { return collider.gameObject; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// The limits are dropped, unlike Unity, whose attribute keeps them as min and max.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredType)
        {
            this.requiredType = requiredType;
        }

        public Type requiredType { get; private set; }
    }
}

namespace UnityEngine.SceneManagement
{
    // Scenes are built by the player; the scripts only import this namespace.
    public static class SceneManager
    {
    }
}
