// Test support: each test boots the game afresh through the example host, on a device and a data
// folder of its own, against the one stand-in server of this test run. The game's static state is
// shared, so the tests run one at a time.
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        public static StandInServer Server { get { return Example.Boot.Server; } }

        /// <summary>A fresh boot on a new device (or the one given), with the randomness seeded.</summary>
        public static void Boot(string device = null)
        {
            device = device ?? "device-" + Guid.NewGuid().ToString("N");
            Environment.SetEnvironmentVariable("GAME_DEVICE_ID", device);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", device));
            Example.Boot.Start();
            UnityEngine.Random.InitState(7);
            Server.Rng = new System.Random(7);
            Server.Requests.Clear();
        }

        /// <summary>A fresh boot, a new player logged in by a name of its own, and the home screen up.</summary>
        public static string Home(bool helpSeen = true)
        {
            Boot();
            string name = NewName();
            Assert.True(Example.Boot.LogIn(name));
            if (helpSeen)
            {
                PlayerPrefs.SetInt("help", 1);
            }
            return name;
        }

        /// <summary>A name of 9 characters that no other test has taken.</summary>
        public static string NewName()
        {
            return "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static bool Run(Func<bool> until, int maxFrames = 900)
        {
            return UnityHost.RunUntil(until, maxFrames);
        }

        public static void Frames(int n)
        {
            UnityHost.RunFrames(n);
        }

        /// <summary>The first active script of this type in the scene, or null.</summary>
        public static T Find<T>() where T : Component
        {
            return UnityHost.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => (object)c != null);
        }

        /// <summary>Presses a button named so (the handlers read UIButton.current.name).</summary>
        public static void Click(string buttonName, Action handler)
        {
            GameObject button = new GameObject(buttonName);
            UIButton.current = button.AddComponent<UIButton>();
            handler();
            UIButton.current = null;
            UnityEngine.Object.Destroy(button);
        }

        /// <summary>The player as the stand-in server keeps it.</summary>
        public static Player ServerPlayer()
        {
            return Server.Players.First(p => p.Name == MyInfo.userName);
        }
    }
}
