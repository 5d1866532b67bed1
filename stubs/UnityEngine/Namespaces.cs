// Placeholders for Unity namespaces that src/ opens with `using` but takes no type from
// (UnityEngine.SceneManagement, UnityEngine.Networking). C# needs each namespace to exist.
// VRStandardAssets.Common and Oculus.Avatar get theirs from the VRStandardAssets and OvrAvatar stand-ins.
namespace UnityEngine.SceneManagement
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class NamespacePlaceholder
    {
    }
}
