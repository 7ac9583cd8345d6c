// Stands in for the Unity engine's services and assets: Debug, Application, Screen, PlayerPrefs, Resources, art, sound, camera.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        public static void LogException(Exception exception) => Console.WriteLine("[error] " + exception);
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English, Korean }

    public static class Application
    {
        /// <summary>
        /// This is settable here so a caller can fake going offline; in Unity it and systemLanguage
        /// are read-only.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = Language();
        public static event Action quitting;
        public static void OpenURL(string url) => Console.WriteLine("[url] " + url);
        /// <summary>
        /// This only prints and raises quitting, and the program keeps running, whereas Unity shuts
        /// the player down.
        /// </summary>
        public static void Quit() { Console.WriteLine("[quit]"); quitting?.Invoke(); }
        internal static SystemLanguage Language() =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English;
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> store = new();
        static T Get<T>(string key, T d) => store.TryGetValue(key, out var v) && v is T t ? t : d;
        static void Set(string key, object v) => store[key] = v;
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static void DeleteAll() => store.Clear();
        /// <summary>
        /// This does nothing, since prefs live only in memory, whereas Unity writes them to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".csv");
                return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file), name = name } : null;
            }
            if (type != typeof(Sprite) && type != typeof(Texture2D) && type != typeof(AudioClip)) return null;
            // Any path gives a fresh blank asset, even where nothing exists, whereas Unity returns
            // null for a missing asset.
            var art = (Object)Activator.CreateInstance(type);
            art.name = name;
            return art;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Sprite : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// This takes the first active camera and ignores tags, whereas Unity's main needs the
        /// MainCamera tag.
        /// </summary>
        public static Camera main => Host.FindAll<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) => isPlaying = true;
        public void Stop(bool withChildren = true) => isPlaying = false;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { if (clip != null) Console.WriteLine("[sound] " + clip.name); }
    }

    public class AndroidJavaObject { }
}
