// Stand-in for the Unity engine (which can't be had here): value types, time, input, prefs, random, debug
// and the other small static parts the game's scripts use. Plain, for running them headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
    }

    public static class Time
    {
        public static float time { get { return (float)UnityHost.time; } }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("EXCEPTION: " + exception); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// In this stub values live only in memory and are lost with the process, unlike Unity,
        /// which saves them to disk.
        /// </summary>
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static string GetString(string key) { return values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void SetInt(string key, int value) { values[key] = value; }
    }

    public enum KeyCode { Space }

    public static class Input
    {
        /// <summary>
        /// Always false in this stub, unlike Unity, which gives true in the frame the key is
        /// released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string identifier { get { return "com.example.game"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Only logs the address in this stub, unlike Unity, which has the system open it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
                System.IO.Directory.CreateDirectory(p);
                return p;
            }
        }
    }

    public static class SystemInfo
    {
        // The environment variable GAME_DEVICE_ID when set (so a host can be a new device), else a fixed id.
        public static string deviceUniqueIdentifier { get { return Environment.GetEnvironmentVariable("GAME_DEVICE_ID") ?? "device-0001"; } }
    }

    public sealed class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public enum TextAnchor { LowerCenter }

    public class Texture : Object { }
    public class Texture2D : Texture { }
}
