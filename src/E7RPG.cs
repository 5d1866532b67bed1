/*
 * Game with no behaviour of its own: each lifecycle override only calls the MagicTableGame
 * version.
 */
using Oculus.Platform;
using Oculus.Platform.Models;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class E7RPG : MagicTableGame {
    public override void Initialize() {
        base.Initialize();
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
}
