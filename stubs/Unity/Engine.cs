// Stand-in for the rest of the UnityEngine core the game calls: Time, Screen, Input, Application, Cursor,
// PlayerPrefs (kept in a file), assets (Sprite, Texture2D, AudioClip), renderers, Canvas, AudioSource (a device: it
// only records what was played), Animator (plays one clip and calls its end event) and the inspector attributes.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>Fed by the host program: what is pressed and moved stays for one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Application
    {
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    /// <summary>Kept in the JSON file at FilePath, written on every change.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "CrossAndCircle", "PlayerPrefs.json");
        private static Dictionary<string, string> Load() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
        public static bool HasKey(string key) => Load().ContainsKey(key);
        public static float GetFloat(string key) => float.Parse(Load()[key], CultureInfo.InvariantCulture);
        public static int GetInt(string key) => int.Parse(Load()[key], CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void SetInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        private static void Set(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public class Texture2D : Object
    {
    }

    public class Sprite : Object
    {
        public Rect textureRect;
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool enabled = true;
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>The clips played since the host last read them, with their volumes.</summary>
        public static readonly List<string> Played = new List<string>();
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) => Played.Add($"{clip.name} at volume {volume:0.##}");
    }

    /// <summary>Plays one clip of clipLength seconds and, at its end, calls the clip's event function on the object.</summary>
    public class Animator : Behaviour
    {
        public float clipLength;
        public string eventFunction;
        private float playedTime;

        private void Update()
        {
            if (playedTime < clipLength && (playedTime += Time.deltaTime) >= clipLength)
            {
                gameObject.SendMessage(eventFunction);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
