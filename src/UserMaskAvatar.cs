/*
 * Each frame, moves the pivot to the head target's world position and local rotation. The target
 * defaults to the main camera in Initialize, which must run before Update.
 */
using UnityEngine;
using UnityEngine.Networking;


public class UserMaskAvatar : Avatar {

    [SerializeField] private Transform pivot;
    private Transform headTargetTransform;

    public override void Initialize()
    {
        base.Initialize();
        headTargetTransform = Camera.main.transform;
    }

    private void Update()
    {
        pivot.localPosition = headTargetTransform.position;
        pivot.localRotation = headTargetTransform.localRotation;
    }

    public void SetHeadTarget(Transform headTargetTransform)
    {
        this.headTargetTransform = headTargetTransform;
    }
}
