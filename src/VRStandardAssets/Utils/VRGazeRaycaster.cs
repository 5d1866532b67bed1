using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace VRStandardAssets.Utils
{
    // This script is used to run a raycast against the physics system
    // or eventSystem to detect what object the user is currently looking at
    public class VRGazeRaycaster : MonoBehaviour
    {
        /// <summary>
        /// Chooses what selects the gazed target in Update: a button press, the dwell timer, or
        /// either one.
        /// </summary>
        public enum UIMode
        {
            GazeLockOnClickOrTimer = 0,
            GazeLockOnClickOnly = 1,
            GazeLockOnTimerOnly = 2,
        }

        private enum RaycastHitResult
        {
            NoTarget = 0,
            TargetAcquired = 1,
            SameTarget = 2,
            TargetChanged = 3,
            TargetLost = 4,
        }

        /// <summary>
        /// Raised on every frame the ray hits any collider, including colliders that carry no
        /// VRGazeTarget.
        /// </summary>
        public event Action<RaycastHit> OnRaycasthit;                   // This event is called every frame that the user's gaze is over a collider


        /// <summary>
        /// Null while the ray hits nothing or hits a collider without a VRGazeTarget on that same
        /// GameObject.
        /// </summary>
        public VRGazeTarget CurrentTarget
        {
            get
            {
                return m_CurrentTarget;
            }
        }

        [SerializeField] private Transform m_Camera;                 // The camera the gaze ray is cast from.
        [SerializeField] private LayerMask m_ExclusionLayers;       // Layers to exclude from the raycast.
        [SerializeField] private Reticle m_Reticle;             //       The reticle, if applicable.
        [SerializeField] private Image m_Selection;             // Optional selection bar that can indicate the time before activating the object the gaze is currently over
        [SerializeField] private VRInput m_VrInput;             //                Used to determine if the input button has been pressed
        [SerializeField] private bool m_ShowDebugRay;                // Optionally show the debug ray.
        [SerializeField] private float m_DebugRayLength = 5f;        // Debug ray length.
        [SerializeField] private float m_DebugRayDuration = 1f;      // How long the Debug ray will remain visible.
        [SerializeField] private float m_RayLength = 500f;           // How far into the scene the ray is cast.


        private VRGazeTarget m_CurrentTarget;
        private RaycastHitResult raycastResult = RaycastHitResult.NoTarget;
        /// <summary>
        /// Read by Update every frame, so a change takes effect on the next frame.
        /// </summary>
        private UIMode currentUIMode = UIMode.GazeLockOnClickOrTimer;  // Keeps track of the current UIMode and allows this Raycaster to work with different target activation methods


        /// <summary>
        /// m_VrInput must be assigned before enabling. OnDisable removes the same four handlers, so
        /// a disabled raycaster never forwards input.
        /// </summary>
        private void OnEnable()
        {
            m_VrInput.OnClick += HandleClick;
            m_VrInput.OnDoubleClick += HandleDoubleClick;
            m_VrInput.OnUp += HandleUp;
            m_VrInput.OnDown += HandleDown;
        }


        private void OnDisable()
        {
            m_VrInput.OnClick -= HandleClick;
            m_VrInput.OnDoubleClick -= HandleDoubleClick;
            m_VrInput.OnUp -= HandleUp;
            m_VrInput.OnDown -= HandleDown;
        }

        /// <summary>
        /// The raycast runs first, so the input and timer below always act on this frame's target.
        /// </summary>
        private void Update()
        {
            GazeRaycast();
            // When gazing over a clickable object
            if (m_CurrentTarget != null)
            {
                switch (currentUIMode)
                {
                    // Where an external device in addition to a timer triggers click events
                    case UIMode.GazeLockOnClickOrTimer:
                        // A press selects at once and skips the timer step for that frame.
                        if (InputButtonPressed())        // If the input device is pressed or clicked
                        {
                            m_CurrentTarget.Selected();
                        } else
                        {
                            m_CurrentTarget.UpdateGazeLockTimer();
                        }
                        break;
                    // Where an external device triggers click events
                    case UIMode.GazeLockOnClickOnly:
                        if (InputButtonPressed())        // If the input device is pressed or clicked
                        {
                            m_CurrentTarget.Selected();
                        }
                        break;
                    // Where only a timer triggers click events
                    case UIMode.GazeLockOnTimerOnly:
                        m_CurrentTarget.UpdateGazeLockTimer();
                        break;
                }

                // m_Selection must be assigned. After a selection the target's timers are reset,
                // so the bar drops back to 0.
                m_Selection.fillAmount = m_CurrentTarget.GazeLockTimerDoneRatio();
            }
        }

        /// <summary>
        /// GetDown is true only on the frame the button goes down, so holding it does not select
        /// again each frame.
        /// </summary>
        private bool InputButtonPressed()
        {
            // OVRInput is a library from Facebook that defines inputs
            return OVRInput.GetDown(OVRInput.Button.One, OVRInput.Controller.Active);
            
        }
        
        private void GazeRaycast()
        {
            //Debug only: if selected, a blue ray will be drawn out of the camera that was used
            if (m_ShowDebugRay)           // Optionally show a debug ray.
            {
                Debug.DrawRay(m_Camera.position, m_Camera.forward * m_DebugRayLength, Color.blue, m_DebugRayDuration);
            }

            // Generate a ray from the camera position, facing forward
            var ray = new Ray(m_Camera.position, m_Camera.forward);
            // The mask is inverted so every layer except the excluded ones is hit. For example,
            // excluding layer 5 (mask 32) hits all layers but 5.
            RaycastHit hit;

            // If the ray is hitting a non-excluded object within a range
            if (Physics.Raycast(ray, out hit, m_RayLength, ~m_ExclusionLayers))
            {
                // Remember the previous target
                VRGazeTarget previousTarget = m_CurrentTarget;
                
                // Get the gazed component from the hit collider
                // VRGazeTarget:UnityScript (defined elsewhere)
                m_CurrentTarget = hit.collider.GetComponent<VRGazeTarget>();

                // Store the hit on the target
                if (m_CurrentTarget != null)
                {
                    // The hit is stored before GazeEnter runs, so enter handlers and later lock
                    // events read this frame's hit. When the target changes, the new target gets
                    // GazeEnter before the old one gets GazeLeave.
                    m_CurrentTarget.RaycastHit = hit;
                }
                
                // If current gazed object has changed
                // Change effects
                if (m_CurrentTarget != previousTarget)         
                {
                    // If new target, activate it
                    if (m_CurrentTarget != null)
                        m_CurrentTarget.GazeEnter();

                    // If no longer looking at old target:
                    if (previousTarget != null)
                        previousTarget.GazeLeave();
                    
                    // Clear selection timer if target changed, hacky
                    m_Selection.fillAmount = 0;
                }


                // Reticle is the Vector object placed a bit in front of where the player is currently looking
                // It's size is based on distance from player
                if (m_Reticle)
                {
                    // On a collider without a VRGazeTarget, the reticle keeps the normal setting
                    // of the last target.
                    if (m_CurrentTarget != null)
                        m_Reticle.UseNormal = m_CurrentTarget.ReticleUsesNormal;
                    
                    // Update reticle's position and size to hit position
                    
                    m_Reticle.SetPosition(hit);
                }

                // Boardspecific stuff, gets current target for bigger context
                if (OnRaycasthit != null)
                    OnRaycasthit(hit);

            }
            // Basically the same steps as above, if not hitting within a range, but doing the opposite activation methods
            else  // No target found during raycast
            {
                // Remove highlight from old target if not null
                if (m_CurrentTarget != null)
                {
                    // GazeLeave resets the old target's timers, so looking back later starts the
                    // dwell from zero.
                    m_CurrentTarget.GazeLeave();
                    m_CurrentTarget = null;

                    // Clear selection timer if target lost
                    m_Selection.fillAmount = 0;
                }


                if (m_Reticle)
                {
                    m_Reticle.SetPosition();     // Reset reticle's position to default (away from view)
                }
            }
        }


        /// <summary>
        /// These handlers forward VRInput events only while a target exists. Input with no target
        /// is dropped.
        /// </summary>
        private void HandleUp()
        {
            if (m_CurrentTarget != null)
            {
                m_CurrentTarget.Up();
            }
        }


        private void HandleDown()
        {
            if (m_CurrentTarget != null)
            {
                m_CurrentTarget.Down();
            }
        }


        private void HandleClick()
        {
            if (m_CurrentTarget != null)
            {
                m_CurrentTarget.Click();
            }
        }


        private void HandleDoubleClick()
        {
            if (m_CurrentTarget != null)
            {
                m_CurrentTarget.DoubleClick();
            }
        }
    }
}
