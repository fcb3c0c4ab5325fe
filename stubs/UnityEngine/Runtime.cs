// Plain stand-in for Unity's runtime services for this headless build: Debug, Time, Input, Screen,
// Camera, Application, WWW, attributes, Material, Sprite, audio and Rigidbody. Audio plays nothing;
// the input and the screen answer from the state the host sets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string level, object message)
        {
            string line = level + message;
            Engine.Log.Add(line);
            Engine.LogWriter?.Invoke(line);
        }
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception e) => Write("Exception: ", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1;
        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            deltaTime = frame * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = unscaledDeltaTime = 0; timeScale = 1; }
    }

    public enum KeyCode { None, Space, Escape, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    /// <summary>Answers from the host: a press or release is seen during the next frame only.</summary>
    public static class Input
    {
        static bool down, up;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        internal static void SetMouseDown() => down = true;
        internal static void SetMouseUp() => up = true;
        /// <summary>A click anywhere on the screen: pressed this frame and released the next.</summary>
        public static void Click() { down = true; up = true; }
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        internal static void EndFrame() { down = up = false; keysDown.Clear(); }
        internal static void Reset() { EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public class Camera : Behaviour
    {
        static Camera main_;
        public static Camera main => main_ != null ? main_ : main_ = new GameObject("Main Camera").AddComponent<Camera>();
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }

    public static class Application
    {
        static string persistent;
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>The folder for saves: GAME_DATA_PATH when set, else a folder in the user's profile.</summary>
        public static string persistentDataPath
        {
            get
            {
                persistent ??= Environment.GetEnvironmentVariable("GAME_DATA_PATH")
                               ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "wuxia-game");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set => persistent = value;
        }
        public static void Quit() => Engine.QuitRequested = true;
    }

    /// <summary>Reads a local file; done one frame after it is made, as a download would be.</summary>
    public class WWW
    {
        readonly int frame = Engine.FrameCount;
        readonly string path;
        public WWW(string url)
        {
            path = url.StartsWith("file://") ? url.Substring(7) : url;
        }
        public bool isDone => Engine.FrameCount > frame;
        public string text => File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public void SetFloat(string property, float value) => floats[property] = value;
    }


    /// <summary>A blank sprite: the game's art is not here.</summary>
    public class Sprite : Object
    {
        internal static Sprite Blank(string name) => new Sprite { name = name };
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds; a blank placeholder clip lasts one second.</summary>
        public float length = 1;
    }

    /// <summary>Plays nothing; keeps clip, volume, pitch and loop, and isPlaying from Play to Stop or the clip's end.</summary>
    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> sources = new List<AudioSource>();
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool loop;
        public bool playOnAwake = true;
        public float time;
        public bool isPlaying { get; private set; }
        public void Play()
        {
            if (clip == null) { isPlaying = false; return; }
            time = 0;
            isPlaying = true;
            if (!sources.Contains(this)) sources.Add(this);
        }
        public void Stop() { isPlaying = false; time = 0; }
        internal static void TickAll()
        {
            foreach (AudioSource s in sources.ToArray())
            {
                if (s.destroyed) { sources.Remove(s); continue; }
                if (!s.isPlaying || s.clip == null) continue;
                s.time += Time.deltaTime * Math.Abs(s.pitch);
                if (s.time >= s.clip.length)
                {
                    if (s.loop) s.time %= s.clip.length;
                    else s.Stop();
                }
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 p) => position = p;
    }

}
