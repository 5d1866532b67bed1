// Stand-in for UnityEngine.VR.VRSettings and InputTracking (Unity engine): no headset here; the
// render scale is kept.
namespace UnityEngine.VR
{
    public static class VRSettings
    {
        public static float renderScale { internal get; set; } = 1f;
    }

    public static class InputTracking
    {
        // The head pose is the camera's own; there is no tracking origin to reset.
        public static void Recenter()
        {
        }
    }
}
