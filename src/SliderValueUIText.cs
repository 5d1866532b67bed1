/*
 * Shows a slider value as text by appending the value's whole number to the component's starting
 * text, optionally adding one.
 */
using UnityEngine;
using UnityEngine.UI;


public class SliderValueUIText : MonoBehaviour {
    public Slider slider;
    public bool makeOneBased;

    private string startingString;
    private Text text;

    void Awake(){        
        this.text = this.GetComponent<Text>();

        if (this.text) {
            // The original text is kept as a prefix, so each update replaces only the number.
            this.startingString = text.text;
            if (this.slider) {                
                // The cast truncates toward zero. For example, a slider value of 2.7 with
                // makeOneBased set shows the starting text followed by 3.
                this.text.text = this.startingString + ((int)this.slider.value + (this.makeOneBased ? 1 : 0));
            }
            else {
                Debug.LogWarning("SliderValueUIText(): No UI Slider object attached");
            }
        }
        else {
            Debug.LogWarning("SliderValueUIText(): No UI Text component found");
        }
    }

    public void SetValue(float x) {
        if (this.text) {
            this.text.text = this.startingString + ((int)x + (this.makeOneBased ? 1 : 0));
        }
    }
}
