// Stand-in for Unity's engine (part of stubs/): Application, Screen, Input, Time, Debug, PlayerPrefs, Resources, JsonUtility, SystemInfo, Android bridge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed to WindowsPlayer and not mobile, whatever machine runs it; Unity reports the
        /// platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isMobilePlatform => false;
        public static bool isPlaying => true;
        /// <summary>
        /// Always English here, where Unity returns the operating system's language. The version is
        /// fixed as well, while Unity returns the one set in the player settings.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string version => "1.0.0";
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                // An environment variable can override the folder, and the default lies under
                // LocalApplicationData; Unity's Windows player uses a LocalLow folder named after
                // the company and product. Here the folder is also created on every read.
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "X1-DV");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string dataPath
        {
            get
            {
                // Taken from an environment variable, from an Assets folder beside the program, or
                // from src/Assets in the working directory or one of its parents; Unity's player
                // returns its own data folder and checks none of these.
                string p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                if (!string.IsNullOrEmpty(p)) return p;
                p = Path.Combine(AppContext.BaseDirectory, "Assets");
                if (Directory.Exists(p)) return p;
                for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                {
                    p = Path.Combine(d.FullName, "src", "Assets");
                    if (Directory.Exists(p)) return p;
                }
                return Path.Combine(AppContext.BaseDirectory, "Assets");
            }
        }

        /// <summary>
        /// Only records the request, which Program's loop reads through EngineHost.QuitRequested
        /// after the frame before it returns; Unity closes the player.
        /// </summary>
        public static void Quit() => EngineHost.RequestQuit();
    }

    public static class Screen
    {
        /// <summary>
        /// Starts at 1280 by 720, and SetResolution only stores the numbers. Orientation is
        /// likewise a plain stored value that rotates nothing, unlike Unity on a device.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// Fixed at 96, where Unity reports the display's value.
        /// </summary>
        public static float dpi => 96f;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
        internal static void ResetAll() { SetResolution(1280, 720, false); orientation = ScreenOrientation.LandscapeLeft; }
    }

    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        /// <summary>
        /// time, deltaTime and frameCount change only when the host sets them, where Unity advances
        /// them each frame. realtimeSinceStartup counts from when this class's clock starts, not
        /// from the process start.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
    }

    public static class Input
    {
        static readonly bool[] s_Held = new bool[3], s_Down = new bool[3], s_Up = new bool[3];
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>(), s_KeysUp = new HashSet<KeyCode>();
        static float s_Scroll;

        public static Vector3 mousePosition { get; private set; }
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_Held[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_Down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_Up[button];
        /// <summary>
        /// Only "Mouse ScrollWheel" exists here. Any other name gives 0, where Unity throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? s_Scroll : 0f;
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_KeysUp.Contains(key);

        // ---- host setters (stand-in only); the Down/Up flags and the scroll last for the next Step ----
        public static void SetMousePosition(Vector3 p) => mousePosition = p;
        public static void SetMouseButton(int button, bool pressed)
        {
            if (button < 0 || button >= 3 || s_Held[button] == pressed) return;
            s_Held[button] = pressed;
            if (pressed) s_Down[button] = true; else s_Up[button] = true;
        }
        public static void SetScrollWheel(float d) => s_Scroll = d;
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed ? !s_Keys.Add(k) : !s_Keys.Remove(k)) return;
            (pressed ? s_KeysDown : s_KeysUp).Add(k);
        }

        internal static void EndFrame()
        {
            Array.Clear(s_Down); Array.Clear(s_Up);
            s_KeysDown.Clear(); s_KeysUp.Clear();
            s_Scroll = 0f;
        }
        internal static void ResetAll() { EndFrame(); Array.Clear(s_Held); s_Keys.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Debug
    {
        static string Str(object message) => message?.ToString() ?? "Null";
        /// <summary>
        /// Warnings go to standard output like plain logs, while errors and exceptions go to
        /// standard error. The context object is ignored, where Unity uses it to select that object
        /// from the Console entry.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine(Str(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.Out.WriteLine(Str(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.Error.WriteLine(Str(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class SystemInfo
    {
        public static int maxTextureSize => 16384;
    }

    // Persisted as JSON to <persistentDataPath>/PlayerPrefs.json, written at every change.
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unity's Windows player keeps these values in the registry, not in a file. Here the file
        /// is read once, on first use, and again only after Reload.
        /// </summary>
        static readonly object s_Lock = new object();
        static Dictionary<string, object> s_Values;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var kv in JObject.Parse(File.ReadAllText(FilePath)))
                            s_Values[kv.Key] = kv.Value.Type == JTokenType.Integer ? (object)kv.Value.Value<int>()
                                : kv.Value.Type == JTokenType.Float ? kv.Value.Value<float>() : (object)kv.Value.ToString();
                }
                catch (Exception e) { Debug.LogException(e); }
                return s_Values;
            }
        }

        internal static void Reload() { lock (s_Lock) s_Values = null; }

        static T Get<T>(string key, T def) { lock (s_Lock) return Values.TryGetValue(key, out var v) && v is T t ? t : def; }
        static void Set(string key, object value) { lock (s_Lock) { Values[key] = value; Write(); } }
        static void Write()
        {
            try { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) { lock (s_Lock) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (s_Lock) if (Values.Remove(key)) Write(); }
        public static void DeleteAll() { lock (s_Lock) { Values.Clear(); Write(); } }
        public static void Save() { lock (s_Lock) Write(); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    // Reads <dataPath>/Resources/<path>.xml|.txt|.json|.bytes as a TextAsset.
    public static class Resources
    {
        static readonly string[] s_Extensions = { ".xml", ".txt", ".json", ".bytes" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only text assets load: any type that a TextAsset cannot be assigned to gives null,
            // where Unity also loads textures, prefabs and other asset types.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in s_Extensions)
            {
                string f = Path.Combine(Application.dataPath, "Resources", path + ext);
                if (File.Exists(f)) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    // Public fields and [SerializeField] private ones (inherited too), not properties, not [NonSerialized]; via Newtonsoft.Json.
    public static class JsonUtility
    {
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var members = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    members.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)));
                return members;
            }

            static bool IsSerializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
                if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
                if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
                return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true; p.Writable = true; p.Ignored = false;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (!objectType.IsValueType && objectType.GetConstructor(Type.EmptyTypes) == null)
                {
                    bool hidden = objectType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
                    c.DefaultCreator = hidden ? () => Activator.CreateInstance(objectType, true) : () => RuntimeHelpers.GetUninitializedObject(objectType);
                    c.DefaultCreatorNonPublic = false;
                }
                return c;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sw = new StringWriter();
            using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
                JsonSerializer.Create(s_Settings).Serialize(w, obj);
            return sw.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            try { return JsonConvert.DeserializeObject(json, type, s_Settings); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
    }

    // Compile-only: the Windows player never reaches the Android bridge.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw new NotSupportedException("AndroidJavaObject: no Java VM in this player");
        public void Call(string methodName, params object[] args) => throw new NotSupportedException();
        public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException();
        public void CallStatic(string methodName, params object[] args) => throw new NotSupportedException();
        public T CallStatic<T>(string methodName, params object[] args) => throw new NotSupportedException();
        public T Get<T>(string fieldName) => throw new NotSupportedException();
        public T GetStatic<T>(string fieldName) => throw new NotSupportedException();
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
