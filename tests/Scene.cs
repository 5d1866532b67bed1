using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Starts the example's scene as the program does, in a data folder of the test's own; the
    // engine is one per process, so tests run one at a time.
    static class Scene
    {
        public static string NewDataFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "vrchess-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        // entitled: the test's own call into the app-store stand-in, so the game runs behind its check.
        public static void Start(string dataFolder = null, bool entitled = true)
        {
            Build(dataFolder, entitled);
            Player.Load();
            Run(0.5f);
        }

        public static void Build(string dataFolder = null, bool entitled = true)
        {
            Environment.SetEnvironmentVariable("PLAYER_DATA_DIR", dataFolder ?? NewDataFolder());
            Player.Reset();
            Oculus.Platform.Entitlements.entitledForTests = entitled;
            SceneBuilder.Build();
        }

        public static void Run(float seconds, float frameTime = 0.05f)
        {
            for (float t = 0; t < seconds && !Player.HasQuit; t += frameTime)
            {
                Player.Frame(frameTime);
            }
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // Turns the head to look at a point and keeps looking for a while.
        public static void Gaze(Vector3 point, float seconds)
        {
            Camera.main.transform.LookAt(point);
            Run(seconds);
        }

        // Looks at a button or slider past its dwell time, so the gaze input module clicks it.
        public static void Press(GameObject control)
        {
            Gaze(control.transform.position, 3.5f);
            Camera.main.transform.LookAt(Camera.main.transform.position + Vector3.up);
            Run(0.2f);
        }
    }
}
