/*
 * A base window that shows or hides its game object, can hide itself after a set time, and
 * switches its collider on or off for interaction. Initialize caches the collider, gives a canvas
 * without a camera the main camera, and applies visibleOnStart. Show, Hide, Reset and Toggle all
 * go through the virtual Show and Hide, so that subclasses such as modal windows can add their own
 * steps. The nested GazeUIElement wraps one UI control and keeps two flags, enabled and in focus.
 * The control is interactive only when both flags hold.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIWindow : MonoBehaviour {

    public bool visibleOnStart;
    public float lifeTime = 0f;

    private Collider colliderComponent;
    private Coroutine timedHideCoroutine;

    public virtual void Dispose() {
    }

    public virtual void Initialize() {
        this.colliderComponent = this.GetComponent<Collider>();

        Canvas canvas = this.GetComponent<Canvas>();
        if (canvas && canvas.worldCamera == null) {
            canvas.worldCamera = Camera.main;
        }

        // Show or Hide runs only when the current state differs from visibleOnStart. A window
        // already in its start state is left as it is, without starting a lifetime timer.
        if (gameObject.activeInHierarchy != visibleOnStart) {
            SetActive(visibleOnStart);
        }
    }

    public virtual void Activate() {
    }

    public virtual void Deactivate() {
    }

    public virtual void SetSavedStates() {
    }

    public virtual void Show() {
        this.Show(lifeTime);
    }

    public virtual void Show(float time) {
        // The object is activated first because Unity can start a coroutine only on an active
        // object.
        gameObject.SetActive(true);
        // A timer from an earlier Show is dropped, so only this Show's time counts.
        if (this.timedHideCoroutine != null) {
            StopCoroutine(this.timedHideCoroutine);
            this.timedHideCoroutine = null;
        }
        // Zero means no timeout. Any other value hides the window through TimedHide after that
        // time: for example, a lifeTime of 5 hides it after 5 seconds.
        if (time != 0f) {
            this.timedHideCoroutine = StartCoroutine(this.TimedHide(time));
        }
    }

    public virtual void Hide() {
        gameObject.SetActive(false);
        if (this.timedHideCoroutine != null) {
            StopCoroutine(this.timedHideCoroutine);
            this.timedHideCoroutine = null;
        }
    }

    public virtual void Reset() {
        SetActive(visibleOnStart);
    }

    public void Toggle() {
        SetActive(!this.gameObject.activeInHierarchy);
    }

    public void Enable() {
        if (colliderComponent != null) {
            colliderComponent.enabled = true;
        }
    }

    public void Disable() {
        if (colliderComponent != null) {
            colliderComponent.enabled = false;
        }
    }

    public virtual void GainFocus() {

    }

    public virtual void LoseFocus() {

    }

    private IEnumerator TimedHide(float time) {
        yield return new WaitForSeconds(time);
        this.Hide();
    }

    /// <summary>
    /// This goes through the virtual Show and Hide, so subclass overrides also run for Initialize,
    /// Reset and Toggle.
    /// </summary>
    private void SetActive(bool active) {
        if (active) {
            this.Show();
        }
        else {
            this.Hide();
        }
    }

    public class GazeUIElement {
        public Selectable uiElement;

        private Collider collider;
        private VRGazeTargetUI gazeTarget;

        /// <summary>
        /// isEnabled records what the caller wants and isInFocus records the focus state. The
        /// collider and interactable are switched on only when both are true. For example, calling
        /// Enable while focus is lost only records the request, and GainFocus applies it later.
        /// </summary>
        bool isEnabled = true;
        bool isInFocus = true;

        public GazeUIElement(GameObject go) {
            if (go == null) {
                 Debug.LogError("GazeUIElement: GameObject not set! Please assign a valid GUI Element.");
                 // A placeholder object with a BoxCollider and a Selectable is built, so the later
                 // calls have components to work on.
                 go = new GameObject("TEMP_GazeUIElement");
                go.AddComponent<BoxCollider>();
                go.AddComponent<Selectable>();
            }

            collider = go.GetComponent<Collider>();            
            this.uiElement = go.GetComponent<Selectable>();
            this.gazeTarget = go.GetComponent<VRGazeTargetUI>();
            this.isEnabled = this.uiElement != null && this.uiElement.IsInteractable();

            if (collider == null) {
                Debug.LogError("GazeUIElement: Collider not found.");
            }
            if (this.uiElement == null) {
                Debug.LogError("GazeUIElement: uiElement not found.");
            }
        }

        public void Show() {
            this.collider.gameObject.SetActive(true);
        }

        public void Hide() {
            Reset();
            this.collider.gameObject.SetActive(false);
        }

        public void Enable() {
            if (isInFocus) {
                this.collider.enabled = true;
                this.uiElement.interactable = true;
            }

            this.isEnabled = true;
        }

        public void Disable() {
            this.collider.enabled = false;
            this.uiElement.interactable = false;
            this.isEnabled = false;
        }

        public void OnClick() {
            // Only Button controls have a click to invoke, so other Selectables are ignored.
            Button button = uiElement as Button;
            if (button != null){
                button.onClick.Invoke();
            }
        }

        public void GainFocus() {
            if (isEnabled) {
                this.collider.enabled = true;
                this.uiElement.interactable = true;
            }

            isInFocus = true;
        }

        public void LoseFocus() {
            this.collider.enabled = false;
            this.uiElement.interactable = false;

            isInFocus = false;
        }

        public void Reset() {
            if (gazeTarget != null) {
                gazeTarget.Reset();
            }
        }
    }
}
