/*
 * Moves a mask avatar each frame from a head target, which defaults to the main camera. The avatar
 * sits at the target's world position with z negated, a mirror image facing the viewer. In the
 * first branch each eye transform is also turned toward the eye target. Initialize must run before
 * Update because it sets both targets.
 */
using UnityEngine;


public class MaskAvatar : Avatar {

    [SerializeField] public Transform[] eyes;
    private Transform headTargetTransform;
    private Transform eyeTargetTransform;

    private bool AiAvatar = true;

    public override void Initialize()
    {
        base.Initialize();
        headTargetTransform = Camera.main.transform;
        eyeTargetTransform = Camera.main.transform;
    }

    private void Update()
    {
        if (AiAvatar)
        {
            thisTransform.localPosition = headTargetTransform.position;
            // Example: a head at (1, 1.6, 2) puts the mask at (1, 1.6, -2).
            Vector3 mirroredPosition = thisTransform.localPosition;
            mirroredPosition.z *= -1;
            thisTransform.localPosition = mirroredPosition;
            Quaternion mirroredRotation = headTargetTransform.rotation;
            // Negating z and w gives the same rotation as negating x and y, which is the head
            // rotation mirrored across the XY plane.
            mirroredRotation.z *= -1;
            mirroredRotation.w *= -1;
            thisTransform.localRotation = mirroredRotation;

            for (int i = 0; i < eyes.Length; i++)
            {
                // Points each eye's forward axis along the vector from that eye to the target.
                eyes[i].rotation = Quaternion.LookRotation(eyeTargetTransform.position - eyes[i].position);
            }
        }
        else
        {
            thisTransform.localPosition = headTargetTransform.position;
            Vector3 mirroredPosition = thisTransform.localPosition;
            mirroredPosition.z *= -1;
            thisTransform.localPosition = mirroredPosition;
            Quaternion mirroredRotation = headTargetTransform.localRotation;
            // Negating only w gives the same rotation as the inverse of the head's local rotation.
            mirroredRotation.w *= -1;
            thisTransform.localRotation = mirroredRotation;
        }
    }

    public void SetEyeTarget(Transform eyeTargetTransform)
    {
        this.eyeTargetTransform = eyeTargetTransform;
    }

    public void SetHeadTarget(Transform headTargetTransform)
    {
        this.headTargetTransform = headTargetTransform;
    }
}
