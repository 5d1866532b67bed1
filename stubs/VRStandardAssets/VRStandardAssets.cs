// Stand-in for VRCameraFade, VRInput and Reticle of VRStandardAssets.Utils (Unity VR samples): the
// camera fader keeps its fade state, VRInput turns the "Fire1" button into down/up/click events,
// and the reticle follows the gaze hit.
using System;
using System.Collections;
using UnityEngine;

namespace VRStandardAssets.Utils
{
    public class VRCameraFade : MonoBehaviour
    {
        // 1 while the view is covered, 0 when clear.
        internal float FadeAlpha { get; private set; }

        internal bool IsFading { get; private set; }

        public void FadeIn(float duration, bool fadeFromBlack)
        {
            if (IsFading)
                return;
            Debug.Log("VRCameraFade: camera fades in" + (fadeFromBlack ? " from black" : "") + " over " + duration + " s");
            StartCoroutine(BeginFade(1f, 0f, duration));
        }

        private IEnumerator BeginFade(float from, float to, float duration)
        {
            IsFading = true;
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                FadeAlpha = from + (to - from) * t / duration;
                yield return null;
            }
            FadeAlpha = to;
            IsFading = false;
        }
    }

    public class VRInput : MonoBehaviour
    {
        public event Action OnClick;
        public event Action OnDoubleClick;
        public event Action OnDown;
        public event Action OnUp;

        [SerializeField] private float m_DoubleClickTime = 0.3f;

        private float m_LastUpTime = float.NegativeInfinity;

        // A second release within the double-click time is a double click instead of a click.
        private void Update()
        {
            if (Input.GetButtonDown("Fire1") && OnDown != null)
                OnDown();

            if (Input.GetButtonUp("Fire1"))
            {
                if (OnUp != null)
                    OnUp();
                if (Time.time - m_LastUpTime < m_DoubleClickTime)
                {
                    if (OnDoubleClick != null)
                        OnDoubleClick();
                }
                else if (OnClick != null)
                {
                    OnClick();
                }
                m_LastUpTime = Time.time;
            }
        }
    }

    public class Reticle : MonoBehaviour
    {
        [SerializeField] private float m_DefaultDistance = 5f;
        [SerializeField] private bool m_UseNormal;

        private Quaternion m_OriginalRotation = Quaternion.identity;

        public bool UseNormal
        {
            internal get { return m_UseNormal; }
            set { m_UseNormal = value; }
        }

        private void Awake()
        {
            m_OriginalRotation = transform.localRotation;
        }

        // Away from anything: the default distance along the camera's view.
        public void SetPosition()
        {
            Camera camera = Camera.main;
            if (camera != null)
                transform.position = camera.transform.position + camera.transform.forward * m_DefaultDistance;
            transform.localRotation = m_OriginalRotation;
        }

        // On the hit point, facing along the surface normal when asked to.
        public void SetPosition(RaycastHit hit)
        {
            transform.position = hit.point;
            if (m_UseNormal)
                transform.rotation = Quaternion.LookRotation(hit.normal);
            else
                transform.localRotation = m_OriginalRotation;
        }
    }
}

namespace VRStandardAssets.Common
{
    // Holds the samples' namespace, which the game's gaze targets import.
    internal static class VRSamples
    {
    }
}
