using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Add this component to a GameObject in a 3D world
/// to act as a receiver for gaze interactions from 
/// the GazeInteractionInputModule.
/// </summary>
public class GazeInteractionReceiver : MonoBehaviour {}
