// Stand-in for OVRInput (Oculus utilities): controller buttons. The host presses a button between
// frames with Press; GetDown answers true during the next frame only.
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    public enum Button
    {
        One,
        DpadLeft,
        DpadRight
    }

    public enum Controller
    {
        Active
    }

    private static readonly Dictionary<Button, int> downFrame = new Dictionary<Button, int>();

    static OVRInput()
    {
        Player.Resetting += downFrame.Clear;
    }

    public static bool GetDown(Button virtualMask, Controller controllerMask = Controller.Active)
    {
        int frame;
        return downFrame.TryGetValue(virtualMask, out frame) && frame == Time.frame;
    }

    // Host-facing (no Oculus counterpart): the button goes down during the next frame.
    public static void Press(Button button)
    {
        downFrame[button] = Time.frame + 1;
    }
}
