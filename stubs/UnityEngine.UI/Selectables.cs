// Stand-in for UnityEngine.UI Selectable, Button, Toggle, Slider and ScrollRect (Unity UI): the
// controls' state and events; the gaze input module (OVRInputModule) presses, drags and clicks them.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            internal get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        /// <summary>
        /// Only the interactable flag counts here, whereas Unity's IsInteractable also requires
        /// that every enclosing CanvasGroup allows interaction.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        internal bool MayPress()
        {
            return IsActive() && IsInteractable();
        }

        internal virtual void OnPointerDown(RaycastResult hit)
        {
        }

        internal virtual void OnDrag(RaycastResult hit)
        {
        }

        internal virtual void OnPointerClick()
        {
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        internal override void OnPointerClick()
        {
            if (MayPress())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        /// <summary>
        /// A plain field: flipping it raises no event and honours no ToggleGroup, unlike Unity's
        /// isOn property, which invokes onValueChanged.
        /// </summary>
        [SerializeField] internal bool isOn;

        internal override void OnPointerClick()
        {
            if (MayPress())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set { m_WholeNumbers = value; Set(m_Value); }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? MathF.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        // As in Unity: clamped to min..max, rounded for whole numbers, listeners told of a change.
        private void Set(float input)
        {
            float newValue = Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers)
                newValue = MathF.Round(newValue);
            if (newValue == m_Value)
                return;
            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }

        internal override void OnPointerDown(RaycastResult hit)
        {
            OnDrag(hit);
        }

        // The value follows where the gaze hits along the slider: the hit point's x across the
        // slider's box collider (or a unit quad without one), left edge minValue, right edge maxValue.
        internal override void OnDrag(RaycastResult hit)
        {
            // There is no direction setting, so the value always grows from left to right, whereas
            // Unity's Slider can also run right to left or vertically.
            if (!MayPress() || hit.gameObject == null || transform.lossyScale.x == 0f)
                return;
            Vector3 right = Quaternion.Rotate(transform.rotation, Vector3.right);
            float localX = Vector3.Dot(hit.worldPosition - transform.position, right) / transform.lossyScale.x;
            BoxCollider box = GetComponent<BoxCollider>();
            float width = box != null ? box.size.x : 1f;
            float left = box != null ? box.center.x - width / 2 : -0.5f;
            if (width <= 0f)
                return;
            float t = Math.Clamp((localX - left) / width, 0f, 1f);
            Set(m_MinValue + (m_MaxValue - m_MinValue) * t);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private float m_VerticalNormalizedPosition = 1f;

        public float verticalNormalizedPosition
        {
            internal get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Math.Clamp(value, 0f, 1f); }
        }
    }
}
