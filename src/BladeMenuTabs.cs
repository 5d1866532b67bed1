/*
 * Switches a set of menus like tabs, so that one menu is shown and its own button is disabled
 * while the other buttons stay usable. Initialize pairs each button with the menu at the same
 * index and adds a click listener for it. Activate restores each menu's saved state and shows the
 * startTab menu. SelectTab hides the current menu and shows the chosen one. Focus changes are
 * passed on to every tab button's gaze wrapper.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeMenuTabs : GUIWindow {
    public GameObject[] tabButtons;
    public GUIWindow[] bladeMenus;
    public int startTab;

    private GazeUIElement[] tabUIButtons;
    private int currentTab = 0;

    private Vector3 tabOriginalX;

    public override void Initialize() {
        base.Initialize();

        // Buttons and menus are matched by index, so on a count mismatch setup stops and no
        // listeners or gaze wrappers are made.
        if (tabButtons.Length != bladeMenus.Length) {
            Debug.LogError("BladeMenuTabs: tabs and button counts don't match");
            return;
        }

        tabUIButtons = new GazeUIElement[tabButtons.Length];
        for (int i = 0; i < bladeMenus.Length; ++i) {
            this.AddListener(tabButtons[i].GetComponent<Button>(), i);
            tabUIButtons[i] = new GazeUIElement(tabButtons[i]);
        }
    }

    public override void Activate() {
        base.Activate();

        for (int i = 0; i < bladeMenus.Length; ++i) {
            bladeMenus[i].SetSavedStates();
        }

        for (int i = 0; i < bladeMenus.Length; ++i) {
            if (i == startTab) {
                SetTabActive(i);
                currentTab = i;
            }
            else {
                SetTabInactive(i);
            }
        }
    }

    public override void GainFocus() {
        base.GainFocus();

        for (int i = 0; i < tabUIButtons.Length; ++i) {
            tabUIButtons[i].GainFocus();
        }
    }

    public override void LoseFocus() {
        base.LoseFocus();

        for (int i = 0; i < tabUIButtons.Length; ++i) {
            tabUIButtons[i].LoseFocus();
        }
    }

    public void SelectTab(int tab) {
        // Indices out of range are clamped: with 3 menus, a request for 5 selects tab 2 and a
        // request for -1 selects tab 0.
        tab = Mathf.Clamp(tab, 0, bladeMenus.Length - 1);

        SetTabInactive(currentTab);
        currentTab = tab;
        SetTabActive(currentTab);
    }

    private void SetTabActive(int tab) {
        this.bladeMenus[tab].Show();
        // The shown tab's button loses its collider and interactable state, so it can't be clicked
        // while its tab is open.
        this.tabUIButtons[tab].Disable();
    }

    private void SetTabInactive(int tab) {
        this.bladeMenus[tab].Hide();
        this.tabUIButtons[tab].Enable();
    }

    private void AddListener(Button button, int index) {
        button.onClick.AddListener(
            () => {
                // The lambda captures this call's own index parameter, so each button selects its
                // own tab rather than a shared loop value.
                this.SelectTab(index);
            }
        );
    }
}
