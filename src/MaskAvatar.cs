using UnityEngine;


/// <summary>
/// Mask head that mirrors a target transform across the z axis; the eyes turn to face the eye
/// target.
/// </summary>
public class MaskAvatar : Avatar {

    [SerializeField] public Transform[] eyes;
    private Transform headTargetTransform;
    private Transform eyeTargetTransform;

    /// <summary>
    /// Always true in the shown code, so only the first branch runs.
    /// </summary>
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
            Vector3 gymPosition = thisTransform.localPosition;
            // Negating z of the position and z and w of the rotation mirrors the target pose into
            // the facing side.
            gymPosition.z *= -1;
            thisTransform.localPosition = gymPosition;
            Quaternion gymQuatenion = headTargetTransform.rotation;
            gymQuatenion.z *= -1;
            gymQuatenion.w *= -1;
            thisTransform.localRotation = gymQuatenion;

            for (int i = 0; i < eyes.Length; i++)
            {
                eyes[i].rotation = Quaternion.LookRotation(eyeTargetTransform.position - eyes[i].position);
            }
        }
        else
        {
            thisTransform.localPosition = headTargetTransform.position;
            Vector3 gymPosition = thisTransform.localPosition;
            gymPosition.z *= -1;
            thisTransform.localPosition = gymPosition;
            Quaternion gymQuatenion = headTargetTransform.localRotation;
            // Only w is negated here, unlike the branch above, which also negates z.
            gymQuatenion.w *= -1;
            thisTransform.localRotation = gymQuatenion;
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
