// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): time, logging, the
// application, PlayerPrefs saved to a file, the asset cache, cameras and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledDelta;
        internal static bool inFixedStep;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float time { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Unity always writes these messages to its console and log, but this stub writes them
        /// only when Engine.Log is set and drops them otherwise.
        /// </summary>
        public static void Log(object message) { UnityEngine.StandIn.Engine.Log?.WriteLine(message); }
        public static void LogWarning(object message) { UnityEngine.StandIn.Engine.Log?.WriteLine("Warning: " + message); }
        public static void LogError(object message) { UnityEngine.StandIn.Engine.Log?.WriteLine("Error: " + message); }
        public static void LogException(Exception exception)
        {
            // Unlike Unity, the exception is also kept in Engine.Errors, and it is printed to
            // standard error rather than to Engine.Log.
            UnityEngine.StandIn.Engine.Errors.Add(exception);
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        /// <summary>
        /// Unity also has ChineseSimplified and ChineseTraditional at 40 and 41, but this stub
        /// leaves them out, so a Chinese setting gives Chinese (6) here.
        /// </summary>
        Ukrainian, Vietnamese, Unknown = 42
    }

    public static class Application
    {
        static readonly string[] codes = { "af", "ar", "eu", "be", "bg", "ca", "zh", "cs", "da", "nl", "en", "et", "fo", "fi", "fr", "de", "el", "he", "hu", "is", "id", "it", "ja", "ko", "lv", "lt", "nb", "pl", "pt", "ro", "ru", "sh", "sk", "sl", "es", "sv", "th", "tr", "uk", "vi" };
        public static int targetFrameRate = -1;
        public static string version => UnityEngine.StandIn.Engine.Version;
        /// <summary>
        /// Unity picks a folder for each platform, but here GAME_DATA_DIR is used when set, and
        /// otherwise a folder in the user's home.
        /// </summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".copter-game");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Follows the environment's language (LANGUAGE, LC_ALL, LANG); C or POSIX read as English.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string env = new[] { "LANGUAGE", "LC_ALL", "LANG" }.Select(Environment.GetEnvironmentVariable).FirstOrDefault(v => !string.IsNullOrEmpty(v)) ?? "C";
                string code = env.Split(':')[0].Split('_', '.', '-')[0].ToLowerInvariant();
                if (code == "c" || code == "posix") return SystemLanguage.English;
                if (code == "no" || code == "nn") code = "nb";
                int i = Array.IndexOf(codes, code);
                return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
            }
        }

        /// <summary>
        /// Unity opens the link in the browser, but this stub only prints it.
        /// </summary>
        public static void OpenURL(string url) { UnityEngine.StandIn.Engine.Print("Open URL: " + url); }
    }

    /// <summary>Kept in a JSON file in Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>(); public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>(); public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>(); }
        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return store;
            }
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
        }

        static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);
        public static void DeleteKey(string key) { Remove(key); Save(); }
    }

    /// <summary>The engine's cache of downloaded asset bundles; it only counts how often it is cleared.</summary>
    public static class Caching
    {
        public static bool ready => true;
        public static int clearCount;
        public static bool ClearCache() { clearCount++; return true; }
    }

    public class AssetBundle : Object { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Unity computes aspect from the viewport's width and height, but here it is a plain field
        /// that stays at 16:9 unless code sets it.
        /// </summary>
        public float aspect = 16f / 9f;
        public static Camera main => World.AllActive().Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        public string name => data?.name;
        public int buildIndex => data?.buildIndex ?? -1;
        public bool isLoaded => data != null && World.loadedScenes.Contains(data);
        public GameObject[] GetRootGameObjects() { var d = data; return World.roots.Where(r => r.scene == d && !r.destroyed).ToArray(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { data = World.activeScene };
        public static Scene GetSceneByName(string name) => new Scene { data = World.loadedScenes.LastOrDefault(s => s.name == name) };
        public static void LoadScene(int sceneBuildIndex) { World.Load(World.SceneName(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { World.Load(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => World.Load(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => World.Load(World.SceneName(sceneBuildIndex), LoadSceneMode.Single);
    }
}
