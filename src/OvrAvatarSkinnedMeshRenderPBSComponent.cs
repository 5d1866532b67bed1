/*
 * Renders one skinned avatar part with a physically based material. Initialize creates the mesh
 * from the part's asset ID and caches its bones, and must run first; each update then poses the
 * mesh and reassigns albedo and surface textures by asset ID.
 */
using UnityEngine;

public class OvrAvatarSkinnedMeshRenderPBSComponent : OvrAvatarRenderComponent
{
	private SkinnedMeshRenderer mesh;
	private Transform[] bones;

	internal void Initialize( ovrAvatarRenderPart_SkinnedMeshRenderPBS skinnedMeshRenderPBS, int thirdPersonLayer, int firstPersonLayer, int sortOrder )
	{
		mesh = CreateSkinnedMesh( skinnedMeshRenderPBS.meshAssetID, skinnedMeshRenderPBS.visibilityMask,
		                         true, thirdPersonLayer, firstPersonLayer, sortOrder );
		bones = mesh.bones;
	}

	internal void UpdateSkinnedMeshRenderPBS( OvrAvatar avatar, ovrAvatarRenderPart_SkinnedMeshRenderPBS meshRender )
	{
		UpdateSkinnedMesh( avatar, mesh, bones, meshRender.localTransform, meshRender.visibilityMask, meshRender.skinnedPose );

		// Changing sharedMaterial affects every renderer that uses this material.
		Material mat = mesh.sharedMaterial;
		mat.SetTexture( "_Albedo", GetLoadedTexture( meshRender.albedoTextureAssetID ) );
		mat.SetTexture( "_Surface", GetLoadedTexture( meshRender.surfaceTextureAssetID ) );
	}
}
