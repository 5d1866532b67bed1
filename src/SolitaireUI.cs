/*
 * UI component with empty methods; AttachVisualization does not store its argument.
 */
using UnityEngine;

public class SolitaireUI : MonoBehaviour {
    SolitaireVisualization solitaireVisualization;

    public SolitaireUI() {
    }

    public void Initialize() {
    }

    public void AttachVisualization(SolitaireVisualization solitaireVisualization) {
    }
}
