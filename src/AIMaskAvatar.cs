/*
 * Keeps a head and its eyes aimed at target transforms each frame. Initialize points both targets
 * at the main camera, and the setters can redirect either one. Update copies the head target's
 * pose with its z position mirrored, then turns every eye toward the eye target.
 */
using UnityEngine;

public class AIMaskAvatar : Avatar
{
	[SerializeField]
	public Transform[] eyes;

	Transform headTargetTransform;
	Transform eyeTargetTransform;

	public override void Initialize()
	{
		base.Initialize();

		headTargetTransform = Camera.main.transform;
		eyeTargetTransform = Camera.main.transform;
	}

	void Update()
	{
		thisTransform.localPosition = headTargetTransform.position;
		Vector3 p = thisTransform.localPosition;
		p.z = p.z * -1;
		thisTransform.localPosition = p;
		
		Quaternion r = headTargetTransform.rotation;
		// Negating z and w gives the same rotation as negating x and y, which mirrors the
		// orientation across the XY plane to match the flipped z position above.
		r.z = r.z * -1;
		r.w = r.w * -1;
		thisTransform.localRotation = r;

		for( int i = 0; i < eyes.Length; i++ )
		{
			eyes[ i ].rotation = Quaternion.LookRotation( eyeTargetTransform.position - eyes[ i ].position );
		}
	}

	// Components interface
	public void SetEyeTarget( Transform eyeTargetTransform )
	{
		this.eyeTargetTransform = eyeTargetTransform;
	}

	public void SetHeadTarget( Transform headTargetTransform )
	{
		this.headTargetTransform = headTargetTransform;
	}
}
