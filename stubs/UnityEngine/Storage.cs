// Stand-in for the Unity engine: PlayerPrefs (a flat JSON file in the data path), Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _file;

        // Read from persistentDataPath/PlayerPrefs.json on first use (again if the data path changed).
        private static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (_values == null || file != _file)
                {
                    _file = file;
                    _values = new Dictionary<string, object>();
                    if (File.Exists(file))
                    {
                        using (var document = JsonDocument.Parse(File.ReadAllText(file)))
                        {
                            foreach (var property in document.RootElement.EnumerateObject())
                            {
                                var value = property.Value;
                                _values[property.Name] = value.ValueKind == JsonValueKind.String ? value.GetString()
                                    : value.TryGetInt32(out int i) ? i : (object)(float)value.GetDouble();
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            Values.TryGetValue(key, out object v);
            return v is float f ? f : v is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        /// <summary>
        /// Each Set writes the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save or quit.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(_file ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values));
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text))
        {
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        // Registers an asset that Load returns before looking at files.
        public static void Add(string path, Object asset)
        {
            Assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // Files under <app>/Resources: .json and .txt give a TextAsset, .png a Texture2D or Sprite,
        // .wav, .ogg and .mp3 an AudioClip named after the file. Each path and type loads once.
        public static Object Load(string path, Type type)
        {
            if (Assets.TryGetValue(path, out Object registered) && type.IsInstanceOfType(registered))
            {
                return registered;
            }
            string key = type.FullName + ":" + path;
            if (Assets.TryGetValue(key, out Object loaded))
            {
                return loaded;
            }
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var directory = Path.GetDirectoryName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(directory, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal))
            {
                var asset = FromFile(file, type);
                if (asset != null)
                {
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    Assets[key] = asset;
                    return asset;
                }
            }
            return null;
        }

        private static Object FromFile(string file, Type type)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json":
                case ".txt":
                    return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(file)) : null;
                case ".wav":
                case ".ogg":
                case ".mp3":
                    // The clip holds none of the file's audio, unlike a clip that Unity imports
                    // from the file.
                    return type.IsAssignableFrom(typeof(AudioClip)) ? new AudioClip() : null;
                case ".png":
                    if (type == typeof(Sprite))
                    {
                        var texture = (Texture2D)FromFile(file, typeof(Texture2D));
                        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    }
                    if (type.IsAssignableFrom(typeof(Texture2D)))
                    {
                        var texture = new Texture2D(2, 2);
                        texture.LoadImage(File.ReadAllBytes(file));
                        return texture;
                    }
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Nothing is unloaded: the cache in Assets keeps every loaded asset, unlike Unity, which
        /// frees assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}
