using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

// The start: builds the scene, loads it and runs the player loop at real time until the game quits.
public static class Program
{
    const double FrameTime = 1.0 / 60.0;

    static void Main()
    {
        Debug.Log("Building scene");
        SceneBuilder.Build();
        Debug.Log("Loading scene");
        Player.Load();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!Player.HasQuit)
        {
            double wait = last + FrameTime - clock.Elapsed.TotalSeconds;
            if (wait > 0)
            {
                Thread.Sleep((int)(wait * 1000));
            }
            double now = clock.Elapsed.TotalSeconds;
            Player.Frame((float)(now - last));
            last = now;
        }
    }
}
