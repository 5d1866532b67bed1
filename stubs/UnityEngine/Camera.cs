// Stand-in for UnityEngine.Camera (Unity engine): nothing is rendered; Camera.main is the first
// enabled camera on an active object tagged "MainCamera", as in Unity.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.tag == "MainCamera")
                        return camera;
                }
                return null;
            }
        }
    }
}
