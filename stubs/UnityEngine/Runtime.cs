// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Application, PlayerPrefs,
// Debug, Resources, WWW, GUI and the Android bridge. Members marked "stand-in" are not Unity's:
// the host and the tests use them to play the device's part (touches, keys, network, data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Advance()
        {
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = unscaledDeltaTime * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            time = deltaTime = unscaledDeltaTime = 0f;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        A = 97,
        P = 112
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Gives the same as GetKeyDown here, true only for the frame after PressKey, unlike Unity,
        /// where GetKey stays true for as long as the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Any button other than 0 gives false here, unlike Unity, where 1 and 2 are the right and
        /// middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        /// <summary>Stand-in: the key goes down for the next frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);

        /// <summary>Stand-in: a finger at screen pixel (x, y), pressed now or already down.</summary>
        public static void Touch(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0);
            mouseDown |= !mouseHeld;
            mouseHeld = true;
        }

        /// <summary>Stand-in: the finger lifts.</summary>
        public static void Release()
        {
            mouseUp |= mouseHeld;
            mouseHeld = false;
        }

        internal static void EndFrame()
        {
            down.Clear();
            mouseDown = mouseUp = false;
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>Stand-in setting: the device's data folder.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "musicgame-data");
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>Stand-in setting: switched by the host's "net on|off".</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Values()
        {
            if (loadedFrom != File)
            {
                loadedFrom = File;
                values = System.IO.File.Exists(File)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
                    : new Dictionary<string, string>();
            }
            return values;
        }

        public static string GetString(string key) => Values().TryGetValue(key, out var v) ? v : string.Empty;

        public static void SetString(string key, string value)
        {
            Values()[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // The whole dictionary is written to disk on each set in this stub, unlike Unity,
            // which keeps changes in memory until PlayerPrefs.Save or quitting.
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        /// <summary>Reads Resources/path.*: .json/.txt as TextAsset, .png as Texture2D, audio as
        /// AudioClip, .prefab (the component type names it lists) as a prefab GameObject.</summary>
        public static Object Load(string path)
        {
            var full = Path.Combine(Application.dataPath, "Resources", path);
            if (loaded.TryGetValue(full, out var asset)) return asset;
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            if (file is null) return null;
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file))
            {
                case ".json":
                case ".txt":
                    asset = new TextAsset(System.IO.File.ReadAllText(file)) { name = name };
                    break;
                case ".png":
                    asset = Texture2D.FromPng(System.IO.File.ReadAllBytes(file), name);
                    break;
                case ".prefab":
                    var go = Engine.MakePrefab(new GameObject(name));
                    foreach (var typeName in System.IO.File.ReadAllLines(file).Where(l => l.Trim().Length > 0))
                    {
                        go.Attach((Component)Activator.CreateInstance(FindType(typeName.Trim()), true));
                    }
                    asset = go;
                    break;
                // Any other extension becomes an AudioClip that has only a name and no sound data,
                // unlike Unity, which loads the audio.
                default:
                    asset = new AudioClip { name = name };
                    break;
            }
            return loaded[full] = asset;
        }

        static Type FindType(string name) => AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(name)).First(t => t is not null);
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task fetch;
        byte[] data;
        string failure;
        readonly string url;

        /// <summary>Fetches an http(s) URL, a file:// URL or a plain file path in the background.</summary>
        public WWW(string url)
        {
            this.url = url;
            fetch = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("http://") || url.StartsWith("https://"))
                    {
                        using var response = await client.GetAsync(url);
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        else data = await response.Content.ReadAsByteArrayAsync();
                    }
                    else
                    {
                        data = System.IO.File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
            });
        }

        public bool isDone => fetch.IsCompleted;
        public string error => isDone ? failure : null;
        public byte[] bytes => isDone ? data ?? Array.Empty<byte>() : Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Gives a clip named after the URL, with the downloaded bytes unused, unlike Unity, which
        /// decodes the downloaded audio.
        /// </summary>
        public AudioClip GetAudioClipCompressed() => new AudioClip { name = Path.GetFileNameWithoutExtension(url) };
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public void Dispose() => data = null;
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperRight
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        static List<string> drawing = new List<string>();
        static string click;

        /// <summary>Stand-in: what the last OnGUI pass drew, buttons in brackets.</summary>
        public static IReadOnlyList<string> Shown { get; private set; } = new List<string>();

        /// <summary>Stand-in: the GUI button with this label is pressed in the next OnGUI pass.</summary>
        public static void Click(string label) => click = label;

        public static bool Button(Rect position, string text)
        {
            // The rectangle is ignored here: the button counts as pressed only when its label
            // matches the one passed to Click, unlike Unity, which checks the mouse against the
            // rectangle.
            drawing.Add("[" + text + "]");
            if (click != text) return false;
            click = null;
            return true;
        }

        /// <summary>
        /// The rectangle and style are ignored here, and only the text is recorded, unlike Unity,
        /// which draws the label.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => drawing.Add(text);

        internal static void BeginFrame() => drawing = new List<string>();

        internal static void EndFrame()
        {
            Shown = drawing;
            click = null;
        }

        internal static void Reset()
        {
            Shown = drawing = new List<string>();
            click = null;
        }
    }

    /// <summary>There is no Android here: each call is recorded and printed.</summary>
    public class AndroidJavaObject
    {
        public static readonly List<string> Calls = new List<string>();
        readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            Record(className + "." + methodName + "(" + string.Join(", ", args) + ")");
            return default;
        }

        public T GetStatic<T>(string fieldName)
        {
            Record(className + "." + fieldName);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;
        }

        static void Record(string call)
        {
            Calls.Add(call);
            Debug.Log("Android: " + call);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
