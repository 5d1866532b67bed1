using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VRStandardAssets.Common;

// This component is added as a component to clickable objects
public class VRGazeTarget : MonoBehaviour
{
    /// <summary>
    /// Set only by GazeEnter and GazeLeave. The dwell timers advance only while it is true.
    /// </summary>
    protected bool gazedUpon = false;                // Whether the object is currently gazed at, whether or not calculating click time or waiting for delay
    private RaycastHit hit;


    public bool GazedUpon
    {
        get
        {
            return gazedUpon;
        }
    }
    public RaycastHit RaycastHit
    {
        get
        {
            return hit;
        }
        set
        {
            hit = value;
        }
    }


    public event Action OnGazeEnter;               // Triggered when gaze has entered
    public event Action OnGazeLeave;               // Triggered when gaze has left
    public event Action OnGazeLock;                // Triggered when gaze has interacted with the object
    public event Action OnClick;
    public event Action OnDoubleClick;
    public event Action OnUp;
    public event Action OnDown;
    public event Action<RaycastHit> OnChessboardGaze;           // Board-specific, which square is being gazed at
    public event Action<RaycastHit> OnChessboardGazeLock;
    public event Action<GameObject> OnChessPieceGazeLock;
    

    /// <summary>
    /// When false, the timers do not advance and GazeLock returns early, so even a button press
    /// selects nothing.
    /// </summary>
    private bool gazeEnabled = true;                                // Whether or not gaze locking, delay, and selection progress bar is used
    /// <summary>
    /// The full dwell before selection is delay plus lock. With the defaults, 0.8 + 2 = 2.8 s, and
    /// the bar stays at 0 for the first 0.8 s.
    /// </summary>
    [SerializeField] private float gazeDelayTime = 0.8f;            // The amount of time the gaze must be over an object before a click event is triggered
    [SerializeField] private float gazeLockTime = 2f;               // The amount of time the gaze must remain over the object to lock on
    [SerializeField] protected bool reticleUsesNormal;
    

    private float gazeDelayTimer = 0f;
    private float gazeLockTimer = 0f;


    public UnityEvent OnGazeLockEvent;              // The UnityEvent to trigger after the gaze lock time {inspector}


    public float GazeDelayTime { get { return gazeDelayTime; } }
    public float GazeLockTime { get { return gazeLockTime; } }
    public bool ReticleUsesNormal { get { return reticleUsesNormal; } }


    // Generic UI to enable or disable gaze tracking on current target
    public void SetGazeEnabled(bool enabledFlag)
    {
        gazeEnabled = enabledFlag;
        ResetGazeTimers();
    }


    public bool GetGazeEnabled()
    {
        return gazeEnabled;
    }


    public void ResetGazeTimers()
    {
        gazeDelayTimer = 0f;
        gazeLockTimer = 0f;
    }


    // Ratio of elapsed time/total time to become 'locked on target'
    public float GazeLockTimerDoneRatio()
    {
        // gazeLockTime must be above zero to give a 0..1 ratio. For example, 1 s into a 2 s lock
        // gives 0.5.
        return (gazeLockTimer / gazeLockTime);
    }

    // Updates to proceed towards gaze lockon, sends feedback about which square is being gazed at
    public void UpdateGazeLockTimer()
    {
        // Only count while gaze is enabled and the object is gazed upon
        if (gazeEnabled && gazedUpon)
        {
            // Meant to be called once per frame; it adds that frame's Time.deltaTime.
            gazeDelayTimer += Time.deltaTime;

            if (gazeDelayTimer >= gazeDelayTime)
            {
                gazeLockTimer += Time.deltaTime;
                if (gazeLockTimer >= gazeLockTime)
                {
                    // Returning here skips OnChessboardGaze on the frame the selection happens.
                    Selected();
                    return;
                }
            }

        }

        // This event returns the currently gazed board square at all times, widely used
        if (OnChessboardGaze != null)
            OnChessboardGaze(hit);
    }

    
    protected void GazeEnterTriggered()
    {
        if (OnGazeEnter != null)
            OnGazeEnter();
    }


    protected void GazeLeaveTriggered()
    {
        if (OnGazeLeave != null)
            OnGazeLeave();
    }


    // Called when gaze focus enters this target
    public virtual void GazeEnter()
    {
        gazedUpon = true;
        ResetGazeTimers();
        GazeEnterTriggered();
    }


    // Called when gaze focus leaves this target
    public virtual void GazeLeave()
    {
        gazedUpon = false;
        ResetGazeTimers();
        GazeLeaveTriggered();
    }

    
    // Called when selection is final for this target
    public virtual void Selected()
    {
        // The UI subclass overrides this with an empty body, so timer and button selection do
        // nothing there.
        GazeLock();
    }

    
    // Call to programmatically activate a gaze controlled object using 'Gaze Controller'
    public void GazeLock()
    {
        if (!gazeEnabled)
            return;

        // Reset before raising events, so the next lock needs the full delay and lock dwell again.
        ResetGazeTimers();


        // Reporting click to VRInput
        if (OnClick != null)
            OnClick();


        // Reporting locking-on to controllers, such as when a chess piece is selected by gaze
        if (OnGazeLock != null)
            OnGazeLock();
        if (OnChessboardGazeLock != null)
            OnChessboardGazeLock(RaycastHit);
        if (OnChessPieceGazeLock != null)
            OnChessPieceGazeLock(this.gameObject);


        if (OnGazeLockEvent != null)
            OnGazeLockEvent.Invoke();   // UnityEvent {inspector}
    }


    public virtual void Click()
    {
        if (OnClick != null)
            OnClick();
    }
    public void DoubleClick()
    {
        if (OnDoubleClick != null)
            OnDoubleClick();
    }
    public void Up()
    {
        if (OnUp != null)
            OnUp();
    }
    public void Down()
    {
        if (OnDown != null)
            OnDown();
    }
}
