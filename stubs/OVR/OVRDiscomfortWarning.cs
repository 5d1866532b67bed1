// Stand-in for OVRDiscomfortWarning (Oculus utilities): only the warning type the game's
// warning sources return.
public class OVRDiscomfortWarning
{
    public class DiscomfortWarning
    {
    }
}
