/*
 * Simulation holder that exposes an OnUserMove event, raised only by its private UserMove method.
 */
using UnityEngine;
public class SolitaireSimulation : MonoBehaviour {
    public event System.Action OnUserMove;

    /**
     * Public methods
     */
    public void Initialize() {
    }

    void UserMove() {
        if (OnUserMove != null) {
            OnUserMove();
        }
    }
}
