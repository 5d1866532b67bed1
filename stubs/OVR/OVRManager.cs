// Stand-in for OVRManager (Oculus utilities): keeps the CPU/GPU levels the code asks for and the
// headset's focus, which the host sets with SetVrFocus (true while the headset is worn).
using UnityEngine;

public class OVRManager : MonoBehaviour
{
    private static int s_CpuLevel = 2;
    private static int s_GpuLevel = 2;
    private static bool s_HasVrFocus = true;

    static OVRManager()
    {
        Player.Resetting += () =>
        {
            s_CpuLevel = 2;
            s_GpuLevel = 2;
            s_HasVrFocus = true;
        };
    }

    public static int cpuLevel
    {
        internal get { return s_CpuLevel; }
        set { s_CpuLevel = value; }
    }

    public static int gpuLevel
    {
        internal get { return s_GpuLevel; }
        set { s_GpuLevel = value; }
    }

    public static bool hasVrFocus
    {
        get { return s_HasVrFocus; }
    }

    // Host-facing (no Oculus counterpart): the headset gains or loses focus.
    public static void SetVrFocus(bool focus)
    {
        s_HasVrFocus = focus;
    }
}
