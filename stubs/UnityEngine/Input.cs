// Stand-in for UnityEngine.Input and KeyCode (Unity engine). There is no keyboard: the host
// presses a key between frames (PressKey, host-facing, not in Unity); the press is "down" during
// the next frame and "up" during the frame after. No input button is ever pressed.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        F = 102,
        F1 = 282
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> keys = new Dictionary<KeyCode, int>();

        public static bool GetButtonDown(string buttonName)
        {
            return false;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.TryGetValue(key, out int frame) && frame == Time.frame;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keys.TryGetValue(key, out int frame) && frame + 1 == Time.frame;
        }

        public static void PressKey(KeyCode key)
        {
            keys[key] = Time.frame + 1;
        }

        internal static void Clear()
        {
            keys.Clear();
        }
    }
}
