// Stand-in for the Unity engine: application, preferences, time, input, maths, colours, textures,
// sprites, camera, audio, JSON and scenes. Plain: nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Application
    {
        // The data folder comes from LAUNCHER_HOME, so runs and tests each use their own.
        internal static string Home => Environment.GetEnvironmentVariable("LAUNCHER_HOME")
                                       ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".launcher");
        /// <summary>
        /// Unlike Unity, which uses a fixed folder for each platform, this stub builds the path
        /// from LAUNCHER_HOME (or the user's home folder) and creates the data folder on every
        /// read.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Home, "data")).FullName;
        /// <summary>As on macOS, the Contents folder of the running .app (LAUNCHER_DATA_PATH).</summary>
        public static string dataPath => Environment.GetEnvironmentVariable("LAUNCHER_DATA_PATH") ?? Path.Combine(Home, "Launcher.app", "Contents");
        public static string version => Environment.GetEnvironmentVariable("LAUNCHER_VERSION") ?? "1.0";
        public static event Action quitting;
        /// <summary>
        /// Only prints the link, while Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
        public static void Quit() => Engine.Quit();
        internal static void RaiseQuitting() => quitting?.Invoke();
    }

    /// <summary>Kept in prefs.json beside the data folder, written at each change.</summary>
    public static class PlayerPrefs
    {
        private static string loadedFrom;
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.Home, "prefs.json");
        private static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static void Set(string key, string value)
        {
            Values[key] = value ?? "";
            // Each change is written to disk at once, while Unity keeps changes in memory until
            // Save is called or the application quits.
            Save();
        }
        private static string Get(string key) => Values.TryGetValue(key, out var v) ? v : null;

        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key) is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Save()
        {
            Directory.CreateDirectory(Application.Home);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, KeypadEnter, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        /// <summary>True in the frame after the host delivered that key.</summary>
        public static bool GetKeyDown(KeyCode key) => Engine.KeyDown(key);
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    [Serializable]
    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        private static int Byte(float v) => (int)Math.Round(Mathf.Clamp01(v) * 255);
        /// <summary>
        /// Gives a hex string, for example r 1, g 0.5, b 0, a 1 gives #FF8000 with no alpha pair,
        /// where Unity's Color.ToString gives an RGBA(...) list of the four floats.
        /// </summary>
        public override string ToString() => $"#{Byte(r):X2}{Byte(g):X2}{Byte(b):X2}" + (a < 1 ? $"{Byte(a):X2}" : "");
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>True, with the image's size, for PNG or JPEG bytes; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only the image size is read from the file header and no pixels are decoded, unlike
            // Unity, which decodes the whole image into the texture.
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return true;
            }
            if (data[0] != 0xFF || data[1] != 0xD8) return false;
            for (int i = 2; i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) return false;
                int marker = data[i + 1], length = BigEndian(data, i + 2, 2);
                if (marker >= 0xC0 && marker <= 0xC3)
                {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }

        private static int BigEndian(byte[] data, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | data[at + i];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, name = texture.name ?? texture.width + "x" + texture.height };
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        /// <summary>
        /// Returns the first Camera found, whatever its tag, while Unity's Camera.main looks for an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft also writes public properties and skips private [SerializeField] fields,
        /// unlike Unity's JsonUtility, which handles only serialized fields.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// Every scene reports index 0, and LoadScene ignores the index it is given, whereas Unity
        /// reports and loads the scene at that build index.
        /// </summary>
        public int buildIndex => 0;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene();
        /// <summary>At the end of the frame the scene's objects go and the registered builder makes them again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene();
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class Unused { }
}
