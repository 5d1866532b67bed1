// Stand-in for UnityEngine.EventSystems BaseInputModule and PointerInputModule (Unity UI) and
// OVRInputModule (Oculus utilities): the gaze input module that the event system runs each frame.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        public abstract void Process();

        // Unity's EventSystem calls the module's Process once a frame; here the module does it.
        private void Update()
        {
            Process();
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public class ButtonState
        {
            internal PointerEventData.InputButton button;

            public MouseButtonEventData eventData { get; internal set; }
        }

        public class MouseButtonEventData
        {
            internal PointerEventData.FramePressState buttonState;
            public PointerEventData buttonData;
        }

        public class MouseState
        {
            private readonly List<ButtonState> m_TrackedButtons = new List<ButtonState>();

            public ButtonState GetButtonState(PointerEventData.InputButton button)
            {
                foreach (ButtonState tracked in m_TrackedButtons)
                {
                    if (tracked.button == button)
                        return tracked;
                }
                ButtonState state = new ButtonState { button = button, eventData = new MouseButtonEventData() };
                m_TrackedButtons.Add(state);
                return state;
            }

            public void SetButtonState(PointerEventData.InputButton button, PointerEventData.FramePressState stateForMouseButton, PointerEventData data)
            {
                MouseButtonEventData eventData = GetButtonState(button).eventData;
                eventData.buttonState = stateForMouseButton;
                eventData.buttonData = data;
            }
        }
    }

    public class OVRInputModule : PointerInputModule
    {
        public KeyCode gazeClickKey;

        private readonly MouseState m_MouseState = new MouseState();
        private readonly PointerEventData m_GazeData = new PointerEventData();

        // Unity's "UI" layer, where the controls' colliders sit.
        private const int UILayer = 5;

        // Casts the gaze ray from the main camera against the UI layer's colliders and hands the
        // hit over with the press state of gazeClickKey.
        protected virtual MouseState GetGazePointerData()
        {
            RaycastResult result = new RaycastResult();
            Camera camera = Camera.main;
            RaycastHit hit;
            if (camera != null && Physics.Raycast(new Ray(camera.transform.position, camera.transform.forward), out hit, float.PositiveInfinity, 1 << UILayer))
            {
                result.gameObject = hit.collider.gameObject;
                result.worldPosition = hit.point;
            }
            m_GazeData.pointerCurrentRaycast = result;

            bool pressed = Input.GetKeyDown(gazeClickKey);
            bool released = Input.GetKeyUp(gazeClickKey);
            PointerEventData.FramePressState state = PointerEventData.FramePressState.NotChanged;
            if (pressed)
                state = released ? PointerEventData.FramePressState.PressedAndReleased : PointerEventData.FramePressState.Pressed;
            else if (released)
                state = PointerEventData.FramePressState.Released;
            m_MouseState.SetButtonState(PointerEventData.InputButton.Left, state, m_GazeData);
            return m_MouseState;
        }

        // A press goes to the gazed Selectable (a slider takes its value from the hit); while held,
        // a pressed slider follows the gaze; a release over the pressed object clicks it.
        public override void Process()
        {
            MouseButtonEventData data = GetGazePointerData().GetButtonState(PointerEventData.InputButton.Left).eventData;
            PointerEventData pointer = data.buttonData;
            RaycastResult hit = pointer.pointerCurrentRaycast;
            Selectable gazed = hit.gameObject != null ? hit.gameObject.GetComponentInParent<Selectable>() : null;
            PointerEventData.FramePressState state = data.buttonState;

            if (state == PointerEventData.FramePressState.Pressed || state == PointerEventData.FramePressState.PressedAndReleased)
            {
                pointer.pointerPress = gazed != null ? gazed.gameObject : null;
                if (gazed != null)
                    gazed.OnPointerDown(hit);
            }
            else if (pointer.pointerPress != null && gazed != null && gazed.gameObject == pointer.pointerPress)
            {
                gazed.OnDrag(hit);
            }

            if (state == PointerEventData.FramePressState.Released || state == PointerEventData.FramePressState.PressedAndReleased)
            {
                GameObject pressed = pointer.pointerPress;
                pointer.pointerPress = null;
                if (gazed != null && gazed.gameObject == pressed)
                    gazed.OnPointerClick();
            }
        }
    }
}
