// Stand-in for the Unity player's services (Time, Application, SystemInfo, Debug, PlayerPrefs,
// script attributes) and Stubs.Host, the small host API with which example/ and tests/ drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;

        public static float time { get { return (float)now; } }
        public static float deltaTime { get { return 1 / 60f; } }
        public static float realtimeSinceStartup { get { return (float)now; } }
    }

    public enum RuntimePlatform { IPhonePlayer, Android }

    public static class Application
    {
        public static int targetFrameRate;
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string persistentDataPath { get { return Path.Combine(Stubs.Host.DataPath, "files"); } }
        public static string dataPath { get { return Path.Combine(Stubs.Host.DataPath, "Data"); } }

        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return "Android OS 10 / API-29 (stand-in)"; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>Kept in a file in the data folder, written by Save.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();

        static string File { get { return Path.Combine(Stubs.Host.DataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            values.Clear();
            if (System.IO.File.Exists(File))
                foreach (var line in System.IO.File.ReadAllLines(File).Select(l => l.Split('=')))
                    values[line[0]] = int.Parse(line[1]);
        }

        public static int GetInt(string key, int defaultValue = 0) { int value; return values.TryGetValue(key, out value) ? value : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void Save() { System.IO.File.WriteAllLines(File, values.Select(p => p.Key + "=" + p.Value)); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }
}

namespace Stubs
{
    using UnityEngine;

    /// <summary>What Unity's player does: the data folder, the scene build list, frames and the pointer.</summary>
    public static class Host
    {
        static string dataPath;

        /// <summary>The build settings' scene list: entry i builds scene i.</summary>
        public static readonly List<Action> Scenes = new List<Action>();

        /// <summary>The store's price of each product; 0 for one not here.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();

        /// <summary>The device's data folder (default PlayerData in the working folder); PlayerPrefs load from it.</summary>
        public static string DataPath
        {
            get
            {
                if (dataPath == null) DataPath = "PlayerData";
                return dataPath;
            }
            set
            {
                dataPath = Path.GetFullPath(value);
                Directory.CreateDirectory(Path.Combine(dataPath, "files"));
                PlayerPrefs.Load();
            }
        }

        public static void LoadScene(int index) { Engine.LoadNow(index); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Engine.Frame();
        }

        public static void Run(float seconds) { Step((int)Math.Round(seconds * 60)); }

        public static void Press(Vector3 point)
        {
            Input.mousePosition = point;
            Input.down = true;
        }

        public static void Move(Vector3 point) { Input.mousePosition = point; }

        public static void Release() { Input.up = true; }

        /// <summary>As a restart: every object destroyed; time, input and the SDKs at their start; PlayerPrefs read again from their file.</summary>
        public static void Reset()
        {
            foreach (var go in Engine.objects.Where(g => g.transform.parent == null).ToList()) Engine.Destroy(go);
            Engine.coroutines.Clear();
            Engine.later.Clear();
            Engine.destroyQueue.Clear();
            Engine.pendingScene = -1;
            Engine.frame = 0;
            Time.now = 0;
            Input.down = Input.up = false;
            if (dataPath != null) PlayerPrefs.Load();
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            UnityEngine.Advertisements.Advertisement.initialized = false;
        }

        internal static void Later(Action call) { Engine.later.Add(call); }
    }
}
