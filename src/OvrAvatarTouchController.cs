/*
 * Touch controller part that stores an alpha and applies it again once assets load.
 */
using UnityEngine;
using Oculus.Avatar;


public class OvrAvatarTouchController : MonoBehaviour, IAvatarPart
{
	float alpha = 1f;

	public void UpdatePose( OvrAvatarDriver.ControllerPose pose )
	{
	}

	public void SetAlpha( float alpha )
	{
		this.alpha = alpha;
	}

	public void OnAssetsLoaded()
	{
		SetAlpha( alpha );
	}
}
