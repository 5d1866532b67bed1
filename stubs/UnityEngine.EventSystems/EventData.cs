// Stand-in for UnityEngine.EventSystems BaseEventData, PointerEventData and RaycastResult (Unity
// UI): the gaze pointer's hit and the object that got its press.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        internal BaseEventData()
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum FramePressState
        {
            Pressed,
            Released,
            PressedAndReleased,
            NotChanged
        }

        public enum InputButton
        {
            Left
        }

        public RaycastResult pointerCurrentRaycast { get; internal set; }

        // The Selectable that received the press, until the release.
        internal GameObject pointerPress;
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; internal set; }

        internal Vector3 worldPosition;
    }
}
