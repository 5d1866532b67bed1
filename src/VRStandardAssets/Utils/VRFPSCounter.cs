using UnityEngine;
using UnityEngine.UI;                       // Required to use UI elements.

namespace VRStandardAssets.Utils
{
    // This component is for the displaying of on-screen debug information about the frame rate.
    // The 'F' key can be used to switch the display on or off.
    public class VRFPSCounter : MonoBehaviour
    {
        /// <summary>
        /// Each frame moves 10% of the way toward the new delta. From 0.011, one 0.022 s frame
        /// gives 0.0121, which shows 82 fps.
        /// </summary>
        private const float k_SmoothingCoef = 0.1f;      // How fast should the display adapt if there is an increase in delta time.

        /// <summary>
        /// Starts at 0, so the first reading is about ten times too high. A 0.011 s frame gives
        /// 0.0011, which shows 909 fps, and the value then converges.
        /// </summary>
        private float m_DeltaTime;
        private Text m_Text;                             // Used to display the frame rate.


        private void Start()
        {
            // Get the UI component required to function.
            m_Text = GetComponent<Text>();
        }


        private void Update()
        {
            // Smooth the delta time so the displayed number is steadier.
            m_DeltaTime += (Time.deltaTime - m_DeltaTime) * k_SmoothingCoef;

            // The number to be displayed.
            float fps = 1 / m_DeltaTime;

            // Apply the display value to the UI text component.
            m_Text.text = Mathf.FloorToInt(fps) + " fps";


            // Allow the display to be toggled on or off with the 'F' key.
            if (Input.GetKeyDown(KeyCode.F))
            {
                // Only the Text is hidden. Update keeps running, so the value stays current while
                // hidden.
                m_Text.enabled = !m_Text.enabled;
            }
        }
    }
}
