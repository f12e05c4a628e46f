// Stand-in for the Unity engine: audio, sprites and cameras (nothing is heard or drawn: each sound
// writes one line), PlayerPrefs kept in a file in the working folder, and JsonUtility.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        private float _volume = 1f;

        public float volume
        {
            get => _volume;
            set => _volume = Math.Clamp(value, 0f, 1f);
        }

        // Each line names the volume that it plays at: the source's times the listener's.
        public void Play() => Console.WriteLine($"[music] {clip?.name}, volume {volume * AudioListener.volume}");

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip oneShot) => Console.WriteLine($"[sound] {oneShot?.name}, volume {volume * AudioListener.volume}");
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public Vector2 size = new Vector2(1, 1);
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera tagged MainCamera.</summary>
        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public static class PlayerPrefs
    {
        private const string FilePath = "PlayerPrefs.txt";

        private static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static void SetFloat(string key, float value)
        {
            var prefs = Read();
            prefs[key] = value.ToString("R", CultureInfo.InvariantCulture);
            File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static float GetFloat(string key, float defaultValue) =>
            Read().TryGetValue(key, out var value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
    }

    /// <summary>Reads and writes an object's public and [SerializeField] fields as JSON.</summary>
    public static class JsonUtility
    {
        private static IEnumerable<FieldInfo> Fields(object obj) =>
            obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))));

        public static string ToJson(object obj) => JsonSerializer.Serialize(Fields(obj).ToDictionary(f => f.Name, f => f.GetValue(obj)));

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using var document = JsonDocument.Parse(json);
            foreach (var field in Fields(objectToOverwrite))
                if (document.RootElement.TryGetProperty(field.Name, out var value))
                    field.SetValue(objectToOverwrite, value.Deserialize(field.FieldType));
        }
    }
}
