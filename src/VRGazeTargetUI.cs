using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using VRStandardAssets.Common;

/// <summary>
/// Runs two independent state machines, each Inactive, Activating, Active, Deactivating, with a
/// transitionTime delay per step. buttonState follows GazeEnterUI/GazeLeaveUI and drives the
/// tooltip and gazedUpon. popupState follows GazeEnter/GazeLeave and drives the pop-out and the
/// OnGazeEnter/OnGazeLeave events. Selected and Click are empty, so only SelectedUI selects.
/// </summary>
public class VRGazeTargetUI : VRGazeTarget
{
    private enum ButtonState
    {
        Activating = 0,
        Active = 1,
        Deactivating = 2,
        Inactive = 3,
    }

    public GameObject toolTip;

    private ButtonState buttonState = ButtonState.Inactive;
    private ButtonState popupState = ButtonState.Inactive;


    /// <summary>
    /// Gaze passes shorter than 0.07 s never reach Active, so nothing pops out or shows.
    /// </summary>
    private float transitionTime = 0.07f;
    /// <summary>
    /// The button moves toward -z by this amount and the collider centre moves +z by the same
    /// amount. With no rotation and unit scale the collider stays where it was in the world, so the
    /// ray keeps hitting it.
    /// </summary>
    public float gazePopOutAmount;
    private Vector3 originalLocalPosition = Vector3.zero;   // The default resting position of the button {UI elems.}
    private Vector3 originalColliderCenter = Vector3.zero;
    private BoxCollider boxCollider;
    private Selectable uiElement;



    private bool singleGazePressObject = false;


    // For redefining button behaviours
    private Coroutine delayedEnterButtonCoroutine = null;
    private Coroutine delayedExitButtonCoroutine = null;
    private Coroutine delayedPopoutButtonCoroutine = null;
    private Coroutine delayedRecessButtonCoroutine = null;


    /// <summary>
    /// Running delay coroutines are not stopped. Because both states are now Inactive, any that
    /// finish find their expected state gone and do nothing. Before Awake (as when the editor
    /// calls Reset) no origin is stored and the button has not moved, so it stays where it is.
    /// </summary>
    public void Reset()
    {
        DisableToolTip();
        buttonState = ButtonState.Inactive;
        popupState = ButtonState.Inactive;
        if (uiElement != null)
            RecessObject();
    }



    // Store the buttons default position (local)
    private void Awake()
    {
        // PopOutObject and RecessObject work relative to this position captured in Awake.
        originalLocalPosition = transform.localPosition;        // Relative to its parent, Canvas object
        
        boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
            originalColliderCenter = boxCollider.center;
        
        DisableToolTip();
        
        // Sliders toggle gaze on each press
        Slider slider = GetComponent<Slider>();
        // Sliders switch gaze enabled on each selection and switch it back on when gaze leaves.
        if (slider != null)
            singleGazePressObject = true;
        

        // All UI entry points call IsInteractable on this, so a Selectable must be on the same
        // GameObject.
        uiElement = GetComponent<Selectable>();
    }



    // Move button towards you
    public void PopOutObject()
    {
        // The offset is taken from the current position, so each call moves the button further.
        // RecessObject returns it to the stored origin.
        Vector3 newLocalPosition = transform.localPosition;
        newLocalPosition.z -= gazePopOutAmount;

        if (boxCollider != null)
            boxCollider.center = new Vector3(originalColliderCenter.x, originalColliderCenter.y, originalColliderCenter.z+gazePopOutAmount);

        transform.localPosition = newLocalPosition;
    }


    // Move button back to center again
    public void RecessObject()
    {
        transform.localPosition = originalLocalPosition;

        if (boxCollider != null)
            boxCollider.center = originalColliderCenter;
    }


    // Briefly move button towards you then return, to simulate being hit
    public void PressObject()
    {
        StartCoroutine(ButtonPress());
    }


    // Called from GameSelection, due to "slider" and "toggle", which does not activate VRGaze "gaze enter/leave/select [gaze controller]" events
    // Provides delay between cursor getting into interactable so that users do not get false visual cues
    public void GazeEnterUI()
    {
        // Entering again while Deactivating cancels the pending exit and returns to Active without
        // rerunning the enter steps.
        if (uiElement.IsInteractable())
        {
            // Delay new interaction
            if (buttonState == ButtonState.Inactive)
            {
                // Start delay for activate interface
                buttonState = ButtonState.Activating;
                delayedEnterButtonCoroutine = StartCoroutine(DelayedEnterButtonZone());
            }
            else if (buttonState == ButtonState.Deactivating)
            {
                buttonState = ButtonState.Active;
                if (delayedExitButtonCoroutine != null)
                    StopCoroutine(delayedExitButtonCoroutine);
            }
        }

        // Not interactable: only show tool tip
        else
        {
            EnableToolTip();
        }
    }


    // Called from GameSelection, due to "slider" and "toggle", which does NOT activate VRGaze "gaze enter/leave/select [gaze controller]" events
    public void GazeLeaveUI()
    {
        if (uiElement.IsInteractable())
        {
            if (buttonState == ButtonState.Active)
            {
                buttonState = ButtonState.Deactivating;
                // StartCoroutine cannot run on an inactive GameObject, hence the check.
                if (gameObject.activeInHierarchy)
                    delayedExitButtonCoroutine = StartCoroutine(DelayedExitButtonZone());
            }
            else if (buttonState == ButtonState.Activating)
            {
                buttonState = ButtonState.Inactive;
                if (gameObject.activeInHierarchy)
                {
                    if (delayedEnterButtonCoroutine != null)
                        StopCoroutine(delayedEnterButtonCoroutine);
                }
            }
        }

        // Not interactable: only hide tool tip
        else
        {
            DisableToolTip();
        }
    }


    // Called from GameSelection
    public void SelectedUI()
    {
        if (uiElement.IsInteractable())
            SelectedInternal();
    }



    // ------ UITARGET SPECIAL OVERRIDES ------

    // "GazeEnter() & GazeLeave()" embody 2 different behaviours!!  
    // - Enables the "popout" behaviour for VRGazeTargetUI's, which almost all elements are using
    // - They are also essentially "virtual" events, that's why they're called at the tail-end of their respective coroutines

    public override void GazeEnter()
    {
        // Non-interactable elements never pop out, and OnGazeEnter is not raised for them.
        if (uiElement.IsInteractable())
        {
            if (popupState == ButtonState.Inactive)
            {
                // Start delay for popup
                popupState = ButtonState.Activating;
                delayedPopoutButtonCoroutine = StartCoroutine(DelayedPopupButton());
            }
            else if (popupState == ButtonState.Deactivating)
            {
                popupState = ButtonState.Active;
                if (delayedRecessButtonCoroutine != null)
                    StopCoroutine(delayedRecessButtonCoroutine);
            }
        }
    }


    public override void GazeLeave()
    {
        if (popupState == ButtonState.Active)
        {
            popupState = ButtonState.Deactivating;
            if (gameObject.activeInHierarchy)
                delayedRecessButtonCoroutine = StartCoroutine(DelayedRecessButton());
        }
        else if (popupState == ButtonState.Activating)
        {
            popupState = ButtonState.Inactive;
            if (gameObject.activeInHierarchy)
            {
                if (delayedPopoutButtonCoroutine != null)
                    StopCoroutine(delayedPopoutButtonCoroutine);
            }
        }
    }


    // Selection is handled through SelectedUI
    public override void Selected()
    {

    }


    // Clicks are handled through SelectedUI
    public override void Click()
    {

    }


    // ------ UITARGET INTERNAL CALLS ------

    // These internally-called UI interactions can now use "tooltip" and "selectionBar" transforms
    // - Basically, [OnGazeEnter] is for toltip menu, and [OnGazeLock] is for selection bar

    private void GazeEnterInternal()
    {
        // Unlike the base GazeEnter, this raises no OnGazeEnter. That event comes from
        // DelayedPopupButton instead.
        gazedUpon = true;
        ResetGazeTimers();
    }


    private void GazeLeaveInternal()
    {
        gazedUpon = false;
        ResetGazeTimers();

        // For "toggle" (slider) objects
        if (singleGazePressObject)      
        {
            SetGazeEnabled(true);
        }
    }


    private void SelectedInternal()
    {
        PressObject();      // UI Animation "lunge"

        // GazeLock runs before the slider toggle below. On a slider, the first selection raises
        // the lock events and then disables gaze. The next selection hits the early return in
        // GazeLock and re-enables it, so only every other selection raises events.
        base.Selected();    // Activate gaze pointer events, locking onto target 

        if (singleGazePressObject)     // For "toggles" and "sliders"
        {
            if (GetGazeEnabled())
            {
                SetGazeEnabled(false);
            }
            else
            {
                SetGazeEnabled(true);
            }
        }
    }


    // ------ UITARGET HOVERING COROUTINES ------

    // Button style
    IEnumerator ButtonPress()
    {
        RecessObject();
        yield return new WaitForSeconds(0.1f);

        // Checked after the delay because gaze may have left during the press.
        if (GazedUpon && uiElement.IsInteractable())
        {
            PopOutObject();
        }
    }

    private void EnableToolTip()
    {
        if (toolTip)
        {
            toolTip.SetActive(true);
        }
    }
    private void DisableToolTip()
    {
        if (toolTip)
        {
            toolTip.SetActive(false);
        }
    }


    // Delayed +"tooltip" feature
    IEnumerator DelayedEnterButtonZone()
    {
        yield return new WaitForSeconds(transitionTime);

        // Acts only if no leave has changed the state since this coroutine started.
        if (buttonState == ButtonState.Activating)
        {
            buttonState = ButtonState.Active;
            GazeEnterInternal();            // ACTIVATE FROM HOVERING
            EnableToolTip();
        }
    }


    // Delayed +"tooltip" feature
    IEnumerator DelayedExitButtonZone()
    {
        yield return new WaitForSeconds(transitionTime);

        if (buttonState == ButtonState.Deactivating)
        {
            buttonState = ButtonState.Inactive;
            GazeLeaveInternal();            // ACTIVATE FROM HOVERING
            DisableToolTip();
        }
    }


    // Delayed "popout" feature
    IEnumerator DelayedPopupButton()
    {
        yield return new WaitForSeconds(transitionTime);

        if (popupState == ButtonState.Activating)
        {
            popupState = ButtonState.Active;

            PopOutObject();         // ANIMATE
            GazeEnterTriggered();   // ACTIVATE FROM HOVERING
        }
    }


    // Delayed "popout" feature
    IEnumerator DelayedRecessButton()
    {
        yield return new WaitForSeconds(transitionTime);

        if (popupState == ButtonState.Deactivating)
        {
            popupState = ButtonState.Inactive;
            RecessObject();
            GazeLeaveTriggered();
        }
    }
}
