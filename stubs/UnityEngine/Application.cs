// Stand-in for UnityEngine.Application and RuntimePlatform (Unity engine): an Android player
// whose streaming assets are under the player's data folder; Quit ends the loop after the frame.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        Android = 11
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static string streamingAssetsPath { get { return Path.Combine(Player.DataPath, "StreamingAssets"); } }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Player.quitting = true;
        }
    }
}
