/*
 * UI component with nothing to do yet; Initialize is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaymatUI : MonoBehaviour {
    public PlaymatUI() {
    }

    public void Initialize() {
    }
}
