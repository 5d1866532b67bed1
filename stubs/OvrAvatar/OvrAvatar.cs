// Stand-in for the Avatar SDK parts (Oculus Avatar SDK) that the game's avatar components use:
// OvrAvatar, OvrAvatarDriver, OvrAvatarRenderComponent, IAvatarPart and the render-part types.
// The SDK's native avatar runtime and its mesh/texture assets do not run here.
using UnityEngine;

public class OvrAvatar : MonoBehaviour
{
}

public abstract class OvrAvatarDriver : MonoBehaviour
{
    public struct ControllerPose
    {
    }
}

public interface IAvatarPart
{
    void UpdatePose(OvrAvatarDriver.ControllerPose pose);
    void SetAlpha(float alpha);
    void OnAssetsLoaded();
}

public enum ovrAvatarVisibilityFlags
{
}

public struct ovrAvatarTransform
{
}

public struct ovrAvatarSkinnedMeshPose
{
}

public struct ovrAvatarRenderPart_SkinnedMeshRenderPBS
{
    public ovrAvatarTransform localTransform;
    public ovrAvatarVisibilityFlags visibilityMask;
    public ulong meshAssetID;
    public ulong albedoTextureAssetID;
    public ulong surfaceTextureAssetID;
    public ovrAvatarSkinnedMeshPose skinnedPose;
}

public class OvrAvatarRenderComponent : MonoBehaviour
{
    // A child object carrying the skinned mesh renderer, on the third-person layer.
    protected SkinnedMeshRenderer CreateSkinnedMesh(ulong assetID, ovrAvatarVisibilityFlags visibilityMask, bool physicallyBasedShader, int thirdPersonLayer, int firstPersonLayer, int sortingOrder)
    {
        GameObject meshObject = new GameObject("mesh" + assetID);
        meshObject.transform.SetParent(transform, false);
        meshObject.layer = thirdPersonLayer;
        return meshObject.AddComponent<SkinnedMeshRenderer>();
    }

    // No avatar assets are loaded on this machine.
    protected static Texture2D GetLoadedTexture(ulong assetId)
    {
        return null;
    }

    // Poses come from the SDK's native runtime, which does not run here.
    protected void UpdateSkinnedMesh(OvrAvatar avatar, SkinnedMeshRenderer mesh, Transform[] bones, ovrAvatarTransform localTransform, ovrAvatarVisibilityFlags visibilityMask, ovrAvatarSkinnedMeshPose skinnedPose)
    {
    }
}

namespace Oculus.Avatar
{
    // Holds the SDK's namespace, which the game's avatar code imports.
    internal static class CAPI
    {
    }
}
