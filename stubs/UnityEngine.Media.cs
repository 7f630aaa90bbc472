// Stands in for Unity's rendering, audio, device and storage parts (UnityEngine). Renderers, particles,
// audio and vibration are held as state only; PlayerPrefs keeps its keys in a JSON file whose path the host
// sets; JsonUtility hands on to System.Text.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Material
    {
        public Color color = Color.white;
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        [NonSerialized] Material _material;
        [NonSerialized] Dictionary<string, Color> block = new Dictionary<string, Color>();
        public Material material => _material ??= new Material();
        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.colors = new Dictionary<string, Color>(block);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => block = new Dictionary<string, Color>(properties.colors);
    }

    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite; }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
    }

    public static class AudioListener
    {
        public static bool pause { get; set; }
    }

    public static class Handheld
    {
        public static int vibrateCount;
        /// <summary>
        /// On a device Unity's Vibrate shakes the handset, but here it only counts calls, which
        /// tests compare before and after.
        /// </summary>
        public static void Vibrate() => vibrateCount++;
    }

    public static class PlayerPrefs
    {
        public static string filePath;
        static Dictionary<string, string> keys;

        static Dictionary<string, string> Keys => keys ??= filePath != null && File.Exists(filePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(filePath))
            : new Dictionary<string, string>();

        internal static void Reload() => keys = null;
        public static bool HasKey(string key) => Keys.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Keys.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Keys[key] = value;
        public static void Save() { if (filePath != null) File.WriteAllText(filePath, JsonSerializer.Serialize(Keys)); }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// Unity's JsonUtility writes only serializable fields, whereas System.Text.Json here also
        /// writes public properties and skips private fields marked SerializeField.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
