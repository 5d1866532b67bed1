/*
 * Base type for game UI components, with an Initialize that does nothing here and can be
 * overridden.
 */
using UnityEngine;

public class GameUI : MonoBehaviour {
    public virtual void Initialize() {

    }
}
