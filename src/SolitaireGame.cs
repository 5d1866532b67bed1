/*
 * Solitaire game: Initialize also initializes SolitaireSimulation and SolitaireUI when they are on
 * the same game object. Destroy deactivates the object before the base Destroy runs.
 */
using UnityEngine;

public class SolitaireGame : MagicTableGame {
    public override void Initialize() {
        base.Initialize();

        SolitaireSimulation solitaireSimulation = this.GetComponent<SolitaireSimulation>();
        if (solitaireSimulation != null) {
            solitaireSimulation.Initialize();
        }
        
        SolitaireUI solitaireUI = this.GetComponent<SolitaireUI>();
        if (solitaireUI != null) {
            solitaireUI.Initialize();
        }
    }

    public override void Destroy() {
        Deactivate();
        base.Destroy();
    }
    public override void Activate() {
        base.Activate();
    }
    public override void Deactivate() {
        base.Deactivate();
    }
    public override void Suspend() {
        base.Suspend();
    }
    public override void Resume() {
        base.Resume();
    }
    public override void NewGame() {
        base.NewGame();
    }
    public override void Quit() {
        base.Quit();
    }
}
