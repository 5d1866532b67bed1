using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
  /// <summary>
  /// Simple event system using standard raycasters which searches for GazeInteractionReceiver components on raycast target objects.
  /// </summary>
  public class GazeInteractionInputModule : OVRInputModule
  {
      private GameObject currentlyGazedObject;
      private VRGazeTargetUI currentVRGazeTargetUI;

      //this is set to Time.time everytime the gaze changes to a new object
      float lastTimeGazedObjectChanged;

      private bool isDragging;

      [Tooltip("Default time to wait until a gazed control is activated. VRGazeTargets will use their own values")]
      public float defaultActivationDwellTime = 2.0f;

      float activationDwellTime = 2.0f;

      public override void Process()
      {
          base.Process();
      }

      /// <summary>
      /// Get the gaze pointer data with the left button state driven by the gaze
      /// </summary>
      protected override MouseState GetGazePointerData()
      {
          MouseState state = base.GetGazePointerData();
          // The hit comes from the base module's gaze raycast for this frame and may have a null
          // gameObject.
          RaycastResult result = state.GetButtonState (PointerEventData.InputButton.Left).eventData.buttonData.pointerCurrentRaycast;

      PointerEventData.FramePressState gazeButtonState = GetGazeButtonState(result.gameObject);
      // Only the press state is replaced; the event data from the base module is kept.
      state.SetButtonState(PointerEventData.InputButton.Left, gazeButtonState, 
                              state.GetButtonState(PointerEventData.InputButton.Left).eventData.buttonData);

      return state;
      }

      /// <summary>
      /// Calculate a GazeButtonState for the given rayCastHit
      /// </summary>
      protected PointerEventData.FramePressState GetGazeButtonState(GameObject rayCastHit)
          {

          bool shouldBecomePressed = true;
              // down either on first frame of any click key, or first frame of just enter key
              bool pressedDown = Input.GetKeyDown(gazeClickKey) || Input.GetButtonDown("Fire1");
              // up either when least click key is released, or when enter is let go after just enter key
              bool releasedUp = Input.GetKeyUp(gazeClickKey) || Input.GetButtonUp("Fire1");

              // determine the object being gazed now
              bool requiresRelease;
              GameObject gazedAtObject = GetCurrentlyGazedGameObject(rayCastHit, out requiresRelease);

              // reset time if the gazed object changed
              if (currentlyGazedObject != gazedAtObject)
              {
              // handle leaving gazed object
              if (currentVRGazeTargetUI != null)
              {
                  currentVRGazeTargetUI.GazeLeaveUI();
              }

                  // Leaving any object always yields a release, so a slider held pressed is let go
                  // when the gaze moves off it.
                  releasedUp |= shouldBecomePressed; // always release when something new is gazed at

                  currentlyGazedObject = gazedAtObject;
                  lastTimeGazedObjectChanged = Time.time;

              if (currentlyGazedObject == null)
              {
                  // clear references
                  currentVRGazeTargetUI = null;

                  // With no target, the default dwell applies until a new object is gazed at.
                  activationDwellTime = defaultActivationDwellTime;
              }
              else
              {
                  // it was a new object that is not null, so get our reference
                  currentVRGazeTargetUI = currentlyGazedObject.GetComponent<VRGazeTargetUI>();

                  if (currentVRGazeTargetUI != null)
                  {
                      // start gaze time for object
                      currentVRGazeTargetUI.GazeEnterUI();

                      // Per-target dwell is delay plus lock, e.g. GazeDelayTime 1.0 and
                      // GazeLockTime 0.5 give 1.5 seconds.
                      activationDwellTime = currentVRGazeTargetUI.GazeDelayTime + currentVRGazeTargetUI.GazeLockTime;
                  }
                  else
                  {
                      activationDwellTime = defaultActivationDwellTime;
                  }
              }
              }

              // when gazing at an object, determine if it should be activated
              float gazeTime = (Time.time - lastTimeGazedObjectChanged);
              if (currentlyGazedObject && gazeTime >= activationDwellTime) // currentlyGazedObject is null if the object has no receiver, 
              {
                  pressedDown |= shouldBecomePressed;

                  // Sliders skip this, so they stay pressed after activation and get their release
                  // only when the gaze leaves.
                  if (requiresRelease) // controls that get their release events right away
                  {
                      // Restarting the timer means a button, toggle or receiver held in gaze fires
                      // again after another full dwell.
                      lastTimeGazedObjectChanged = Time.time;
                      // Pressing and releasing in the same frame makes this a click rather than a
                      // held press.
                      releasedUp = shouldBecomePressed;
                  }
              }

           if (currentVRGazeTargetUI != null)
           {
               if (pressedDown == true)
               {
                   // MaxValue makes gazeTime negative, so no further activation happens while the
                   // press is held.
                   lastTimeGazedObjectChanged = float.MaxValue; // stop the updates of VRGaze
                   currentVRGazeTargetUI.SelectedUI();

                   currentVRGazeTargetUI.SetGazeEnabled(false);
               }
               // This runs after the press branch, so when both happen in one frame the timer
               // restart here wins over MaxValue.
               if (releasedUp == true)
               {
                   // bring back VRGazeTarget updates
                   lastTimeGazedObjectChanged = Time.time;
                   currentVRGazeTargetUI.ResetGazeTimers();

                   currentVRGazeTargetUI.SetGazeEnabled(true);
               }

           }


              

              if (pressedDown)
              {
                  if (releasedUp)
                      return PointerEventData.FramePressState.PressedAndReleased;

                  return PointerEventData.FramePressState.Pressed;
              }

              if (releasedUp)
                  return PointerEventData.FramePressState.Released;

              return PointerEventData.FramePressState.NotChanged;
          }

          /// <summary>
          /// Find the object currently being gazed at.
          /// </summary>
          /// <param name="go">The game object being gazed at.</param>
          /// <param name="shouldImmediatelyRelease">True if the gazedAtObject should receive the release events immediately.
          /// False if the gazedAtObject needs the pressed events before the release events (e.g. sliders)</param>
          /// <returns></returns>
          private GameObject GetCurrentlyGazedGameObject(GameObject go, out bool shouldImmediatelyRelease)
          {
              // Only a slider ancestor sets this false.
              shouldImmediatelyRelease = true; // default to everything but sliders needing immediate release

              if (go == null)
                  return null;

              // sliders need to receive the pressed event a while before the release event:
              Slider slider = go.GetComponentInParent<Slider>();
              // Slider is checked before Button and Toggle, so a slider ancestor wins even when a
              // button is nearer in the hierarchy.
              if (slider != null)
              {
                  shouldImmediatelyRelease = false;
                  return slider.gameObject;
              }
              
              Button button = go.GetComponentInParent<Button>();
              if (button != null)
              {
                  return button.gameObject;
              }

              Toggle toggle = go.GetComponentInParent<Toggle>();
              if (toggle != null)
              {
                  return toggle.gameObject;
              }

              // all the others need their release events to come right away:
              GazeInteractionReceiver receiver = go.GetComponentInParent<GazeInteractionReceiver>();
              if (receiver != null)
              {
                  return receiver.gameObject;
              }

              return null; // nothing we care about
          }
      }
  }
