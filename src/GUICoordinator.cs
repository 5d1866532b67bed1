/*
 * Keeps track of which windows hold focus and tells every registered module to drop focus or get
 * it back. Modules join through RegisterModule, and their take-focus and return-focus events add
 * windows to a list or remove them from it. The newest window still on the list is the one left
 * focused. Initialize must run before any registration because it creates both lists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is responsible to hold the logic to show/hide the menu according with the game rules
/// </summary>
public class GUICoordinator : MonoBehaviour { 

    private bool hasFocus = false;

    /// <summary>
    /// This list works as a stack, with the newest window last. List.Remove takes out only the
    /// first matching entry.
    /// </summary>
    private List<GUIWindow> focusedWindow;

    private List<GUIModule> registeredModules;

    public void Initialize() {
        this.registeredModules = new List<GUIModule>();
        this.focusedWindow = new List<GUIWindow>();
    }

    /// <summary>
    /// Registers a module to static menus
    /// </summary>
    public void RegisterModule(GUIModule module) {
        module.OnTakeFocus += this.TakeFocus;
        module.OnReturnFocus += this.ReturnFocus;
        this.registeredModules.Add(module);
    }

    /// <summary>
    /// Unregister a static menu
    /// </summary>
    public void UnregisterMenu(GUIModule module) {
        module.OnTakeFocus -= this.TakeFocus;
        module.OnReturnFocus -= this.ReturnFocus;
        this.registeredModules.Remove(module);
    }

    public void ActivateModule(GUIModule module) {

    }

    public void DeactivateModule(GUIModule module) {

    }

    public void TakeFocus(GUIWindow window) {
        this.focusedWindow.Add(window);
        for (int i = 0; i < registeredModules.Count; ++i) {
            registeredModules[i].LoseFocus(window);
        }
    }

    public void ReturnFocus(GUIWindow window) {
        this.focusedWindow.Remove(window);

        // If no focused window is left, every module regains focus. Otherwise the modules lose
        // focus again to the newest remaining window: if A and then B took focus and B returns it,
        // focus goes back to A.
        if (this.focusedWindow.Count == 0) {
            for (int i = 0; i < registeredModules.Count; ++i) {
                registeredModules[i].GainFocus();
            }
        }
        else {
            GUIWindow currentFocusWindow = this.focusedWindow[this.focusedWindow.Count - 1];
            for (int i = 0; i < registeredModules.Count; ++i) {
                registeredModules[i].LoseFocus(currentFocusWindow);
            }
        }
    }
}
