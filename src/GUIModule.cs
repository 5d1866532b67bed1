/*
 * Groups the GUIWindow children of one object and activates or deactivates them together. It also
 * passes focus between them and a GUICoordinator found in the scene. Initialize registers the
 * module with the coordinator, initializes each child window, and subscribes to the focus events
 * of modal windows. The module relays those events upward through OnTakeFocus and OnReturnFocus,
 * and the coordinator then calls back GainFocus or LoseFocus. It also hooks Main's pause, unpause
 * and player-move callbacks, which disable and later restore the enabled canvases and turn the
 * parent rig toward the player. Dispose removes those callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GUIModule : MonoBehaviour {

    private bool hasFocus = false;

    private List<GUIWindow> registeredWindows;

    private Main main;
    private GameUI[] hiddenUIList;
    private Canvas[] activeCanvases;

    /// <summary>
    /// Windows are registered only when a coordinator exists. Without one, registeredWindows stays
    /// null.
    /// </summary>
    public virtual void Initialize() {
        GUICoordinator uiCoordinator = UnityEngine.Object.FindObjectOfType<GUICoordinator>();
        if (uiCoordinator != null) {
            uiCoordinator.RegisterModule(this);
            registeredWindows = new List<GUIWindow>();
            GUIWindow[] windowChild = this.GetComponentsInChildren<GUIWindow>();
            for (int i = 0; i < windowChild.Length; ++i) {
                // Each window is initialized before it is registered, so its collider, camera and
                // start visibility are already set up before the module activates it.
                windowChild[i].Initialize();

                RegisterWindow(windowChild[i]);
            }
        }
        else {
            Debug.LogError("No GUICoordinator Object found in the scene.");
        }

        this.main = FindObjectOfType<Main>();        
        if (this.main != null) {
            this.main.RegisterCallbackApplicationPaused(this.OnApplicationPaused);
            this.main.RegisterCallbackApplicationUnpaused(this.OnApplicationUnpaused);
            this.main.RegisterCallbackPlayerRootTransformChanged(this.OnPlayerRootTransformChanged);
        }
        else {
            Debug.Log("ChessGUI:Initialize: Main object not found.");
        }
    }

    public event Action<GUIWindow> OnTakeFocus;
    public event Action<GUIWindow> OnReturnFocus;

    public virtual void Dispose() {
        if (this.main != null) {
            this.main.UnregisterCallbackApplicationPaused(this.OnApplicationPaused);
            this.main.UnregisterCallbackApplicationUnpaused(this.OnApplicationUnpaused);
            this.main.UnregisterCallbackPlayerRootTransformChanged(this.OnPlayerRootTransformChanged);
        }
    }

    public virtual void Activate() {
        gameObject.SetActive(true);
        for (int i = 0; i < this.registeredWindows.Count; ++i) {
            this.registeredWindows[i].Activate();
        }

        // Modal windows that are still active after activation are shown again. Their Show raises
        // the take-focus event, so the coordinator learns that they hold focus.
        for (int i = 0; i < this.registeredWindows.Count; ++i) {
            ModalWindow modal = this.registeredWindows[i] as ModalWindow;
            if (modal != null && modal.gameObject.activeInHierarchy) {
                modal.Show();
            }
        }
    }

    public void Deactivate() {
        gameObject.SetActive(false);
        for (int i = 0; i < this.registeredWindows.Count; ++i) {
            this.registeredWindows[i].Deactivate();
        }
    }

    public void RegisterWindow(GUIWindow menu) {
        // Only modal windows raise focus events, so only they are subscribed. Plain windows get
        // only the activate, deactivate and focus calls.
        ModalWindow modalMenu = menu as ModalWindow;
        if (modalMenu != null) {
            modalMenu.OnTakeFocus += this.TakeFocus;
            modalMenu.OnReturnFocus += this.ReturnFocus;
        }

        this.registeredWindows.Add(menu);
    }

    public void UnregisterWindow(GUIWindow menu) {
        ModalWindow modalMenu = menu as ModalWindow;
        if (modalMenu != null) {
            modalMenu.OnTakeFocus -= this.TakeFocus;
            modalMenu.OnReturnFocus -= this.ReturnFocus;
        }

        this.registeredWindows.Remove(menu);
    }

    public void TakeFocus(GUIWindow focusWindow) {

        if (OnTakeFocus != null) {
            OnTakeFocus(focusWindow);
        }
    }

    public void ReturnFocus(GUIWindow focusWindow) {
        if (OnReturnFocus != null) {
            OnReturnFocus(focusWindow);
        }
    }

    public void GainFocus() {
        for (int i = 0; i < this.registeredWindows.Count; ++i) {
            this.registeredWindows[i].GainFocus();
        }
    }

    public void LoseFocus(GUIWindow focusWindow) {
        for (int i = 0; i < this.registeredWindows.Count; ++i) {
            // The window that took focus is skipped, so it stays interactive while every other
            // window loses focus.
            if (this.registeredWindows[i] != focusWindow) {
                this.registeredWindows[i].LoseFocus();
            }
        }
    }

    public void ToggleGUI() {
        // hiddenUIList also serves as the toggle state. Null means nothing is hidden, so the first
        // call hides the GameUI objects it finds and the next call shows exactly those objects
        // again.
        if (this.hiddenUIList == null) {
            this.hiddenUIList = FindObjectsOfType<GameUI>();
            for (int i = 0; i < this.hiddenUIList.Length; ++i) {
                if (this.hiddenUIList[i] != this) {
                    this.hiddenUIList[i].gameObject.SetActive(false);
                }
            }
        }
        else {
            for (int i = 0; i < this.hiddenUIList.Length; ++i) {
                this.hiddenUIList[i].gameObject.SetActive(true);
            }
            this.hiddenUIList = null;
        }
    }

    public void FaceUITowardPosition(Vector3 position) {
        // Only the parent rig is turned. The target's height is set to the rig's, so the turn
        // happens about the vertical axis only. The extra 180-degree yaw leaves the rig's forward
        // axis pointing away from the position.
        if (this.transform.parent) {
            Transform currentRigTransform = this.transform.parent;
            if (currentRigTransform) {
                position.y = currentRigTransform.position.y;
                currentRigTransform.LookAt(position);
                currentRigTransform.Rotate(0.0f, 180, 0.0f);
            }
        }
    }

    private void OnApplicationPaused() {
        // The enabled canvases are kept so that unpausing re-enables exactly this set.
        this.activeCanvases = Array.FindAll(FindObjectsOfType<Canvas>(), c => c.enabled);
        // Array.FindAll returns an empty array, not null, when no canvas is enabled.
        if (this.activeCanvases != null) {
            for (int c = 0; c < this.activeCanvases.Length; ++c) {
                this.activeCanvases[c].enabled = false;
            }
        }
    }

    private void OnApplicationUnpaused() {
        if (this.activeCanvases != null) {
            for (int c = 0; c < this.activeCanvases.Length; ++c) {
                this.activeCanvases[c].enabled = true;
            }
            // Clearing the saved set makes a second unpause do nothing.
            this.activeCanvases = null;
        }
    }

    private void OnPlayerRootTransformChanged(Vector3 playerPos, Quaternion playerRot) {
        this.FaceUITowardPosition(playerPos);
    }
}
