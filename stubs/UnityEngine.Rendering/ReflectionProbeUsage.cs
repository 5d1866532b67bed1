// Stand-in for UnityEngine.Rendering.ReflectionProbeUsage (Unity engine): the value the game sets.
namespace UnityEngine.Rendering
{
    public enum ReflectionProbeUsage
    {
        Off = 0
    }
}
