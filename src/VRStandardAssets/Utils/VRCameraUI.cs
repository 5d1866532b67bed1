using UnityEngine;
using UnityEngine.UI;

namespace VRStandardAssets.Utils
{
    /// <summary>
    /// m_Canvas must be assigned in the Inspector, because Awake uses it without a null check.
    /// </summary>
    public class VRCameraUI : MonoBehaviour {
        [SerializeField] private Canvas m_Canvas;                         // This references the canvas which contains the fader.


        private void Awake() {
            // Enable the canvas.
            m_Canvas.enabled = true;

            // Make sure the canvas always renders on top.
            m_Canvas.sortingOrder = 32767; // short.Max

            // Force canvas update to make sure all elements are all properly setup before gets enabled
			Canvas.ForceUpdateCanvases ();
        }
    }
}
