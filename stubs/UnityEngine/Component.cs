// Stand-in for UnityEngine.Component and Behaviour (Unity engine): what a component is attached
// to, the component look-ups, and the enabled switch that sends OnEnable/OnDisable.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        // Lifecycle state kept by Player: Awake sent, Start sent, OnEnable in effect.
        internal bool awoken;
        internal bool started;
        internal bool live;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        internal virtual bool IsEnabled { get { return true; } }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return owner.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return owner.GetComponentsInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                Player.Refresh(this);
            }
        }

        internal override bool IsEnabled { get { return enabledValue; } }
    }
}
